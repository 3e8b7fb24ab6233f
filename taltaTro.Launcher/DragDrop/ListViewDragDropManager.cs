using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using taltaTro.Hurricane.InterOp.Devices.Mouse;
using taltaTro.Hurricane.InterOp.Reflection;
using taltaTro.Hurricane.InterOp.WinApi.Enumerators;
using taltaTro.Hurricane.Xaml;

namespace taltaTro.Launcher.DragDrop
{
    /// <summary>
    /// Managed drag & drop within a ListView. 
    /// </summary>
    public class ListViewDragDropManager : IDisposable
    {
        #region Delegates

        public delegate void BeforeItemIsMoved(object sender, ListViewItem item);

        #endregion

        #region Events

        /// <summary>
        /// Fires, if the item during drag and drop operation is moved to the another position.
        /// </summary>
        public event BeforeItemIsMoved BeforeMoveIsFinished;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates, wether drag and drop is enabled
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Holds the ListVew, which is managed by ListViewDragDropManager.
        /// </summary>
        public ListView ListView
        {
            get { return _listView; }
        }

        #endregion

        // Holds the ListView
        private readonly ListView _listView;

        //
        // Holds a id for the current dragging operation
        //
        private string _dragId;

        // Holds the Drag Adorner -> precise mouse movement during drag operation
        private DragAdorner _dragAdorner;
        private AdornerLayer _adornerLayer;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of ListViewDragManager and prepares the specified listView for drag&amp;drop operation
        /// </summary>
        /// <param name="listView">The listView</param>
        public ListViewDragDropManager(ListView listView)
        {
            IsEnabled = true;
            _listView = listView;
            // Each manager gets its own DragId, so by default only the manager that started a drag
            // accepts the drop. Two managers must be given the same DragId to exchange items.
            _dragId = Guid.NewGuid().ToString();
            AutomaticDragHandling = true;
            PrepareListView();
        }

        #endregion

        #region Listview preparation
        /// <summary>
        /// Initialize the listview
        /// </summary>
        private void PrepareListView()
        {
            _listView.AllowDrop = true;
            _listView.DragEnter += ListViewDragEnter;
            _listView.Drop += ListViewDrop;
            _listView.PreviewMouseMove += ListViewPreviewMouseMove;
            _listView.DragOver += ListViewDragOver;
            _listView.DragLeave += ListViewDragLeave;

            // Remove the drag adorner when the left mouse button is released
            MouseInputs.OnMouseEvent += Mouse_OnMouseEvent;
        }

        /// <summary>
        /// The global hook reports a button release anywhere on screen, including outside the
        /// ListView where no Drop event reaches this manager. The adorner is therefore still
        /// removed.
        /// </summary>
        private void Mouse_OnMouseEvent(MouseEventFlags mouseEventFlags)
        {
            if (mouseEventFlags == MouseEventFlags.LeftUp)
            {
                DestroyAdorner();
            }
        }

        /// <summary>
        /// Hide the drag adorner, if the mouse is no longer over the listview
        /// </summary>
        private void ListViewDragLeave(object sender, DragEventArgs e)
        {
            // DragLeave also fires when the cursor crosses between child elements of the list, so
            // the real mouse position decides whether the adorner is hidden.
            bool isMouseOverListView = UiHelper.IsMouseOver(_listView);
            if (!isMouseOverListView)
            {

                if (_adornerLayer != null) { _adornerLayer.Visibility = Visibility.Collapsed; }
            }

            else if (_adornerLayer != null) { _adornerLayer.Visibility = Visibility.Visible; }
        }

        /// <summary>
        /// Update the position of the adorner
        /// </summary>
        private void ListViewDragOver(object sender, DragEventArgs e)
        {
            UpdateAdornerPosition();
        }

        /// <summary>
        /// On previewmouse move, the drag process is initialized
        /// </summary>
        private void ListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only when an item is selected. While DoDragDrop runs its modal loop,
            // further mouse moves do not start another drag.
            if (_listView.SelectedItem == null)
            {
                return;
            }
            if (Mouse.LeftButton == MouseButtonState.Pressed && AutomaticDragHandling)
            {
                DoDrag();
            }
        }

