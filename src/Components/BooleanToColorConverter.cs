/*
 * Binding converter that paints a row's text dark orange when the item is in conflict and dark
 * grey otherwise.
 */
#region ======================== USING DIRECTIVES ======================

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

#endregion

namespace SharpF2.Components
{
    public class BooleanToColorConverter : IValueConverter
    {
        #region ============================== STATIC FIELDS ======================

        /// <summary>
        /// One shared grey brush for every non-conflicting row.
        /// </summary>
        private static readonly SolidColorBrush normalBrush = new SolidColorBrush(Color.FromArgb(255, 89, 89, 89));

        #endregion

        #region ======================== IValueConverter METHODS ==================

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a bool; any other value makes the cast throw.
            bool isInConflict = (bool)value;
            return isInConflict ? Brushes.DarkOrange : normalBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; the colour can't be mapped back to a conflict flag.
            throw new NotSupportedException();
        }

        #endregion
    }
}
