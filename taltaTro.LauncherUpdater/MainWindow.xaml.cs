namespace taltaTro.LauncherUpdater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the splash shown while an update downloads.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
