using System.Windows;
using taltaTro.Launcher.ViewModels;

namespace taltaTro.Launcher.Controls
{
	/// <summary>
	/// Interaction logic for NewsView.xaml
	/// </summary>
	public partial class NewsView
	{
		public NewsView()
		{
			InitializeComponent();

			// Each view owns a fresh view model that its bindings resolve against.
			this.DataContext = new NewsViewModel();
		}
	}
}
