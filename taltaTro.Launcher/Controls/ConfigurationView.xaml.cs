/*
 * Code-behind for the launcher's configuration screen. It builds its own ConfigurationViewModel as
 * the data context, and each path button opens a folder picker seeded with the view model's
 * current value. It writes the chosen folder back only when the picker returns one. The save
 * button persists the settings held by SettingsManager.
 */
using System.Windows;
using taltaTro.Launcher.Settings;
using taltaTro.Launcher.ViewModels;

namespace taltaTro.Launcher.Controls
{
	/// <summary>
	/// Interaction logic for ConfigurationView.xaml
	/// </summary>
	public partial class ConfigurationView
	{
		public ConfigurationView()
		{
			InitializeComponent();

			// GetViewModel relies on this assignment, because it casts DataContext back to
			// ConfigurationViewModel.
			this.DataContext = new ConfigurationViewModel();
		}

		void ButtonClick(object sender, RoutedEventArgs e)
		{
			SettingsManager.LauncherSettings.Save();
		}

		void NeocronPathClick(object sender, RoutedEventArgs e)
		{
			ConfigurationViewModel vm = GetViewModel();
			string path = RequestFolder("Please find me your Neocron 2 installation folder.", vm.NeocronPath);

			// RequestFolder returns an empty string on cancel, so returning here keeps the
			// existing path.
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			vm.NeocronPath = path;
		}

		/// <summary>
		/// Returns the selected folder when the dialog closes with OK, and an empty string
		/// otherwise.
		/// </summary>
		static string RequestFolder(string message, string preSelectedPath)
		{
			var dialog = new System.Windows.Forms.FolderBrowserDialog
			             {
			             	Description = message,
			             	ShowNewFolderButton = false
			             };

			// Only an existing directory is preselected; otherwise the dialog opens at its own
			// default location.
			if (System.IO.Directory.Exists(preSelectedPath))
			{
				dialog.SelectedPath = preSelectedPath;
			}

			var result = dialog.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				return dialog.SelectedPath;
			}
			return string.Empty;
		}

		ConfigurationViewModel GetViewModel()
		{
			// The as cast yields null if DataContext holds another type, and the click handlers
			// would then fail on their first property access.
			return this.DataContext as ConfigurationViewModel;
		}

		void PluginPathClick(object sender, RoutedEventArgs e)
		{
			ConfigurationViewModel vm = GetViewModel();
			string path = RequestFolder("Please find me the Launchers plugin path.", vm.PluginPath);

			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			vm.PluginPath = path;
		}

		void UpdatePathClick(object sender, RoutedEventArgs e)
		{
			ConfigurationViewModel vm = GetViewModel();
			string path = RequestFolder("Please find me the Launchers update path.", vm.UpdatePath);

			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			vm.UpdatePath = path;
		}
	}
}
