/*
 * Builds two plugin lists for the UI: plugins offered on a remote directory page but not yet
 * installed, and local plugin files already installed, each wrapped as an Implant with icon,
 * cleaned title, version and a directory item in Tag. The constructor fills both lists before
 * hooking the change handlers to their default collection views, so the initial fill starts no
 * install or removal. Later, an item added to the installed view starts an asynchronous download
 * into the plugin folder and loads the plugin when it finishes, while an item added to the
 * available view unloads the plugin and deletes its file. IsReady and InstallationProgress expose
 * download state, and the main view model is told to Update after each change.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.Net.Web;
using taltaTro.Hurricane.Xaml;
using taltaTro.Launcher.Controls;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.Windows;

namespace taltaTro.Launcher.ViewModels
{
    using log4net;

    public class PluginViewModel : ViewModel<PluginViewModel> 
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(typeof(PluginViewModel));

        #endregion Logger

        #region Fields

        /// <summary>
        /// Percent of the current download, taken from ProgressPercentage and reset to 0 when a
        /// download completes.
        /// </summary>
        private double _installationProgress;
        /// <summary>
        /// Set false when downloads start and set true again by each download completion.
        /// </summary>
        private bool? _isReady;
        /// <summary>
        /// Default view over AvailablePlugins; its CollectionChanged event drives uninstalling.
        /// </summary>
        private readonly ICollectionView _availablePluginView;
        /// <summary>
        /// Default view over InstalledPlugins; its CollectionChanged event drives installing.
        /// </summary>
        private readonly ICollectionView _installedPluginView;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The two views are bound to the collection instances created in the constructor, so
        /// assigning a new collection here does not change what the views track.
        /// </summary>
        public ObservableCollection<Implant> AvailablePlugins { get; set; }
        public ObservableCollection<Implant> InstalledPlugins { get; set; }

        public double InstallationProgress
        {
            get { return _installationProgress; }
            set
            {
                _installationProgress = value;
                Notify(p => p.InstallationProgress);
            }
        } 
        public bool? IsReady
        {
            get { return _isReady; }
            set 
            { 
                _isReady = value;
                Notify(p => p.IsReady);
            }
        }

        public ICollectionView AvailablePluginView { get { return _availablePluginView; } }
        public ICollectionView InstalledPluginView { get { return _installedPluginView; } }

        #endregion Properties
        
        /// <summary>
        /// Order matters: the lists are built before the handlers are subscribed, so the Add calls
        /// made while building do not trigger downloads or deletions.
        /// </summary>
        public PluginViewModel()
        {
            IsReady = true;

            AvailablePlugins = new ObservableCollection<Implant>();
            InstalledPlugins = new ObservableCollection<Implant>();

            // GetDefaultView returns the shared default view of a collection, so bindings to the
            // same collection see these same views.
            _availablePluginView = CollectionViewSource.GetDefaultView(AvailablePlugins);
            _installedPluginView = CollectionViewSource.GetDefaultView(InstalledPlugins);
            
            Initialize();

            _availablePluginView.CollectionChanged += AvailablePluginViewCollectionChanged;
            _installedPluginView.CollectionChanged += InstalledPluginViewCollectionChanged;            
        }

        /// <summary>
        /// Handles only added items; a removal has no NewItems and returns early. For each added
        /// item it unloads the plugin by its full path in the plugin folder, refreshes the main
        /// view model, then deletes the file if present.
        /// </summary>
        private static void AvailablePluginViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null || e.NewItems == null)
                return;

            foreach (Implant item in e.NewItems)
            {
                // If Tag is not an IISDirectoryItem, directoryItem is null and both steps below
                // fail inside their own try blocks, so the loop moves on.
                var directoryItem = item.Tag as IISDirectoryItem;
                try
                {
                    PluginManager.UnloadPlugin(Path.Combine(PluginManager.PluginPath, directoryItem.Filename));
                    WindowManager.MainViewModel.Update();
                }
                catch
                {
                }
                // A separate try block so the file is still deleted when unloading threw.
                try
                {
                    if (File.Exists(Path.Combine(PluginManager.PluginPath, directoryItem.Filename)))
                        File.Delete(Path.Combine(PluginManager.PluginPath, directoryItem.Filename));
                }
                catch
                {
                }
            }
        }

        private void InstalledPluginViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e == null || e.NewItems == null)
                return;

            // Marks the view model busy before any download is started.
            IsReady = false;
            foreach (Implant item in e.NewItems)
            {
                InitializeDownload(item);
            }
        }

        /// <summary>
        /// Downloads one plugin with its own WebClient. The address is Url and Filename joined with
        /// no separator, so Url must end with a slash. The target path is also passed as the user
        /// state, which lets the shared completion handler know which file finished.
        /// </summary>
        private void InitializeDownload(Implant item)
        {
            var directoryItem = item.Tag as IISDirectoryItem;
            var client = new WebClient();
            client.DownloadProgressChanged += WebClientDownloadProgressChanged;
            client.DownloadFileCompleted += WebClientDownloadFileCompleted;
            var pluginFile = Path.Combine(PluginManager.PluginPath, directoryItem.Filename);
            client.DownloadFileAsync(new Uri(directoryItem.Url + directoryItem.Filename), pluginFile, pluginFile);

        }

        /// <summary>
        /// Shared by every download: logs a failure with the target path or loads the plugin from
        /// that path, then marks ready and refreshes the main view model.
        /// </summary>
        private void WebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            InstallationProgress = 0;
            // A cancelled download may carry a null Error and is still logged as failed.
            if (e.Error != null || e.Cancelled)
                Logger.Error("Download plugin '" + e.UserState + "'... FAILED", e.Error);
            else
                PluginManager.LoadPlugin((string)e.UserState);
            IsReady = true;
            WindowManager.MainViewModel.Update();
        }

        /// <summary>
        /// All concurrent downloads write this one property, so it shows whichever download
        /// reported last.
        /// </summary>
        private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            InstallationProgress = e.ProgressPercentage;
        }

        private void Initialize()
        {
            BuildAvailableList();
            BuildInstalledList();
        }

        /// <summary>
        /// Lists remote files ending in ".plugin" (case-insensitive) and adds the ones not
        /// installed yet. A failed directory fetch returns null and leaves the list empty. Name and
        /// version are cut from the filename with Extract, and underscores in the version become
        /// spaces.
        /// </summary>
        private void BuildAvailableList()
        {
            IIS6Directory dir = RetrieveIis6Directory();
            if (dir == null)
                return;
            Logger.Debug("Build HIVE SERVER Plugin list...");

            foreach (var item in dir.DirectoryItems)
            {
                if (item.Filename.ToLower().EndsWith(".plugin"))
                {
                    string pluginName = item.Filename.Extract("", ".");
                    string pluginVersion = item.Filename.Extract(".", ".plugin").Replace("_", " ");
                    Logger.Debug(string.Format("HIVE SERVER Plugin found: {0} ({1})", pluginName, pluginVersion));
                    if (!PluginManager.IsPluginAlreadyInstalled(item.Filename))
                    {
                        // The icon is chosen before RemovePluginInformations runs, because it
                        // looks for the very markers that call strips out.
                        ImageSource icon = ChoosePluginIcon(pluginName);
                        pluginName = RemovePluginInformations(pluginName);
                        AvailablePlugins.Add(new Implant
                            {
                                Icon = icon,
                                Title = pluginName,
                                Version = pluginVersion,
                                Tag = item
                            });
                    }
                }
            }
            Logger.Debug("Build HIVE SERVER Plugin list... DONE");
        }

        /// <summary>
        /// Strips the "ux!_", "uxs!_" and "ns!_" markers (case-sensitive) and then turns
        /// underscores into spaces; underscores are handled last because the markers contain them.
        /// Example: "ux!_My_Tool" becomes "My Tool".
        /// </summary>
        private static string RemovePluginInformations(string pluginName)
        {
            pluginName = pluginName.Replace("ux!_", string.Empty);
            pluginName = pluginName.Replace("uxs!_", string.Empty);
            pluginName = pluginName.Replace("ns!_", string.Empty);
            pluginName = pluginName.Replace("_", " ");
            return pluginName;
        }

        /// <summary>
        /// Loads the directory listing from the plugin page in the launcher settings; any exception
        /// is logged and turned into null, which BuildAvailableList treats as an empty listing.
        /// </summary>
        private static IIS6Directory RetrieveIis6Directory()
        {
            try
            {
                Logger.Debug("Try retrieving HIVE server data...");
                var directory = new IIS6Directory(SettingsManager.LauncherSettings.LauncherPluginPage);
                Logger.Debug("Try retrieving HIVE server data... DONE");
                return directory;
            }
            catch (Exception ex)
            {
                Logger.Error("Try retrieving HIVE server data... FAILED ->", ex);
                return null;
            }
        }

        /// <summary>
        /// Green by default; the marker checks run on the lowercased name and each later match
        /// overrides the earlier ones, so a name holding both "ux!_" and "ns!_" gets yellow.
        /// </summary>
        private static ImageSource ChoosePluginIcon(string pluginName)
        {
            var icon = ImageSourceHelper.GetResourceImage("Images/imps/green.png");
            if (pluginName.ToLower().Contains("ux!_"))
                icon = ImageSourceHelper.GetResourceImage("Images/imps/blue.png");
            if (pluginName.ToLower().Contains("uxs!_"))
                icon = ImageSourceHelper.GetResourceImage("Images/imps/red.png");
            if (pluginName.ToLower().Contains("ns!_"))
                icon = ImageSourceHelper.GetResourceImage("Images/imps/yellow.png");
            return icon;
        }

        /// <summary>
        /// Lists local plugin files that PluginManager reports as installed. Tag is given the same
        /// IISDirectoryItem shape as remote entries, with Url set to the plugin page, so the
        /// download and removal handlers can treat both lists alike.
        /// </summary>
        private void BuildInstalledList()
        {
            Logger.Debug("Build HIVE SERVER Plugin list...");

            foreach (var item in PluginManager.GetInstalledPluginsFiles())
            {
                if (item.ToLower().EndsWith(".plugin"))
                {
                    string pluginName = item.Extract("", ".");
                    string pluginVersion = item.Extract(".", ".plugin").Replace("_", " ");
                    
                    if (PluginManager.IsPluginAlreadyInstalled(item))
                    {                        
                        Logger.Debug(string.Format("LOCAL Plugin found: {0} ({1})", pluginName, pluginVersion));
                        ImageSource icon = ChoosePluginIcon(pluginName);
                        pluginName = RemovePluginInformations(pluginName);
                        InstalledPlugins.Add(new Implant
                        {
                            Icon = icon,
                            Title = pluginName,
                            Version = pluginVersion,
                            Tag = new IISDirectoryItem
                                {
                                    Filename = item,
                                    Url = SettingsManager.LauncherSettings.LauncherPluginPage
                                }
                        });
                    }
                }
            }
            Logger.Debug("Build HIVE SERVER Plugin list... DONE");
        }
    }
}
