/*
 * Static helpers shared across the plugin: a file name sanitizer and a lazily built Localization
 * object. On first access, the Localization property reads Tekla's XS_LANGUAGE option into the
 * shared language field and rewrites it as a three-letter code. It then loads three .ail files
 * found under the XS_DIR folder and returns the same cached object on every later access.
 */
using System;
using Tekla.Structures.Model;
using Tekla.Structures.Dialog;
using Tekla.Structures.TeklaStructuresInternal;
using Tekla.Structures;

namespace Multi_converter
{
    public class Tools
    {
        /// <summary>
        /// Transforme un chemin en un nom de fichier
        /// </summary>
        /// <param name="fileName">Chemin du fichier</param>
        /// <returns>Nom du fichier</returns>
        public static string TransformName(string fileName)
        {
            // Each of the nine characters \ / : * ? < > | and the double quote becomes an
            // underscore, so C:\a\b.txt turns into C__a_b.txt; a null fileName throws
            // NullReferenceException.
            return fileName.Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\"", "_");
        }

        #region propriétés

        // Création d'un objet TransformationPlane
        public static TransformationPlane CurrentPlaneAppli = new TransformationPlane();

        // Langue actuellement utilisé dans Tekla
        public static string language = string.Empty;

        // Initialisation de la variable de localisation
        public static Localization _localization;

        // Méthode de localisation pour initialiser automatiquement la variable
        public static Localization Localization
        {
            get
            {
                // The object is built only once, so a change of Tekla's language after the first
                // access is not picked up.
                if (_localization == null)
                {
                    // Défini la langue en fonction de la langue utilisée dans Tekla
                    string xsdir = string.Empty;
                    // Fills the public language field with Tekla's language name; the switch below
                    // then overwrites it with the short code used by Localization.
                    TeklaStructuresSettings.GetAdvancedOption("XS_LANGUAGE", ref language);

                    // For example FRENCH becomes fra and RUSSIAN becomes rus; any name not listed
                    // falls back to enu, the same as ENGLISH.
                    switch (language)
                    {
                        case "ENGLISH":
                            language = "enu";
                            break;
                        case "DUTCH":
                            language = "nld";
                            break;
                        case "FRENCH":
                            language = "fra";
                            break;
                        case "GERMAN":
                            language = "deu";
                            break;
                        case "ITALIAN":
                            language = "ita";
                            break;
                        case "SPANISH":
                            language = "esp";
                            break;
                        case "JAPANESE":
                            language = "jpn";
                            break;
                        case "CHINESE SIMPLIFIED":
                            language = "chs";
                            break;
                        case "CHINESE TRADITIONAL":
                            language = "cht";
                            break;
                        case "CZECH":
                            language = "csy";
                            break;
                        case "PORTUGUESE BRAZILIAN":
                            language = "ptb";
                            break;
                        case "PORTUGUESE":
                            language = "ptg";
                            break;
                        case "HUNGARIAN":
                            language = "hun";
                            break;
                        case "POLISH":
                            language = "plk";
                            break;
                        case "RUSSIAN":
                            language = "rus";
                            break;
                        default:
                            language = "enu";
                            break;
                    }

                    // On charge les fichiers .ail
                    TeklaStructuresSettings.GetAdvancedOption("XS_DIR", ref xsdir);

                    // All three paths are relative to the XS_DIR folder read just above: two sit
                    // in the MultiConverter extension folder, one in Tekla's shared .NET dialog
                    // strings.
                    string PathPlugin = System.IO.Path.Combine(xsdir, @"Environments\common\extensions\MultiConverter\MultiConverter.ail");
                    string PathPluginDot = System.IO.Path.Combine(xsdir, @"messages\DotAppsStrings\DotNetDialogStrings.ail");
                    string PathDefinition = System.IO.Path.Combine(xsdir, @"Environments\common\extensions\MultiConverter\MultiConverter_ComponentCatalogDefinitions.ail");

                    _localization = new Localization();
                    // The plugin's own strings, the shared dialog strings and the catalog
                    // definition strings are all loaded into the same object before its language
                    // is set.
                    _localization.LoadFile(PathPlugin);
                    _localization.LoadFile(PathPluginDot);
                    _localization.LoadFile(PathDefinition);

                    // On défini la langue dans l'objet
                    _localization.Language = language;
                }
                // Because _localization is public, a value assigned to it directly is returned
                // here and the files are never loaded.
                return _localization;
            }
        }

        #endregion

    }
}
