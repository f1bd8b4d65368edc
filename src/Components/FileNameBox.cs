/*
 * Text box with IntelliSense that rejects typed characters Windows does not allow in file names;
 * pasted text is not checked here.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace SharpF2.Components
{
    public class FileNameBox : TextBoxIntelliSense
    {
        #region =================== STATIC FIELDS ================

        /// <summary>
        /// A set, so the intersection against typed text is a quick membership test.
        /// </summary>
        private static readonly IEnumerable<char> invalidChar = 
            new HashSet<char> { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };

        #endregion

        #region ========================= METHODS =====================

        private static bool AreAllValidChars(IEnumerable<char> text)
        {
            // The text is valid when it shares no character with the forbidden set, e.g. "a*b"
            // shares '*' and fails.
            return invalidChar.Intersect(text).Count() <= 0;
        }

        /// <summary>
        /// Check in input text contains invalid chars for a Windows's file name
        /// </summary>
        /// <param name="e"></param>
        // http://stackoverflow.com/questions/4768180/wpf-how-can-i-allow-only-numbers-to-be-typed-inside-an-input-textbox
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // check input contains invalid char
            e.Handled = !AreAllValidChars(e.Text);

            // Marking the event handled before the base call stops the character from reaching the
            // box.
            base.OnPreviewTextInput(e);
        }

        #endregion
    }
}
