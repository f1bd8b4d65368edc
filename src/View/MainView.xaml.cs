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
    }
}
