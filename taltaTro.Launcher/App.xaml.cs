using System;
using log4net;
using taltaTro.Hurricane.Threading;
using taltaTro.Launcher.Bootstrapping;
using taltaTro.Launcher.NeocronIO;
using taltaTro.Launcher.NewsManagement;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.Windows;

namespace taltaTro.Launcher
{
    /// <summary>
    /// Interaction logic for App.xaml: starts the launcher's parts in the order they depend on each
    /// other.
    /// </summary>
    public partial class App
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(App));

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            // Every other part reads the settings.
            SettingsManager.Initialize();

            // The splash runs on its own UI thread until the main window is up.
            UiThread splashThread = UiThreadManager.RequestUiThread(UiThreads.Splash, () => new SplashScreen().Show());

            try
            {
                NeocronNewsManager.Scan();
            }
            catch (InvalidOperationException exception)
            {
                Logger.Warn("Starting without news...", exception);
            }

            // On this thread, because the Windows Forms timer of the output manager needs its
            // message loop; the plugins' HostCommunication takes its interface.
            OutputManager.Initialize();
            PluginManager.Initialize();
            IngameCommandManager.Initialize();

            // The main view model reads the loaded plugins.
            WindowManager.MainWindow.Show();

            UiThreadManager.Shutdown(splashThread);
        }
    }
}
