/*
 * Holds the bindable state of one launcher tab: its title, whether it is active, the plugin it
 * hosts and the content it shows. Each setter stores the value and raises a change notification
 * through Notify, even when the value is unchanged.
 */
using taltaTro.ultimate_launcher.Contracts;
using taltaTro.Hurricane.Xaml;

namespace taltaTro.Launcher.ViewModels
{
    public class TabViewModel : ViewModel<TabViewModel>
    {
        private string _title;
        private bool _isActive;
        private LauncherPlugin _plugin;
        private object _viewContent;

        /// <summary>
        /// Starts inactive with an empty title and no plugin; ViewContent stays null until set.
        /// </summary>
        public TabViewModel()
        {
            IsActive = false;
            Title = string.Empty;
            Plugin = null;
        }
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Notify(p => p.Title);
            }
        }
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                Notify(p => p.IsActive);
            }
        }

        public LauncherPlugin Plugin
        {
            get { return _plugin; }
            set
            {
                _plugin = value;
                Notify(p => p.Plugin);
            }
        }
        public object ViewContent
        {
            get { return _viewContent; }
            set
            {
                _viewContent = value;
                Notify(p => p.ViewContent);
            }
        }
    }
}