        #endregion

        #region Initialize drag

        /// <summary>
        /// Forces the ListViewDragDropManager prepare the drag handling.
        /// </summary>
        public void DoDrag(DependencyObject dependencyObject)
        {
            if (!IsEnabled)
            {
                return;
            }

            // A null argument means the drag starts from the managed ListView itself.
            DependencyObject source = dependencyObject ?? _listView;

            DependencyObject hittingDependencyObject = (source as Visual).GetHittingDependencyObject();
            ListViewItem itemToDrag = GetCurrentHoveredItem(source as Visual, _listView);

            if (IsIgnoredDragContent(itemToDrag))
            {
                return;
            }

            // An empty type array turns its filter off. Types are compared with GetType(), so
            // subclasses of a listed type do not match.
            if (_ignoredDragTypes.Length > 0 && IsIgnoredDragType(hittingDependencyObject))
            {
                return;
            }

            // A non-empty drag-location list acts as a whitelist: the element under the cursor
            // must be exactly one of these types.
            if (_dragLocations.Length > 0 && !IsDragLocation(hittingDependencyObject))
            {
                return;
            }

            // Perpare for a new dragging operation -> no artifacts
            DestroyAdorner();

            // Initialize the drag adorner
            _adornerLayer = InitializeAdornerLayer(itemToDrag);

            // Log the drag
            LogDrag(source);

            // The hook must be active before DoDragDrop blocks, so the release can be caught.
            // DestroyAdorner removes the hook again.
            MouseInputs.Hook();

            // Try to drag
            TryDoDrag(source, itemToDrag);
        }

        /// <summary>
        /// Tries to drag....
        /// </summary>
        /// <param name="source"></param>
        /// <param name="itemToDrag"></param>
        private void TryDoDrag(DependencyObject source, ListViewItem itemToDrag)
        {
            // DoDragDrop blocks until the drop or cancel completes. Any exception is swallowed
            // after the adorner is cleaned up.
            try
            {
                // Initialize the drag & drop operation
                DataObject dataObject = new DataObject(_dragId, new DragDataContainer { ListViewItem = itemToDrag, SourceDependencyObject = source });
                // The payload is stored under _dragId, which is what limits accepting drops to
                // managers sharing the same DragId.
                System.Windows.DragDrop.DoDragDrop(source, dataObject, DragDropEffects.Move | DragDropEffects.Link);
            }
            catch (Exception)
            {
                // Destory the the dragging adorner, if something occured....
                DestroyAdorner();
            }
        }

        // Log the drag operation here
        private static void LogDrag(DependencyObject source)
        {
            // Do nothing
        }

        // Determines, if the item which is dragged should be ignored
        private bool IsIgnoredDragContent(ListViewItem itemToDrag)
        {
            return _ignoreDragContentType.Any(type => itemToDrag.Content.GetType() == type);
        }

        private bool IsDragLocation(DependencyObject hittingDependencyObject)
        {
            return _dragLocations.Any(type => hittingDependencyObject.GetType() == type);
        }

        // Determines, if the hitting object should be ignored
        private bool IsIgnoredDragType(DependencyObject hittingDependencyObject)
        {
            return _ignoredDragTypes.Any(type => hittingDependencyObject.GetType() == type);
        }

        // Determines, if the dropped item should be ignored...
        private bool IsIgnoredDropContent(ListViewItem itemToDrop)
        {
            return _ignoreDropContentType.Any(type => itemToDrop.Content.GetType() == type);
        }

        /// <summary>
        /// Forces the ListViewDragDropManager prepare the drag handling.
        /// </summary>
        public void DoDrag()
        {
            DoDrag(null);
        }

        #endregion

        #region Drop handling

