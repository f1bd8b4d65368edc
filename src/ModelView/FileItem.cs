/*
 * Wraps one file on disk. Setting InputFilePath to an existing file fills in its directory and
 * name. UpdateOutputFileName(patterns) turns each pattern token into text, drawing on identifier
 * values from this item or its InputTextItem and on the zero-padded FileIndex. The private
 * overload then strips illegal characters and joins the name to the input directory as
 * OutputFilePath. Setters raise change notifications so that bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SharpF2.ModelView
{
    /// <summary>
    /// envelope a file
    /// </summary>
    public class FileItem : Item
    {
        private int fileIndex;
        private bool inConflict;
        private string inputFilePath;
        private string outputFileName;

        /// <summary>
        /// constructors
        /// </summary>
        public FileItem()
        {
            // The default item has no directory: InputDirectoryPath stays null until InputFilePath
            // is set to an existing file.
            InConflict = false;
            outputFileName = string.Empty;
            inputFilePath = string.Empty;
            OutputFilePath = string.Empty;
        }

        /// <summary>
        /// A path that doesn't name an existing file is ignored by the setter, so InputFilePath
        /// stays empty and InputDirectoryPath stays null.
        /// </summary>
        public FileItem(string inputFilePath)
        {
            InConflict = false;
            InputFilePath = inputFilePath;
            outputFileName = string.Empty;
            OutputFilePath = string.Empty;
        }

        public int FileIndex
        {
            get { return fileIndex; }
            set
            {
                fileIndex = value;
                NotifyPropertyChanged("FileIndex");
            }
        }

        public bool InConflict
        {
            get { return inConflict; }
            set
            {
                inConflict = value;
                NotifyPropertyChanged("InConflict");
            }
        }

        public string InputDirectoryPath { get; private set; }

        public string InputFileName { get; private set; }

        public string InputFilePath
        {
            get { return inputFilePath; }
            set
            {
                // Paths that are not existing files, folders included, are dropped silently, so
                // the directory and name are only ever derived from a stored path.
                if (File.Exists(value)==false)
                    return;
                inputFilePath = value;
                InputDirectoryPath = Path.GetDirectoryName(value);
                InputFileName = Path.GetFileName(value);
                RegexText = InputFileName;
                NotifyPropertyChanged("InputFilePath");
                NotifyPropertyChanged("InputDirectoryPath");
                NotifyPropertyChanged("InputFileName");
                NotifyPropertyChanged("InputFileNameExtension");
            }
        }

        /// <summary>
        /// for regex scripts, the text of the FileItem item to use
        /// </summary>
        public TextItem InputTextItem { get; set; }

        public string OutputFileName
        {
            get { return outputFileName; }
            set
            {
                outputFileName = value;
                // Null clears OutputFilePath and returns before cleaning or notifying. Any other
                // value is cleaned and the path rebuilt.
                if (value == null)
                {
                    OutputFilePath = string.Empty;
                    return;
                }
                UpdateOutputFileName();
                NotifyPropertyChanged("OutputFileName");
            }
        }

        public string OutputFilePath { get; private set; }

        public void UpdateOutputFileName(IEnumerable<string> outPatternStrings)
        {
            // The capacity is only a sizing hint of twice the current name's length, with null
            // counted as empty.
            var resultBuilder = new StringBuilder((outputFileName ?? string.Empty).Length*2);
            errorMessage = string.Empty;
            // A null token list records an error and returns, leaving the previous output name and
            // path unchanged.
            if (outPatternStrings == null)
            {
                errorMessage = "Internal error : outPatternStrings is null";
                return;
            }
            foreach (var outPatternString in outPatternStrings)
            {
                if (String.IsNullOrEmpty(outPatternString))
                    continue;

                // The first character picks the token kind: '$' is an identifier reference, '#' is
                // a counter, and anything else is literal text.
                switch (outPatternString[0])
                {
                    case '$':
                        // The first two characters and the last one are dropped, so the
                        // five-character token "$(ab)" gives length 2 and the identifier "ab".
                        // Tokens of three characters or fewer add nothing.
                        var length = outPatternString.Length - 3;
                        if (length <= 0)
                            continue;
                        var customIdentifier = outPatternString.Substring(2, length);

                        // This item's own identifier values win over InputTextItem's, and an
                        // identifier found in neither adds nothing.
                        if (IdentifiersValue.ContainsKey(customIdentifier))
                        {
                            resultBuilder.Append(IdentifiersValue[customIdentifier]);
                            continue;
                        }

                        if (InputTextItem != null && InputTextItem.IdentifiersValue.ContainsKey(customIdentifier))
                            resultBuilder.Append(InputTextItem.IdentifiersValue[customIdentifier]);
                        continue;

                    case '#':
                        // The token's length is the minimum digit count: FileIndex 7 with "###"
                        // gives "007", while 1234 with "##" stays "1234" and is not truncated.
                        var requestedDigits = outPatternString.Length;                        
                        var sFileIndex = FileIndex.ToString();
                        if (requestedDigits - sFileIndex.Length > 0)
                        {
                            var head = new string('0', requestedDigits - sFileIndex.Length);
                            resultBuilder.Append(head + sFileIndex);
                            continue;
                        }
                        resultBuilder.Append(sFileIndex);
                        continue;

                    default:
                        resultBuilder.Append(outPatternString);
                        break;
                }
            }
            // The built name is cleaned and OutputFilePath is rebuilt before the notifications go
            // out.
            outputFileName = resultBuilder.ToString();
            UpdateOutputFileName();
            NotifyPropertyChanged("OutputFileName");
            NotifyPropertyChanged("ErrorMessage");
        }

        private void UpdateOutputFileName()
        {
            // Removes the characters Windows forbids in file names, so "a:b?.txt" becomes "ab.txt"
            // and the name can't carry a path separator.
            outputFileName = 
                outputFileName
                    .Replace("?", string.Empty)
                    .Replace("\\", string.Empty)
                    .Replace("/", string.Empty)
                    .Replace("<", string.Empty)
                    .Replace(">", string.Empty)
                    .Replace("\"", string.Empty)
                    .Replace("*", string.Empty)
                    .Replace(":", string.Empty)
                    .Replace("|", string.Empty);
            // A directory that already ends in a backslash, as a drive root does, gets no second
            // one; a network path keeps its leading double backslash.
            OutputFilePath = (InputDirectoryPath??string.Empty).TrimEnd('\\') + "\\" + outputFileName;
        }

    }
}
