/*
 * Reads launcher configuration at construction from the appSettings section of LauncherHost.exe's
 * configuration file beside the entry assembly. Save writes every public property back through the
 * same opened configuration. Any failure to read a value surfaces from the constructor as
 * InvalidOperationException.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using log4net;

namespace taltaTro.ultimate_launcher.Contracts
{
    public class LauncherSettings
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger
            (typeof(LauncherSettings));

        #endregion

        #region Fields

        /// <summary>
        /// Kept from Initialize so that Save writes to the same file.
        /// </summary>
        private Configuration _config;

        #endregion

        #region Constructor

        public LauncherSettings()
        {
            Initialize();
        }

        #endregion

        #region Public Properties

        public string WebStreamUrl { get; set; }

        public string LauncherNewsUrl { get; set; }

        public string PluginPath { get; set; }

        public string PluginPattern { get; set; }

        public string NeocronPath { get; set; }

        public string LauncherPluginPage { get; set; }

        public string UpdatePath { get; set; }

        public string UpdatePage { get; set; }

        public int UpdateLevel { get; set; }

        #endregion

        #region Public Methods

        public void Initialize()
        {
            try
            {
                Logger.Debug("Initialize Launcher settings...");

                // Get the current configuration file.
                string fileName = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath), "LauncherHost.exe");
                
                // Given an executable path, OpenExeConfiguration loads that path plus ".config",
                // here LauncherHost.exe.config.
                _config = ConfigurationManager.OpenExeConfiguration(fileName);
                
                // A missing key makes the indexer return null, and reading Value then throws; the
                // catch below wraps that exception.
                WebStreamUrl = _config.AppSettings.Settings["WebStreamUrl"].Value;
                LauncherNewsUrl = _config.AppSettings.Settings["LauncherNewsUrl"].Value;
                PluginPath = _config.AppSettings.Settings["PluginPath"].Value;
                PluginPattern = _config.AppSettings.Settings["PluginPattern"].Value;
                NeocronPath = _config.AppSettings.Settings["NeocronPath"].Value;
                LauncherPluginPage = _config.AppSettings.Settings["LauncherPluginPage"].Value;
                UpdatePath = _config.AppSettings.Settings["UpdatePath"].Value;
                UpdatePage = _config.AppSettings.Settings["UpdatePage"].Value;
                // A stored "3" yields 3; a non-numeric value throws FormatException and fails
                // initialization.
                UpdateLevel = int.Parse(_config.AppSettings.Settings["UpdateLevel"].Value);
                                
                Logger.Debug("Initialize Launcher settings... DONE");
            }
            catch (Exception exception)
            {
                Logger.Debug("Initialize Launcher settings... FAILED", exception);
                throw new InvalidOperationException("Initializing launcher settings failed.", exception);
            }
        }

        public void Save()
        {
            // Every public property needs a same-named key in appSettings and a non-null value,
            // otherwise the indexing or ToString throws. For example, UpdateLevel 3 is stored as
            // "3".
            foreach (PropertyInfo property in typeof(LauncherSettings).GetProperties())
            {
                var value = property.GetValue(this, null);
                _config.AppSettings.Settings[property.Name].Value = value.ToString();
            }

            // Modified mode writes only the settings changed since loading.
            _config.Save(ConfigurationSaveMode.Modified);
        }

        #endregion
    }
}
