using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using SharpF2.Services;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

namespace SharpF2.View
{
    public partial class MainView
    {
        #region Constructors (1)

        public MainView()
        {
            InitializeComponent();
            // The view model is created here and becomes the data context before any command-line
            // files are added, so bindings see the files as they arrive.
            var vm = new ModelView.MainViewViewModel();
            DataContext = vm;
            // Set by App.OnStartup before the main window is built; null when the resource is
            // absent.
            var args = Application.Current.Resources["Args"] as string[];
            if (args != null)
            {
                vm.AddFiles(args);
            }
        }

        #endregion Constructors

        #region Methods (1)

        /// <summary>
        /// Hands files or text dropped on the window to the view model. A reorder inside a list
        /// carries the dragged item, neither files nor text, and is left to that list.
        /// </summary>
        private void WindowDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop) && !e.Data.GetDataPresent(DataFormats.Text))
            {
                return;
            }

            var command = ((ModelView.MainViewViewModel)DataContext).DropItemsCommand;
            if (command.CanExecute(e))
            {
                command.Execute(e);
            }
        }

        #endregion Methods
    }
}
