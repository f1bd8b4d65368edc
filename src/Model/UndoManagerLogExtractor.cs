/*
 * Reads a rename log line by line and turns every successful move entry into an undo pair, with
 * the renamed path first and the original path second.
 */
#region ================= USING DIRECTIVES ====================

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SharpF2.ModelView;

#endregion

namespace SharpF2.Model
{
    public class UndoManagerLogExtractor
    {
        public static List<UndoFileItem> GetUndoFileItem(FileInfo logFilePath)
        {
            List<UndoFileItem> renamedFiles = new List<UndoFileItem>();

            // A null log gives an empty list rather than an error.
            if (logFilePath == null)
                return renamedFiles;

            using (StreamReader sr = new StreamReader(logFilePath.OpenRead()))
            {
                string text = sr.ReadLine();
                const string moveString = "Succeed to move file from ";
                while (text != null)
                {
                    if (text.Contains(moveString))
                    {
                        // The source path begins right after the fixed move text.
                        int start = text.IndexOf(moveString) + moveString.Length;
                        // Searching from start + 4 steps past the source's own drive colon, so the
                        // colon found is the target's; one back lands on the target drive letter. If
                        // no colon is found, end is -2 and the line is skipped.
                        int end = text.IndexOf(":", start + 4) - 1;
                        if (start > 0 && end > start)
                        {
                            // For "Succeed to move file from C:\a.txt to D:\b.txt" this cuts
                            // "C:\a.txt", dropping the " to " separator.
                            string inputFilePath = text.Substring(start, end - start - (" to ").Length);
                            string outputFilePath = text.Substring(end);
                            // The pair is reversed, so the undo item moves the renamed file back to
                            // its old path.
                            renamedFiles.Add(new UndoFileItem(outputFilePath, inputFilePath));
                        }
                    }

                    // read next line
                    text = sr.ReadLine();
                }
            }

            return renamedFiles;
        }
    }
}
