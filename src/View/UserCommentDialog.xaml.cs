/*
 * Builds the dialog from its XAML markup and attaches it to the main window.
 */
using System.Windows;

namespace SharpF2.View
{
    public partial class UserCommentDialog
    {
        #region Constructors (1)

        public UserCommentDialog()
        {
            InitializeComponent();

            // An owned window stays above its owner and closes along with it.
            Owner = Application.Current.MainWindow;
        }

        #endregion Constructors
    }
}
