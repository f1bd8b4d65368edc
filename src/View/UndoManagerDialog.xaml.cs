/*
 * Code-behind for the undo manager window, which lists renamed files from a chosen log so each
 * rename can be undone.
 */
#region USING DIRECTIVES

using System.Windows;
using System.Windows.Controls;

using SharpF2.ModelView;
using SharpF2.Commands;
using SharpF2.Model;
using Microsoft.Win32;
using SharpF2.Services;
using SharpF2.Properties;

#endregion

namespace SharpF2.View
{
    /// <summary>
    /// Interaction logic for UndoManagerDialog.xaml
    /// </summary>
    public partial class UndoManagerDialog : Window
    {   
        #region ============================== CONSTRUCTORS =======================

        public UndoManagerDialog()
        {
            InitializeComponent();

            // Tying the window to the main window keeps it on top of the application.
            Owner = Application.Current.MainWindow;
        }

        #endregion

        #region ============================== EVENT HANDLERS =======================

        /// <summary>
        /// Hands a drop on the window, with its DragEventArgs, to the view model's DropItemsCommand.
        /// </summary>
        private void UndoManagerDialog_Drop(object sender, DragEventArgs e)
        {
            var viewModel = DataContext as UndoManagerDialogModelView;
            if (viewModel == null)
                return;

            if (viewModel.DropItemsCommand.CanExecute(e))
                viewModel.DropItemsCommand.Execute(e);
        }

        #endregion
    }
}
