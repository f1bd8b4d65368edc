/*
 * View model for the error report dialog: it holds the message shown to the user and records
 * whether the user chose to send it.
 */
#region ===================== USING DIRECTIVES ===========================

using System.Windows.Input;
using SharpF2.Commands;
using SharpF2.Services;

#endregion

namespace SharpF2.ModelView
{
    public  class ReportErrorDialogModelView : ViewModelBase
    {
        #region ================== FIELDS ========================

        #region Commands

        /// <summary>
        /// Created on first read of ReportErrorCommand and reused after that.
        /// </summary>
        private DelegateCommand reportErrorCommand;

        #endregion

        #endregion

        #region ================ CONSTRUCTORS ===================

        public ReportErrorDialogModelView(string message)
        {
            // The report is not sent unless the command runs, so closing the dialog another way
            // leaves SendError false.
            SendError = false;
            ErrorExceptionStack = message;
        }

        #endregion

        #region ===================== PROPERTIES ====================

        public string ErrorExceptionStack { get; private set; }

        public ICommand ReportErrorCommand
        {
            get
            {
                if (reportErrorCommand == null)
                    reportErrorCommand = new DelegateCommand(ExecuteReportErrorCommand);

                return reportErrorCommand;
            }
        }

        public bool SendError { get; private set; }

        #endregion

        #region =============== METHODS ===============

        private void ExecuteReportErrorCommand()
        {
            SendError = true;
            // Raised by hand because the auto-property setter raises nothing, which lets the view
            // react, for instance by closing.
            OnPropertyChanged("SendError");
        }

        #endregion
    }
}