        /// <summary>
        /// Handle the drop operation. Try to determine the source origin and move the item before dropping it...
        /// </summary>
        private void ListViewDrop(object sender, DragEventArgs e)
        {
            // Destroy the dragging adorner
            DestroyAdorner();

            // Reset item opacity
            ResetItemOpacity();

            // Check if drag&drop policy....
            if (!IsEnabled)
            {
                return;
            }

            // Check if the data which is dragged is supported....
            if (!e.Data.GetDataPresent(_dragId))
            {
                return;
            }

            // Extract the data
            object data = e.Data.GetData(_dragId);
            // A payload of another type becomes the default struct, whose ListViewItem is null, so
            // the next check ends the drop.
            DragDataContainer dragDataContainer = data is DragDataContainer ? (DragDataContainer)data : default(DragDataContainer);
            ListViewItem itemToDrag = dragDataContainer.ListViewItem;
            if (itemToDrag == null)
            {
                return;
            }

            ListView sourceList = dragDataContainer.SourceDependencyObject as ListView;

            // Extract the content
            object content = itemToDrag.Content;

            // Identify the drop target position
            ListView targetLv = _listView;
            // If nothing is under the cursor, or the hovered content is not found, the index is 0
            // and the item is inserted at the top.
            ListViewItem currentHoveredItem = GetCurrentHoveredItem(targetLv, targetLv);
            int currentHoveredItemIndex = GetIndexOfListViewItem(currentHoveredItem, targetLv);

            // Check if blackhole drop occurs...
            if (IsBlackHoleDrop(itemToDrag, content))
            {
                return;
            }

            // Log the drop
            LogDrop(sourceList, dragDataContainer);

            // Prevent already handled items from dropping
            if (dragDataContainer.AlreadyHandled)
            {
                return;
            }

            // Check if the item should be ignored...
            if (IsIgnoredDropContent(itemToDrag))
            {
                return;
            }

            // The container is a struct, so this flag is set on a local copy; only what is written
            // back through SetData travels with the data object.
            dragDataContainer.AlreadyHandled = true;
            e.Data.SetData(_dragId, dragDataContainer);

            // Notify if the item will be dropped to another position
            if (BeforeMoveIsFinished != null)
            {
                BeforeMoveIsFinished(this, itemToDrag);
            }

            // Try to move the item before drop occurs...
            TryMoveItem(targetLv, content, currentHoveredItemIndex);
        }

        /// <summary>
        /// Checks if the drop is a black hole drop.
        /// This happens when ModifierDragDrop could not determine where the sources belong to.
        /// </summary>
        /// <param name="draggedItem"></param>
        /// <param name="targetListItem"></param>
        /// <returns></returns>
        private static bool IsBlackHoleDrop(ListViewItem draggedItem, object targetListItem)
        {
            // Walks up from the ListView that holds the dragged item and reports whether the
            // dragged content is one of its ancestors.
            ListView parent = draggedItem.TryFindTheControl<ListView>();
            return NestedItemFound(parent, targetListItem);
        }

        /// <summary>
        /// Iterates through the nested child items.
        /// </summary>
        /// <param name="sourceObject"></param>
        /// <param name="targetObject"></param>
        /// <returns></returns>
        private static bool NestedItemFound(DependencyObject sourceObject, object targetObject)
        {
            // Recursion depth equals the tree depth and ends at the root, where the parent is
            // null. The match is by reference.
            DependencyObject parent = sourceObject.GetParent();
            // No parent found => exit...
            if (parent == null)
            {
                return false;
            }

            // Target found...
            if (parent == targetObject)
            {
                return true;
            }

            // Iterate...
            return NestedItemFound(parent, targetObject);
        }

        /// <summary>
        /// Log the drop
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="dragDataContainer"></param>
        private void LogDrop(ListView sourceList, DragDataContainer dragDataContainer)
        {
            // Do nothing
        }

