/*
 * Creates the single LauncherSettings object read throughout the launcher; a failure is logged and
 * rethrown as InvalidOperationException, so startup stops instead of running without settings.
 */
using System;
using log4net;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.Settings
{
    public static class SettingsManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(SettingsManager));
        /// <summary>
        /// Null until Initialize succeeds.
        /// </summary>
        public static LauncherSettings LauncherSettings { get; private set; }

        public static void Initialize()
        {
            try
            {
                Logger.Debug("Initialize settings...");
                LauncherSettings = new LauncherSettings();
                Logger.Debug("Initialize settings... DONE");
            }
            catch (Exception exception)
            {
                Logger.Debug("Initialize settings... FAILED", exception);
                throw new InvalidOperationException("Initializing settings failed.", exception);
            }
        }
    }
}
