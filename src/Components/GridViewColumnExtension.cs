/*
 * Grid view column that sizes itself to its content and carries sort settings.
 */
#region USING

using System;

#endregion

namespace SharpF2.Components
{
    public class GridViewColumnExtension<ItemType> : System.Windows.Controls.GridViewColumn
    {
        public GridViewColumnExtension()
        {
            // A NaN width makes WPF size the column automatically.
            this.SetValue(WidthProperty, Double.NaN);
        }

        public Comparison<ItemType> Compare { get; set; }

        public bool Sortable { get; set; }

        public string PropertyName { get; set; }
    }
}