        /// <summary>
        /// Tries to move the item before dropping...
        /// </summary>
        private void TryMoveItem(ListView listView, object content, int currentHoveredItemIndex)
        {
            // Without ItemsSource the Items collection is edited directly. With ItemsSource, WPF
            // rejects changes to Items, so the bound collection is changed by reflection instead.
            if (listView.ItemsSource == null)
            {
                // The item is removed before the insert, using an index taken before the removal.
                // For [A,B,C,D], dropping A on C (index 2) gives [B,C,A,D]; dropping D on B (index
                // 1) gives [A,D,B,C].
                if (listView.Items.Contains(content))
                {
                    listView.Items.Remove(content);
                }
                _listView.Items.Insert(currentHoveredItemIndex, content);
            }
            else
            {
                // Handle IList
                ReflectionHelper.InvokationResult invokationResult = listView.ItemsSource.TryInvokeMethod("Contains", content);
                // Removal only touches this list. Content dragged in from another list is inserted
                // without being removed from its source.
                if (!invokationResult.ExceptionOccurred && (bool)invokationResult.ReturnedObject)
                {
                    listView.ItemsSource.TryInvokeMethod("Remove", content);
                }

                // Insert
                _listView.ItemsSource.TryInvokeMethod("Insert", currentHoveredItemIndex, content);
            }
        }

        #endregion

        #region Drag helper
        /// <summary>
        /// Destroy the current adorner
        /// </summary>
        private void DestroyAdorner()
        {
            // Unhook events
            MouseInputs.UnHook();

            // No adorner or adornerLayer available -> abort
            if (_adornerLayer == null || _dragAdorner == null)
            {
                return;
            }

            // _adornerLayer is kept; clearing _dragAdorner is enough to make UpdateAdornerPosition
            // stop.
            _adornerLayer.Remove(_dragAdorner);
            _adornerLayer.Visibility = Visibility.Visible;
            _dragAdorner = null;
        }

        #endregion

        #region Helper functions
        /// <summary>
        /// Checks, if the drag data could be dropped...
        /// </summary>
        private void ListViewDragEnter(object sender, DragEventArgs e)
        {
            // Set effects
            if (!e.Data.GetDataPresent(_dragId) || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }

            // Update position
            UpdateAdornerPosition();
        }

        /// <summary>
        /// Gets the item wich is below the current mouse position...
        /// </summary>
        /// <returns></returns>
        private ListViewItem GetCurrentHoveredItem(Visual visualObject, ListView listView)
        {
            // Determine the dependencyObject which is below the current cursor
            DependencyObject hittingDependencyObject = visualObject.GetHittingDependencyObject();

            // Get the ListViewItem
            ListViewItem listViewObject = hittingDependencyObject.TryFindTheControl<ListViewItem>();

            // The container is looked up by index in the managed list. When nothing matches, the
            // index is 0, so the first item's container is returned, or null if it is not
            // generated.
            return _listView.ItemContainerGenerator.ContainerFromIndex(GetIndexOfListViewItem(listViewObject, listView)) as ListViewItem;
        }

        /// <summary>
        /// Gets the itemindex of the contentcontrol, with respect to the binded items inside the listview...
        /// </summary>
        /// <param name="listViewItem"></param>
        /// <param name="listView"></param>
        /// <returns></returns>
        private static int GetIndexOfListViewItem(ContentControl listViewItem, ListView listView)
        {
            // Output...
            if (listViewItem == null)
            {
                return 0;
            }

            // Identify the position of the source item...
            for (int i = 0; i < listView.Items.Count; i++)
            {
                // Extract the item....
                object item = listView.Items[i];
                // Items are matched by reference, and the first match wins when the same object
                // appears more than once.
                if (item == listViewItem.Content)
                {
                    return i;
                }
            }

            return 0;
        }

        #endregion

        #region Adorner handling
        /// <summary>
        /// Initialize the adorner layer - the element which is dragged around...
        /// </summary>
        /// <param name="itemToDrag"></param>
        private AdornerLayer InitializeAdornerLayer(UIElement itemToDrag)
        {
            // Create the brush which determines the appearance of the dragged visual object....
            VisualBrush br = new VisualBrush(itemToDrag);

            // Create the adorner
            _dragAdorner = new DragAdorner(_listView, itemToDrag.RenderSize, br) { Opacity = 0.5 };

            // Identify the mouse position
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_listView);
            layer.Add(_dragAdorner);
            MouseInputs.GetMousePosition(_listView);

