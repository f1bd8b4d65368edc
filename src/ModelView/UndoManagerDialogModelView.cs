/*
 * View model for a dialog that moves user-chosen files to destinations recorded in .log files
 * under the application's Logs folder. Files arrive by drop or AddFile. After each change, only
 * logs listing every added input path are offered, and the first one is selected. Selecting a log
 * copies its recorded output path onto each matching file. The undo command is enabled only when
 * every file has a destination. Running it moves each file and reports each result to
 * LoggingService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using SharpF2.Commands;
using SharpF2.Components;
using SharpF2.Model;
using SharpF2.Services;

namespace SharpF2.ModelView
{
public class UndoManagerDialogModelView : ViewModelBase
{
  #region Constructor

  /// <summary>
  /// The Logs folder is scanned once here into LogFileItemsBackup, so log files written later are
  /// not offered by this instance.
  /// </summary>
  public UndoManagerDialogModelView()
  {
    LogFileItems = new ObservableCollection<UndoLogFileItem>();
    LogFileItemsBackup = new List<UndoLogFileItem>(GetUndoLogFileItems());
    UndoFileItems = new ObservableCollection<UndoFileItem>();
    SelectedUndoFileItems = new ObservableCollection<UndoFileItem>();

    // Each column is described by a header resource key and a bound property name, and is marked
    // non-sortable.
    UndoLogFileItemColumns.Add(new ItemMetaData<UndoLogFileItem>()
                                 {HeaderBindingName = "UndoManagerDialogLogFile", PropertyName = "LogFileName", Sortable = false});
    
    UndoFileItemColumns.Add(new ItemMetaData<UndoFileItem>()
                             {HeaderBindingName = "UndoManagerDialogInputFile", PropertyName = "InputFilePath", Sortable = false});
    UndoFileItemColumns.Add(new ItemMetaData<UndoFileItem>()
                             {HeaderBindingName = "UndoManagerDialogOutputFile", PropertyName = "OutputFilePath", Sortable = false});

    OnPropertyChanged("LogFileItems");
    OnPropertyChanged("UndoFileItems");
    OnPropertyChanged("UndoLogFileItemColumns");
    OnPropertyChanged("UndoFileItemColumns");
  }

  #endregion Constructor
  #region Public Properties

  public ICommand DropItemsCommand
  {
    get
    {
      if (dropItemsCommand == null)
        dropItemsCommand = new DelegateCommand<DragEventArgs>(ExecuteDropItemsCommand);
      return dropItemsCommand;
    }
  }

  public ObservableCollection<UndoLogFileItem> LogFileItems { get; set; }

  /// <summary>
  /// Write-only. The undo flag is reset first, so the command is disabled while output paths are
  /// recomputed and stays disabled when no files are listed.
  /// </summary>
  public UndoLogFileItem LogFileSelectedItem
  {
    set
    {
      UndoLogFileItem logFileItem = value;
      AllFilesHasADestination = false;
      if (UndoFileItems.Count == 0)
        return;
      
      var matchedFileCount = 0;

      if (logFileItem != null)
      {
        // Paths copied from a previously selected log are cleared, so a file the new log doesn't
        // list ends up with no destination.
        foreach (UndoFileItem f in UndoFileItems)
          f.OutputFilePath = string.Empty;

        // Join is lazy: matchedFileCount and the output paths change only when Count enumerates it
        // below.
        IEnumerable<int> results = logFileItem.RenamedFiles.Join(UndoFileItems,
                                                                 o => o.InputFilePath,
                                                                 i => i.InputFilePath,
                                                                 (o, i) =>
                                                                   {
                                                                     matchedFileCount++;
                                                                     i.OutputFilePath = o.OutputFilePath;
                                                                     return matchedFileCount;
                                                                   });
        
        // The undo is enabled only when every file got a destination; a file whose input path the
        // log lists twice is matched twice, so the match count alone can't tell.
        results.Count();
        AllFilesHasADestination = UndoFileItems.All(f => !string.IsNullOrEmpty(f.OutputFilePath));

        OnPropertyChanged("UndoFileItems");
      }
      else
      {
        foreach (UndoFileItem f in UndoFileItems)
          f.OutputFilePath = string.Empty;

        AllFilesHasADestination = false;
      }
      OnPropertyChanged("UndoFileItems");
    }
  }

  public ICommand RemoveUndoFileCommand
  {
    get
    {
      if (removeUndoFileCommand == null)
        removeUndoFileCommand = new DelegateCommand(ExecuteRemoveUndoFileCommand, CanExecuteRemoveUndoFileCommand);
      return removeUndoFileCommand;
    }
  }

  public ObservableCollection<UndoFileItem> SelectedUndoFileItems
  {
    get { return selectedUndoFileItems; }
    set
    {
      selectedUndoFileItems = value;
      OnPropertyChanged("SelectedUndoFileItems");
    }
  }

  public ICommand UndoCommand
  {
    get
    {
      if (undoCommand == null)
        undoCommand = new DelegateCommand(ExecuteUndoCommand, CanExecuteUndoCommand);
      return undoCommand;
    }
  }

  public ObservableCollection<ItemMetaData<UndoFileItem>> UndoFileItemColumns
  {
    get { return undoFileItemColumns; }
  }

  public ObservableCollection<UndoFileItem> UndoFileItems { get; set; }

  public ObservableCollection<ItemMetaData<UndoLogFileItem>> UndoLogFileItemColumns
  {
    get { return undoLogFileItemColumns; }
  }

  #endregion

  #region Private Properties

  /// <summary>
  /// The setter makes the undo command re-query CanExecute. Before UndoCommand is first read,
  /// undoCommand is null and nothing is raised.
  /// </summary>
  private bool AllFilesHasADestination
  {
    get { return allFilesHasADestination; }
    set
    {
      allFilesHasADestination = value;
      if (undoCommand != null)
        undoCommand.RaiseCanExecuteChanged();
    }
  }

  private IEnumerable<UndoLogFileItem> LogFileItemsBackup { get; set; }

  #endregion

  #region Public Methods

  public void AddFile(String filePath)
  {
    // Skips paths already listed and paths that don't exist on disk. The log list is rebuilt even
    // when nothing was added.
    if ((FileItemsContains(filePath) == false) && File.Exists(filePath))
      UndoFileItems.Add(new UndoFileItem(filePath, string.Empty));

    UpdateUndoLogFileItems();
    OnPropertyChanged("FileItems");
  }

  public void AddFiles(List<string> filePaths)
  {
    foreach (string filePath in filePaths)
    {
      if ((FileItemsContains(filePath) == false) && File.Exists(filePath))
        UndoFileItems.Add(new UndoFileItem(filePath, string.Empty));
    }

    UpdateUndoLogFileItems();
    OnPropertyChanged("FileItems");
  }

  public bool FileItemsContains(string filePath)
  {
    bool containsFile = false;

    // Uses an exact, case-sensitive string comparison, so the same file spelled with different
    // casing counts as a new entry.
    foreach (UndoFileItem f in UndoFileItems)
    {
      if (f.InputFilePath != filePath)
        continue;

      containsFile = true;
      break;
    }

    return containsFile;
  }

  public void RemoveFile(UndoFileItem file)
  {
    UndoFileItems.Remove(file);

    UpdateUndoLogFileItems();
    OnPropertyChanged("FileItems");
  }

  public void RemoveFiles(IEnumerable<UndoFileItem> files)
  {
    if (files == null)
      return;

    foreach (UndoFileItem file in files)
      UndoFileItems.Remove(file);

    UpdateUndoLogFileItems();
    OnPropertyChanged("FileItems");
  }

  #endregion

  #region Private Methods

  private static IEnumerable<UndoLogFileItem> GetUndoLogFileItems()
  {
    // Logs are looked up in a Logs subfolder of the application's base directory.
    string directoryPath = AppDomain.CurrentDomain.BaseDirectory + "Logs\\";

    IEnumerable<UndoLogFileItem> logFileItems = ScanDirectory(directoryPath);
    
    return logFileItems;
  }

  private static IEnumerable<UndoLogFileItem> ScanDirectory(string directoryPath)
  {
    var undoLogFileItems = new List<UndoLogFileItem>();

    if (!Directory.Exists(directoryPath))
      return undoLogFileItems;

    var files = Directory.GetFiles(directoryPath);

    foreach (String filePath in files)
    {
      // The extension comparison is case-sensitive, so a file ending in .LOG is not picked up.
      if (Path.GetExtension(filePath) == ".log")
        undoLogFileItems.Add(new UndoLogFileItem(filePath));
    }
    return undoLogFileItems;
  }

  private bool CanExecuteRemoveUndoFileCommand()
  {
    return ((SelectedUndoFileItems != null) && (SelectedUndoFileItems.Count() > 0));
  }

  private bool CanExecuteUndoCommand()
  {
    return AllFilesHasADestination;
  }

  private void ExecuteDropItemsCommand(DragEventArgs e)
  {
    // Accepts only a DataObject carrying a file drop list. Each dropped path goes through AddFile,
    // so the log list is rebuilt once per file.
    if (!(e.Data is DataObject) || !((DataObject) e.Data).ContainsFileDropList())
      return;

    foreach (string file in ((DataObject) e.Data).GetFileDropList())
      AddFile(file);
  }

  private void ExecuteRemoveUndoFileCommand()
  {
    RemoveFiles(SelectedUndoFileItems);
  }

  private void ExecuteUndoCommand()
  {
    // NewFile is called before any move. Each move is then tried on its own, so a failing file is
    // logged and the remaining files are still processed.
    LoggingService.Instance.NewFile();

    foreach (UndoFileItem f in UndoFileItems)
    {
      try
      {
        // File.Move throws if the source is missing or the destination already exists; the catch
        // below logs that failure.
        File.Move(f.InputFilePath, f.OutputFilePath);
        LoggingService.Instance.WriteToLog("Succeed to move file from " + f.InputFilePath + " to " + f.OutputFilePath);
      }
      catch (Exception exception)
      {
        LoggingService.Instance.WriteToLog("Fail to move file, Exception source : "
                                           + f.InputFilePath + " to " + f.OutputFilePath + " "
                                           + exception.Message);
      }
    }
  }


  private void UpdateUndoLogFileItems()
  {
    // The list is cleared before the early return, so no log is offered when no files are listed.
    LogFileItems.Clear();

    if (UndoFileItems.Count == 0)
      return;

    foreach (UndoLogFileItem logFileItem in LogFileItemsBackup)
    {
      // The lambda below captures this local rather than the loop variable, so each test uses the
      // log item of its own iteration.
      UndoLogFileItem localLogFileItem = logFileItem;

      // A log qualifies only if every listed input path appears among its RenamedFiles. For
      // example, files A and B match a log recording A, B and C, but not one recording only A.
      if (UndoFileItems.All(o => localLogFileItem.RenamedFiles.Exists(l => o.InputFilePath.Equals(l.InputFilePath))))
        LogFileItems.Add(logFileItem);
    }

    if ((LogFileItems == null) || (LogFileItems.Count == 0))
      return;

    // Assigning through the setter fills each file's output path from this log and recomputes
    // whether undo is allowed.
    LogFileSelectedItem = LogFileItems.First();
    OnPropertyChanged("LogFileSelectedItem");
    OnPropertyChanged("UndoLogFileItems");
  }

  #endregion

  #region Private Fields

  private bool allFilesHasADestination;
  private DelegateCommand<DragEventArgs> dropItemsCommand;
  private DelegateCommand removeUndoFileCommand;
  private ObservableCollection<UndoFileItem> selectedUndoFileItems;
  private DelegateCommand undoCommand;
  private readonly ObservableCollection<ItemMetaData<UndoFileItem>> undoFileItemColumns = new ObservableCollection<ItemMetaData<UndoFileItem>>();
  private readonly ObservableCollection<ItemMetaData<UndoLogFileItem>> undoLogFileItemColumns = new ObservableCollection<ItemMetaData<UndoLogFileItem>>();

  #endregion
}
}
