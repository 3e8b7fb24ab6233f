/*
 * Loads launcher plugins from the configured plugin folder through one shared ExternalTypeLoader
 * and runs their lifecycle. Initialize creates the folder if needed, builds the HostCommunication
 * object and the loader, then starts every instance the loader holds. Later calls can start the
 * instances found in one file, stop, shut down and drop the instances that match a file, or ask
 * each plugin in turn through NeocronStartPreparation whether to abort. SettingsManager.Initialize
 * has to run first, because every path and pattern is read from SettingsManager.LauncherSettings.
 * Calls into plugins are wrapped so that a failing plugin is logged and the others keep working.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using taltaTro.Hurricane.InterOp.Reflection;
using taltaTro.Launcher.NeocronIO;
using taltaTro.Launcher.Settings;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.PluginManagement
{
    public static class PluginManager
    {
        /// <summary>
        /// Stays null until Initialize gets past building the loader;
        /// MainViewModel.ImplementExternalPlugins checks for null before using it.
        /// </summary>
        private static ExternalTypeLoader<LauncherPlugin> _externalTypeLoader;
        private static readonly ILog Logger = LogManager.GetLogger(typeof(PluginManager));
        private static HostCommunication _hostCommunication;

        /// <summary>
        /// Set from the settings by Initialize; it does not follow later changes to
        /// LauncherSettings.PluginPath.
        /// </summary>
        public static string PluginPath { get; set; }

        public static HostCommunication HostCommunication
        {
            get { return _hostCommunication; }
            set { _hostCommunication = value; }
        }

        public static ExternalTypeLoader<LauncherPlugin> ExternalTypeLoader
        {
            get { return _externalTypeLoader; }
        }

        public static void Initialize()
        {
            try
            {
                Logger.Debug("Initializing plugin manager...");
                // The folder is created before the loader is built, so the scan has an existing
                // directory to read.
                if (!Directory.Exists(SettingsManager.LauncherSettings.PluginPath))
                {
                    Directory.CreateDirectory(SettingsManager.LauncherSettings.PluginPath);
                }
                
                _hostCommunication = new HostCommunication(OutputManager.Interface, SettingsManager.LauncherSettings);
                // The shared HostCommunication instance goes to the loader in an object array;
                // UnloadPlugin builds its own loader with the same argument.
                _externalTypeLoader = new ExternalTypeLoader<LauncherPlugin>(
                    SettingsManager.LauncherSettings.PluginPath,
                    SettingsManager.LauncherSettings.PluginPattern,
                    new object[]{_hostCommunication});

                PluginPath = SettingsManager.LauncherSettings.PluginPath;
                LoadPlugins();
                Logger.Debug("Initializing plugin manager... DONE");
            }
            catch (Exception exception)
            {
                // Failures are logged, not rethrown: the launcher goes on, possibly with
                // _externalTypeLoader still null and PluginPath unset.
                Logger.Error("Initializing plugin manager... FAILED", exception);
            }
        }

        private static void StartPlugin(LauncherPlugin plugin)
        {
            try
            {
                Logger.Debug("Try starting plugin '" + plugin.MetaData.Name + "' ...");
                CallStartMethod(plugin);
                Logger.Debug("Try starting plugin '" + plugin.MetaData.Name + "' ... DONE");
            }
            catch (Exception exception)
            {
                Logger.Error("Try starting plugin '" + plugin.MetaData.Name + "' ... FAILED", exception);
            }
        }

        /// <summary>
        /// Starts each instance the loader already holds after construction;
        /// LoadPlugin(LauncherPlugin) only starts a plugin and does not add it to the list.
        /// </summary>
        private static void LoadPlugins()
        {
            foreach (var launcherPlugin in _externalTypeLoader.LoadedTypeInstances)
            {
                LoadPlugin(launcherPlugin);
            }
        }

        /// <summary>
        /// Compares bare file names case-insensitively, so "Radio.DLL" matches an installed
        /// "radio.dll" in any subfolder. Any exception, such as a missing plugin folder, yields
        /// false.
        /// </summary>
        public static bool IsPluginAlreadyInstalled(string pluginFile)
        {
            try
            {
                string[] installedPluginsFiles = GetInstalledPluginsFiles();
                return installedPluginsFiles.Any(file =>  pluginFile.ToLower() == file.ToLower());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Matches MetaData.Name case-insensitively against the loaded instances; any exception,
        /// for instance from a null loader, gives false.
        /// </summary>
        public static bool IsPluginAlreadyLoaded(string pluginName)
        {
            try
            {
                return _externalTypeLoader.LoadedTypeInstances.Any(loadedTypeInstance => loadedTypeInstance.MetaData.Name.ToLower() == pluginName.ToLower());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches the plugin folder and all subfolders with the configured pattern and keeps only
        /// file names, so the folder is dropped and the same name in two subfolders appears twice.
        /// </summary>
        public static string[] GetInstalledPluginsFiles()
        {
            var files = new List<string>();
            foreach (var path in Directory.GetFiles(SettingsManager.LauncherSettings.PluginPath, SettingsManager.LauncherSettings.PluginPattern, SearchOption.AllDirectories))
            {
                files.Add(Path.GetFileName(path));
            }
            return files.ToArray();
        }

        public static void LoadPlugin(LauncherPlugin plugin)
        {
            StartPlugin(plugin);
        }

        /// <summary>
        /// Starts each instance that TryLoadFromFile returns for the file; an empty result starts
        /// nothing.
        /// </summary>
        public static void LoadPlugin(string pluginFile)
        {
            var loadedTypes = _externalTypeLoader.TryLoadFromFile(pluginFile);
            foreach (var launcherPlugin in loadedTypes)
            {
                LoadPlugin(launcherPlugin);
            }
        }

        /// <summary>
        /// Selects instances by runtime type name. A separate loader is built over this file alone,
        /// and the type name of its first instance is taken. Every instance in the shared loader
        /// with that name is then unloaded. If the file yields no instance, the name is null and
        /// nothing matches.
        /// </summary>
        public static void UnloadPlugin(string pluginFile)
        {
            var externalTypeLoader = new ExternalTypeLoader<LauncherPlugin>(pluginFile, new object[]{HostCommunication});
            var launchersToUnload = new List<LauncherPlugin>();
            foreach (var loadedType in _externalTypeLoader.LoadedTypeInstances)
            {
                if (loadedType.GetType().Name == externalTypeLoader.LoadedTypeInstances.Select(instance => instance.GetType().Name).FirstOrDefault())
                {
                    launchersToUnload.Add(loadedType);
                }
            }
            // Removal runs in a second loop so LoadedTypeInstances is not changed while it is
            // enumerated. Stop runs before Shutdown, and a failure in Stop is logged without
            // skipping Shutdown or removal.
            foreach (var launcherPlugin in launchersToUnload)
            {
                CallStopMethod(launcherPlugin);
                CallShutdownMethod(launcherPlugin);
                _externalTypeLoader.LoadedTypeInstances.Remove(launcherPlugin);
            }
        }

        private static void CallStopMethod(LauncherPlugin launcherPlugin)
        {
            try
            {
                Logger.Debug("Stopping plugin '" + launcherPlugin.MetaData.Name + "' ...");
                launcherPlugin.Stop();
                Logger.Debug("Stopping plugin '" + launcherPlugin.MetaData.Name + "' ... DONE");
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error stopping plugin '{0}' -> {1}", launcherPlugin.MetaData.Name, exception));
            }
        }

        private static void CallShutdownMethod(LauncherPlugin launcherPlugin)
        {
            try
            {
                Logger.Debug("Shutdown plugin '" + launcherPlugin.MetaData.Name + "' ...");
                launcherPlugin.Shutdown();
                Logger.Debug("Shutdown plugin '" + launcherPlugin.MetaData.Name + "' ... DONE");
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error shutdown plugin '{0}' -> {1}", launcherPlugin.MetaData.Name, exception));
            }
        }

        /// <summary>
        /// Gives each loaded plugin, in order, a fresh NeocronStartOptions carrying the configured
        /// NeocronPath. The first plugin that sets AbortNeocronStart ends the loop with false, so
        /// later plugins are not asked; with no plugins the result is true.
        /// </summary>
        public static bool NeocronStartPreparation()
        {
            foreach (var launcherPlugin in _externalTypeLoader.LoadedTypeInstances)
            {
                // An exception from a plugin is swallowed without logging, so a throwing plugin
                // counts as not aborting.
                try
                {
                    var neocronStartOptions = new NeocronStartOptions
                                                  {
                                                      NeocronPath =
                                                          SettingsManager.LauncherSettings.NeocronPath
                                                  };
                    launcherPlugin.NeocronStartPreparation(neocronStartOptions);
                    if (neocronStartOptions.AbortNeocronStart)
                    {
                        Logger.Warn("Plugin '" + launcherPlugin.MetaData.Name + "' aborts the Neocron start ...");
                        return false;
                    }
                }
                catch
                {
                }
            }
            return true;
        }

        private static void CallStartMethod(LauncherPlugin launcherPlugin)
        {
            try
            {
                Logger.Debug("Starting plugin '" + launcherPlugin.MetaData.Name + "' ...");
                launcherPlugin.Start();
                Logger.Debug("Starting plugin '" + launcherPlugin.MetaData.Name + "' ... DONE");
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error starting plugin '{0}' -> {1}", launcherPlugin.MetaData.Name, exception));
            }
        }
    }
}
