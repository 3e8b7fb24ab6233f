/*
 * Builds the launcher's tab list: three built-in tabs wrapped in StandardPlugin, then one tab for
 * each externally loaded plugin that is not background-only. It follows selection through the
 * default collection view of Tabs, marks the current tab active and publishes its title, the tab
 * itself and its plugin's View for binding. Update reconciles the tabs with the loader's current
 * instances by removing stale tabs and then adding missing ones. PluginManager has to be
 * initialized before construction, since the built-in tabs take its HostCommunication and external
 * tabs come from its loader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using taltaTro.Hurricane.Xaml;
using taltaTro.Launcher.Controls;
using taltaTro.Launcher.PluginManagement;
using taltaTro.Launcher.Settings;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.Launcher.ViewModels
{
    public class MainViewModel : ViewModel<MainViewModel>
    {
        private ObservableCollection<TabViewModel> _tabs;
	    private TabViewModel _selectedTab;
        private object _activatedPlugin;
        private string _activatedPluginName;
        private bool? _isPlayPressed;
        private bool? _isExitPressed;
        private bool? _isConfigPressed;
        private object _view;

        public ObservableCollection<TabViewModel> Tabs
        {
            get { return _tabs; }
            set
            {
                _tabs = value;
                Notify(x => x.Tabs);
            }
        }

	    public TabViewModel SelectedTab
	    {
		    get { return _selectedTab; }
		    set
		    {
			    _selectedTab = value;
			    Notify(x => x.SelectedTab);
		    }
	    }

        public object ActivatedPlugin
        {
            get { return _activatedPlugin; }
            set
            {
                _activatedPlugin = value;
                Notify(x => x.ActivatedPlugin);
            }
        }

        /// <summary>
        /// Reads UpdateLevel from the settings on each get and never raises a change notification.
        /// </summary>
        public string LauncherVersion
        {
            get { return SettingsManager.LauncherSettings.UpdateLevel.ToString(); }
        }

        public string ActivatedPluginName
        {
            get { return _activatedPluginName; }
            set
            {
                _activatedPluginName = value;
                Notify(x => x.ActivatedPluginName);
            }
        }

        public bool? IsPlayPressed
        {
            get { return _isPlayPressed; }
            set
            {
                _isPlayPressed = value;
                Notify(x => x.IsPlayPressed);
            }
        }

        public bool? IsExitPressed
        {
            get { return _isExitPressed; }
            set
            {
                _isExitPressed = value;
                Notify(x => x.IsExitPressed);
            }
        }

        public bool? IsConfigPressed
        {
            get { return _isConfigPressed; }
            set
            {
                _isConfigPressed = value;
                Notify(x => x.IsConfigPressed);
            }
        }

        public object View
        {
            get { return _view; }
            set
            {
                _view = value;
                Notify(x => x.View);
            }
        }

        /// <summary>
        /// Default view over Tabs, created in Initialize; its current item decides which tab is
        /// active.
        /// </summary>
        private ICollectionView _tabsView;

	    public ICollectionView TabsView
	    {
		    get
		    {
			    return _tabsView;
		    }
	    }

        /// <summary>
        /// Tabs is assigned before Initialize because Initialize adds to it.
        /// </summary>
        public MainViewModel()
        {
            Tabs = new ObservableCollection<TabViewModel>();
            Initialize();
        }

	    private void TabsViewCurrentChanged(object sender, EventArgs e)
	    {
		    HandleTabActivationChange(sender);
	    }

	    /// <summary>
	    /// Keeps at most one tab active: all tabs are cleared first, then the view's current item
	    /// is marked. If the current item is not a TabViewModel, for instance on an empty list,
	    /// every tab ends inactive, but ActivatedPluginName, ActivatedPlugin and View keep their
	    /// previous values.
	    /// </summary>
	    private void HandleTabActivationChange(object sender)
	    {
		    var currentItemViewSource = sender as ListCollectionView;

			if (currentItemViewSource == null)
			{
				return;
			}
				
			ResetActivation(currentItemViewSource);

			var tabViewModel = currentItemViewSource.CurrentItem as TabViewModel;
			if (tabViewModel == null)
			{
				return;
			}
				
			tabViewModel.IsActive = true;
			ActivatedPluginName = tabViewModel.Title;
			ActivatedPlugin = tabViewModel;
			// Placeholder tabs carry no Plugin, so selecting one clears View.
			View = tabViewModel.Plugin == null ? null : tabViewModel.Plugin.View;
	    }

        private static void ResetActivation(ListCollectionView listCollectionView)
        {
            foreach (TabViewModel viewModel in listCollectionView)
            {
                viewModel.IsActive = false;
            }
        }

        public void Initialize()
        {
            Tabs.Add(CreateTab("news", new StandardPlugin(PluginManager.HostCommunication, new NewsView(), new StandardMetaData { Name = "News" })));
            Tabs.Add(CreateTab("configuration", new StandardPlugin(PluginManager.HostCommunication, new ConfigurationView(), new StandardMetaData { Name = "Configuration" })));
            Tabs.Add(CreateTab("plugins", new StandardPlugin(PluginManager.HostCommunication, new PluginView(), new StandardMetaData { Name = "Plugins" })));
            ImplementExternalPlugins(Tabs);
			// The view is created and hooked after all initial tabs are added.
			// HandleTabActivationChange is then called once by hand so a tab is active before any
			// user selection. GetDefaultView over an ObservableCollection yields the
			// ListCollectionView the handler needs.
			_tabsView = CollectionViewSource.GetDefaultView(Tabs);
			_tabsView.CurrentChanged += TabsViewCurrentChanged;
			HandleTabActivationChange(_tabsView);
        }

	    /// <summary>
	    /// Skips external plugins when the loader is null, which happens when
	    /// PluginManager.Initialize failed before building it.
	    /// </summary>
	    private static void ImplementExternalPlugins(ObservableCollection<TabViewModel> tabs)
        {
            if (PluginManager.ExternalTypeLoader != null)
            {
                foreach (var plugin in PluginManager.ExternalTypeLoader.LoadedTypeInstances)
                {
                    AddPluginName(tabs, plugin);
                }
            }
        }

        private static TabViewModel CreateTab(string title, LauncherPlugin plugin)
        {
            var tab = new TabViewModel
                          {
                              Title = title,
                              Plugin = plugin
                          };
            return tab;
        }

        /// <summary>
        /// Plugins marked IsBackgroundWorkerOnly get no tab. If reading the metadata throws, for
        /// instance on null MetaData, a titled placeholder tab without a Plugin is added instead.
        /// </summary>
        private static void AddPluginName(ObservableCollection<TabViewModel> tabs, LauncherPlugin plugin)
        {
            try
            {
                if (plugin.MetaData.IsBackgroundWorkerOnly)
                {
                    return;
                }
                tabs.Add(CreateTab(plugin.MetaData.MenuCaption, plugin));
            }
            catch (Exception)
            {
                tabs.Add(new TabViewModel { Title = "### unkown ###" });
            }
        }

        /// <summary>
        /// Removal comes before adding because IsTabViewModelAlreadyLoaded reads every tab's
        /// Plugin.MetaData, and RemoveUnloadedTabs first drops each tab whose Plugin is null.
        /// </summary>
        public void Update()
        {
            RemoveUnloadedTabs();
            AddTabs();
        }

        private void AddTabs()
        {
            foreach (var launcherPlugin in PluginManager.ExternalTypeLoader.LoadedTypeInstances)
            {
                // A tab is matched by MetaData.Name, not by its MenuCaption title. Two plugins
                // with the same name therefore get only one tab.
                // A plugin without metadata gets its placeholder tab again, as at start.
                if (launcherPlugin.MetaData == null || !IsTabViewModelAlreadyLoaded(launcherPlugin.MetaData.Name))
                {
                    AddPluginName(Tabs, launcherPlugin);
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively against every tab, the built-in ones included. An external
        /// plugin named "news" therefore counts as already loaded because of the built-in tab named
        /// "News".
        /// </summary>
        private bool IsTabViewModelAlreadyLoaded(string pluginName)
        {
            foreach (TabViewModel tabViewModel in Tabs)
            {
                if (tabViewModel.Plugin.MetaData.Name.ToLower() == pluginName.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Built-in tabs are kept even though their names are not in the loader; placeholder tabs
        /// without a Plugin are removed, and AddTabs adds them again. Tabs are collected
        /// first and removed afterwards so Tabs is not changed during enumeration.
        /// </summary>
        private void RemoveUnloadedTabs()
        {
            var tabsToDelete = new List<TabViewModel>();
            foreach (TabViewModel tabViewModel in Tabs)
            {
                // Example: a tab for a plugin named "Radio" that no longer appears among the
                // loader's instances and is not a StandardPlugin is removed. The built-in tabs
                // survive because they are StandardPlugin instances.
                if (tabViewModel.Plugin == null || (!PluginManager.IsPluginAlreadyLoaded(tabViewModel.Plugin.MetaData.Name) && !IsStandardPlugin(tabViewModel)))
                {
                    tabsToDelete.Add(tabViewModel);
                }
            }

            foreach (var tabViewModel in tabsToDelete)
            {
                Tabs.Remove(tabViewModel);
            }
        }

        /// <summary>
        /// A type test, so subclasses of StandardPlugin also count as built-in.
        /// </summary>
        private bool IsStandardPlugin(TabViewModel tabViewModel)
        {
            if (tabViewModel.Plugin is StandardPlugin)
            {
                return true;
            }
            return false;
        }
    }
}
