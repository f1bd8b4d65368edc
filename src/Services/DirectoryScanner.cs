/*
 * Watches the folder of a first file for files being created, deleted and renamed. It keeps a
 * case-insensitive set of all file paths there and a smaller set of observed paths added by
 * callers. Watcher callbacks run off the UI thread, so both sets change under one lock, and each
 * change is re-raised on the application dispatcher captured at construction. UpdateConflicts
 * reads both sets to mark file items whose output path is taken by another item or by an existing,
 * unobserved file. Start must succeed before observation or conflict checks mean anything.
 */
using SharpF2.ModelView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace SharpF2.Services
{
    public class DirectoryScanner
    {
        /// <summary>
        /// Signatures for handing watcher events to the dispatcher through BeginInvoke.
        /// </summary>
        delegate void DirectoryChangeDelegate(FileSystemEventArgs e);

        delegate void DirectoryFileRenamedDelegate(RenamedEventArgs e);

        /// <summary>
        /// Subscribers are invoked on the dispatcher thread with a null sender.
        /// </summary>
        private FileSystemEventHandler directoryChangeEventHandler;
        private RenamedEventHandler observedFileRenamedEventHandler;

        private readonly HashSet<String> directoryFiles;
        private readonly Dispatcher dispatcher;
        private readonly HashSet<String> observedFiles;
        // Guards both sets, which the watcher thread changes while the UI thread reads them.
        private readonly object setsLock = new object();
        private string folderPath;
        private FileSystemWatcher watcher;

        private bool isStarted;

        public DirectoryScanner()
        {
            directoryFiles = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
            // Uses the default comparer, so ObserveFile matches only exact case, unlike
            // directoryFiles.
            observedFiles = new HashSet<String>();
            isStarted = false;
            // Requires a running Application; its dispatcher is the target for every notification.
            dispatcher = Application.Current.Dispatcher;
        }

        public event FileSystemEventHandler DirectoryChangeEvent
        {
            add { directoryChangeEventHandler += value; }
            remove { directoryChangeEventHandler -= value; }
        }

        public event RenamedEventHandler ObservedFileRenamedEvent
        {
            add { observedFileRenamedEventHandler += value; }
            remove { observedFileRenamedEventHandler -= value; }
        }

        /// <summary>
        /// Accepts only existing files directly in the watched folder, with the folder compared by
        /// ordinal case; before Start, folderPath is null and nothing is added.
        /// </summary>
        public void AddFileToObservation(String filePath)
        {
            if (File.Exists(filePath)
                && Path.GetDirectoryName(filePath).Equals(folderPath))
            {
                lock (setsLock)
                    observedFiles.Add(filePath);
            }
        }

        public Boolean ObserveFile(String filePath)
        {
            lock (setsLock)
                return observedFiles.Contains(filePath);
        }

        /// <summary>
        /// Returns true once no observed file remains.
        /// </summary>
        public Boolean RemoveFileToObservation(String filePath)
        {
            lock (setsLock)
            {
                observedFiles.Remove(filePath);
                return observedFiles.Count == 0;
            }
        }

        /// <summary>
        /// The first call fixes the folder and, if the file exists, starts the watcher and loads a
        /// snapshot; later calls return true without adding their file. When the first file is
        /// missing, it returns false, and the next call may pick another folder.
        /// </summary>
        public Boolean Start(String filePath)
        {
            // folderPath stays the watched folder once the scanner has started, so later
            // AddFileToObservation checks compare against it.
            if (!isStarted)
                folderPath = Path.GetDirectoryName(filePath);

            if (!isStarted && File.Exists(filePath))
            {
                // No lock is needed here because the watcher that could touch the set has not been
                // created yet.
                observedFiles.Add(filePath);

                watcher =
                    new FileSystemWatcher
                    {
                        Path = folderPath,
                        NotifyFilter = NotifyFilters.FileName
                                       | NotifyFilters.DirectoryName
                                       | NotifyFilters.LastWrite
                                       | NotifyFilters.LastAccess,
                        Filter = "*.*"
                    };


                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnChanged;
                watcher.Renamed += OnRenamed;

                // Events are enabled before the folder is listed, so a file created in between is
                // caught by the listing or by the watcher; duplicates collapse in the set.
                watcher.EnableRaisingEvents = true;

                string[] filesPathList =
                    Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                lock (setsLock)
                {
                    foreach (var path in filesPathList)
                    {
                        directoryFiles.Add(path);
                    }
                }

                isStarted = true;
            }
            return isStarted;
        }

        /// <summary>
        /// Releases the watcher once the scanner is dropped.
        /// </summary>
        public void Stop()
        {
            // The sets and isStarted are left as they are, so a later Start does not create a new
            // watcher.
            watcher.Dispose();
        }

        /// <summary>
        /// The first pass marks every item whose output path, compared case-insensitively, is
        /// shared with another item, including the first holder. The second pass marks items whose
        /// output path is an existing file not under observation. Example: items targeting "x.txt"
        /// and "X.TXT" are both marked; with a.txt observed and b.txt not, an output of b.txt is
        /// marked but an output of a.txt is not.
        /// </summary>
        public void UpdateConflicts(ref IEnumerable<FileItem> fileItems)
        {
            var outputFilePathDict = new Dictionary<String, FileItem>(StringComparer.OrdinalIgnoreCase);
            foreach (FileItem fileItem in fileItems)
            {
                fileItem.InConflict = false;
                if (outputFilePathDict.ContainsKey(fileItem.OutputFilePath))
                {
                    fileItem.InConflict = true;
                    outputFilePathDict[fileItem.OutputFilePath].InConflict = true;
                }
                else
                {
                    outputFilePathDict.Add(fileItem.OutputFilePath, fileItem);
                }
            }

            HashSet<String> unobservedFiles;
            lock (setsLock)
            {
                // The copy is taken under the lock, so the check below runs on a consistent
                // snapshot while the watcher keeps updating the sets.
                unobservedFiles = new HashSet<String>(directoryFiles, StringComparer.OrdinalIgnoreCase);
                foreach (var observedFile in observedFiles)
                {
                    unobservedFiles.Remove(observedFile);
                }
            }

            foreach (FileItem fileItem in fileItems)
            {
                if (unobservedFiles.Contains(fileItem.OutputFilePath))
                {
                    fileItem.InConflict = true;
                }
            }
        }

        private void DirectoryChange(FileSystemEventArgs e)
        {
            if (directoryChangeEventHandler != null)
                directoryChangeEventHandler(null, e);
        }

        private void FileRenamed(RenamedEventArgs e)
        {
            if (observedFileRenamedEventHandler != null)
                observedFileRenamedEventHandler(null, e);
        }

        /// <summary>
        /// Changed events from the LastWrite and LastAccess filters fall through the switch and are
        /// ignored.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                    lock (setsLock)
                        directoryFiles.Add(e.FullPath);
                    OnDirectoryChangeEvent(e);
                    break;
                case WatcherChangeTypes.Deleted:
                    lock (setsLock)
                    {
                        directoryFiles.Remove(e.FullPath);
                        if (observedFiles.Contains(e.FullPath))
                        {
                            observedFiles.Remove(e.FullPath);
                        }
                    }
                    OnDirectoryChangeEvent(e);
                    break;
            }
        }

        private void OnDirectoryChangeEvent(FileSystemEventArgs e)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                      new DirectoryChangeDelegate(DirectoryChange), e);
        }

        private void OnObservedFileRenamedEvent(RenamedEventArgs e)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                      new DirectoryFileRenamedDelegate(FileRenamed), e);
        }

        /// <summary>
        /// Renames of any file in the folder are re-raised, and an observed file's path follows its
        /// new name.
        /// </summary>
        private void OnRenamed(object source, RenamedEventArgs e)
        {
            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Renamed:
                    lock (setsLock)
                    {
                        directoryFiles.Remove(e.OldFullPath);
                        directoryFiles.Add(e.FullPath);
                        if (observedFiles.Contains(e.OldFullPath))
                        {
                            observedFiles.Remove(e.OldFullPath);
                            observedFiles.Add(e.FullPath);
                        }
                    }
                    OnObservedFileRenamedEvent(e);
                    break;
            }
        }
    }
}
