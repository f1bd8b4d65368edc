/*
 * Code-behind for the About window; after loading its markup it attaches itself to the
 * application's main window.
 */
#region ===================== USING DIRECTIVES ====================

using System.Windows;
using System.Windows.Controls;

#endregion

namespace SharpF2.View
{
    public partial class About : Window
    {
        #region =============== CONSTRUCTORS ================

        public About()
        {
            InitializeComponent();

            // Owning the dialog by the main window keeps it above that window and closes it along
            // with it.
            this.Owner = Application.Current.MainWindow;
        }

        #endregion
    }
}
