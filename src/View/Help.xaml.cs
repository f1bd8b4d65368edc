/*
 * Opens the help window to the right of the main window, matching its top and height, at a fixed
 * width of 330.
 */
using System.Windows;

namespace SharpF2.View
{
    public partial class Help
    {
        #region Constructors (1)

        public Help()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            Left = Owner.Left+ Owner.Width;
            Top = Owner.Top;
            Height = Owner.Height;
            Width = 330;
        }

        #endregion Constructors
    }
}
