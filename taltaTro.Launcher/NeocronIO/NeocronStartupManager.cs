/*
 * Starts the game through its own launcher once the plugins have agreed to the start.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;

namespace taltaTro.Launcher.NeocronIO
{
    public static class NeocronStartupManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(NeocronStartupManager));
        public static Boolean StartNeocron()
        {
            try
            {
                Logger.Debug("Try starting Neocron...");
                // The return value is true only when plugin preparation declines the start; a
                // successful start and a thrown exception both return false.
                if (PluginManager.NeocronStartPreparation())
                {
                    Start();
                    Logger.Debug("Try starting Neocron... DONE");
                    return false;
                }
                Logger.Warn("Try starting Neocron... ABORTED!");
                return true;
            }
            catch (Exception exc)
            {
                Logger.Error("Try starting Neocron... FAILED -> ", exc);
                return false;
            }
        }

        private static void Start()
        {
            // The launcher is expected directly inside the configured Neocron path.
            string execPath = Path.Combine(SettingsManager.LauncherSettings.NeocronPath, "NeocronLauncher.exe");
            Logger.Debug(String.Format("Executing: {0}", execPath));
            // The working directory is set to the launcher's folder, and "-autorun" is passed as
            // the only argument.
            ProcessStartInfo processStartInfo = new ProcessStartInfo(execPath, "-autorun") { WorkingDirectory = Path.GetDirectoryName(execPath) };
            Process.Start(processStartInfo);
        }
    }
}
