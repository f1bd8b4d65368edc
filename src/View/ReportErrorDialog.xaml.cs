using System.Windows;

namespace SharpF2.View
{
    public partial class ReportErrorDialog
    {
        public ReportErrorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog once the report is to be sent. The button raises Click before it runs
        /// ReportErrorCommand, but ShowDialog only returns after the whole click is handled, so
        /// SendError is already set when WebServices reads it.
        /// </summary>
        private void SendErrorReportButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
