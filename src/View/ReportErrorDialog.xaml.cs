using System.Windows;

namespace SharpF2.View
{
    public partial class ReportErrorDialog
    {
        public ReportErrorDialog()
        {
            InitializeComponent();
        }
    }
}
