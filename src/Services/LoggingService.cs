/*
 * Keeps an in-memory log in a static observable collection and appends each message, with a
 * timestamp, to a file in a Logs folder under the application's base directory. The file name is
 * chosen when the class is first used and again on each NewFile call. WriteToEventLog is a
 * separate helper that writes to the Windows Application event log and ignores any failure.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace SharpF2.Services
{
    // http://msdn.microsoft.com/en-us/library/4y5y10s7.aspx

    public class LoggingService : INotifyPropertyChanged
    {
        private static readonly LoggingService instance = new LoggingService();
        public static ObservableCollection<string> Log { get; private set; }

        /// <summary>
        /// This path is shared by all callers, and once NewFile replaces it, later writes go to the
        /// new file.
        /// </summary>
        private static string logFilePath;

        /// <summary>
        /// constructor
        /// </summary>
        static LoggingService()
        {
            Log = new ObservableCollection<string>();

            logFilePath = GenerateDefaultLogFileName();
        }

        /// <summary>
        /// singleton
        /// </summary>
        public static LoggingService Instance => instance;

        public static string GenerateDefaultLogFileName()
        {
            var logDirectoryName = AppDomain.CurrentDomain.BaseDirectory + "/Logs/";
            if (Directory.Exists(logDirectoryName)==false)
                Directory.CreateDirectory(logDirectoryName);
            // We must create a new log file, since the former one is still used ... if not, you'll get a Unhandled Exception.
            var time = DateTime.Now;
            // The name is year, month, day, hour and minute, followed by " - ", the tick count and
            // ".log". The ticks keep names distinct within the same minute.
            return logDirectoryName + time.Year + 
                time.Month.ToString("D2", CultureInfo.InvariantCulture) + 
                time.Day.ToString("D2", CultureInfo.InvariantCulture) + 
                time.Hour.ToString("D2", CultureInfo.InvariantCulture) + 
                time.Minute.ToString("D2", CultureInfo.InvariantCulture) + " - " + time.Ticks + ".log";
        }

        public static void WriteToEventLog(string source, string message, EventLogEntryType entryType)
        {
            try
            {
                // Creating an event source usually needs administrator rights. That failure, like
                // any other here, is swallowed.
                if (EventLog.SourceExists(source) == false)
                {
                    EventLog.CreateEventSource(source, "Application");
                }

                EventLog.WriteEntry(source, message, entryType);
            }
            catch (Exception)
            {
            }
        }

        public void NewFile()
        {
            logFilePath = GenerateDefaultLogFileName();
        }

        public void WriteToLog(string message)
        {
            // Opens the file for appending, or creates it on the first write. The open sits
            // outside the try, so an I/O error here reaches the caller.
            var file = File.Exists(logFilePath) ? File.AppendText(logFilePath) : File.CreateText(logFilePath);
            try
            {
                // The line is stamped with DateTime.Now in the current culture, then goes to both
                // the in-memory Log and the file.
                var logText = DateTime.Now + "\t" + message;
                Log.Add(logText);
                file.WriteLine(logText);                

                file.Flush();
                file.Close();

                InvokePropertyChanged("Log");
            }
            catch (Exception)
            {
            }
            // Dispose runs even when the write failed, releasing the file handle.
            file.Dispose();
        }

        // From INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoke PropertyChanged, updating the passed field name
        /// </summary>
        private void InvokePropertyChanged(string e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(e));
        }
    }
}
