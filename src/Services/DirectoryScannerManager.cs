using System.Collections.Generic;
using System.IO;
using SharpF2.ModelView;

namespace SharpF2.Services
{
    /// <summary>
    /// Keeps one scanner per input directory, keyed by the item's directory path.
    /// </summary>
    public class DirectoryScannerManager
    {
        private readonly Dictionary<string,DirectoryScanner> directoryScanners = new Dictionary<string, DirectoryScanner>();

        private static readonly DirectoryScannerManager instance = new DirectoryScannerManager();

        /// <summary>
        /// singleton
        /// </summary>
        protected DirectoryScannerManager()
        {

        }

        public static DirectoryScannerManager Instance => instance;

        /// <summary>
        /// returns true, if successfully added
        /// </summary>
        public bool AddFile(FileItem fileItem)
        {
            var added = true;
            // An item whose file doesn't exist, such as a dropped folder, has no directory and is
            // not added.
            if (fileItem.InputDirectoryPath == null)
                return false;
            // A directory seen for the first time gets a scanner, which is kept only if Start
            // succeeds; otherwise nothing is stored and false is returned.
            if (directoryScanners.ContainsKey(fileItem.InputDirectoryPath) == false)
            {
                var newDirectoryScanner = new DirectoryScanner();
                if(newDirectoryScanner.Start(fileItem.InputFilePath))//Create a new instance of DirectoryScanner for that folder and assign the directory path
                {
                    directoryScanners.Add(fileItem.InputDirectoryPath, newDirectoryScanner);
                    newDirectoryScanner.DirectoryChangeEvent += DirectoryScanner_DirectoryChangeEvent;
                    newDirectoryScanner.ObservedFileRenamedEvent += DirectoryScanner_ObservedFileRenamedEvent;
                }
                else
                {
                    added = false;
                }
            }
            else if (directoryScanners[fileItem.InputDirectoryPath].ObserveFile(fileItem.InputFilePath) == false)
            {
                directoryScanners[fileItem.InputDirectoryPath].AddFileToObservation(fileItem.InputFilePath);
            }
            else
            {
                added = false;
            }
            return added;
        }

        public void RemoveFileToObservation(FileItem fileItem)
        {
            DirectoryScanner directoryScanner;
            if (directoryScanners.TryGetValue(fileItem.InputDirectoryPath, out directoryScanner) == false)
                return;
            // The scanner is dropped, unsubscribed and stopped only when its
            // RemoveFileToObservation returns true.
            if (directoryScanner.RemoveFileToObservation(fileItem.InputFilePath) == false)
                return;
            directoryScanner.DirectoryChangeEvent -= DirectoryScanner_DirectoryChangeEvent;
            directoryScanner.ObservedFileRenamedEvent -= DirectoryScanner_ObservedFileRenamedEvent;
            directoryScanner.Stop();
            directoryScanners.Remove(fileItem.InputDirectoryPath);
        }

        /// <summary>
        /// update all directory scanners
        /// </summary>
        public void UpdateConflicts(ref IEnumerable<FileItem> fileItems)
        {
            foreach (var directoryScanner in directoryScanners.Values)
                directoryScanner.UpdateConflicts(ref fileItems);
        }

        /// <summary>
        /// Re-raised with the original sender, so subscribers can tell which scanner fired.
        /// </summary>
        private void DirectoryScanner_DirectoryChangeEvent(object sender, FileSystemEventArgs e)
        {
            DirectoryChangeEvent?.Invoke(sender ,e);
        }

        private void DirectoryScanner_ObservedFileRenamedEvent(object sender, RenamedEventArgs e)
        {
            ObservedFileRenamedEvent?.Invoke(sender, e);
        }

        public event FileSystemEventHandler DirectoryChangeEvent;
        public event RenamedEventHandler ObservedFileRenamedEvent;
    }
}
