/*
 * Creates the main view model and the main window once, in the static constructor that runs the
 * first time any member is used, and binds the window to the view model through DataContext.
 */
using System;
using log4net;
using taltaTro.Launcher.ViewModels;

namespace taltaTro.Launcher.Windows
{
    public static class WindowManager
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(typeof(WindowManager));

        #endregion Logger

        #region Methods

        public static MainWindow MainWindow { get; private set; }
        public static MainViewModel MainViewModel { get; private set; }

        /// <summary>
        /// The view model is built first so it can be set as DataContext. Any failure is logged and
        /// rethrown as InvalidOperationException; because it escapes a static constructor, the
        /// runtime wraps it in TypeInitializationException and every later use of WindowManager
        /// fails as well.
        /// </summary>
        static WindowManager()
        {
            try
            {
                Logger.Debug("Initializing WindowManager...");
                MainViewModel = new MainViewModel();
                MainWindow = new MainWindow {DataContext = MainViewModel}; 
                Logger.Debug("Initializing WindowManager... DONE");
            }
            catch (Exception ex)
            {
                Logger.Debug("Initializing WindowManager... FAILED", ex);
                throw new InvalidOperationException("WindowManager initialization failed.", ex);
            }
            
        }

        #endregion Methods
    }
}
