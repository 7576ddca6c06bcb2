/*
 * Exports the objects selected in a running Tekla Structures model to one of several file formats,
 * and imports a 3D mesh file into the shape catalog. For export, btConvert_Click copies the form's
 * values into static fields and awaits ConversionProcess on a background task. That task prepares
 * the output folder and the embedded converter, then CreationArrayLists picks one of five grouping
 * modes from the radio buttons. Each mode groups the objects, builds every file name once to
 * detect existing files, asks once whether to overwrite or add a time stamp, then selects each
 * group and calls LaunchExportsPlugins, with Convert turning an intermediate .ifc into formats the
 * export components do not write. These methods pass work through shared static fields, so
 * fileName, fileFormat, outputFolder and shortPath must be set before each call. Import runs on
 * its own thread: the mesh is read with Assimp, turned into a faceted brep and inserted as a
 * catalog shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Geometry3d;
using HelixToolkit.Wpf;
using Tekla.Structures.Model;
using Tekla.Structures.Dialog.UIControls;
using System.IO;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Filtering;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using Tekla.Structures;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Microsoft.Win32;
using Assimp;
using System.Globalization;
using Tekla.Structures.Catalogs;
using US = Tekla.Structures.Model.UI;

namespace Multi_converter
{
    public partial class MainWindow : Window
    {
        // variables :
        //------------
        public static string fileFormat = "stp";
        /// <summary>
        /// Path prefix written into the export component's output attribute. ConversionProcess
        /// recomputes it on every run, either from the chosen directory or as a relative
        /// "&lt;FORMAT&gt;_files" folder.
        /// </summary>
        public static string shortPath = ".\\STP_files\\";
        /// <summary>
        /// Base name, without extension, of the output being produced. Callers set it before
        /// LaunchExportsPlugins, which runs it through Tools.TransformName. Convert, the existence
        /// checks and the error list then read the transformed value.
        /// </summary>
        public static string fileName = string.Empty;
        /// <summary>
        /// Name of the settings file that cmbExportSettings_Loaded searches for in the standard
        /// property directories. It is set per format by chkOptionsVisibility and
        /// cmbExportSettings_SelectionChanged.
        /// </summary>
        public static string attributesFromFile = string.Empty;
        public static string IFCfileFormat = "Coordination view 2.0";
        /// <summary>
        /// Raw text of the "objects max by file" box, copied on the UI thread so that
        /// ExportForSelection can parse it on the background task.
        /// </summary>
        public static string inputString = string.Empty;
        public static string modelPath = string.Empty;
        public static string modelName = string.Empty;
        /// <summary>
        /// Absolute output folder, always built with a trailing backslash, so file checks append a
        /// name and extension directly (folder + "B1" + ".ifc").
        /// </summary>
        public static string outputFolder = string.Empty;
        /// <summary>
        /// File name under which the embedded converter is written into the output folder and from
        /// which Convert starts it.
        /// </summary>
        public static string resourceName = "IfcConvert.exe";
        /// <summary>
        /// Full path of the skp export executable. It is built from the XS_DIR advanced option at
        /// each Convert click.
        /// </summary>
        public static string sketchupExeFilePath = string.Empty;
        /// <summary>
        /// Count of outputs confirmed on disk, written to the first line of Conversion.log. It is
        /// reset to 0 at the start of every run.
        /// </summary>
        public static int totalExportedFiles = 0;
        /// <summary>
        /// Names of outputs that failed during the current run. ConversionProcess creates a new
        /// list at the start of each run, so it is null until the first export starts.
        /// </summary>
        public static List<string> ErrorConversionFiles;
        /// <summary>
        /// When true, Convert asks the converter for an .obj and then ExportSTL turns it into .stl
        /// through the 3D viewport. Every mode sets this flag before exporting.
        /// </summary>
        public static bool STLFileFormat = false;
        /// <summary>
        /// True while an export runs. The Convert button uses it to switch between start and
        /// cancel, and the mode loops check it before throwing on the cancellation token.
        /// </summary>
        public static bool ongoing = false;
        /// <summary>
        /// Output directory typed or browsed by the user. When it is empty, the output goes under
        /// the model folder.
        /// </summary>
        public static string directoryName = string.Empty;
        /// <summary>
        /// Optional prefix for file names in "one file for selection" mode.
        /// </summary>
        public static string selectionName = string.Empty;
        /// <summary>
        /// Last converter process started by Convert. It is replaced on each conversion.
        /// </summary>
        public static Process process = new Process();
        private Model myModel;
        /// <summary>
        /// Static model-event hub. The constructor registers it only when a model connection
        /// exists, and Window_Closing unregisters it.
        /// </summary>
        public static Tekla.Structures.Model.Events _events = new Tekla.Structures.Model.Events();
        private WorkPlaneHandler planeHandler;

        /// <summary>
        /// Non-null only while an export runs. The finally block in btConvert_Click clears it, and
        /// the cancel branch calls Cancel on it.
        /// </summary>
        private CancellationTokenSource cancelTokenSource = null;

        /// <summary>
        /// Import inputs are copied into fields before the import thread starts, because that
        /// thread must not read the text boxes directly.
        /// </summary>
        private string threadfilename;
        private string threadscale;
        private MainWindow threadwindow;

        // methods :
        //----------
        public MainWindow()
        {
            // Must run first, because every named control used below is null until the XAML is
            // loaded.
            this.InitializeComponent();

            myModel = new Model();
            // Event handlers are attached only when a model is connected. Register must come after
            // both handlers are added for them to receive events.
            if (myModel.GetConnectionStatus())
            {
                _events.Numbering += new Tekla.Structures.Model.Events.NumberingDelegate(_event_Numbering_Done);
                _events.TeklaStructuresExit += new Tekla.Structures.Model.Events.TeklaStructuresExitDelegate(_event_Tekla_Structures_Exit);
                _events.Register();
            }

            // Window title and all control captions come from the localization table, so the XAML
            // texts are replaced at startup.
            this.Title = Tools.Localization.GetText("albl_Multi_Converter");
            tiExport.Header = Tools.Localization.GetText("MultiConverter.albl_ExportTab");
            rbPerPart.Content = Tools.Localization.GetText("MultiConverter.albl_1_file_by_part_mark");
            rbPerAssembly.Content = Tools.Localization.GetText("MultiConverter.albl_1_file_by_assembly_mark");
            rbPerObject.Content = Tools.Localization.GetText("MultiConverter.albl_1_file_by_object");
            rbPerPhase.Content = Tools.Localization.GetText("MultiConverter.albl_1_file_by_phase");
            rbForAll.Content = Tools.Localization.GetText("MultiConverter.albl_1_file_for_selection");
            rbSteel.Content = Tools.Localization.GetText("MultiConverter.albl_steel");
            rbSteel.ToolTip = Tools.Localization.GetText("MultiConverter.albl_steel_tooltip");
            rbConcrete.Content = Tools.Localization.GetText("MultiConverter.albl_concrete");
            rbConcrete.ToolTip = Tools.Localization.GetText("MultiConverter.albl_concrete_tooltip");
            lblObjectMaxByFile.Content = Tools.Localization.GetText("MultiConverter.albl_objects_max_by_file");
            lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format");
            chkBolts.Content = Tools.Localization.GetText("MultiConverter.albl_Include_bolts");
            chkWelds.Content = Tools.Localization.GetText("MultiConverter.albl_Include_welds");
            chkRebars.Content = Tools.Localization.GetText("MultiConverter.albl_Include_rebars");
            lblFileName.Content = Tools.Localization.GetText("MultiConverter.albl_FileName");
            chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
            chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
            chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
            chkNumbering.Content = Tools.Localization.GetText("MultiConverter.albl_Include_Numbering");
            lblNameTB.Content = Tools.Localization.GetText("MultiConverter.albl_Directory");
            chkRemoveTempFiles.Content = Tools.Localization.GetText("MultiConverter.albl_Remove_temporary_files");
            chkNotOpen.Content = Tools.Localization.GetText("MultiConverter.albl_NotOpen");
            btConvert.Content = Tools.Localization.GetText("MultiConverter.albl_Convert");

            tiImport.Header = Tools.Localization.GetText("MultiConverter.albl_ImportTab");
            btnBrowseFile.Content = Tools.Localization.GetText("MultiConverter.albl_BrowseTab");
            btnImport.Content = Tools.Localization.GetText("MultiConverter.albl_ImportButton");
            lblScale.Content = Tools.Localization.GetText("MultiConverter.albl_Scale");
        }

        //for connect's method
        private void _event_Numbering_Done()
        {
            // Numbering events arrive off the UI thread, so both updates are posted to the
            // controls' dispatchers. This clears the status text and re-enables Convert.
            lblStatus.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => { lblStatus.Content = ""; }));
            btConvert.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => { btConvert.IsEnabled = true; }));
        }

        private void _event_Tekla_Structures_Exit()
        {
            // Shuts the whole application down on the UI thread when the host program exits.
            // Invoke blocks the event thread until this is done.
            Dispatcher.Invoke(new System.Action(() => System.Windows.Application.Current.Shutdown()));
        }

        //just for information
        private void NewWindowAsDialog(object sender, RoutedEventArgs e)
        {
            // Opens an empty modal window owned by this one. ShowDialog returns only after it is
            // closed.
            Window window1 = new Window();
            window1.Owner = this;
            window1.ShowDialog();
        }

        //just for information
        private void NormalNewWindow(object sender, RoutedEventArgs e)
        {
            // Same as above, but non-modal: Show returns at once and both windows stay usable.
            Window window1 = new Window();
            window1.Owner = this;
            window1.Show();
        }

        //close connection with tekla when window is closed
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Delete eventhandlers to prevent events flood when re-registering events
            //----------
            _events.UnRegister();
        }

        private void lblStatus_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the status label empty whatever text the XAML holds.
            lblStatus.Content = "";
        }

        //extentions' list
        private void cmbFormat_Loaded(object sender, RoutedEventArgs e)
        {
            // Format choices without a leading dot. Index 0 ("ifc") is selected at load, which
            // fires SelectionChanged and so builds the option layout for IFC.
            List<string> extensionsList = new List<string>
      {
        "ifc", "stp", "igs", "obj", "stl", "dgn", "skp", "dwg", "dxf"
      };
            ComboBox comboBox = sender as ComboBox;
            comboBox.ItemsSource = extensionsList;
            comboBox.SelectedIndex = 0;
        }

        //extention changed : let's update context
        private void cmbFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            chkOptionsVisibility(sender, e);
        }
        private void cmbExportSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Compares against the undotted format from the combo, e.g. "dwg". It picks the
            // settings file name that the settings list is filled from. dwg and dxf share one
            // name, and any other format falls back to the IFC settings file.
            switch (fileFormat)
            {
                case "ifc":
                    attributesFromFile = "IFCExportPlugin.MainDialog.xml";
                    break;
                case "skp":
                    attributesFromFile = "ExportSketchup.MainDialog.xml";
                    break;
                case "dwg":
                    attributesFromFile = "m440000004";
                    break;
                case "dxf":
                    attributesFromFile = "m440000004";
                    break;
                default:
                    attributesFromFile = "IFCExportPlugin.MainDialog.xml";
                    break;
            }
        }
        private void cmbExportSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Collects, from every standard property directory, the settings names stored under
            // attributesFromFile. The list holds names as the export component's
            // LoadAttributesFromFile expects them.
            List<string> propertyfiledirs = EnvironmentFiles.GetStandardPropertyFileDirectories();
            List<string> propertyfilesatdirs = EnvironmentFiles.GetMultiDirectoryFileList(propertyfiledirs, attributesFromFile);
            // When no settings file exists, a localized placeholder becomes the only entry and
            // Convert is disabled. chkOptionsVisibility enables the button again before each
            // refill, so a later format with settings recovers.
            if (propertyfilesatdirs.Count == 0)
            {
                propertyfilesatdirs.Add(Tools.Localization.GetText("MultiConverter.albl_no_settings_found"));
                btConvert.IsEnabled = false;
            }
            ComboBox comboBox = sender as ComboBox;
            comboBox.ItemsSource = propertyfilesatdirs;
            // The list is never empty here. "standard" is chosen when present, otherwise the first
            // entry, e.g. ["proj", "standard"] selects "standard" and ["proj"] selects "proj".
            if (propertyfilesatdirs.FindIndex(item => item == "standard") == -1) comboBox.SelectedItem = propertyfilesatdirs[0]; else comboBox.SelectedItem = "standard";
        }
        private void cmbExportSettings_STP_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // For STEP the combo lists view types instead of settings files. The order matters:
            // LaunchExportsPlugins sends SelectedIndex as ExportType, so the default "Steel
            // fabrication view" sends 2.
            List<string> stepViews = new List<string>
      {
        "Coordination view 2.0", "Surface geometry", "Steel fabrication view", "Coordination view 1.0"
      };
            comboBox.ItemsSource = stepViews;
            comboBox.SelectedItem = "Steel fabrication view";
        }

        //in timing... let's update context
        private void chkOptionsVisibility(object sender, RoutedEventArgs e)
        {
            // Stores the format without a dot, e.g. "stp". btConvert_Click later replaces it with
            // the dotted form that the export methods compare against.
            fileFormat = cmbFormat.SelectedItem.ToString();
            lblStatus.Content = "";
            // Each refresh clears the status and re-enables Convert. A later empty settings list
            // may disable it again.
            btConvert.IsEnabled = true;
            // default context
            chkBolts.Visibility = Visibility.Hidden;
            chkWelds.Visibility = Visibility.Hidden;
            chkRebars.Visibility = Visibility.Hidden;
            tbMaxSplit.Visibility = Visibility.Hidden;
            rbSteel.Visibility = Visibility.Hidden;
            rbConcrete.Visibility = Visibility.Hidden;
            lblObjectMaxByFile.Visibility = Visibility.Hidden;
            tbBrowseDirectory.Visibility = Visibility.Visible;
            btnBrowse.Visibility = Visibility.Visible;
            chkQuantity.Visibility = Visibility.Hidden;
            chkNamePart.Visibility = Visibility.Visible;
            chkNameProfil.Visibility = Visibility.Visible;
            chkNumbering.Visibility = Visibility.Hidden;
            chkQuantity.Content = "";
            chkNamePart.Content = "";
            chkNameProfil.Content = "";
            tbFileName.Visibility = Visibility.Hidden;
            cmbExportSettings.Visibility = Visibility.Hidden;
            // Only ifc, dgn, dwg and dxf show the settings combo by default. Individual cases
            // below may still change this, for example stp shows it for its view list.
            if (fileFormat != "ifc" && fileFormat != "dgn" && fileFormat != "dwg" && fileFormat != "dxf") cmbExportSettings.Visibility = Visibility.Hidden;
            else cmbExportSettings.Visibility = Visibility.Visible;
            switch (fileFormat)
            {
                case "ifc":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " IFC";
                    attributesFromFile = "IFCExportPlugin.MainDialog.xml";
                    cmbExportSettings.Visibility = Visibility.Visible;
                    // Same mode layout for every format: part and assembly modes show the quantity
                    // box; object mode labels the two boxes as name and profile; phase mode
                    // relabels them as phase name and phase number; the last branch (one file for
                    // selection) shows the chunk-size box and file-name box and hides both name
                    // boxes.
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        tbMaxSplit.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    // Refills the settings combo now that attributesFromFile names the IFC
                    // settings file.
                    cmbExportSettings_Loaded(cmbExportSettings, null);
                    break;
                case "dwg":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " DWG";
                    // dwg and dxf load settings from the same name, and both refill the combo at
                    // the end of their case.
                    attributesFromFile = "m440000004";
                    cmbExportSettings.Visibility = Visibility.Visible;
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        tbMaxSplit.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    cmbExportSettings_Loaded(cmbExportSettings, null);
                    break;
                case "dxf":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " DXF";
                    attributesFromFile = "m440000004";
                    cmbExportSettings.Visibility = Visibility.Visible;
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        tbMaxSplit.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    cmbExportSettings_Loaded(cmbExportSettings, null);
                    break;
                case "dgn":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " DGN";
                    // dgn names its own settings file but does not refill the combo here.
                    attributesFromFile = "m440000003";
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        tbMaxSplit.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    break;
                case "stp":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " STEP";
                    // STEP reuses the settings combo for its view list. Bolts, welds and rebars
                    // are offered in every mode except per part, and the numbering box appears
                    // only in object mode.
                    cmbExportSettings.Visibility = Visibility.Visible;
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                        chkNumbering.Visibility = Visibility.Visible;
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        tbMaxSplit.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    cmbExportSettings_STP_Loaded(cmbExportSettings, null);
                    break;
                // IGES, OBJ, STL and SKP follow the STEP layout without the settings combo. In
                // selection mode they also show the steel and concrete radio buttons.
                case "igs":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " IGES";
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        tbMaxSplit.Visibility = Visibility.Visible;
                        rbSteel.Visibility = Visibility.Visible;
                        rbConcrete.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    break;
                case "obj":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " OBJ";
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        tbMaxSplit.Visibility = Visibility.Visible;
                        rbSteel.Visibility = Visibility.Visible;
                        rbConcrete.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        rbConcrete.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    break;
                case "stl":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " STL";
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        tbMaxSplit.Visibility = Visibility.Visible;
                        rbSteel.Visibility = Visibility.Visible;
                        rbConcrete.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    break;
                case "skp":
                    lblFormat.Content = Tools.Localization.GetText("MultiConverter.albl_Format") + " SKP";
                    attributesFromFile = "ExportSketchup.MainDialog.xml";
                    if (rbPerPart.IsChecked == true)
                    {
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerAssembly.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkQuantity.Visibility = Visibility.Visible;
                        chkQuantity.Content = Tools.Localization.GetText("MultiConverter.albl_Include_quantity");
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePartPrincipale");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfilPrincipal");
                    }
                    else if (rbPerObject.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePart");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NameProfil");
                    }
                    else if (rbPerPhase.IsChecked == true)
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        chkNamePart.Content = Tools.Localization.GetText("MultiConverter.albl_NamePhase");
                        chkNameProfil.Content = Tools.Localization.GetText("MultiConverter.albl_NumberPhase");
                    }
                    else
                    {
                        chkBolts.Visibility = Visibility.Visible;
                        chkWelds.Visibility = Visibility.Visible;
                        chkRebars.Visibility = Visibility.Visible;
                        tbMaxSplit.Visibility = Visibility.Visible;
                        rbSteel.Visibility = Visibility.Visible;
                        rbConcrete.Visibility = Visibility.Visible;
                        lblObjectMaxByFile.Visibility = Visibility.Visible;
                        chkNamePart.Visibility = Visibility.Hidden;
                        chkNameProfil.Visibility = Visibility.Hidden;
                        tbFileName.Visibility = Visibility.Visible;
                    }
                    break;
                // Formats outside the list above clear the format label and hide the settings
                // combo.
                default:
                    lblFormat.Content = "";
                    cmbExportSettings.Visibility = Visibility.Hidden;
                    chkBolts.Visibility = Visibility.Visible;
                    break;
            }
        }


        //character limitation for maximum objects by file
        private void NumericValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text containing any character other than 0–9. For example "7" is
            // accepted, while "-" or "a" sets Handled and is dropped before it reaches the box.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        //after clicking convert
        private async void btConvert_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no model is connected.
            if (myModel.GetConnectionStatus())
            {
                planeHandler = myModel.GetWorkPlaneHandler();
                // Saves the model's current transformation plane in Tools.CurrentPlaneAppli before
                // any export work starts.
                Tools.CurrentPlaneAppli = planeHandler.GetCurrentTransformationPlane();
                // The same button starts a run when idle and cancels it while a run is ongoing.
                if (!ongoing)
                {
                    totalExportedFiles = 0;
                    progressBar.Value = 0;
                    ongoing = true;
                    lblStatus.Content = "";
                    btConvert.Content = Tools.Localization.GetText("MultiConverter.albl_Cancel");
                    // From here on fileFormat carries a leading dot, e.g. "stl" becomes ".stl",
                    // which every export method and existence check compares against.
                    fileFormat = "." + cmbFormat.SelectedItem.ToString();
                    // Form values are copied into static fields on the UI thread because the
                    // export task runs on a pool thread.
                    inputString = tbMaxSplit.Text;
                    directoryName = tbBrowseDirectory.Text;
                    selectionName = tbFileName.Text;
                    modelName = Addon.GetSafeString(myModel.GetProjectInfo().Name);
                    string xsdir = "";
                    TeklaStructuresSettings.GetAdvancedOption("XS_DIR", ref xsdir);
                    // XS_DIR is joined to the relative path with no separator in between, so the
                    // option value must end with a backslash for the path to resolve.
                    sketchupExeFilePath = xsdir + @"nt\bin\applications\Tekla\Model\ExportSketchUp.exe";

                    cancelTokenSource = new CancellationTokenSource();

                    // The completion text appears only if ongoing is still true afterwards.
                    // Declining the numbering warning clears ongoing and returns normally, so that
                    // path leaves the status empty.
                    try
                    {
                        // start
                        await ConversionProcess(cancelTokenSource.Token);
                        // end
                        if (ongoing) lblStatus.Content = Tools.Localization.GetText("MultiConverter.albl_Export_complete");
                    }
                    catch (OperationCanceledException)
                    {
                        // Reached when the task is cancelled before it starts, or when a mode loop
                        // throws after the cancel branch cleared ongoing and cancelled the token.
                        lblStatus.Content = Tools.Localization.GetText("MultiConverter.albl_Export_canceled");
                    }
                    finally
                    {
                        // Always restores the button caption, the idle flag, the token source and
                        // the progress bar, whether the run finished, was declined or was
                        // cancelled.
                        btConvert.Content = Tools.Localization.GetText("MultiConverter.albl_Convert");
                        ongoing = false;
                        cancelTokenSource = null;
                        progressBar.Value = 0;
                    }
                }
                else
                {
                    // Cancel path: the token is cancelled and ongoing cleared, so the next check
                    // inside a mode loop throws. Killing every converter process also ends a wait
                    // loop inside Convert.
                    lblStatus.Content = "";
                    cancelTokenSource.Cancel();
                    ongoing = false;
                    foreach (var process in Process.GetProcessesByName("IfcConvert"))
                    {
                        process.Kill();
                    }
                }
            }
        }

        //conversion batch launch
        private Task ConversionProcess(CancellationToken ct)
        {
            // Passing ct to Task.Run makes the task cancelled without running if the token is
            // already cancelled when it is scheduled.
            return Task.Run(() =>
            {
                ct.ThrowIfCancellationRequested();
                // A fresh failure list for every run, so the log reports only this run's errors.
                ErrorConversionFiles = new List<string>();

                if (directoryName != "")
                {
                    // Both paths point to the same folder, e.g. directory "C:\out" with ".stp"
                    // gives "C:\out\STP_files\".
                    shortPath = directoryName + @"\" + fileFormat.Remove(0, 1).ToUpper() + "_files\\";
                    outputFolder = directoryName + @"\" + fileFormat.Remove(0, 1).ToUpper() + "_files\\";
                }
                else
                {
                    // With no directory chosen, the component gets the relative ".\STP_files\"
                    // while file checks use the same folder under the model path, e.g. "<model
                    // path>\STP_files\".
                    shortPath = @".\" + fileFormat.Remove(0, 1).ToUpper() + "_files\\";
                    outputFolder = myModel.GetInfo().ModelPath + @"\" + fileFormat.Remove(0, 1).ToUpper() + "_files\\";
                }
                // The output folder and converter must exist before any mode exports into it.
                CopyResource(resourceName);
                // The log is written only when a mode actually ran. A declined numbering warning
                // returns false and skips cleanup and logging.
                if (CreationArrayLists(ct)) CleaningAndLog();
                Thread.Sleep(200);
            }, ct);
        }


        //copy the IFC exe file to files folder
        private void CopyResource(string resourceName)
        {
            // Creates the folder if needed and writes the embedded converter only when no copy is
            // already there, so an existing file is reused as is.
            if (!System.IO.Directory.Exists(outputFolder))
                System.IO.Directory.CreateDirectory(outputFolder);
            if (!System.IO.File.Exists(outputFolder + resourceName))
                System.IO.File.WriteAllBytes(outputFolder + resourceName, Multi_converter.Properties.Resources.IfcConvert);
        }

        //get model objects and starting 
        private bool CreationArrayLists(CancellationToken ct)
        {
            // Captures the user's selection once, before any mode changes it. MS is then used to
            // select each group in the model in turn.
            var myEnum = new US.ModelObjectSelector().GetSelectedObjects();
            var MS = new US.ModelObjectSelector();
            string question = Tools.Localization.GetText("MultiConverter.albl_Numbering_is_not_uptodate") + ".\n" + Tools.Localization.GetText("MultiConverter.albl_Continue");
            string Title = Tools.Localization.GetText("MultiConverter.albl_Warning");
            // Radio buttons are read through Invoke because this runs on the export task. Part and
            // assembly modes also check that numbering is up to date, since their grouping relies
            // on marks.
            if (this.Dispatcher.Invoke(() => rbPerPart.IsChecked == true))
            {
                //Let's do one file by part
                if (Operation.IsNumberingUpToDateAll())
                {
                    ExportByPart(myEnum, MS, ct);
                }
                else
                {
                    // Asks from the export task whether to continue with outdated marks. Yes
                    // exports anyway. No clears ongoing and returns false so no log is written.
                    if (MessageBox.Show(question, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        ExportByPart(myEnum, MS, ct);
                    }
                    else
                    {
                        ongoing = false;
                        return false;
                    }
                }
            }
            else if (this.Dispatcher.Invoke(() => rbPerAssembly.IsChecked == true))
            {
                //Let's do one file by assembly
                if (Operation.IsNumberingUpToDateAll())
                {
                    ExportByAssembly(myEnum, MS, ct);
                }
                else
                {
                    if (MessageBox.Show(question, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        ExportByAssembly(myEnum, MS, ct);
                    }
                    else
                    {
                        ongoing = false;
                        return false;
                    }
                }
            }
            else if (this.Dispatcher.Invoke(() => rbPerObject.IsChecked == true))
            {
                //Let's do one file by selected object
                ExportByObject(myEnum, MS, ct);
            }
            else if (this.Dispatcher.Invoke(() => rbPerPhase.IsChecked == true))
            {
                // Getting all existing phases
                ExportByPhase(myEnum, MS, ct);
            }
            else if (this.Dispatcher.Invoke(() => rbForAll.IsChecked == true))
            {
                // One file per chunk of objects. The model is passed along, unlike the other
                // modes.
                ExportForSelection(myModel, myEnum, MS, ct);
            }
            // True also when no radio button is checked, in which case only cleanup and the log
            // run.
            return true;
        }


        /// <summary>
        /// Groups the selected parts by part mark and keeps the first part of each mark with a
        /// count. For example three selected parts marked "B1" give one entry with qty 3, and so
        /// one file. Objects that are not parts are skipped.
        /// </summary>
        private void ExportByPart(ModelObjectEnumerator myEnum, US.ModelObjectSelector MS, CancellationToken ct)
        {
            Dictionary<string, myPart> partsDictionary = new Dictionary<string, myPart>();
            myPart myObject;
            while (myEnum.MoveNext())
            {
                if (myEnum.Current is Tekla.Structures.Model.Part)
                {
                    Part p = myEnum.Current as Tekla.Structures.Model.Part;
                    // The sanitized mark is the dictionary key, so parts whose marks sanitize to
                    // the same text are counted together.
                    var partMarkObject = Addon.GetSafeString(p.GetPartMark());
                    if (partsDictionary.TryGetValue(partMarkObject, out myObject))
                    {
                        myObject.qty++;
                    }
                    else
                    {
                        myObject = new myPart { mark = partMarkObject, currentPart = p, qty = 1 };
                        partsDictionary.Add(myObject.mark, myObject);
                    }
                }
            }
            // One progress step per distinct mark.
            this.Dispatcher.Invoke(() => progressBar.Maximum = partsDictionary.Count());
            Boolean existingFileWarning = false;
            // Builds each name the same way LaunchPartExport does, without the time stamp, and
            // stops at the first one already on disk. For example mark "B1", qty 3, name "BEAM",
            // profile "HEA200" with all boxes checked gives "B1_3_BEAM_HEA200" before
            // Tools.TransformName.
            foreach (myPart marks in partsDictionary.Values)
            {
                string file = marks.mark;
                if (this.Dispatcher.Invoke(() => chkQuantity.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += marks.qty.ToString();
                }
                if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += marks.currentPart.Name;
                }
                if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += marks.currentPart.Profile.ProfileString;
                }
                file = Tools.TransformName(file);
                if (File.Exists(outputFolder + @"\" + file + fileFormat))
                {
                    existingFileWarning = true;
                    break;
                }
            }
            Boolean timeCodeOnFile = false;
            // One question covers the whole run: Yes overwrites existing files, while No appends a
            // yyyyMMddHHmmss stamp to every name, e.g. "B1_3_20240101120000".
            if (existingFileWarning)
            {
                if (System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_OverwriteExistingFiles"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    timeCodeOnFile = true;
                }
            }
            foreach (myPart marks in partsDictionary.Values)
            {
                // Progress advances before each export. Send priority makes the increment run
                // ahead of other queued UI work.
                progressBar.Dispatcher.Invoke(DispatcherPriority.Send, (ThreadStart)(() => { progressBar.Value += 1; }));
                // Throws only after the cancel branch has cleared ongoing. The token was cancelled
                // at the same moment, so the throw is an OperationCanceledException.
                if (!ongoing) ct.ThrowIfCancellationRequested();
                LaunchPartExport(MS, marks, timeCodeOnFile);
            }
        }
        /// <summary>
        /// Writes the final name into the shared fileName in the same order as the pre-pass, then
        /// selects only the representative part before exporting it.
        /// </summary>
        private void LaunchPartExport(US.ModelObjectSelector MS, myPart marks, Boolean timeCodeOnFile)
        {
            ArrayList myArrayList = new ArrayList();
            myArrayList.Add(marks.currentPart);
            fileName = marks.mark;
            if (this.Dispatcher.Invoke(() => chkQuantity.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += marks.qty.ToString();
            }
            if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += marks.currentPart.Name;
            }
            if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += marks.currentPart.Profile.ProfileString;
            }
            if (timeCodeOnFile)
            {
                fileName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            MS.Select(myArrayList, false);
            // Each export call sets the STL flag so that Convert knows whether to produce an .obj
            // followed by an .stl.
            if (fileFormat == ".stl") STLFileFormat = true;
            else STLFileFormat = false;
            // The stamp is already part of fileName here, and LaunchIFCExport builds names only in
            // object mode, so false is passed.
            LaunchIFCExport(myArrayList, false);
        }

        /// <summary>
        /// Groups assemblies by assembly mark. A selected part stands for its assembly, and the
        /// GUID list counts each physical assembly once. For example, selecting assembly A and two
        /// of its parts adds 1 to A's mark, not 3.
        /// </summary>
        private void ExportByAssembly(ModelObjectEnumerator myEnum, US.ModelObjectSelector MS, CancellationToken ct)
        {
            Dictionary<string, myAssembly> assembliesMarkDictionary = new Dictionary<string, myAssembly>();
            myAssembly myObject;
            List<Guid> checkedAssemblies = new List<Guid>();
            while (myEnum.MoveNext())
            {
                if (myEnum.Current is Tekla.Structures.Model.Assembly || myEnum.Current is Part)
                {
                    Tekla.Structures.Model.Assembly ass = myEnum.Current as Tekla.Structures.Model.Assembly;
                    if (myEnum.Current is Part) ass = ((Part)myEnum.Current).GetAssembly();
                    string assemblyMarkObject = "";
                    // The mark comes from the ASSEMBLY_POS report property and is sanitized before
                    // it is used as the key.
                    ass.GetReportProperty("ASSEMBLY_POS", ref assemblyMarkObject);
                    assemblyMarkObject = Addon.GetSafeString(assemblyMarkObject);
                    Guid currentGUID = ass.Identifier.GUID;
                    if (!checkedAssemblies.Contains(currentGUID))
                    {
                        if (assembliesMarkDictionary.TryGetValue(assemblyMarkObject, out myObject))
                        {
                            myObject.qty++;
                        }
                        else
                        {
                            myObject = new myAssembly { mark = assemblyMarkObject, currentAssembly = ass, qty = 1, GUID = currentGUID };
                            assembliesMarkDictionary.Add(myObject.mark, myObject);
                        }
                        checkedAssemblies.Add(currentGUID);
                    }
                }
            }
            this.Dispatcher.Invoke(() => progressBar.Maximum = assembliesMarkDictionary.Count());
            Boolean existingFileWarning = false;
            foreach (myAssembly marks in assembliesMarkDictionary.Values)
            {
                string file = marks.mark;
                if (this.Dispatcher.Invoke(() => chkQuantity.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += marks.qty.ToString();
                }
                // Name and profile are taken from the assembly's main part, cast to Part.
                ModelObject main = marks.currentAssembly.GetMainPart();
                if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += ((Part)main).Name;
                }
                if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += ((Part)main).Profile.ProfileString;
                }
                file = Tools.TransformName(file);
                if (File.Exists(outputFolder + @"\" + file + fileFormat))
                {
                    existingFileWarning = true;
                    break;
                }
            }
            Boolean timeCodeOnFile = false;
            if (existingFileWarning)
            {
                if (System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_OverwriteExistingFiles"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    timeCodeOnFile = true;
                }
            }
            foreach (myAssembly marks in assembliesMarkDictionary.Values)
            {
                progressBar.Dispatcher.Invoke(DispatcherPriority.Send, (ThreadStart)(() => { progressBar.Value += 1; }));
                if (!ongoing) ct.ThrowIfCancellationRequested();
                LaunchAssemblyExport(MS, marks, timeCodeOnFile);
            }
        }
        /// <summary>
        /// Same naming as the pre-pass above: mark, quantity, main part name and profile, then the
        /// optional stamp, before selecting and exporting the stored assembly.
        /// </summary>
        private void LaunchAssemblyExport(US.ModelObjectSelector MS, myAssembly marks, Boolean timeCodeOnFile)
        {
            ArrayList myArrayList = new ArrayList();
            myArrayList.Add(marks.currentAssembly);
            fileName = marks.mark;
            if (this.Dispatcher.Invoke(() => chkQuantity.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += marks.qty.ToString();
            }
            ModelObject main = marks.currentAssembly.GetMainPart();
            if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += ((Part)main).Name;
            }
            if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
            {
                if (fileName != string.Empty) fileName += "_";
                fileName += ((Part)main).Profile.ProfileString;
            }
            if (timeCodeOnFile)
            {
                fileName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            MS.Select(myArrayList, false);
            if (fileFormat == ".stl") STLFileFormat = true;
            else STLFileFormat = false;
            LaunchIFCExport(myArrayList, false);
        }

        /// <summary>
        /// One file per selected part, bolt group, reinforcement or weld. Bolt groups and welds are
        /// both kept when either the bolt box or the weld box is checked and visible; otherwise
        /// both kinds are dropped.
        /// </summary>
        private void ExportByObject(ModelObjectEnumerator myEnum, US.ModelObjectSelector MS, CancellationToken ct)
        {
            List<ModelObject> listModelObject = new List<ModelObject>();
            foreach (ModelObject p in GetObjectsByType<Tekla.Structures.Model.Part, Tekla.Structures.Model.BoltGroup, Tekla.Structures.Model.Reinforcement, Tekla.Structures.Model.BaseWeld>(myEnum, true))
            {
                if (p is BoltGroup || p is BaseWeld)
                {
                    if (this.Dispatcher.Invoke(() => (chkBolts.IsChecked == true && chkBolts.IsVisible == true) || (chkWelds.IsChecked == true && chkWelds.IsVisible == true))) listModelObject.Add(p);
                }
                else listModelObject.Add(p);
            }
            this.Dispatcher.Invoke(() => progressBar.Maximum = listModelObject.Count());
            Boolean existingFileWarning = false;
            foreach (ModelObject p in listModelObject)
            {
                // Names start with the object ID. Name, profile and part mark are added only for
                // parts, e.g. "12345_BEAM_HEA200_B1", while a bolt group stays "12346".
                string file = p.Identifier.ID.ToString();
                if (p is Part && this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += ((Part)p).Name;
                }
                if (p is Part && this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += ((Part)p).Profile.ProfileString;
                }
                if (p is Part && this.Dispatcher.Invoke(() => chkNumbering.IsChecked == true))
                {
                    if (file != string.Empty) file += "_";
                    file += Addon.GetSafeString(((Part)p).GetPartMark());
                }
                file = Tools.TransformName(file);
                if (File.Exists(outputFolder + @"\" + file + fileFormat))
                {
                    existingFileWarning = true;
                    break;
                }
            }
            Boolean timeCodeOnFile = false;
            if (existingFileWarning)
            {
                if (System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_OverwriteExistingFiles"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    timeCodeOnFile = true;
                }
            }
            foreach (ModelObject p in listModelObject)
            {
                progressBar.Dispatcher.Invoke(DispatcherPriority.Send, (ThreadStart)(() => { progressBar.Value += 1; }));
                if (!ongoing) ct.ThrowIfCancellationRequested();
                // Each object is selected and exported alone. The stamp flag is passed on because
                // object-mode names are built inside LaunchIFCExport.
                ArrayList myArrayList = new ArrayList();
                myArrayList.Add(p);
                MS.Select(myArrayList, false);
                if (fileFormat == ".stl") STLFileFormat = true;
                else STLFileFormat = false;
                LaunchIFCExport(myArrayList, timeCodeOnFile);
            }
        }

        /// <summary>
        /// Exports one file per phase of the model, built from the objects in that phase rather
        /// than from the selection. A separate Model instance is used to read the phase list and
        /// run the filters.
        /// </summary>
        private void ExportByPhase(ModelObjectEnumerator myEnum, US.ModelObjectSelector MS, CancellationToken ct)
        {
            Model myModel = new Model();
            PhaseCollection PhaseCollection = myModel.GetPhases();
            if (myModel.GetConnectionStatus())
            {
                Boolean existingFileWarning = false;
                // Existence pre-pass. The name depends only on the phase and the model name, so
                // every object of a phase produces the same name.
                foreach (Phase p in PhaseCollection)
                {
                    if (p != null)
                    {
                        BinaryFilterExpressionCollection BinaryFilterExpressionCollection = FilterByPhase(p);
                        ModelObjectEnumerator ObjectList = myModel.GetModelObjectSelector().GetObjectsByFilter(BinaryFilterExpressionCollection);
                        ArrayList ArrayList = new ArrayList();
                        while (ObjectList.MoveNext())
                        {
                            ArrayList.Add(ObjectList.Current);
                        }
                        foreach (ModelObject o in ArrayList)
                        {
                            // Naming rule: with no model name, the phase name alone; otherwise the
                            // model name, followed by the phase name if the first box is checked.
                            // The phase number is added if the second box is checked. For example
                            // model "PRJ", phase "Erection", number 3 with both boxes checked
                            // gives "PRJ_Erection_3".
                            string file = modelName;
                            if (file == string.Empty)
                            {
                                file = Addon.GetSafeString(p.PhaseName);
                            }
                            else
                            {
                                if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                                {
                                    if (file != string.Empty) file += "_";
                                    file += Addon.GetSafeString(p.PhaseName);
                                }
                            }
                            if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                            {
                                if (file != string.Empty) file += "_";
                                file += p.PhaseNumber.ToString();
                            }
                            file = Tools.TransformName(file);
                            if (File.Exists(outputFolder + @"\" + file + fileFormat))
                            {
                                existingFileWarning = true;
                                break;
                            }
                        }
                    }
                }
                Boolean timeCodeOnFile = false;
                if (existingFileWarning)
                {
                    if (System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_OverwriteExistingFiles"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        timeCodeOnFile = true;
                    }
                }
                foreach (Phase p in PhaseCollection)
                {
                    // Cancellation is checked once per phase, before its objects are selected.
                    if (!ongoing) ct.ThrowIfCancellationRequested();
                    if (p != null)
                    {
                        BinaryFilterExpressionCollection BinaryFilterExpressionCollection = FilterByPhase(p);
                        ModelObjectEnumerator ObjectList = myModel.GetModelObjectSelector().GetObjectsByFilter(BinaryFilterExpressionCollection);
                        ArrayList ArrayList = new ArrayList();
                        while (ObjectList.MoveNext())
                        {
                            ArrayList.Add(ObjectList.Current);
                        }
                        // Replaces the model selection with the phase's objects before the export
                        // component runs.
                        MS.Select(ArrayList, false);
                        // Progress counts phases, so the maximum is the number of phases in the
                        // collection.
                        this.Dispatcher.Invoke(() => progressBar.Maximum = PhaseCollection.Count);
                        progressBar.Dispatcher.Invoke(DispatcherPriority.Send, (ThreadStart)(() => { progressBar.Value += 1; }));
                        // An error in one phase adds its name to the failure list, and the next
                        // phase runs.
                        try
                        {
                            fileName = modelName;
                            if (fileName == string.Empty)
                            {
                                fileName = Addon.GetSafeString(p.PhaseName);
                            }
                            else
                            {
                                if (this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                                {
                                    if (fileName != string.Empty) fileName += "_";
                                    fileName += Addon.GetSafeString(p.PhaseName);
                                }
                            }
                            if (this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                            {
                                if (fileName != string.Empty) fileName += "_";
                                fileName += p.PhaseNumber.ToString();
                            }
                            if (timeCodeOnFile)
                            {
                                fileName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                            }
                            // STL always goes through Convert. Other formats are converted only
                            // when the export does not write them directly, which excludes ifc,
                            // dgn, dwg, dxf and skp.
                            if (fileFormat == ".stl")
                            {
                                STLFileFormat = true;
                                if (LaunchExportsPlugins(null)) Convert();
                            }
                            else
                            {
                                STLFileFormat = false;
                                if (LaunchExportsPlugins(null))
                                    if (fileFormat != ".ifc" && fileFormat != ".dgn" && fileFormat != ".dwg" && fileFormat != ".dxf" && fileFormat != ".skp") Convert();
                            }
                        }
                        catch { ErrorConversionFiles.Add(fileName); }
                    }
                }
            }
        }

        /// <summary>
        /// Builds "Phase == n AND (type is bolt OR weld OR part OR rebar)". Bolt and weld terms are
        /// included only when their boxes are checked. For example phase 3 with only welds checked
        /// gives Phase==3 AND (WELD OR PART OR REBAR).
        /// </summary>
        private BinaryFilterExpressionCollection FilterByPhase(Phase p)
        {
            NumericConstantFilterExpression PhaseID = new NumericConstantFilterExpression(p.PhaseNumber);
            NumericConstantFilterExpression partType = new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.PART);
            NumericConstantFilterExpression boltType = new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.BOLT);
            NumericConstantFilterExpression rebarType = new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.REBAR);
            NumericConstantFilterExpression weldType = new NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum.WELD);

            BinaryFilterExpression phaseFilter = new BinaryFilterExpression(new Tekla.Structures.Filtering.Categories.ObjectFilterExpressions.Phase(), NumericOperatorType.IS_EQUAL, PhaseID);
            BinaryFilterExpression partFilter = new BinaryFilterExpression(new Tekla.Structures.Filtering.Categories.ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, partType);
            BinaryFilterExpression boltFilter = new BinaryFilterExpression(new Tekla.Structures.Filtering.Categories.ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, boltType);
            BinaryFilterExpression rebarFilter = new BinaryFilterExpression(new Tekla.Structures.Filtering.Categories.ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, rebarType);
            BinaryFilterExpression weldFilter = new BinaryFilterExpression(new Tekla.Structures.Filtering.Categories.ObjectFilterExpressions.Type(), NumericOperatorType.IS_EQUAL, weldType);

            BinaryFilterExpressionCollection genCol = new BinaryFilterExpressionCollection();

            if (this.Dispatcher.Invoke(() => chkBolts.IsChecked == true))
                genCol.Add(new BinaryFilterExpressionItem(boltFilter, BinaryFilterOperatorType.BOOLEAN_OR));
            if (this.Dispatcher.Invoke(() => chkWelds.IsChecked == true))
                genCol.Add(new BinaryFilterExpressionItem(weldFilter, BinaryFilterOperatorType.BOOLEAN_OR));

            genCol.Add(new BinaryFilterExpressionItem(partFilter, BinaryFilterOperatorType.BOOLEAN_OR));
            // The last term of the inner group takes no operator, because nothing follows it.
            genCol.Add(new BinaryFilterExpressionItem(rebarFilter));


            BinaryFilterExpressionCollection lastCol = new BinaryFilterExpressionCollection();
            // The phase test is joined with AND to the nested type group, so every type term
            // applies within that phase only.
            lastCol.Add(new BinaryFilterExpressionItem(phaseFilter, BinaryFilterOperatorType.BOOLEAN_AND));
            lastCol.Add(new BinaryFilterExpressionItem(genCol));

            return lastCol;
        }

        //the group of objects
        private void ExportForSelection(Model myModel, ModelObjectEnumerator myEnum, US.ModelObjectSelector MS, CancellationToken ct)
        {
            // Collects parts, reinforcement, and (under the same checkbox rule as object mode)
            // bolt groups and welds for chunked export.
            List<ModelObject> orderByXCoordinatesList = new List<ModelObject>();
            foreach (ModelObject p in GetObjectsByType<Tekla.Structures.Model.Part, Tekla.Structures.Model.BoltGroup, Tekla.Structures.Model.Reinforcement, Tekla.Structures.Model.BaseWeld>(myEnum, true))
            {
                if (p is BoltGroup || p is BaseWeld)
                {
                    if (this.Dispatcher.Invoke(() => (chkBolts.IsChecked == true && chkBolts.IsVisible == true) || (chkWelds.IsChecked == true && chkWelds.IsVisible == true))) orderByXCoordinatesList.Add(p);
                }
                else orderByXCoordinatesList.Add(p);
            }
            // Sorts by origin X, then Y, then Z, so each chunk holds objects that are consecutive
            // in that order.
            orderByXCoordinatesList = orderByXCoordinatesList.OrderBy(p => p.GetCoordinateSystem().Origin.X).ThenBy(p => p.GetCoordinateSystem().Origin.Y).ThenBy(p => p.GetCoordinateSystem().Origin.Z).ToList();
            // Empty, non-numeric, zero or out-of-range text in the chunk box falls back to 500
            // objects per file.
            bool result = int.TryParse(inputString, out int number); if (!result || number < 1) number = 500;

            // For example 1234 objects with 500 per file give chunks of 500, 500 and 234, so three
            // files.
            List<List<ModelObject>> listOfLists = Split(orderByXCoordinatesList, number);

            int fileNameNumber = 1;

            this.Dispatcher.Invoke(() => progressBar.Maximum = listOfLists.Count());

            Boolean existingFileWarning = false;
            int fileNumber = 1;
            foreach (List<ModelObject> myList in listOfLists)
            {
                foreach (ModelObject p in myList)
                {
                    // Names are "<selection name>_<model name>_<n>", or "<model name>_<n>" with no
                    // selection name, e.g. "Frame_PRJ_2". The name does not depend on the object,
                    // so every object of a chunk checks the same file.
                    string file = "";
                    if (selectionName != string.Empty)
                    {
                        file += selectionName;
                    }
                    if (file != string.Empty) file += "_";
                    file += modelName + "_" + fileNumber;
                    file = Tools.TransformName(file);
                    if (File.Exists(outputFolder + @"\" + file + fileFormat))
                    {
                        existingFileWarning = true;
                        break;
                    }
                }
                fileNumber++;
            }
            Boolean timeCodeOnFile = false;
            if (existingFileWarning)
            {
                if (System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_OverwriteExistingFiles"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    timeCodeOnFile = true;
                }
            }
            foreach (List<ModelObject> myList in listOfLists)
            {
                progressBar.Dispatcher.Invoke(DispatcherPriority.Send, (ThreadStart)(() => { progressBar.Value += 1; }));
                if (!ongoing) ct.ThrowIfCancellationRequested();
                // The whole chunk is selected at once. LaunchExportsPlugins gets null, so the
                // steel/concrete choice comes from the radio buttons only.
                ArrayList myArrayList = new ArrayList(myList);
                MS.Select(myArrayList, false);
                try
                {
                    fileName = "";
                    if (selectionName != string.Empty)
                    {
                        fileName += selectionName;
                    }
                    if (fileName != string.Empty) fileName += "_";
                    fileName += modelName + "_" + fileNameNumber;
                    if (timeCodeOnFile)
                    {
                        fileName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    }
                    if (fileFormat == ".stl")
                    {
                        STLFileFormat = true;
                        if (LaunchExportsPlugins(null)) Convert();
                    }
                    else
                    {
                        STLFileFormat = false;
                        if (LaunchExportsPlugins(null))
                            if (fileFormat != ".ifc" && fileFormat != ".dgn" && fileFormat != ".dwg" && fileFormat != ".dxf" && fileFormat != ".skp") Convert();
                    }
                    fileNameNumber += 1;
                }
                catch { ErrorConversionFiles.Add(fileName); }
            }
        }

        /// <summary>
        /// Lazily yields only parts, bolt groups, reinforcement and welds from the enumerator,
        /// advancing it as the caller iterates. All four type tests are evaluated for each object
        /// because of the non-short-circuit |.
        /// </summary>
        public IEnumerable<ModelObject> GetObjectsByType<T, U, V, W>(ModelObjectEnumerator ObjectList, Boolean selectObjects) where T : Part where U : BoltGroup where V : Reinforcement where W : BaseWeld
        {
            while (ObjectList.MoveNext())
            {
                ModelObject modelObject = ObjectList.Current;
                if (modelObject is Part | modelObject is BoltGroup | modelObject is Reinforcement | modelObject is BaseWeld)
                {
                    yield return modelObject;
                }
            }
        }

        //split the list to get groups of "x" objects
        public static List<List<T>> Split<T>(List<T> source, Int32 count)
        {
            // Groups items by index / count, keeping source order. For example 7 items with count
            // 3 give keys 0,0,0,1,1,1,2, so the lists are [3, 3, 1] items long. count must be at
            // least 1, which ExportForSelection ensures.
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / count)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }

        //get ifc file from a group of objects
        private void LaunchIFCExport(ArrayList myArrayList, Boolean timeCodeOnFile)
        {
            // Callers pass a single object. In object mode the name is rebuilt here from the
            // object, while other modes rely on the fileName set by the caller. An error skips the
            // object and logs its name as not exported.
            foreach (ModelObject modelObj in myArrayList)
            {
                // Callers pass a single object. In object mode the name is rebuilt here from the
                // object, while other modes rely on the fileName set by the caller. An error skips
                // the object and logs its name as not exported.
                try
                {
                    if (this.Dispatcher.Invoke(() => rbPerObject.IsChecked == true))
                    {
                        fileName = modelObj.Identifier.ID.ToString();
                        if (modelObj is Part && this.Dispatcher.Invoke(() => chkNamePart.IsChecked == true))
                        {
                            if (fileName != string.Empty) fileName += "_";
                            fileName += ((Part)modelObj).Name;
                        }
                        if (modelObj is Part && this.Dispatcher.Invoke(() => chkNameProfil.IsChecked == true))
                        {
                            if (fileName != string.Empty) fileName += "_";
                            fileName += ((Part)modelObj).Profile.ProfileString;
                        }
                        if (modelObj is Part && this.Dispatcher.Invoke(() => chkNumbering.IsChecked == true))
                        {
                            if (fileName != string.Empty) fileName += "_";
                            fileName += Addon.GetSafeString(((Part)modelObj).GetPartMark());
                        }
                        if (timeCodeOnFile) fileName += "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    }
                    // Convert runs only for formats the export does not write directly. For skp,
                    // LaunchExportsPlugins returns false, so no conversion follows.
                    if (LaunchExportsPlugins(modelObj))
                        if (fileFormat != ".ifc" && fileFormat != ".dgn" && fileFormat != ".dwg" && fileFormat != ".dxf") Convert();
                }
                catch { ErrorConversionFiles.Add(fileName); }
            }
        }



        /// <summary>
        /// Builds a component named "ExportIFC" with one input point at the origin, sets its
        /// attributes per format, and runs it with Insert. It returns true when Insert succeeds for
        /// a non-skp format, and also checks on disk for the formats written directly.
        /// </summary>
        private bool LaunchExportsPlugins(ModelObject myObject)
        {
            ComponentInput componentInput = new ComponentInput();
            componentInput.AddOneInputPosition(new Tekla.Structures.Geometry3d.Point(0, 0, 0));
            Component ifcComponent = new Component(componentInput);
            ifcComponent.Name = "ExportIFC";
            ifcComponent.Number = -100000;
            // IFC and IGES both use the IFC export with the settings file chosen in the combo.
            // Assemblies is set to 0 in part and object modes.
            if (fileFormat == ".ifc" || fileFormat == ".igs")
            {
                ifcComponent.LoadAttributesFromFile(this.Dispatcher.Invoke(() => cmbExportSettings.Text));
                ifcComponent.SetAttribute("OutputFile", shortPath + fileName);
                if (this.Dispatcher.Invoke(() => (rbPerPart.IsChecked == true || rbPerObject.IsChecked == true)))
                {
                    ifcComponent.SetAttribute("Assemblies", 0);
                }
            }
            else if (fileFormat == ".dgn")
            {
                // DGN renames the component and sets its own number, output attribute and
                // included-objects flag instead of loading a settings file.
                ifcComponent.Name = "Tekla Structures DGN Export";
                ifcComponent.Number = 440000003;
                ifcComponent.SetAttribute("filename", shortPath + fileName);
                ifcComponent.SetAttribute("includedobjects", 1);
            }
            else if (fileFormat == ".skp")
            {
                // SKP runs a separate executable in the output folder, waits for it to exit, and
                // takes positional arguments. The bolt box sets chkVisWL and the weld box sets
                // chkVisAssy, each "1" or "0".
                string chkVisWL = "0";
                string chkVisAssy = "0";
                if (this.Dispatcher.Invoke(() => chkBolts.IsChecked == true)) chkVisWL = "1";
                if (this.Dispatcher.Invoke(() => chkWelds.IsChecked == true)) chkVisAssy = "1";
                Process myProcess = new Process();
                // Spaces and double quotes become underscores before the name goes on the command
                // line, e.g. A 1"x becomes A_1_x.
                fileName = fileName.Replace(" ", "_").Replace("\"", "_");
                myProcess.StartInfo.Arguments =
                        string.Format("{0}.skp 1 1 1 1 1 {1} 1 {2} 1", fileName, chkVisWL, chkVisAssy);
                myProcess.StartInfo.WorkingDirectory = outputFolder;
                myProcess.StartInfo.FileName = sketchupExeFilePath;
                // A start failure is ignored here. The skp file check at the end of this method
                // then records the name as failed.
                try
                {
                    myProcess.Start();
                    myProcess.WaitForExit();
                    myProcess.Close();
                }
                catch { }
            }
            else if (fileFormat == ".dwg")
            {
                // DWG and DXF use the same component and settings, and differ only in outtype: 0
                // for DWG, 1 for DXF.
                ifcComponent.Name = "Tekla Structures DWG Export";
                ifcComponent.Number = 440000004;
                ifcComponent.LoadAttributesFromFile(this.Dispatcher.Invoke(() => cmbExportSettings.Text));
                ifcComponent.SetAttribute("outfile", shortPath + fileName);
                ifcComponent.SetAttribute("includedobjects", 1);
                ifcComponent.SetAttribute("outtype", 0);
            }
            else if (fileFormat == ".dxf")
            {
                ifcComponent.Name = "Tekla Structures DXF Export";
                ifcComponent.Number = 440000004;
                ifcComponent.LoadAttributesFromFile(this.Dispatcher.Invoke(() => cmbExportSettings.Text));
                ifcComponent.SetAttribute("outfile", shortPath + fileName);
                ifcComponent.SetAttribute("includedobjects", 1);
                ifcComponent.SetAttribute("outtype", 1);
            }
            else
            {
                // STEP, OBJ and STL all export an intermediate IFC with explicit settings. Bolts,
                // rebars and welds follow their checkboxes, and the other options are fixed.
                ifcComponent.SetAttribute("BaseQuantities", 1);
                ifcComponent.SetAttribute("GridExport", 0);
                ifcComponent.SetAttribute("Assemblies", 0);
                if (this.Dispatcher.Invoke(() => chkBolts.IsChecked == true)) ifcComponent.SetAttribute("Bolts", 1); else ifcComponent.SetAttribute("Bolts", 0);
                if (this.Dispatcher.Invoke(() => chkRebars.IsChecked == true)) ifcComponent.SetAttribute("ReinforcingBars", 1); else ifcComponent.SetAttribute("ReinforcingBars", 0);
                ifcComponent.SetAttribute("PourObjects", 0);
                if (this.Dispatcher.Invoke(() => chkWelds.IsChecked == true)) ifcComponent.SetAttribute("Welds", 1); else ifcComponent.SetAttribute("Welds", 0);
                ifcComponent.SetAttribute("LayersNameAsPart", 1);
                ifcComponent.SetAttribute("SurfaceTreatments", 0);
                ifcComponent.SetAttribute("ExcludeSnglPrtAsmb", 0);
                ifcComponent.SetAttribute("LocsFromOrganizer", 0);
                ifcComponent.SetAttribute("PLprofileToPlate", 0);
                ifcComponent.SetAttribute("ViewColors", 1);
                ifcComponent.SetAttribute("SectionedSpine", 0);
                ifcComponent.SetAttribute("PSetContent", 0);
                ifcComponent.SetAttribute("CreateAll", 0);
                ifcComponent.SetAttribute("AdditionalPSets", "");
                ifcComponent.SetAttribute("OutputFile", shortPath + fileName);
                ifcComponent.SetAttribute("Format", 0);

                // Set to true for in-situ and precast assemblies. In part and object modes
                // myObject is never an Assembly, so it stays false there.
                bool isConcreteAssembly = false;
                // isConcreteAssembly becomes true for in-situ and precast assemblies. In part and
                // object modes myObject is never an Assembly, so it stays false there.
                if (myObject is Assembly)
                {
                    Assembly ass = myObject as Assembly;
                    if (ass.GetAssemblyType() == Assembly.AssemblyTypeEnum.IN_SITU_ASSEMBLY || ass.GetAssemblyType() == Assembly.AssemblyTypeEnum.PRECAST_ASSEMBLY) isConcreteAssembly = true;
                }
                // ExportType 0 is used when a part, assembly or object export holds reinforcement
                // or a concrete assembly, or when concrete is chosen in selection mode. Otherwise
                // STEP sends its view index and the rest send 2. For example STEP in selection
                // mode with the default view sends 2, and a precast assembly in assembly mode
                // sends 0.
                if (((this.Dispatcher.Invoke(() => rbPerObject.IsChecked == true) || this.Dispatcher.Invoke(() => rbPerAssembly.IsChecked == true) || this.Dispatcher.Invoke(() => rbPerPart.IsChecked == true)) && (myObject is Reinforcement || isConcreteAssembly)) || (this.Dispatcher.Invoke(() => rbConcrete.IsChecked == true) && this.Dispatcher.Invoke(() => rbForAll.IsChecked == true)))
                {
                    ifcComponent.SetAttribute("ExportType", 0);
                }
                else if (fileFormat == ".stp")
                {
                    ifcComponent.SetAttribute("ExportType", this.Dispatcher.Invoke(() => cmbExportSettings.SelectedIndex));
                }
                else
                {
                    ifcComponent.SetAttribute("ExportType", 2);
                }
            }
            // The transformed name stays in fileName, and the existence checks, Convert and the
            // error list use it.
            fileName = Tools.TransformName(fileName);
            // Insert is called for every format, SKP included. SKP still ends in the else branch
            // because of the format test.
            if (ifcComponent.Insert() && fileFormat != ".skp")
            {
                if (fileFormat == ".ifc" || fileFormat == ".dgn" || fileFormat == ".dwg" || fileFormat == ".dxf")
                {
                    // For formats written directly, success means the expected file exists, e.g.
                    // outputFolder + "B1_3" + ".ifc". Each format adds either one success or one
                    // failure.
                    if (fileFormat == ".ifc") if (!File.Exists(outputFolder + fileName + ".ifc")) ErrorConversionFiles.Add(fileName); else totalExportedFiles += 1;
                    if (fileFormat == ".dgn") if (!File.Exists(outputFolder + fileName + ".dgn")) ErrorConversionFiles.Add(fileName); else totalExportedFiles += 1;
                    if (fileFormat == ".dwg") if (!File.Exists(outputFolder + fileName + ".dwg")) ErrorConversionFiles.Add(fileName); else totalExportedFiles += 1;
                    if (fileFormat == ".dxf") if (!File.Exists(outputFolder + fileName + ".dxf")) ErrorConversionFiles.Add(fileName); else totalExportedFiles += 1;
                }
                return true;
            }
            else
            {
                // SKP success is also judged only by whether the output file exists after the
                // executable finished.
                if (fileFormat == ".skp") if (!File.Exists(outputFolder + fileName + ".skp")) ErrorConversionFiles.Add(fileName); else totalExportedFiles += 1;
                return false;
            }
        }

        //The main conversion process :
        private void Convert()
        {
            // Copies the exported .ifc to a fixed temporary name, runs the converter on it inside
            // the output folder, and moves the result to the final name. The converter's command
            // line therefore only ever contains the fixed name. A missing .ifc or any exception
            // records the name as failed.
            try
            {
                if (File.Exists(outputFolder + fileName + ".ifc"))
                {
                    string tempFile = "tempFileConversion";
                    if (File.Exists(outputFolder + tempFile + ".ifc")) System.IO.File.Delete(outputFolder + tempFile + ".ifc");
                    System.IO.File.Copy(outputFolder + fileName + ".ifc", outputFolder + tempFile + ".ifc");
                    process = new Process();
                    // For STL the converter writes an .obj, which ExportSTL then turns into .stl.
                    // Other formats are converted straight to the dotted target extension.
                    if (STLFileFormat)
                        process.StartInfo.Arguments = " --convert-back-units -y " + tempFile + ".ifc " + tempFile + ".obj";
                    else
                        process.StartInfo.Arguments = " --convert-back-units -y " + tempFile + ".ifc " + tempFile + fileFormat;
                    process.StartInfo.WorkingDirectory = outputFolder;
                    process.StartInfo.FileName = outputFolder + resourceName;
                    process.Start();
                    // Polls every 100 ms until the converter exits or stops responding. Killing it
                    // from the cancel branch ends the loop.
                    while (!process.HasExited && process.Responding)
                        Thread.Sleep(100);
                    process.Close();
                    if (STLFileFormat)
                    {
                        if (File.Exists(outputFolder + tempFile + ".obj"))
                        {
                            // An older output with the final name is deleted first, because
                            // File.Move fails when the target exists.
                            if (File.Exists(outputFolder + fileName + ".obj")) System.IO.File.Delete(outputFolder + fileName + ".obj");
                            System.IO.File.Move(outputFolder + tempFile + ".obj", outputFolder + fileName + ".obj");
                            ExportSTL();
                            if (File.Exists(outputFolder + fileName + ".stl"))
                                totalExportedFiles += 1;
                            else
                                ErrorConversionFiles.Add(fileName);
                        }
                        else
                            ErrorConversionFiles.Add(fileName);
                    }
                    else
                    {
                        if (File.Exists(outputFolder + tempFile + fileFormat))
                        {
                            if (File.Exists(outputFolder + fileName + fileFormat)) System.IO.File.Delete(outputFolder + fileName + fileFormat);
                            System.IO.File.Move(outputFolder + tempFile + fileFormat, outputFolder + fileName + fileFormat);
                            totalExportedFiles += 1;
                        }
                        else
                            ErrorConversionFiles.Add(fileName);
                    }
                    // Only the temporary copy is removed. The original .ifc stays and may be
                    // deleted later by CleaningAndLog.
                    System.IO.File.Delete(outputFolder + tempFile + ".ifc");
                }
                else
                    ErrorConversionFiles.Add(fileName);
            }
            catch
            {
                ErrorConversionFiles.Add(fileName);
            }
        }

        private void ExportSTL()
        {
            // Runs on the UI thread because the viewport is a WPF element. It loads the .obj into
            // the viewport and exports the viewport to fileName plus the target extension. Errors
            // are ignored, and Convert detects them through the missing .stl.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                try
                {
                    viewPort3d.Children.Clear();
                    ModelVisual3D visual = new ModelVisual3D { Content = Display3d(outputFolder + fileName + ".obj") };
                    viewPort3d.Children.Add(visual);
                    viewport.Export(outputFolder + fileName + fileFormat);
                }
                catch { }
            }));
        }
        #region Display model
        private Model3D Display3d(string model)
        {
            // Returns null when loading fails, after showing the stack trace in a message box.
            Model3D loadedModel = null;
            try
            {
                ModelImporter import = new ModelImporter();
                loadedModel = import.Load(model);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Exception Error : " + e.StackTrace);
            }
            return loadedModel;
        }
        #endregion
        private void CleaningAndLog()
        {
            // With temporary-file removal checked, every file in the output folder not matching
            // the target is deleted. The folder is recognized by its name, e.g. "STP_files" keeps
            // only .stp files. This also deletes the converter, which CopyResource writes again on
            // the next run.
            DirectoryInfo directory = new DirectoryInfo(outputFolder);
            if (this.Dispatcher.Invoke(() => chkRemoveTempFiles.IsChecked == true))
            {
                if (directory.Name.Contains("STP_files") || directory.Name.Contains("IGS_files") || directory.Name.Contains("STL_files") || directory.Name.Contains("DGN_files") || directory.Name.Contains("DWG_files") || directory.Name.Contains("DXF_files") || directory.Name.Contains("SKP_files"))
                {
                    foreach (FileInfo file in directory.GetFiles())
                    {
                        if (file.Extension != fileFormat) file.Delete();
                    }
                }
                // OBJ keeps .obj and .mtl files, and IFC keeps .ifc and .log files. Nothing else
                // in those folders survives.
                if (directory.Name.Contains("OBJ_files"))
                {
                    foreach (FileInfo file in directory.GetFiles())
                    {
                        if (file.Extension != ".obj" && file.Extension != ".mtl") file.Delete();
                    }
                }
                if (directory.Name.Contains("IFC_files"))
                {
                    foreach (FileInfo file in directory.GetFiles())
                    {
                        if (file.Extension != ".ifc" && file.Extension != ".log") file.Delete();
                    }
                }
            }
            try
            {
                // Overwrites Conversion.log with the success count, a blank line, then each failed
                // name with the target extension, e.g. "12 file(s) successfully exported in
                // C:\out\STP_files\" followed by "B2.stp".
                StreamWriter writer = new StreamWriter(outputFolder + "Conversion.log", false, System.Text.Encoding.Default);
                writer.WriteLine(totalExportedFiles.ToString() + " file(s) successfully exported in " + outputFolder);
                writer.WriteLine("");
                if (ErrorConversionFiles.Count > 0) writer.WriteLine(ErrorConversionFiles.Count.ToString() + " file(s) not exported:");
                foreach (String file in ErrorConversionFiles)
                {
                    writer.WriteLine(file + fileFormat);
                }
                writer.Flush();
                writer.Close();
                // Unless the "do not open" box is checked, the output folder is opened and the log
                // is opened with its associated program. Failures here are ignored.
                if (this.Dispatcher.Invoke(() => chkNotOpen.IsChecked != true))
                {
                    Process.Start("explorer.exe", outputFolder);
                    if (File.Exists(outputFolder + "Conversion.log")) Process.Start(outputFolder + "Conversion.log");
                }
            }
            catch { }
        }

        //goto wiki page
        private void Help(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the help page in the default browser. Any failure to start it is ignored.
                Process.Start("https://support.example/2016/en/ext_multi-converter");
            }
            catch { }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 anywhere in the window opens the same help page as the help icon.
            if (e.Key == Key.F1)
            {
                try
                {
                    Process.Start("https://support.example/2016/en/ext_multi-converter");
                }
                catch { }
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Lets the user pick a mesh file. The dialog starts from the path already in the box,
            // and the path is written back only on OK.
            OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "All 3D models format|*.3d;*.3ds;*.3mf;*.ac;*.ac3d;*.acc;*.amj;*.ase;*.ask;*.b3d;*.blend;*.bvh;*.cms;*.cob;*.dae;*.enff;*.fbx;*.gltf;*.hmb;*.ifc;*.irr;*.irrmesh;*.lwo;*.lws;*.lxo;*.md2;*.md3;*.md5;*.mdc;*.mdl;*.mesh;*.mot;*.ms3d;*.ndo;*.nff;*.obj;*.off;*.ogex;*.ply;*.pmx;*.prj;*.q3o;*.q3s;*.raw;*.scn;*.sib;*.smd;*.stl;*.ter;*.uc;*.vta;*.x;*.x3d;*.xgl;*.zgl|Filmbox (*.fbx)|*.fbx|Wavefront (*.obj)|*.obj|Collada (*.dae)|*.dae|Blender (*.blend)|*.blend|lwo (*.lwo)|*.lwo", FileName = ImportFileName.Text };
            if (openFileDialog.ShowDialog() == true)
                ImportFileName.Text = openFileDialog.FileName;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The scale is parsed twice: as an int here, only to warn about values above 1, and as
            // a double on the import thread. For example "10" asks for confirmation, while "0.5"
            // fails the int parse, gives 0 and imports without asking.
            threadscale = ScaleInput.Text;
            int integerScale;
            int.TryParse(threadscale, out integerScale);
            bool startImport = false;
            if (integerScale > 1)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(Tools.Localization.GetText("MultiConverter.albl_ScaleTooBig"), Tools.Localization.GetText("MultiConverter.albl_Warning"), MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK) startImport = true;
            }
            else startImport = true;
            if (startImport)
            {
                // Inputs are stored in fields before the thread starts, and every UI update from
                // that thread goes through Dispatcher.Invoke.
                threadfilename = ImportFileName.Text;
                threadwindow = this;
                var thread = new Thread(() =>
                {
                    try
                    {
                        Assimp.Scene assimpObject;
                        // The scene is read with Assimp's FindInvalidData post-processing step,
                        // and the context is disposed right after reading.
                        using (AssimpContext assimpContext = new AssimpContext()) assimpObject = assimpContext.ImportFile(threadfilename, PostProcessSteps.FindInvalidData);

                        // Parsed with the invariant culture, so "0.5" means one half whatever the
                        // system locale. When parsing fails, fac stays 0.
                        System.Double.TryParse(threadscale, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var fac);
                        ImportLoading("Geometry conversion", 40);
                        BrepScene mesh = new BrepScene(fac);

                        // Walks the scene from its root node with an identity matrix and fills
                        // mesh by reference from the scene's meshes.
                        Addon.ProcessNodes(assimpObject.RootNode, Assimp.Matrix4x4.Identity, ref mesh, assimpObject.Meshes);

                        // The brep is built from the collected vertices, wires and inner wires,
                        // and the shape is named after the file, e.g. "C:\m\tank.obj" becomes
                        // "tank".
                        Tekla.Structures.Geometry3d.FacetedBrep myBrep = new Tekla.Structures.Geometry3d.FacetedBrep(mesh.Vertices.ToArray(), mesh.Wires.ToArray(), mesh.innerWires);
                        ShapeItem myShape = new ShapeItem();
                        myShape.Name = Path.GetFileNameWithoutExtension(threadfilename);
                        myShape.ShapeFacetedBrep = myBrep;
                        myShape.UpAxis = ShapeUpAxis.Y_Axis;
                        CatalogHandler cat_handle = new CatalogHandler();
                        ShapeItemEnumerator enumerator = cat_handle.GetShapeItems();


                        ImportLoading("Geometry conversion : OK", 60);
                        Boolean shapeExist = false;
                        Boolean shapeOverride = false;
                        // Looks for a catalog shape with the same name. The question runs on the
                        // UI thread with No as default, Yes deletes the existing shape, and the
                        // scan stops at the first match.
                        while (enumerator.MoveNext())
                        {
                            if (enumerator.Current.Name == myShape.Name)
                            {
                                shapeExist = true;
                                string message = Tools.Localization.GetText("MultiConverter.albl_OverrideMessage");
                                string title = Tools.Localization.GetText("MultiConverter.albl_OverrideTitle");
                                var result_msg = this.Dispatcher.Invoke(new Func<MessageBoxResult>(() =>
                                {
                                    return System.Windows.MessageBox.Show(threadwindow, "\" " + myShape.Name + " \""
                                    + message, title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                                }));
                                if (result_msg == MessageBoxResult.Yes)
                                {
                                    shapeOverride = true;
                                    enumerator.Current.Delete();
                                }
                                break;
                            }
                        }
                        // Inserts when no shape had the name, or when the user agreed to replace
                        // it. Otherwise the import is abandoned.
                        if ((shapeExist & shapeOverride) || !shapeExist)
                        {
                            ImportLoading("Registering shape in catalog", 80);
                            myShape.Insert();
                            ImportLoading("Registering shape in catalog : OK", 100);
                            // The final status stays visible for one second before ImportLoaded
                            // restores the import form.
                            System.Threading.Thread.Sleep(1000);
                            ImportLoaded("Import success");
                        }
                        else
                        {
                            ImportLoading("Abording import", 0);
                            System.Threading.Thread.Sleep(1000);
                            ImportLoaded("Import cancelled");
                        }

                    }
                    catch (Exception exp)
                    {
                        // Any failure shows its message, then resets the import panel the same way
                        // as a declined override.
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            System.Windows.MessageBox.Show(threadwindow, exp.Message, "Error detected", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                        ImportLoading("Abording import", 0);
                        System.Threading.Thread.Sleep(1000);
                        ImportLoaded("Import cancelled");
                    }
                });
                thread.Start();
            }
        }



        /// <summary>
        /// Builds a cube of the given edge length with one corner at the origin: eight vertices,
        /// six four-sided faces indexing them, and no voids. For example length 100 spans (0,0,0)
        /// to (100,100,100).
        /// </summary>
        public Tekla.Structures.Geometry3d.FacetedBrep CreateBrepCube(double length)
        {
            Tekla.Structures.Geometry3d.Vector[] points = {
                new Tekla.Structures.Geometry3d.Vector(0, 0, 0),
                new Tekla.Structures.Geometry3d.Vector(length, 0, 0),
                new Tekla.Structures.Geometry3d.Vector(length, length, 0),
                new Tekla.Structures.Geometry3d.Vector(0, length, 0),
                new Tekla.Structures.Geometry3d.Vector(0, 0, length),
                new Tekla.Structures.Geometry3d.Vector(length, 0, length),
                new Tekla.Structures.Geometry3d.Vector(length, length, length),
                new Tekla.Structures.Geometry3d.Vector(0, length, length)
            };

            int[][] faces = {
                new int[] { 0, 3, 2, 1 },
                new int[] { 0, 1, 5, 4 },
                new int[] { 1, 2, 6, 5 },
                new int[] { 2, 3, 7, 6 },
                new int[] { 3, 0, 4, 7 },
                new int[] { 4, 5, 6, 7 } };

            Dictionary<int, int[][]> voids = new Dictionary<int, int[][]>();

            Tekla.Structures.Geometry3d.FacetedBrep brep = new Tekla.Structures.Geometry3d.FacetedBrep(points, faces, voids);

            return brep;
        }

        /// <summary>
        /// One entry per part mark. currentPart is the first part found with that mark, and qty
        /// counts all selected parts sharing it.
        /// </summary>
        public class myPart
        {
            public string mark { get; set; }
            public Tekla.Structures.Model.Part currentPart { get; set; }
            public int qty { get; set; }
        }
        /// <summary>
        /// One entry per assembly mark. currentAssembly and GUID come from the first assembly found
        /// with that mark, and qty counts distinct assemblies.
        /// </summary>
        public class myAssembly
        {
            public string mark { get; set; }
            public Tekla.Structures.Model.Assembly currentAssembly { get; set; }
            public int qty { get; set; }
            public Guid GUID { get; set; }
        }

        /// <summary>
        /// Hides the import form and shows the loading panel with a status and a progress value
        /// from 0 to 100. It can be called from the import thread because it goes through Invoke.
        /// </summary>
        public void ImportLoading(string status, double value)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
              {
                  UIImport.Visibility = System.Windows.Visibility.Collapsed;
                  LoadingImport.Visibility = System.Windows.Visibility.Visible;
                  LoadingLabel.Content = status;
                  ImportStatus.Content = status;
                  ImportProgressBar.Value = value;
              }));
        }

        /// <summary>
        /// Restores the import form, shows the final status and resets the progress bar to 0.
        /// </summary>
        public void ImportLoaded(string status)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                LoadingImport.Visibility = System.Windows.Visibility.Collapsed;
                UIImport.Visibility = System.Windows.Visibility.Visible;
                ImportStatus.Content = status;

                ImportProgressBar.Value = 0;
            }));
        }

        private void BrowseFolder(object sender, RoutedEventArgs e)
        {
            // The folder dialog opens at the current path when one is set. On OK the path goes to
            // the text box and to both folder fields, and btConvert_Click and ConversionProcess
            // rebuild the output folder from it.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (tbBrowseDirectory.Text != "") dialog.SelectedPath = tbBrowseDirectory.Text;
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    tbBrowseDirectory.Text = dialog.SelectedPath;
                    outputFolder = tbBrowseDirectory.Text;
                    directoryName = tbBrowseDirectory.Text;
                }
            }
        }
    }
}
