/*
 * Checks the dialog's characters-left text: it shows 500 with no text and 490 after the 10
 * characters of "Nice tool!".
 */
using SharpF2.ModelView;
using SharpF2.Properties;
using Xunit;

namespace SharpF2.Tests
{
    public class UserCommentTests
    {
        [Fact]
        public void CountsTheCharactersLeft()
        {
            var dialog = new UserCommentDialogModelView();
            Assert.Equal(string.Format(Resources.UserCommentCharactersLeft, 500), dialog.CharactersLeft);

            dialog.UserCommentText = "Nice tool!";
            Assert.Equal(string.Format(Resources.UserCommentCharactersLeft, 490), dialog.CharactersLeft);
            // The number also appears in the formatted text itself.
            Assert.Contains("490", dialog.CharactersLeft);
        }
    }
}
