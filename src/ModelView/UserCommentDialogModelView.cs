/*
 * View model for the user comment dialog: it tracks the typed comment, keeps a characters-left
 * label up to date and sends non-empty comments through the web service.
 */
#region USING DIRECTIVES

using System.Windows.Input;
using SharpF2.Commands;
using SharpF2.Properties;
using SharpF2.Services;

#endregion

namespace SharpF2.ModelView
{
    public class UserCommentDialogModelView : ViewModelBase
    {
        #region =================== FIELDS ================

        private DelegateCommand sendReportCommand;
        private string charactersLeft;
        private string userCommentText;

        #endregion

        #region =================== CONSTRUCTORS ===================

        public UserCommentDialogModelView()
        {
            // Sets the label before any text exists, so the dialog opens showing 500 left.
            OnUserCommentTextChanged();
        }

        #endregion

        #region ============================ PROPERTIES ================

        public string CharactersLeft { get { return charactersLeft; } private set { charactersLeft = value; OnPropertyChanged("CharactersLeft"); } }

        public ICommand SendReportCommand
        {
            get
            {
                if (sendReportCommand == null)
                    sendReportCommand = new DelegateCommand(ExecuteSendReportCommand);

                return sendReportCommand;
            }
        }

        /// <summary>
        /// Every change refreshes CharactersLeft, which raises its own change event.
        /// </summary>
        public string UserCommentText { get { return userCommentText; } set { userCommentText = value; OnUserCommentTextChanged(); } }

        #endregion

        #region ================== METHODS ===================

        private void ExecuteSendReportCommand()
        {
            // Empty or null comments are never sent.
            if (string.IsNullOrEmpty(UserCommentText))
                return;

            WebServices.Instance.ReportUserComment(UserCommentText);
        }

        private void OnUserCommentTextChanged()
        {
            // A 120-character comment gives 380; nothing here caps the text, so going past 500
            // gives a negative count.
            CharactersLeft = !string.IsNullOrEmpty(UserCommentText) ? string.Format(Resources.UserCommentCharactersLeft, 500 - userCommentText.Length) : string.Format(Resources.UserCommentCharactersLeft, 500);
        }

        #endregion
    }
}