            return layer;
        }

        /// <summary>
        /// Update the dragged adorner with the current mouse position, eg. the window follows the mouse...
        /// </summary>
        private void UpdateAdornerPosition()
        {
            // No adorner available -> nothing to update
            if (_adornerLayer == null || _dragAdorner == null)
            {
                return;
            }
            Point mousePos = MouseInputs.GetMousePosition(_listView);

            // Update the adorners position
            _dragAdorner.SetOffsets(mousePos.X, mousePos.Y);

            // Set the opacity to the hovered item...
            ResetItemOpacity();
            ListViewItem itemBelowMouse = GetCurrentHoveredItem(_listView, _listView);
            if (itemBelowMouse == null)
            {
                return;
            }
            itemBelowMouse.Opacity = 0.75;

            ListView hoveredListView = itemBelowMouse.TryFindTheControl<ListView>();
            if (hoveredListView == null)
            {
                DestroyAdorner();
            }
        }

        /// <summary>
        /// Resets the opacity of all items in the listview to 1.0...
        /// </summary>
        private void ResetItemOpacity()
        {
            // Set the item opacity to the hovered item...
            for (int i = 0; i < _listView.Items.Count; i++)
            {
                // Containers that are not generated, for example under virtualization, return null
                // and are skipped.
                ListViewItem lvi = _listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (lvi != null)
                {
                    lvi.Opacity = 1.0;
                }
            }
        }

        #endregion

        #region Disposable

        /// <summary>
        /// MouseInputs.OnMouseEvent is static and would keep this manager alive until the handler
        /// is removed. The ListView event handlers stay attached.
        /// </summary>
        public void Dispose()
        {
            MouseInputs.OnMouseEvent -= Mouse_OnMouseEvent;
            MouseInputs.UnHook();
        }

        #endregion

        /// <summary>
        /// Container which is used as dragdata information
        /// </summary>
        private struct DragDataContainer
        {
            public DependencyObject SourceDependencyObject;

            public ListViewItem ListViewItem;

            public bool AlreadyHandled;
        }


        #region Drag and drop options

        /// <summary>
        /// Gets or sets a string that uniquely identifies this ListViewDragManager instance
        /// to control exactly which ListViewDragManager can drop items that it starts dragging.
        /// <para>For example, if you have two ListView groups on a page and want to prevent the user from 
        /// dragging items between them, set a different DragId on each one.  On the other hand, if you have
        /// two ListView groups and want the user to be able to drag between them, set the same
        /// DragId on them.</para>
        /// </summary>
        public string DragId
        {
            get { return _dragId; }
            // The new id applies to later drags and to the drop checks. A drag already running
            // keeps the data format it was started with.
            set { _dragId = value; }
        }

        /// <summary>
        /// Gets or sets whether dragging will be automatically detected.  When this property is true,
        /// the ListView is wired up to automatically detect mouse-down and mouse-move events, which
        /// trigger the drag-drop event.  When this property is true, you do not need to call the 
        /// DoDrag method to initiate dragging.
        /// </summary>
        public bool AutomaticDragHandling { get; set; }

        // Determines which items should be ignored...
        private Type[] _ignoreDragContentType = new Type[0];
        // Determines which items should be ignored...
        private Type[] _ignoreDropContentType = new Type[0];
        // Determines which visuals should be ignored...
        private Type[] _ignoredDragTypes = new Type[0];

        // Determes where an drag&drop operation is valid...
        private Type[] _dragLocations = new Type[0];

        /// <summary>
        /// Each setter replaces the whole previous list. Passing no types clears the filter, and
        /// null is rejected.
        /// </summary>
        public void SetIgnoredDragContent(params Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
            _ignoreDragContentType = types;
        }

        public void SetIgnoredUnderlyingDragTypes(params Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
            _ignoredDragTypes = types;
        }

        public void SetDragLocations(params Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
            _dragLocations = types;
        }

        public void SetIgnoredDropContent(params Type[] types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
            _ignoreDropContentType = types;
        }

        #endregion
    }
}
