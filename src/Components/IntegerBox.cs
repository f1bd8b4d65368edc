using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;

namespace SharpF2.Components
{
    /// <summary>
    /// TextBox that allows only numeric input.
    /// </summary>
    public class IntegerBox : TextBox
    {

        /// <summary>
        /// Check whether all characters in the specified collection are valid numbers.
        /// </summary>
        /// <param name="text">IEnumerable{Char} object that represents the characters to check.</param>
        /// <returns>True if all characters are valid, otherwise it returns false.</returns>
        private static bool AreAllValidNumericChars(IEnumerable<char> text)
        {
            foreach (char c in text)
            {
                if (!Char.IsNumber(c))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// If the new input is not valid, kills the event before it is spread along the whole application.
        /// </summary>
        /// <param name="e">TextCompositionEventArgs object that represents the event data.</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }
    }
}
