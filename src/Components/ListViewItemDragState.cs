/*
 * Attached drag states of a ListViewItem, set by ListViewExtended while an item is dragged, so a
 * style can show the dragged item and the one under the cursor.
 */
#region USING DIRECTIVES

using System.Windows;
using System.Windows.Controls;

#endregion

namespace SharpF2.Components
{
    /// <summary>
    /// Both attached flags default to false and live as dependency-property values on each item, so
    /// a trigger in an item style can react to them. The accessors below take only a ListViewItem,
    /// although the registration itself sets no such limit.
    /// </summary>
    public static class ListViewItemDragState
    {
        #region ===================== DEPENDENCYPROPERTIES ======================

        public static readonly DependencyProperty IsBeingDraggedProperty =
            DependencyProperty.RegisterAttached("IsBeingDragged", typeof(bool), typeof(ListViewItemDragState),
                                                new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsUnderDragCursorProperty =
            DependencyProperty.RegisterAttached("IsUnderDragCursor", typeof(bool), typeof(ListViewItemDragState),
                                                new UIPropertyMetadata(false));

        #endregion

        #region ============================== METHODS =========================

        /// <summary>
        /// Reads the flag and unboxes it; an item on which it was never set gives the registered
        /// default false.
        /// </summary>
        public static bool GetIsBeingDragged(ListViewItem item)
        {
            return (bool)item.GetValue(IsBeingDraggedProperty);
        }

        public static void SetIsBeingDragged(ListViewItem item, bool value)
        {
            // This stores a local value even when it is false, and by WPF precedence a local value
            // overrides any style setter for the same property.
            item.SetValue(IsBeingDraggedProperty, value);
        }

        public static bool GetIsUnderDragCursor(ListViewItem item)
        {
            return (bool)item.GetValue(IsUnderDragCursorProperty);
        }

        public static void SetIsUnderDragCursor(ListViewItem item, bool value)
        {
            item.SetValue(IsUnderDragCursorProperty, value);
        }

        #endregion
    }
}
