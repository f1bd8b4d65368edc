/*
 * Creates the options window owned by the main window, so it stays above it.
 */
using System.Windows;

namespace SharpF2.View
{
    public partial class Options
    {
        #region Constructors (1)

        public Options()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
        }

        #endregion Constructors
    }
}
