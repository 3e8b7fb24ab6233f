/*
 * Exposes the launcher settings for editing through data binding. Each property reads and writes
 * straight through to SettingsManager.LauncherSettings and keeps no state of its own. Each setter
 * raises a change notification for its own property only. Changes made to LauncherSettings
 * elsewhere raise no notification here.
 */
using taltaTro.Hurricane.Xaml;
using taltaTro.Launcher.Settings;

namespace taltaTro.Launcher.ViewModels
{
    public class ConfigurationViewModel : ViewModel<ConfigurationViewModel>
    {
        public string WebStreamUrl
        {
            get { return SettingsManager.LauncherSettings.WebStreamUrl; }
            set
            {
                SettingsManager.LauncherSettings.WebStreamUrl = value;
                Notify(x => x.WebStreamUrl);
            }
        }

        public string LauncherNewsUrl
        {
            get { return SettingsManager.LauncherSettings.LauncherNewsUrl; }
            set
            {
                SettingsManager.LauncherSettings.LauncherNewsUrl = value;
                Notify(x => x.LauncherNewsUrl);
            }
        }

        /// <summary>
        /// Changing PluginPath or PluginPattern here only updates the settings; PluginManager keeps
        /// the loader and PluginPath it built in Initialize.
        /// </summary>
        public string PluginPath
        {
            get { return SettingsManager.LauncherSettings.PluginPath; }
            set
            {
                SettingsManager.LauncherSettings.PluginPath = value;
                Notify(x => x.PluginPath);
            }
        }

        public string PluginPattern
        {
            get { return SettingsManager.LauncherSettings.PluginPattern; }
            set
            {
                SettingsManager.LauncherSettings.PluginPattern = value;
                Notify(x => x.PluginPattern);
            }
        }

        public string NeocronPath
        {
            get { return SettingsManager.LauncherSettings.NeocronPath; }
            set
            {
                SettingsManager.LauncherSettings.NeocronPath = value;
                Notify(x => x.NeocronPath);
            }
        }

        public string LauncherPluginPage
        {
            get { return SettingsManager.LauncherSettings.LauncherPluginPage; }
            set
            {
                SettingsManager.LauncherSettings.LauncherPluginPage = value;
                Notify(x => x.LauncherPluginPage);
            }
        }

        public string UpdatePath
        {
            get { return SettingsManager.LauncherSettings.UpdatePath; }
            set
            {
                SettingsManager.LauncherSettings.UpdatePath = value;
                Notify(x => x.UpdatePath);
            }
        }
    }
}
