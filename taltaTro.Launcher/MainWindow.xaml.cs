/*
 * Code-behind for the launcher's main window, handling its custom buttons and dragging. Each
 * button's mouse-down handler sets a pressed flag on the MainViewModel found in DataContext, and
 * its mouse-up handler clears it. Play also calls NeocronStartupManager.StartNeocron, Config
 * selects a tab, and Exit closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using taltaTro.Hurricane.IO;
using taltaTro.Launcher.NeocronIO;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.ViewModels;

namespace taltaTro.Launcher
{
    public partial class MainWindow
    {
        #region Logger

        private static readonly ILog Logger = LogManager.GetLogger(typeof(MainWindow));

        #endregion Logger

        public MainWindow()
        {
            // The window stays topmost only until WindowLoaded resets it, so it appears in front
            // when first shown.
            Topmost = true;

            InitializeComponent();
        }

        private void CloseButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MoverMouseMove(object sender, MouseEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so the state is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;                         
        }

        private void PlayMouseDown(object sender, MouseButtonEventArgs e)
        {            
            GetViewModel().IsPlayPressed = true;
            NeocronStartupManager.StartNeocron();
        }

        private MainViewModel GetViewModel()
        {
            // Returns null when DataContext is not a MainViewModel, and every handler that calls
            // this would then throw on member access.
            return DataContext as MainViewModel;
        }

        private void PlayMouseUp(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().IsPlayPressed = false;
        }

        private void ConfigMouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().IsConfigPressed = true;
            foreach (TabViewModel tab in GetViewModel().Tabs)
            {
                // Matching ignores case, so a title such as "Configuration" counts; the first
                // match wins, and the selection stays unchanged when no tab matches.
                if (tab.Title.ToLower().Contains("config"))
                {
                    GetViewModel().SelectedTab = tab;
                    break;
                }
            }            
        }

        private void ConfigMouseUp(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().IsConfigPressed = false;
        }

        private void ExitMouseDown(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().IsExitPressed = true;
            Close();
        }

        private void ExitMouseUp(object sender, MouseButtonEventArgs e)
        {
            GetViewModel().IsExitPressed = false;
        }
    }
}
