/*
 * Turns a TextBox into a small snippet editor: Ctrl+Space pastes a template over the selection and
 * selects a marked span inside it, while Tab and Shift+Tab move the caret forward and back between
 * occurrences of the keywords in JumpKeyWords. The template and its marked span are parsed once,
 * when CtrlSpaceTextInput is set, into the plain pattern and the selection offsets that OnKeyDown
 * uses.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SharpF2.Services;
using Binding = System.Windows.Data.Binding;

namespace SharpF2.Components
{
    public class TextBoxIntelliSense : TextBox
    {
        /// <summary>
        /// Splits on every single brace, so each brace-enclosed word becomes its own piece.
        /// </summary>
        private readonly Regex regex = new Regex("{|}", RegexOptions.Compiled);
        private int CtrlSpaceSelectionLength;
        private int CtrlSpaceSelectionStart;
        private string ctrlSpaceTextInput;
        private string CtrlSpaceTextInputPattern = String.Empty;
        private System.Collections.IEnumerable jumpKeyWords;

        /// <summary>
        /// Pieces named SelectionStartPosition and SelectionEndPosition record the current output
        /// length and add no text; OpenCurlyBraces and CloseCurlyBraces emit a literal brace; any
        /// other piece is copied without its braces. Example:
        /// "{OpenCurlyBraces}a{SelectionStartPosition}bc{SelectionEndPosition}{CloseCurlyBraces}"
        /// gives pattern "{abc}", start 2 and length 2, which selects "bc".
        /// </summary>
        public string CtrlSpaceTextInput
        {
            get { return ctrlSpaceTextInput; }
            set
            {
                ctrlSpaceTextInput = value;

                var items = regex.Split(ctrlSpaceTextInput);
                int i = 0;
                CtrlSpaceSelectionStart = 0;
                int CtrlSpaceSelectionEnd = 0;
                var modValue = new StringBuilder();
                foreach (string item in items)
                {
                    switch (item)
                    {
                        case "SelectionStartPosition":
                            CtrlSpaceSelectionStart = i;
                            continue;
                        case "SelectionEndPosition":
                            CtrlSpaceSelectionEnd = i;
                            continue;
                        case "OpenCurlyBraces":
                            ++i;
                            modValue.Append("{");
                            continue;
                        case "CloseCurlyBraces":
                            ++i;
                            modValue.Append("}");
                            continue;
                    }
                    i += item.Length;
                    modValue.Append(item);
                }

                // The length is clamped to 0 when the end marker is missing or does not come after
                // the start.
                CtrlSpaceSelectionLength
                    = CtrlSpaceSelectionEnd - CtrlSpaceSelectionStart > 0 ? CtrlSpaceSelectionEnd - CtrlSpaceSelectionStart : 0;

                CtrlSpaceTextInputPattern = modValue.ToString();
            }
        }

        public System.Collections.IEnumerable JumpKeyWords
        {
            get { return jumpKeyWords; }
            set { jumpKeyWords = value; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Modifiers must be exactly Control, so Ctrl+Shift+Space is not caught.
            if (Key.Space.Equals(e.Key) && ModifierKeys.Control.Equals(Keyboard.Modifiers))
            {
                e.Handled = true;
                // The caret is saved before Text is replaced; example: caret 2 in "abcd" with
                // pattern "{abc}" yields "ab{abc}cd" and selects "bc" at 4.
                var modifySelectionStart = SelectionStart;
                var modText = Text.Remove(SelectionStart, SelectionLength);
                Text = modText.Insert(modifySelectionStart, CtrlSpaceTextInputPattern);
                SelectionStart = modifySelectionStart + CtrlSpaceSelectionStart;
                SelectionLength = CtrlSpaceSelectionLength;
            }
            else if (Key.Tab.Equals(e.Key) && ModifierKeys.Shift.Equals(Keyboard.Modifiers))
            {
                e.Handled = true;
                if (jumpKeyWords == null) return;

                // For each keyword, the candidate is the start of the last occurrence before the
                // caret, raised to the end of an earlier occurrence when that end lies further
                // right; the caret goes to the largest candidate, or to 0 if there is none. In "x
                // KEY y KEY z" with keyword KEY, repeated presses from the end go 13, 8, 5, 2, 0.
                int finalselectionStart = int.MinValue;
                foreach (var item in jumpKeyWords)
                {
                    string inputKeyWord = item.ToString();

                    int currentSelectionStart = 0;
                    if (SelectionStart - 1 > 0)
                        currentSelectionStart = Text.LastIndexOf(inputKeyWord, SelectionStart - 1);

                    int currentSelectionEnd = -1;
                    if (SelectionStart - 1 - inputKeyWord.Length > 1)
                        currentSelectionEnd
                            = Text.LastIndexOf(inputKeyWord, SelectionStart - 1 - inputKeyWord.Length) + inputKeyWord.Length;

                    if (0 <= currentSelectionEnd - inputKeyWord.Length)
                    {
                        if (-1 == currentSelectionStart)
                            currentSelectionStart = currentSelectionEnd;
                        if (0 <= currentSelectionStart && currentSelectionStart < currentSelectionEnd)
                            currentSelectionStart = currentSelectionEnd;
                    }

                    if (0 <= currentSelectionStart && finalselectionStart < currentSelectionStart)
                        finalselectionStart = currentSelectionStart;
                }

                if (int.MinValue.Equals(finalselectionStart))
                    finalselectionStart = 0;
                SelectionStart = finalselectionStart;
                SelectionLength = 0;
            }
            else if (Key.Tab.Equals(e.Key))
            {
                // Tab is marked handled even when no keywords are set.
                e.Handled = true;
                if (jumpKeyWords == null) return;

                // At the end of the text there is nothing ahead to jump to.
                if (SelectionStart + 1 > Text.Length) return;

                // For each keyword, the candidate is the nearer of the next occurrence's start
                // after the caret and the end of the occurrence at or after the caret; the
                // smallest candidate wins, so the caret stops at the start and then the end of
                // each keyword. In "x KEY y KEY z", presses from 0 go 2, 5, 8, 11.
                int finalselectionStart = int.MaxValue;
                foreach (var item in jumpKeyWords)
                {
                    string inputKeyWord = item.ToString();

                    int newSelectionStart = Text.IndexOf(inputKeyWord, SelectionStart + 1);
                    int newSelectionEnd = Text.IndexOf(inputKeyWord, SelectionStart) + inputKeyWord.Length;

                    if (-1 != newSelectionEnd - inputKeyWord.Length)
                    {
                        if (-1 == newSelectionStart)
                            newSelectionStart = newSelectionEnd;
                        if (-1 != newSelectionStart && newSelectionStart > newSelectionEnd)
                            newSelectionStart = newSelectionEnd;
                    }

                    if (-1 != newSelectionStart && finalselectionStart > newSelectionStart)
                        finalselectionStart = newSelectionStart;
                }

                if (int.MaxValue.Equals(finalselectionStart))
                    finalselectionStart = SelectionStart;
                SelectionStart = finalselectionStart;
                SelectionLength = 0;
            }
        }
    }
}
