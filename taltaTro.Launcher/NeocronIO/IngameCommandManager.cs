/*
 * Watches the game's console.log through a ConsoleLogParser and reacts to locally typed commands.
 * A /radio command toggles the web radio stream, and every qualifying entry is passed on to the
 * plugin host. Initialize must run once to create and enable the parser; errors there are logged
 * at debug level and leave ConsoleLogParser null.
 */
using System;
using System.IO;
using log4net;
using taltaTro.Hurricane.Games.Neocron.Parser;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.WebStream;
using Stream = taltaTro.Launcher.WebStream.Stream;

namespace taltaTro.Launcher.NeocronIO
{
    /// <summary>
    /// Manages ingame commands.
    /// </summary>
    public class IngameCommandManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(IngameCommandManager));

        /// <summary>
        /// Begins listening to the console.log file
        /// </summary>
        public static void Initialize()
        {
            try
            {
                Logger.Debug("Initializing IngameCommandManager...");
                string consoleLogPath = Path.Combine(SettingsManager.LauncherSettings.NeocronPath, @"logs\console.log");
                _consoleLogParser = new ConsoleLogParser(consoleLogPath);
                _consoleLogParser.OnChange += ConsoleLogParser_OnChange;
                _consoleLogParser.IsEnabled = true;
                Logger.Debug("Initializing IngameCommandManager... DONE");
            }
            catch (Exception exc)
            {
                Logger.Debug("Initializing IngameCommandManager... FAILED", exc);
                return;
            }
        }

        private static void ConsoleLogParser_OnChange(ConsoleLogItem consoleLogItem)
        {
            // Only entries that are both commands and local-only get through; all other console
            // lines are dropped.
            if (!consoleLogItem.IsCommand || !consoleLogItem.IsLocalOnly)
            {
                return;
            }

            // Lowercasing makes the match case-insensitive, and StartsWith means "/RADIO" and
            // "/radio on" both toggle the stream.
            if (consoleLogItem.Text.ToLower().StartsWith("/radio"))
            {
                HandleRadio();
            }

            // Unlike the radio toggle, forwarding is skipped while the plugin host is not yet
            // available.
            if (PluginManager.HostCommunication != null)
            {
                PluginManager.HostCommunication.PushConsole(consoleLogItem);
            }
        }

        private static void HandleRadio()
        {
            // A playing stream is stopped, otherwise it is started; the status text goes through
            // OutputManager, whose Initialize must have run first.
            if (Stream.IsPlaying)
            {
                OutputManager.WriteText("Radio off.");
                Stream.Stop();
                return;
            }
            OutputManager.WriteText("Tuning in...");
            Stream.Play();
        }

        private static ConsoleLogParser _consoleLogParser;

        /// <summary>
        /// Gets the ConsoleLogParser instance
        /// </summary>
        public static ConsoleLogParser ConsoleLogParser
        {
            get { return _consoleLogParser; }
        }
    }
}
