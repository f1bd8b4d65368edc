/*
 * Extends a ListView over one item type with row drag-and-drop reordering, header-click sorting
 * through a command, GridView columns built from a metadata collection, a bindable collection that
 * mirrors the selection, and automatic column-width refresh. A left press over a row records its
 * index and point. A later mouse move past the drag threshold selects that row and runs a blocking
 * DoDragDrop with the item as data. While dragging, DragOver flags the container under the cursor,
 * and Drop moves or inserts the item in the ObservableCollection source, then runs
 * AfterDropCommand. The constructor wires the drag, sort and width handlers; the other features
 * react to dependency-property changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SharpF2.Commands;
using SharpF2.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Binding = System.Windows.Data.Binding;

namespace SharpF2.Components
{
    /// <summary>
    /// ItemType is restricted to reference types so the many "as ItemType" casts, null checks and
    /// reference comparisons compile and use null to mean "no item".
    /// </summary>
    public class ListViewExtended<ItemType> : ListView
        where ItemType : class

    {
        /// <summary>
        /// Receives the clicked column; the argument is null when the header belongs to no column
        /// or to a column that is not a GridViewColumnExtension&lt;ItemType&gt;, and the command
        /// still gets that null.
        /// </summary>
        public SharpF2.Commands.DelegateCommand<GridViewColumnExtension<ItemType>> SortColumnCommand
        {
            get { return (SharpF2.Commands.DelegateCommand<GridViewColumnExtension<ItemType>>)GetValue(SortColumnCommandProperty); }
            set { SetValue(SortColumnCommandProperty, (value)); }
        }

        public static readonly DependencyProperty SortColumnCommandProperty =
            DependencyProperty.Register("SortColumnCommand", typeof(SharpF2.Commands.DelegateCommand<GridViewColumnExtension<ItemType>>), typeof(ListViewExtended<ItemType>));
                                         

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // The handler sits on the ListView, so Click arrives bubbled up from the header row
            // and OriginalSource identifies which header was pressed.
            GridViewColumnHeader gVCH = e.OriginalSource as GridViewColumnHeader;
            if (null == gVCH) return;

            GridViewColumnExtension<ItemType> resCol = gVCH.Column as GridViewColumnExtension<ItemType>;

            if (this.SortColumnCommand == null) return;
            if (this.SortColumnCommand.CanExecute(resCol))
            {
                this.SortColumnCommand.Execute(resCol);
            }
        }

        private void SortableInitialize()
        {
            // One handler on the control covers every GridViewColumnHeader, including headers of
            // columns added later by UpdateColumns.
            this.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(ColumnHeader_Click));
        }

        /// <summary>
        /// Set on a left press that lands on a row and cleared when a drag starts, so one press
        /// starts at most one drag.
        /// </summary>
        private bool canInitiateDrag;
        /// <summary>
        /// Index of the pressed row; -1 means there is no pending drag source.
        /// </summary>
        private int indexToSelect;
        /// <summary>
        /// The current ItemsSource when it implements INotifyInnerDataChanged, kept so its handler
        /// can be removed when the source changes.
        /// </summary>
        private INotifyInnerDataChanged insource;
        private ItemType itemUnderDragCursor;
        /// <summary>
        /// Press position in this control's coordinates; (-10000, -10000) when the press missed
        /// every row.
        /// </summary>
        private Point pointMouseDown;

        public ListViewExtended()
        {
            DragNDropInitialize();
            SortableInitialize();
            ColumnWidthInitialize();
        }

        /// <summary>
        /// Executed with a null parameter only after a drop actually moved or inserted an item.
        /// </summary>
        public ICommand AfterDropCommand
        {
            get { return (ICommand)GetValue(AfterDropCommandProperty); }
            set { SetValue(AfterDropCommandProperty, value); }
        }

        public static readonly DependencyProperty AfterDropCommandProperty =
            DependencyProperty.Register("AfterDropCommand", typeof(ICommand), typeof(ListViewExtended<ItemType>));

        /// <summary>
        /// True only for the duration of the blocking DoDragDrop call inside OnPreviewMouseMove.
        /// </summary>
        public bool IsDragInProgress { get; private set; }

        /// <summary>
        /// A drag may start only while the left button is still held, the press landed on a row,
        /// and the cursor has moved outside the threshold box around the press point.
        /// </summary>
        private bool CanStartDragOperation
        {
            get
            {
                if (Mouse.LeftButton
                    != MouseButtonState.Pressed) return false;
                if (!canInitiateDrag) return false;
                if (indexToSelect == -1) return false;
                if (!HasCursorLeftDragThreshold) return false;

                return true;
            }
        }

        /// <summary>
        /// Builds a box centred on the press point and reports whether the cursor is now outside
        /// it. Its width is twice the system horizontal drag distance, and its height is twice the
        /// smaller of the vertical drag distance and the press point's distance to the row's nearer
        /// top or bottom edge. Example: a vertical distance of 4 and a press 1 pixel below the
        /// row's top give vertOffset 1 and a box 2 pixels high, so moving just over 1 pixel up or
        /// down already counts.
        /// </summary>
        private bool HasCursorLeftDragThreshold
        {
            get
            {
                if (indexToSelect < 0) return false;

                ListViewItem item
                 = GetListViewItem(indexToSelect);
                // No container, as while containers are generated, counts as no item.
                if (item == null) return false;
                Rect bounds = VisualTreeHelper.GetDescendantBounds(item);
                // The press point is stored in ListView coordinates, so it is translated into the
                // row's own space before being compared with the row bounds.
                Point ptInItem
                    = TranslatePoint(pointMouseDown, item);

                // In case the cursor is at the very top or bottom of the ListViewItem
                // then we want to make the threshold box leak out of the element above
                // and below to make it easier to initiate a drag operation
                // when the cursor is at the listbox item's upper or lower extents.

                double topOffset
                    = Math.Abs(ptInItem.Y);
                double bottomOffset
                    = Math.Abs(bounds.Height - ptInItem.Y);
                double vertOffset
                    = Math.Min(topOffset, bottomOffset);

                double width
                    = SystemParameters.MinimumHorizontalDragDistance * 2;
                double height
                    = Math.Min(
                        SystemParameters.MinimumVerticalDragDistance,
                        vertOffset) * 2;
                Size szThreshold
                    = new Size(width, height);

                Rect rect
                    = new Rect(pointMouseDown, szThreshold);
                // Shifting by half the size centres the box on the press point; a width of 8
                // starts it 4 pixels to the left.
                rect.Offset(szThreshold.Width / -2, szThreshold.Height / -2);

                var ptMouse
                    = MouseUtilities.GetMousePosition(this);
                return !rect.Contains(ptMouse);
            }
        }

        /// <summary>
        /// Scans the items in order and returns the index of the first row container whose bounds
        /// contain the cursor, or -1. Items with no generated container, and all items while
        /// generation is unfinished, never match.
        /// </summary>
        private int IndexUnderDragCursor
        {
            get
            {
                int index = -1;

                for (int i = 0; i < Items.Count; ++i)
                {
                    ListViewItem item = GetListViewItem(i);

                    if (IsMouseOverTarget(item))
                    {
                        index = i;
                        break;
                    }
                }

                return index;
            }
        }

        /// <summary>
        /// Hit-tests at the cursor and walks up from the hit element, switching to the logical tree
        /// for elements that are not visuals, until it meets a ScrollBar or runs out of parents.
        /// </summary>
        private bool IsMouseOverScrollbar
        {
            get
            {
                Point ptMouse = MouseUtilities.GetMousePosition(this);
                HitTestResult res = VisualTreeHelper.HitTest(this, ptMouse);
                if (res == null) return false;

                DependencyObject depObj = res.VisualHit;
                while (depObj != null)
                {
                    if (depObj is ScrollBar) return true;

                    // VisualTreeHelper works with objects of type Visual or Visual3D.
                    // If the current object is not derived from Visual or Visual3D,
                    // then use the LogicalTreeHelper to find the parent element.
                    if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
                        depObj = VisualTreeHelper.GetParent(depObj);
                    else depObj = LogicalTreeHelper.GetParent(depObj);
                }

                return false;
            }
        }

        /// <summary>
        /// Keeps the ListViewItemDragState under-cursor flag on at most one container: the setter
        /// clears it on the old item's container and sets it on the new one. Example: moving from A
        /// to B clears A's flag in pass 0, then stores B and sets B's flag in pass 1; assigning
        /// null only clears.
        /// </summary>
        private ItemType ItemUnderDragCursor
        {
            get { return itemUnderDragCursor; }
            set
            {
                // ItemType is a reference type, so this is a reference comparison, and assigning
                // the same item again does nothing.
                if (itemUnderDragCursor == value) return;

                // The first pass handles the previous item under the cursor.
                // The second pass handles the new one.
                for (int pass = 0; pass < 2; ++pass)
                {
                    if (pass == 1) itemUnderDragCursor = value;

                    if (itemUnderDragCursor != null)
                    {
                        ListViewItem listViewItem =
                            GetListViewItem(itemUnderDragCursor);

                        // An item with no generated container simply carries no flag.
                        if (listViewItem != null)
                            ListViewItemDragState.SetIsUnderDragCursor(
                                listViewItem, pass == 1);
                    }
                }
            }
        }

        /// <summary>
        /// Bounds and mouse position are both taken relative to the target, so the test runs in one
        /// coordinate space; a null target counts as not hovered.
        /// </summary>
        private static bool IsMouseOverTarget(Visual target)
        {
            if (target == null) return false;
            Rect bounds
                = VisualTreeHelper.GetDescendantBounds(target);
            Point mousePos = MouseUtilities.GetMousePosition(target);
            return bounds.Contains(mousePos);
        }

        private void DragNDropInitialize()
        {
            canInitiateDrag = false;
            indexToSelect = -1;
            // Without AllowDrop the control would receive no DragOver or Drop events.
            AllowDrop = true;
        }

        /// <summary>
        /// Runs after DoDragDrop returns and clears the dragged and under-cursor flags whatever the
        /// drop's outcome.
        /// </summary>
        private void FinishDragOperation(
            ListViewItem draggedItem)
        {
            ListViewItemDragState.SetIsBeingDragged(draggedItem, false);
            IsDragInProgress = false;

            if (ItemUnderDragCursor != null)
                ItemUnderDragCursor = default(ItemType);
        }

        /// <summary>
        /// Returns null until the generator has finished producing containers, and for items that
        /// have no container.
        /// </summary>
        private ListViewItem GetListViewItem(int index)
        {
            if (ItemContainerGenerator.Status
                != GeneratorStatus.ContainersGenerated)
                return null;

            return ItemContainerGenerator
                .ContainerFromIndex(index) as ListViewItem;
        }

        private ListViewItem GetListViewItem(ItemType dataItem)
        {
            if (ItemContainerGenerator.Status
                != GeneratorStatus.ContainersGenerated)
                return null;

            return ItemContainerGenerator
                .ContainerFromItem(dataItem) as ListViewItem;
        }

        private void InitializeDragOperation(
            ListViewItem itemToDrag)
        {
            IsDragInProgress = true;
            // Clearing the flag means further mouse moves cannot start another drag until the next
            // left press.
            canInitiateDrag = false;
            ListViewItemDragState.SetIsBeingDragged(
                itemToDrag, true);
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends and carries the selected item itself as data; when
        /// any effect is reported, the item is assigned back to SelectedItem after the drop may
        /// have reordered the list.
        /// </summary>
        private void PerformDragOperation()
        {
            ItemType selectedItem = SelectedItem as ItemType;

            if (selectedItem != null &&
                DragDrop.DoDragDrop(this, selectedItem,
                DragDropEffects.Move | DragDropEffects.Link) != DragDropEffects.None)
            {
                SelectedItem = selectedItem;
            }
        }

        /// <summary>
        /// DragLeave also fires when the cursor passes between child elements, so the highlight is
        /// removed only when the cursor is really outside the control.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);

            if (!IsMouseOverTarget(this))
            {
                if (ItemUnderDragCursor != null)
                    ItemUnderDragCursor = default(ItemType);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Move is reported for any data over the control; OnDrop decides whether the data is
            // usable.
            e.Effects = DragDropEffects.Move;

            int index = IndexUnderDragCursor;

            // Drives the highlight from the row under the cursor and clears it when no row is
            // hovered.
            ItemUnderDragCursor = (index < 0) ? null : Items[index] as ItemType;
        }

        /// <summary>
        /// Clears the highlight, then reads the payload under the ItemType format and reorders the
        /// source collection; Effects stays None unless the collection changed.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            if (ItemUnderDragCursor != null)
                ItemUnderDragCursor = default(ItemType);

            e.Effects = DragDropEffects.None;

            if (!e.Data.GetDataPresent(typeof(ItemType))) return;

            ItemType data = e.Data.GetData(typeof(ItemType)) as ItemType;

            if (data == null) return;

            ObservableCollection<ItemType> itemsSource =
                ItemsSource as ObservableCollection<ItemType>;

            if (itemsSource == null) throw new Exception(
                "A ListView managed by ListViewDragManager must have its ItemsSource set to an ObservableCollection<ItemType>.");

            int oldIndex = itemsSource.IndexOf(data);
            // The target row is measured again at the drop point rather than taken from the last
            // DragOver.
            int newIndex = IndexUnderDragCursor;

            // When no row is under the cursor: an empty list takes the item at index 0, an item
            // not yet in the list is appended (five items give index 5), and an item already in
            // the list stays where it is.
            if (newIndex < 0)
            {
                // The drag operation ended outside the ListView
                // client area...but inside the ListViewDragManager's
                // bounding box.
                if (itemsSource.Count == 0)
                    newIndex = 0;
                else if (oldIndex < 0)
                    newIndex = itemsSource.Count;
                else return;
            }

            if (oldIndex == newIndex) return; // Nothing to do.

            // ObservableCollection.Move puts the item into the target slot: in [A, B, C, D],
            // dropping A onto C gives [B, C, A, D]; an item from elsewhere is inserted before the
            // target row.
            if (oldIndex > -1)
                itemsSource.Move(oldIndex, newIndex);
            else
                itemsSource.Insert(newIndex, data);

            // The list has been reordered, so the drop reports a move.
            e.Effects = DragDropEffects.Move;

            if (AfterDropCommand != null && AfterDropCommand.CanExecute(null))
            {
                AfterDropCommand.Execute(null);
            }
        }

        /// <summary>
        /// Runs in the preview phase, before the pressed row changes the selection, to record where
        /// and on which row the press happened.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (IsMouseOverScrollbar)
            {
                // Set the flag to false when cursor is over scrollbar.
                canInitiateDrag = false;
                return;
            }

            int index = IndexUnderDragCursor;
            canInitiateDrag = index > -1;

            if (canInitiateDrag)
            {
                // Remember the location and index of the ListViewItem the user clicked on for later.
                pointMouseDown = MouseUtilities.GetMousePosition(this);
                indexToSelect = index;
            }
            else
            {
                // A far-off point paired with index -1 marks that no drag can start from this
                // press.
                pointMouseDown = new Point(-10000, -10000);
                indexToSelect = -1;
            }
        }

        /// <summary>
        /// On each move with the button held, checks the start conditions, selects the pressed row,
        /// then runs the whole drag in place: initialize, blocking DoDragDrop, finish.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (!CanStartDragOperation) return;

            // Select the item the user clicked on.
            if (SelectedIndex != indexToSelect)
                SelectedIndex = indexToSelect;

            // If the item failed to be selected, abort the drag operation.
            if (SelectedItem == null) return;

            ListViewItem itemToDrag
                = GetListViewItem(SelectedIndex);

            if (itemToDrag == null) return;

            InitializeDragOperation(itemToDrag);
            PerformDragOperation();
            FinishDragOperation(itemToDrag);
        }

        /// <summary>
        /// Assigning the actual width and then NaN makes each auto-sized column measure its content
        /// again; a column already at NaN does not resize to new content by itself.
        /// </summary>
        public static void RefreshListViewColumnWidths(GridView gv)
        {
            foreach (var c in gv.Columns)
            {
                c.Width = c.ActualWidth;
                c.Width = Double.NaN;
            }
        }

        private void ColumnWidthInitialize()
        {
            // DependencyProperty change notification hooked from outside. The descriptor holds the
            // control while the handler is on, so it is taken off while the control is out of its
            // window, and put back with the source of the moment when the control returns.
            var itemsSourceDescriptor = TypeDescriptor.GetProperties(typeof(ListViewExtended<ItemType>))["ItemsSource"];
            itemsSourceDescriptor.AddValueChanged(this, ItemsSourceChanged);
            Unloaded += (s, e) => itemsSourceDescriptor.RemoveValueChanged(this, ItemsSourceChanged);
            Loaded += (s, e) =>
            {
                // Removing before adding keeps the first Loaded, which follows the subscription
                // made just above, from registering the handler twice.
                itemsSourceDescriptor.RemoveValueChanged(this, ItemsSourceChanged);
                itemsSourceDescriptor.AddValueChanged(this, ItemsSourceChanged);
                // Re-reads ItemsSource because changes made while the control was unloaded were
                // not observed.
                ItemsSourceChanged(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Moves the inner-data subscription from the previous ItemsSource to the new one; a source
        /// that does not implement INotifyInnerDataChanged leaves insource null, and no refresh
        /// happens.
        /// </summary>
        private void ItemsSourceChanged(object sender, EventArgs e)
        {
            // The previous source is released, so it no longer refreshes nor holds this control.
            if (insource != null)
                insource.InnerDataChanged -= ItemsSourceInnerDataChanged;
            insource = ItemsSource as INotifyInnerDataChanged;
            if (insource != null)
            {
                insource.InnerDataChanged += ItemsSourceInnerDataChanged;
            }
        }

        /// <summary>
        /// Each inner change of the source re-fits all column widths, but only when View is a
        /// GridView.
        /// </summary>
        private void ItemsSourceInnerDataChanged(object sender, EventArgs e)
        {
            GridView gv = View as GridView;
            if (gv == null) return;
            ListViewExtended<ItemType>.RefreshListViewColumnWidths(gv);
        }

        #region SelectedItemsSource DependencyProperty

        /// <summary>
        /// Mirrors the selection in both directions: assigning a collection selects its items and
        /// follows its changes, and each selection change replaces the value with a new
        /// ObservableCollection of the selected items.
        /// </summary>
        public IEnumerable<ItemType> SelectedItemsSource
        {
            get { return GetValue(SelectedItemsSourceProperty) as IEnumerable<ItemType>; }
            set { SetValue(SelectedItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemsSourceProperty =
            DependencyProperty.Register("SelectedItemsSource", typeof(IEnumerable<ItemType>),
                                        typeof(ListViewExtended<ItemType>),
                                        new PropertyMetadata(
                                            (s, e) =>
                                            {
                                                ListViewExtended<ItemType> thisControl = s as ListViewExtended<ItemType>;
                                                if (thisControl == null) return;
                                                // The replaced collection is unsubscribed, so its
                                                // changes no longer reach the selection.
                                                INotifyCollectionChanged oldCollection =
                                                    e.OldValue as INotifyCollectionChanged;
                                                if (oldCollection != null)
                                                    oldCollection.CollectionChanged
                                                        -= thisControl.OnSelectedItemsSourceChanged;
                                                INotifyCollectionChanged notifyCollectionChanged =
                                                    e.NewValue as INotifyCollectionChanged;
                                                if (notifyCollectionChanged != null)
                                                {
                                                    notifyCollectionChanged.CollectionChanged
                                                        += thisControl.OnSelectedItemsSourceChanged;
                                                }

                                                // A null new value unsubscribes the old collection
                                                // but leaves the current selection unchanged.
                                                IEnumerable newValue = e.NewValue as IEnumerable;

                                                if (newValue != null)
                                                {
                                                    thisControl.UpdateSelectedItems(newValue);
                                                }
                                            }));

        /// <summary>
        /// Any change, of any kind, re-applies the whole collection as the selection.
        /// </summary>
        private void OnSelectedItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSelectedItems(sender as IEnumerable);
        }

        /// <summary>
        /// SetSelectedItems replaces the current selection with the given items.
        /// </summary>
        private void UpdateSelectedItems(IEnumerable collection)
        {
            SetSelectedItems(collection);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // The mirror is written only after something has given SelectedItemsSource a non-null
            // value.
            if (SelectedItemsSource == null) return;

            // The new collection passes through the property callback above, so the previous
            // collection is unsubscribed and the new one subscribed.
            SelectedItemsSource =
                new ObservableCollection<ItemType>(from ItemType SelectedItem
                                                       in
                                                       SelectedItems
                                                   select SelectedItem);
        }

        #endregion SelectedItemsSource DependencyProperty

        #region ColumnsSource DependencyProperty

        /// <summary>
        /// Each entry describes one GridView column; replacing the collection or changing its
        /// contents rebuilds all columns.
        /// </summary>
        public IEnumerable<ItemMetaData<ItemType>> ColumnsSource
        {
            get { return GetValue(ColumnsSourceProperty) as IEnumerable<ItemMetaData<ItemType>>; }
            set { SetValue(ColumnsSourceProperty, value); }
        }

        public static readonly DependencyProperty ColumnsSourceProperty =
            DependencyProperty.Register("ColumnsSource", typeof(IEnumerable<ItemMetaData<ItemType>>),
                                        typeof(ListViewExtended<ItemType>),
                                        new FrameworkPropertyMetadata(null, OnColumnsSourcePropertyChanged));

        /// <summary>
        /// Plain columns use HeaderName as header text; when HeaderBindingName is set, the header
        /// is a template whose TextBlock text is a LanguageExtension made from that name. Both
        /// forms bind cells to PropertyName, carry the sort settings and start auto-sized.
        /// </summary>
        private static GridViewColumn GetColumn(ItemMetaData<ItemType> columnMetaData)
        {
            GridViewColumnExtension<ItemType> tmpGridViewColumn;
            if (String.IsNullOrEmpty(columnMetaData.HeaderBindingName))
            {
                tmpGridViewColumn = new GridViewColumnExtension<ItemType>()
                {
                    Header = columnMetaData.HeaderName,
                    PropertyName = columnMetaData.PropertyName,
                    Compare = columnMetaData.Comparer,
                    Sortable = columnMetaData.Sortable,
                    DisplayMemberBinding = new Binding(columnMetaData.PropertyName),
                    Width = Double.NaN,
                };
            }
            else
            {
                DataTemplate tmpDataTemplate = new DataTemplate();
                FrameworkElementFactory tmpFrameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
                tmpFrameworkElementFactory.SetValue(TextBlock.TextProperty,
                                                 new LanguageExtension(columnMetaData.HeaderBindingName));
                tmpDataTemplate.VisualTree = tmpFrameworkElementFactory;
                tmpGridViewColumn = new GridViewColumnExtension<ItemType>()
                {
                    HeaderTemplate = tmpDataTemplate,
                    PropertyName = columnMetaData.PropertyName,
                    Compare = columnMetaData.Comparer,
                    Sortable = columnMetaData.Sortable,
                    DisplayMemberBinding = new Binding(columnMetaData.PropertyName),
                    Width = Double.NaN,
                };
            }
            return tmpGridViewColumn;
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, then
        /// rebuilds the columns.
        /// </summary>
        private static void OnColumnsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListViewExtended<ItemType> listViewExtended = d as ListViewExtended<ItemType>;
            if (null == listViewExtended) return;


            if (e.OldValue is INotifyCollectionChanged)
            {
                (e.OldValue as INotifyCollectionChanged).CollectionChanged -= listViewExtended.OnColumnsSourceChanged;
            }

            if (e.NewValue is INotifyCollectionChanged)
            {
                (e.NewValue as INotifyCollectionChanged).CollectionChanged += listViewExtended.OnColumnsSourceChanged;
            }

            listViewExtended.UpdateColumns();
        }

        private void OnColumnsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateColumns();
        }

        /// <summary>
        /// Rebuilds from scratch, so existing columns and user-set widths are discarded; a null
        /// source leaves an empty GridView, and without a GridView View nothing changes.
        /// </summary>
        private void UpdateColumns()
        {
            GridView gridView = View as GridView;

            if (null == gridView) return;

            gridView.Columns.Clear();

            if (null == ColumnsSource) return;

            foreach (var columnMetaData in ColumnsSource)
            {
                gridView.Columns.Add(GetColumn(columnMetaData));
            }
        }

        #endregion
    }
}
