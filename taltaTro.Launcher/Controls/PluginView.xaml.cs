using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using taltaTro.Launcher.DragDrop;
using taltaTro.Launcher.ViewModels;

namespace taltaTro.Launcher.Controls
{
	/// <summary>
	/// Interaction logic for PluginView.xaml: plugins are installed and removed by dragging them
	/// between the available and the installed list.
	/// </summary>
	public partial class PluginView
	{
		public PluginView()
		{
			InitializeComponent();

			this.DataContext = new PluginViewModel();

			// One DragId for both lists, so each accepts the items dragged from the other.
			var dragId = Guid.NewGuid().ToString();
			PrepareDragDrop(_availablePlugins, dragId);
			PrepareDragDrop(_installedPlugins, dragId);
		}

		static void PrepareDragDrop(ListView listView, string dragId)
		{
			var dragDropManager = new ListViewDragDropManager(listView) { DragId = dragId };
			dragDropManager.BeforeMoveIsFinished += BeforeMoveIsFinished;
		}

		/// <summary>
		/// The dragged Implant leaves the collection it came from before the drop inserts it into
		/// the target's collection.
		/// </summary>
		static void BeforeMoveIsFinished(object sender, ListViewItem item)
		{
			var source = ItemsControl.ItemsControlFromItemContainer(item).ItemsSource as ObservableCollection<Implant>;
			source.Remove(item.Content as Implant);
		}
	}
}
