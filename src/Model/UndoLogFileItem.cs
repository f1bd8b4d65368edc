/*
 * One rename log file: keeps its path and name and loads its undo pairs through
 * UndoManagerLogExtractor.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

using SharpF2.ModelView;

#endregion

namespace SharpF2.Model
{
    public class UndoLogFileItem
    {
        #region Constructors

        public UndoLogFileItem(string logFilePath)
        {
            LogFilePath = logFilePath;
            // Only the file name, for display in the log list.
            LogFileName = Path.GetFileName(logFilePath);

            try
            {
                FileInfo fInfo = new FileInfo(LogFilePath);
                // Reading the log can fail, for example when the file is missing or locked.
                RenamedFiles = UndoManagerLogExtractor.GetUndoFileItem(fInfo);
            }
            catch (Exception e)
            {
                // The error is shown to the user and RenamedFiles stays null, so readers must
                // allow for that.
                MessageBox.Show(e.Message);
            }
        }

        #endregion

        #region Properties

        public string LogFileName { get; private set; }

        public string LogFilePath { get; private set; }

        public List<UndoFileItem> RenamedFiles { get; private set; }

        #endregion
    }
}
