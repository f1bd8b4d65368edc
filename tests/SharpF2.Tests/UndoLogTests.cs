/*
 * Writes four move results to a fresh log through LoggingService, then reads the log back with
 * UndoManagerLogExtractor. Only successful moves whose paths carry a drive letter become undo
 * items, each with input and output swapped.
 */
using System;
using System.IO;
using System.Linq;
using SharpF2.Model;
using SharpF2.Services;
using Xunit;

namespace SharpF2.Tests
{
    public class UndoLogTests
    {
        [Fact]
        public void TheRenameLogGivesTheReversedMovesAndSkipsFailures()
        {
            LoggingService.Instance.NewFile();
            // A new GUID in one path lets the test pick out its own log among any others in the
            // Logs folder.
            var marker = Guid.NewGuid().ToString("N");
            LoggingService.Instance.WriteToLog(@"Succeed to move file from C:\photos\" + marker + @".jpg to D:\sorted\a.jpg");
            LoggingService.Instance.WriteToLog(@"Fail to move file, Exception source : C:\photos\b.jpg to D:\sorted\b.jpg Access denied");
            LoggingService.Instance.WriteToLog(@"Succeed to move file from C:\c.txt to C:\d.txt");
            // Without a drive letter on the target there is no pair to read.
            LoggingService.Instance.WriteToLog(@"Succeed to move file from e.txt to f.txt");

            var logFile = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "/Logs/", "*.log")
                .Single(path => File.ReadAllText(path).Contains(marker));
            var undo = UndoManagerLogExtractor.GetUndoFileItem(new FileInfo(logFile));

            // The failed move and the move without drive letters give no items; the two left keep
            // the order of the log.
            Assert.Equal(new[] { @"D:\sorted\a.jpg", @"C:\d.txt" }, undo.Select(u => u.InputFilePath).ToArray());
            Assert.Equal(new[] { @"C:\photos\" + marker + ".jpg", @"C:\c.txt" }, undo.Select(u => u.OutputFilePath).ToArray());
            // The failure line is also kept in the in-memory LoggingService.Log.
            Assert.Contains(LoggingService.Log, line => line.EndsWith("Access denied"));

            // The log is closed once read.
            File.Open(logFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }
    }
}
