using System;
using System.Threading;
using System.Windows;
using Tekla.Structures;
using Tekla.Structures.Model;

namespace Multi_converter
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Vérifier qu'il n'y a qu'une seule instance du plugin
        /// </summary>
        /// <returns>Retourne vrai si il s'agit de la seule instance ou faux si non</returns>
        private static bool OnlyOneInstanceIsRunning()
        {
            try
            {
                // If another process already holds the named mutex, this succeeds and the method
                // reports a second instance.
                System.Threading.Mutex.OpenExisting("Multi_converter");
            }
            catch
            {
                // The mutex is kept in a static field so it stays alive for the process lifetime
                // and keeps later launches out. A launch that lost the race to create it does not
                // own it and reports a second instance.
                instanceMutex = new System.Threading.Mutex(true, "Multi_converter", out bool createdNew);
                return createdNew;
            }
            return false;
        }

        /// <summary>
        /// Lancement du plugin
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Variable de test de la connexion à Tekla
            Model testTekla = new Model();

            // On vérifie que le plugin n'est pas déjà lancé
            if (!OnlyOneInstanceIsRunning())
            {
                // Shutdown only queues the exit, so the start stops here.
                Shutdown();
                return;
            }

            // On vérifie que la connexion à Tekla est possible
            if (testTekla.GetConnectionStatus() == false)
            {
                MessageBox.Show("Connection failed!");

                // Shutdown is requested before StartupUri is set, so the main window is never
                // opened.
                Shutdown();
            }
            else
            {
                // Fermeture de la fenêtre si l'utilisateur ferme Tekla
                TeklaStructures.Closed += delegate
                {
                    // The Closed event may arrive on a thread other than the UI thread, so the
                    // shutdown is marshalled.
                    ShutdownApplication();
                };

                // Lancement de la fenetre principal du plugin
                base.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
            }
        }

        /// <summary>
        /// Méthode permettant de fermer le plugin
        /// </summary>
        private void ShutdownApplication()
        {
            // Invoke blocks the calling thread until the UI thread has run Shutdown.
            this.Dispatcher.Invoke(new Action(Shutdown));
        }

        /// <summary>
        /// Variable permettant de vérifié qu'une instance est déjà en cours d'execution ou non
        /// </summary>
        private static System.Threading.Mutex instanceMutex;
    }
}
