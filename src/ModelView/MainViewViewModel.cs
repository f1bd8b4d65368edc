/*
 * Backs the main renaming window. It holds a list of files to rename and an optional list of text
 * lines, takes identifier values from each file name and text with user-entered regular
 * expressions, and builds each file's output name from an output pattern. Edits to the patterns or
 * the start index, sorting, and adding or removing items all lead to background jobs (UpdateItems,
 * IdentifierChanged, OutputFilePatternChanged). These copy the collections on the UI thread, pair
 * files with texts by position, number the files, build output names and count conflicts, then
 * publish the counts and IsRenamable back on the UI thread. WorkingInBackground disables most
 * commands while such a job or a pattern generation runs. A directory scanner singleton reports
 * deletions and renames so the list follows the disk, and renaming moves each file and logs each
 * outcome.
 */
namespace SharpF2.ModelView
{
    using Commands;
    using Components;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using View;

    /// <summary>
    /// Description of MainViewViewModel.
    /// </summary>

    //Class MainViewViewModel, inherit from ViewModelBase
    public class MainViewViewModel : ViewModelBase {

        #region ReadOnly
        /// <summary>
        /// Dispatcher used for UpDate
        /// </summary>
        readonly System.Windows.Threading.Dispatcher dispatcher;
        #endregion

        #region Fields
        /// <summary>
        /// Reference Command object to eventually raise de events "CanExecuteChanged" for the commands handled by DelegateCommand.
        /// </summary>
        Commands.DelegateCommand addFilesCommand;
        /// <summary>
        /// Each command field stays null until its property getter first runs. That is why
        /// WorkingInBackground and IsRenamable pass or test the fields directly instead of reading
        /// the properties, which would create the commands.
        /// </summary>
        Commands.DelegateCommand afterDropCommand;
        /// <summary>
        /// Cursor bound by the window; the WorkingInBackground setter switches it between the wait
        /// cursor and the arrow.
        /// </summary>
        System.Windows.Input.Cursor applicationCursor;
        Commands.DelegateCommand clearFilesCommand;
        Commands.DelegateCommand<System.Windows.DragEventArgs> dropItemsCommand;
        Commands.DelegateCommand exitCommand;

        /// <summary>
        /// Object for update and to know the actual state of the collection
        /// </summary>
        SortDescription fileItemsSortDescription;
        /// <summary>
        /// Receives the clicked column header; CanExecuteFileSortCommand rejects a null or
        /// non-sortable column before ExecuteFileSortCommand runs.
        /// </summary>
        Commands.DelegateCommand<GridViewColumnExtension<FileItem>> fileSortCommand;
        /// <summary>
        /// These two commands ask the pattern generator for an input regex built from the current
        /// file names or texts, run on a BackgroundWorker.
        /// </summary>
        Commands.DelegateCommand generateFilePatternCommandReference;
        Commands.DelegateCommand generateTextPatternCommandReference;

        /// <summary>
        /// Reference Help object to know the state of the help view.
        /// </summary>
        Help helpDialog;

        /// <summary>
        /// Observable field to be bind for the IHM
        /// </summary>
        bool isRenamable;
        /// <summary>
        /// Identifier panel view model: its UpdateFileItemsEvent triggers IdentifierChanged, and
        /// the WorkingInBackground setter copies its value into it.
        /// </summary>
        IdentifiersViewModel localIdentifiersViewModel;
        /// <summary>
        /// Conflict and failure counts written by the completion handlers. IsRenamable becomes true
        /// only when all three are zero and at least one file is listed.
        /// </summary>
        int nbConflicts;
        int nbFileRegexFails;
        int nbTextRegexFails;

        Commands.DelegateCommand openAboutDialogCommand;
        Commands.DelegateCommand openFolderCommand;
        Commands.DelegateCommand openHelpDialogCommand;
        Commands.DelegateCommand openOptionsDialogCommand;
        Commands.DelegateCommand openUndoManagerDialogCommand;
        Commands.DelegateCommand openUpdateDialogCommand;
        Commands.DelegateCommand openUserCommentDialogCommand;
        Commands.DelegateCommand pasteCommand;

        /// <summary>
        /// Compiled input regexes from the last completed UpdateItems run. Each becomes null when
        /// its pattern failed to compile or its identifiers clashed, and IdentifierChanged then
        /// skips that side.
        /// </summary>
        System.Text.RegularExpressions.Regex regexInputFile;
        System.Text.RegularExpressions.Regex regexInputText;
        Commands.DelegateCommand removeFileCommand;
        Commands.DelegateCommand removeTextCommand;
        Commands.DelegateCommand renameCommand;

        /// <summary>
        /// First number handed out by UpdateFileIndexs; with 5 and three files the files get 5, 6
        /// and 7 in list order.
        /// </summary>
        int startIndex;
        /// <summary>
        /// Height of the text list row. While the list is collapsed the last expanded height waits
        /// in textItemsPreviousExpandLength so expanding can restore it.
        /// </summary>
        System.Windows.GridLength textItemsExpandLength;
        bool textItemsIsExpanded;
        System.Windows.GridLength textItemsPreviousExpandLength;
        /// <summary>
        /// Sort state of each grid. UpdateSortDescription changes these by ref, since
        /// SortDescription is a struct and a copy's change would be lost.
        /// </summary>
        SortDescription textItemsSortDescription;
        Commands.DelegateCommand<GridViewColumnExtension<TextItem>> textSortCommand;
        /// <summary>
        /// Backing field for WorkingInBackground; set true when a pattern generation starts and
        /// false by every completion handler.
        /// </summary>
        bool workingInBackground;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the MainViewViewModel class.
        /// </summary>
        public MainViewViewModel() {
            // Kept so the completion handlers can queue column rebuilds onto the UI thread with
            // BeginInvoke.
            dispatcher = System.Windows.Application.Current.Dispatcher;
            // Static handler: at shutdown the user is offered the update page if the web service
            // reports a newer version.
            System.Windows.Application.Current.Exit += ApplicationExit;
            // Must exist before WorkingInBackground is assigned below, because that setter writes
            // LocalIdentifiersViewModel.WorkingInBackground.
            LocalIdentifiersViewModel = new IdentifiersViewModel();
            LocalIdentifiersViewModel.UpdateFileItemsEvent += (s, o) => { IdentifierChanged(); };
            // Created here so the remove commands' CanExecute checks find a collection whose Count
            // they can read.
            SelectedFileItems = new System.Collections.ObjectModel.ObservableCollection<FileItem>();
            SelectedTextItems = new System.Collections.ObjectModel.ObservableCollection<TextItem>();
            IsRenamable = false;
            StartIndex = 0;
            // External deletions and renames of observed files are pushed back into FileItems
            // through these two handlers.
            Services.DirectoryScannerManager.Instance.DirectoryChangeEvent += Directories_DirectoryChangeEvent;
            Services.DirectoryScannerManager.Instance.ObservedFileRenamedEvent += Directories_ObservedFileRenamedEvent;
            WorkingInBackground = false;
            // FileItems is still empty here, so this numbers nothing. With both identifier lists
            // empty, the columns built next are only the fixed ones: index, input name, output
            // name and error for files, and text and error for texts.
            UpdateFileIndexs(FileItems.ToList(), startIndex);
            UpdateColumns();
            InitializeIdentifierColumns();
            fileItemsSortDescription = new SortDescription();
            textItemsSortDescription = new SortDescription();
            // Mirrors the web service's NewVersionAvailable into this view model whenever that
            // property changes.
            WebServices.Instance.PropertyChanged += WebServices_PropertyChanged;
        }
        #endregion

        #region Command Properties
        /// <summary>
        /// Built on first access with CanExecuteGeneralCommands, so the command is disabled while
        /// background work runs.
        /// </summary>
        public ICommand AddFilesCommand {
            get {
                if (addFilesCommand == null) {
                    addFilesCommand = new DelegateCommand(ExecuteAddFilesCommand, CanExecuteGeneralCommands);
                }

                return addFilesCommand;
            }
        }
        public ICommand AfterDropCommand {
            get {
                if (afterDropCommand == null) {
                    afterDropCommand = new DelegateCommand(ExecuteAfterDropCommand, CanExecuteGeneralCommands);
                }

                return afterDropCommand;
            }
        }
        public Cursor ApplicationCursor {
            get {
                return applicationCursor;
            }
            set {
                // Skips the notification when the same cursor is assigned again.
                if (applicationCursor == value) { return; }

                applicationCursor = value;
                OnPropertyChanged("ApplicationCursor");
            }
        }
        /// <summary>
        /// Clearing also needs at least one file, besides no background work.
        /// </summary>
        public ICommand ClearFilesCommand {
            get {
                if (clearFilesCommand == null) {
                    clearFilesCommand = new DelegateCommand(ExecuteClearFilesCommand, CanExecuteClearFilesCommand);
                }

                return clearFilesCommand;
            }
        }

        public ICommand DropItemsCommand {
            get {
                if (dropItemsCommand == null) {
                    dropItemsCommand = new DelegateCommand<System.Windows.DragEventArgs>(ExecuteDropItemsCommand, CanExecuteDropItemsCommands);
                }

                return dropItemsCommand;
            }
        }
        /// <summary>
        /// No CanExecute predicate is passed, so WorkingInBackground does not gate this command's
        /// availability here.
        /// </summary>
        public ICommand ExitCommand {
            get {
                if (exitCommand == null) {
                    exitCommand = new DelegateCommand(ExecuteExitCommand);
                }

                return exitCommand;
            }
        }
        public ICommand FileSortCommand {
            get {
                if (fileSortCommand == null) {
                    fileSortCommand = new DelegateCommand<GridViewColumnExtension<FileItem>>(ExecuteFileSortCommand, CanExecuteFileSortCommand);
                }

                return fileSortCommand;
            }
        }
        public ICommand GenerateFilePatternCommandReference {
            get {
                if (generateFilePatternCommandReference == null) {
                    generateFilePatternCommandReference = new DelegateCommand(ExecuteGenerateFilePatternCommandReference, CanExecuteGeneralCommands);
                }

                return generateFilePatternCommandReference;
            }
        }
        public ICommand GenerateTextPatternCommandReference {
            get {
                if (generateTextPatternCommandReference == null) {
                    generateTextPatternCommandReference = new DelegateCommand(ExecuteGenerateTextPatternCommandReference, CanExecuteGeneralCommands);
                }

                return generateTextPatternCommandReference;
            }
        }
        public ICommand OpenAboutDialogCommand {
            get {
                if (openAboutDialogCommand == null) {
                    openAboutDialogCommand = new DelegateCommand(ExecuteOpenAboutDialogCommand, CanExecuteGeneralCommands);
                }

                return openAboutDialogCommand;
            }
        }
        public ICommand OpenFolderCommand {
            get {
                if (openFolderCommand == null) {
                    openFolderCommand = new DelegateCommand(ExecuteOpenFolderCommand, CanExecuteGeneralCommands);
                }

                return openFolderCommand;
            }
        }
        public ICommand OpenHelpDialogCommand {
            get {
                if (openHelpDialogCommand == null) {
                    openHelpDialogCommand = new DelegateCommand(ExecuteOpenHelpDialogCommand, CanExecuteGeneralCommands);
                }

                return openHelpDialogCommand;
            }
        }
        public ICommand OpenOptionsDialogCommand {
            get {
                if (openOptionsDialogCommand == null) {
                    openOptionsDialogCommand = new DelegateCommand(ExecuteOpenOptionsDialogCommand, CanExecuteGeneralCommands);
                }

                return openOptionsDialogCommand;
            }
        }
        public ICommand OpenUndoManagerDialogCommand {
            get {
                if (openUndoManagerDialogCommand == null) {
                    openUndoManagerDialogCommand = new DelegateCommand(ExecuteOpenUndoManagerDialogCommand, CanExecuteGeneralCommands);
                }

                return openUndoManagerDialogCommand;
            }
        }
        /// <summary>
        /// Enabled by the web service's NewVersionAvailable flag alone; it does not test
        /// WorkingInBackground.
        /// </summary>
        public ICommand OpenUpdateDialogCommand {
            get {
                if (openUpdateDialogCommand == null) {
                    openUpdateDialogCommand = new DelegateCommand(ExecuteOpenUpdateDialogCommand, CanExecuteOpenUpdateDialogCommand);
                }

                return openUpdateDialogCommand;
            }
        }
        public ICommand OpenUserCommentDialogCommand {
            get {
                if (openUserCommentDialogCommand == null) {
                    openUserCommentDialogCommand = new DelegateCommand(ExecuteOpenUserCommentDialogCommand, CanExecuteGeneralCommands);
                }

                return openUserCommentDialogCommand;
            }
        }
        /// <summary>
        /// Built without a CanExecute predicate, unlike most commands here.
        /// </summary>
        public ICommand PasteCommand {
            get {
                if (pasteCommand == null) {
                    pasteCommand = new DelegateCommand(ExecutePasteCommand);
                }

                return pasteCommand;
            }
        }
        public ICommand RemoveFileCommand {
            get {
                if (removeFileCommand == null) {
                    removeFileCommand = new DelegateCommand(ExecuteRemoveFileCommand, CanExecuteRemoveFileCommand);
                }

                return removeFileCommand;
            }
        }
        public ICommand RemoveTextCommand {
            get {
                if (removeTextCommand == null) {
                    removeTextCommand = new DelegateCommand(ExecuteRemoveTextCommand, CanExecuteRemoveTextCommand);
                }

                return removeTextCommand;
            }
        }
        /// <summary>
        /// Depends on IsRenamable, which the background completion handlers recompute after every
        /// run.
        /// </summary>
        public ICommand RenameCommand {
            get {
                if (renameCommand == null) {
                    renameCommand = new DelegateCommand(ExecuteRenameCommand, CanExecuteRenameCommand);
                }

                return renameCommand;
            }
        }
        public ICommand TextSortCommand {
            get {
                if (textSortCommand == null) {
                    textSortCommand = new DelegateCommand<GridViewColumnExtension<TextItem>>(ExecuteTextSortCommand, CanExecuteTextSortCommand);
                }

                return textSortCommand;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Fixed file columns, reused on every UpdateFileColumns rebuild. Only the input name
        /// column is sortable; the index column has a comparer but Sortable is false.
        /// </summary>
        readonly ItemMetaData<FileItem> fileColumnsErrorMessage = new ItemMetaData<FileItem> { HeaderBindingName = "ErrorMessage", PropertyName = "ErrorMessage", Sortable = false };
        readonly ItemMetaData<FileItem> fileColumnsFileIndex = new ItemMetaData<FileItem> { HeaderBindingName = "FileIndex", PropertyName = "FileIndex", Comparer = (x, y) => { return x.FileIndex.CompareTo(y.FileIndex); }, Sortable = false };

        /// <summary>
        /// Columns constituting the datagrid.
        /// </summary>
        readonly ItemMetaData<FileItem> fileColumnsInputFileName = new ItemMetaData<FileItem> { HeaderBindingName = "InputFileName", PropertyName = "InputFileName", Comparer = (x, y) => { return x.InputFileName.CompareTo(y.InputFileName); }, Sortable = true };
        /// <summary>
        /// InConflictBinding names the item property the grid uses to flag output names that clash.
        /// </summary>
        readonly ItemMetaData<FileItem> fileColumnsOutputFileName = new ItemMetaData<FileItem> { HeaderBindingName = "OutputFileName", PropertyName = "OutputFileName", InConflictBinding = "InConflict", Sortable = false };
        /// <summary>
        /// Observable field to be the model source for the DataGrid - Raise PropertyChanged("FileColumns")
        /// </summary>
        ObservableCollection<ItemMetaData<FileItem>> fileColumns = new ObservableCollection<ItemMetaData<FileItem>>();

        /// <summary>
        /// Readonly, so the collection bound by the grid never changes identity. Background jobs
        /// work on ToList copies of it instead.
        /// </summary>
        readonly SortableObservableCollection<FileItem> fileItems = new SortableObservableCollection<FileItem>();
        /// <summary>
        /// Identifiers extracted from the file and text regexes. Each list is replaced by a new one
        /// when an UpdateItems run completes, and the column builders add one column per entry.
        /// </summary>
        List<IdentifierItem> fileIdentifiers = new List<IdentifierItem>();
        readonly ObservableCollection<ItemMetaData<IdentifierItem>> identifierColumns = new ObservableCollection<ItemMetaData<IdentifierItem>>();

        /// <summary>
        /// Observable field to be the model source for the ListView - Raise PropertyChanged("Identifiers")
        /// </summary>
        ObservableCollection<IdentifierItem> identifiers = new ObservableCollection<IdentifierItem>();
        /// <summary>
        /// Starts empty rather than null so the copy handed to UpdateOutputFilenames has a string
        /// to split.
        /// </summary>
        string outputFilePatternText = string.Empty;
        string outputFilePatternTextErrorMessage = string.Empty;
        string regexInputFileFormat = string.Empty;
        string regexInputFileFormatErrorMessage = string.Empty;
        string regexInputTextFormat = string.Empty;
        string regexInputTextFormatErrorMessage = string.Empty;
        readonly ItemMetaData<TextItem> textColumnsErrorMessage = new ItemMetaData<TextItem> { HeaderBindingName = "ErrorMessage", PropertyName = "ErrorMessage", Sortable = false };
        /// <summary>
        /// The text column carries a comparer but is marked not sortable.
        /// </summary>
        readonly ItemMetaData<TextItem> textColumnsText = new ItemMetaData<TextItem> { HeaderName = "Text", PropertyName = "Text", Comparer = (x, y) => { return x.Text.CompareTo(y.Text); }, Sortable = false };
        ObservableCollection<ItemMetaData<TextItem>> textColumns = new ObservableCollection<ItemMetaData<TextItem>>();
        readonly SortableObservableCollection<TextItem> textItems = new SortableObservableCollection<TextItem>();
        List<IdentifierItem> textIdentifiers = new List<IdentifierItem>();



        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("FileColumns")
        /// </summary>
        public ObservableCollection<ItemMetaData<FileItem>> FileColumns {
            get { return fileColumns; }
            set {
                // The whole collection is replaced and announced, which is how UpdateFileColumns
                // swaps the grid's columns in one step.
                fileColumns = value;
                OnPropertyChanged("FileColumns");
            }
        }

        /// <summary>
        /// Collection of Items to modify ... 
        /// </summary>
        public SortableObservableCollection<FileItem> FileItems {
            get { return fileItems; }
        }

        public ObservableCollection<ItemMetaData<IdentifierItem>> IdentifierColumns {
            get { return identifierColumns; }
        }

        /// <summary>
        /// Observable  Collection for the Identifier's ListView element
        /// </summary>
        public ObservableCollection<IdentifierItem> Identifiers {
            get { return identifiers; }
            set {
                // The panel's selection is backed up before the list is replaced and then limited
                // to the new list, so identifiers that survive stay selected.
                LocalIdentifiersViewModel.BackupSelection();
                identifiers = value;
                OnPropertyChanged("Identifiers");
                LocalIdentifiersViewModel.LimitSelection(identifiers);
            }
        }

        public IdentifiersViewModel LocalIdentifiersViewModel {
            get { return localIdentifiersViewModel; }
            set {
                if (localIdentifiersViewModel == value) { return; }

                localIdentifiersViewModel = value;
                OnPropertyChanged("LocalIdentifiersViewModel");
            }
        }

        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("NbConflicts")
        /// </summary>
        public int NbConflicts {
            get { return nbConflicts; }
            set {
                if (nbConflicts == value) { return; }

                nbConflicts = value;
                OnPropertyChanged("NbConflicts");
            }
        }

        public int NbFileRegexFails {
            get { return nbFileRegexFails; }
            set {
                if (nbFileRegexFails == value) { return; }

                nbFileRegexFails = value;
                OnPropertyChanged("NbFileRegexFails");
            }
        }

        public int NbTextRegexFails {
            get { return nbTextRegexFails; }
            set {
                if (nbTextRegexFails == value) { return; }

                nbTextRegexFails = value;
                OnPropertyChanged("NbTextRegexFails");
            }
        }

        /// <summary>
        /// Attribute NewVersionAvailable token to determine if a new version is available.
        /// </summary>
        public bool NewVersionAvailable { get; set; }

        public bool NotWorkingInBackground { get; set; }

        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("OutputFilePatternText")
        /// </summary>
        public string OutputFilePatternText {
            get { return outputFilePatternText; }
            set {
                if (outputFilePatternText == value) { return; }

                // The field is assigned before OutputFilePatternChanged because that method copies
                // OutputFilePatternText for its worker.
                outputFilePatternText = value;
                OutputFilePatternChanged();
                OnPropertyChanged("OutputFilePatternText");
            }
        }
        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("OutputFilePatternTextErrorMessage")
        /// </summary>
        public string OutputFilePatternTextErrorMessage {
            get { return outputFilePatternTextErrorMessage; }
            set {
                if (outputFilePatternTextErrorMessage == value) { return; }

                outputFilePatternTextErrorMessage = value;
                OnPropertyChanged("OutputFilePatternTextErrorMessage");
            }
        }
        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("RegexInputFileFormat")
        /// </summary>
        public string RegexInputFileFormat {
            get { return regexInputFileFormat; }
            set {
                if (regexInputFileFormat == value) { return; }

                // Starts an asynchronous UpdateItems run. The error message property is announced
                // now, but its new value only arrives when OnUpdateFileCompleted sets it.
                regexInputFileFormat = value;
                UpdateFileIdentifiers(regexInputFileFormat);
                OnPropertyChanged("RegexInputFileFormat");
                OnPropertyChanged("RegexInputFileFormatErrorMessage");
            }
        }

        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("RegexInputFileFormatErrorMessage")
        /// </summary>
        public string RegexInputFileFormatErrorMessage {
            get { return regexInputFileFormatErrorMessage; }
            set {
                if (regexInputFileFormatErrorMessage == value) { return; }

                regexInputFileFormatErrorMessage = value;
                OnPropertyChanged("RegexInputFileFormatErrorMessage");
            }
        }

        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("RegexInputTextFormat")
        /// </summary>
        public string RegexInputTextFormat {
            get { return regexInputTextFormat; }
            set {
                if (regexInputTextFormat == value) { return; }

                // Same flow for the text regex, finishing in OnUpdateTextCompleted.
                regexInputTextFormat = value;
                UpdateTextIdentifiers(regexInputTextFormat);
                OnPropertyChanged("RegexInputTextFormat");
                OnPropertyChanged("RegexInputTextFormatErrorMessage");
            }
        }

        /// <summary>
        /// Observable field to be bind for the IHM Command - Raise PropertyChanged("RegexInputTextFormatErrorMessage")
        /// </summary>
        public string RegexInputTextFormatErrorMessage {
            get { return regexInputTextFormatErrorMessage; }
            set {
                if (regexInputTextFormatErrorMessage == value) { return; }

                regexInputTextFormatErrorMessage = value;
                OnPropertyChanged("RegexInputTextFormatErrorMessage");
            }
        }

        /// <summary>
        /// Observable field to be bind for the IHM Selected Items
        /// </summary>
        public ObservableCollection<FileItem> SelectedFileItems { get; set; }
        public ObservableCollection<TextItem> SelectedTextItems { get; set; }
        public int StartIndex {
            get {
                return startIndex;
            }
            set {
                if (startIndex == value) { return; }

                // A new start index renumbers the files and rebuilds output names, since numbering
                // can appear in the output pattern.
                startIndex = value;
                OutputFilePatternChanged();
                OnPropertyChanged("StartIndex");
            }
        }

        public ObservableCollection<ItemMetaData<TextItem>> TextColumns {
            get { return textColumns; }
            set {
                textColumns = value;
                OnPropertyChanged("TextColumns");
            }
        }

        /// <summary>
        /// Collection of texts used as identifiers for to modify ... 
        /// For the TextGridView element
        /// </summary>
        public SortableObservableCollection<TextItem> TextItems {
            get { return textItems; }
        }

        public System.Windows.GridLength TextItemsExpandLength {
            get {
                return textItemsExpandLength;
            }
            set {
                textItemsExpandLength = value;
                OnPropertyChanged("TextItemsExpandLength");
            }
        }

        public bool TextItemsIsExpanded {
            get { return textItemsIsExpanded; }
            set {
                textItemsIsExpanded = value;
                // Expanding restores the saved height. Collapsing saves the current height first,
                // then switches to Auto so the row shrinks to its header.
                if (textItemsIsExpanded) {
                    TextItemsExpandLength = textItemsPreviousExpandLength;
                } else {
                    textItemsPreviousExpandLength = TextItemsExpandLength;
                    TextItemsExpandLength = System.Windows.GridLength.Auto;
                }
                OnPropertyChanged("TextItemsIsExpanded");
            }
        }

        public bool WorkingInBackground {
            get { return workingInBackground; }
            set {
                workingInBackground = value;
                // NotWorkingInBackground is an auto-property, so its change notification is raised
                // further down in this setter.
                NotWorkingInBackground = !value;
                //Generating RaiseCanExecuteChanged in order to update CanExecute when the property change.
                DelegateCommandUtility.RaiseCanExecuteChanged(renameCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(addFilesCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openFolderCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(clearFilesCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(exitCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openOptionsDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openUndoManagerDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openUserCommentDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openAboutDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openHelpDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(fileSortCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(textSortCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(removeFileCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(removeTextCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(afterDropCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(dropItemsCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(openUpdateDialogCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(generateFilePatternCommandReference);
                DelegateCommandUtility.RaiseCanExecuteChanged(generateTextPatternCommandReference);
                // The identifier panel is kept in step so it can disable its own controls.
                LocalIdentifiersViewModel.WorkingInBackground = value;
                OnPropertyChanged("WorkingInBackground");
                OnPropertyChanged("NotWorkingInBackground");
                // Assigned through the property so the cursor change reaches the view.
                ApplicationCursor = (workingInBackground ? Cursors.Wait : Cursors.Arrow);
            }
        }

        /// <summary>
        /// Private; each assignment makes the rename command requery CanExecute. The null test is
        /// there because the command may not exist yet.
        /// </summary>
        bool IsRenamable {
            get { return isRenamable; }
            set {
                isRenamable = value;
                if (renameCommand != null) {
                    renameCommand.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion Properties

        #region Command Methods

        /// <summary>
        /// An empty path is ignored. The item reaches the grid only when the scanner's AddFile
        /// returns true. Only output names are recomputed afterwards; identifiers for the new file
        /// are not extracted here.
        /// </summary>
        public void AddFile(string filePath) {
            if (string.IsNullOrEmpty(filePath)) { return; }

            FileItem fichier = new FileItem(filePath);
            if (Services.DirectoryScannerManager.Instance.AddFile(fichier)) { FileItems.Add(fichier); }

            OutputFilePatternChanged();
        }

        /// <summary>
        /// A null sequence is ignored. One IdentifierChanged run after the loop, rather than one
        /// per file, applies the current regexes to the new files and rebuilds output names.
        /// </summary>
        public void AddFiles(IEnumerable<string> filePaths) {
            if (filePaths == null) { return; }

            FileItem fichier;
            foreach (string fileName in filePaths) {
                fichier = new FileItem(fileName);
                if (Services.DirectoryScannerManager.Instance.AddFile(fichier)) { FileItems.Add(fichier); }
            }

            IdentifierChanged();
        }

        static void ApplicationExit(object sender, System.Windows.ExitEventArgs e) {
            OpenUpdateExplorer();
        }

        static bool CanExecuteOpenUpdateDialogCommand() {
            return Services.WebServices.Instance.NewVersionAvailable;
        }

        static void ExecuteExitCommand() {
            System.Windows.Application.Current.Shutdown();
        }

        static void ExecuteOpenAboutDialogCommand() {
            About about = new About();
            about.ShowDialog();
        }

        static void ExecuteOpenOptionsDialogCommand() {
            Options options = new Options();
            options.ShowDialog();
        }
        
        static void ExecuteOpenUndoManagerDialogCommand() {
            UndoManagerDialog undoManager = new UndoManagerDialog();
            undoManager.DataContext = new UndoManagerDialogModelView();
            undoManager.ShowDialog();
        }
        static void ExecuteOpenUpdateDialogCommand() {
            OpenUpdateExplorer();
        }
        static void ExecuteOpenUserCommentDialogCommand() {
            UserCommentDialog userCommentDialog = new UserCommentDialog();
            userCommentDialog.DataContext = new UserCommentDialogModelView();
            userCommentDialog.ShowDialog();
        }
        /// <summary>
        /// Empty or null pieces are skipped; a trailing line break would otherwise add an empty
        /// text. Nothing is recomputed here.
        /// </summary>
        void AddTexts(IEnumerable<string> texts) {
            foreach (string text in texts) {
                if (!string.IsNullOrEmpty(text)) {
                    TextItems.Add(new TextItem(text));
                }
            }
        }

        bool CanExecuteClearFilesCommand() {
            return ((FileItems.Count > 0) && !WorkingInBackground);
        }

        /// <summary>
        /// The drag arguments are not inspected; only background work disables dropping.
        /// </summary>
        bool CanExecuteDropItemsCommands(DragEventArgs e) {
            return !WorkingInBackground;
        }

        bool CanExecuteFileSortCommand(GridViewColumnExtension<FileItem> column) {
            return (column != null) && !WorkingInBackground && column.Sortable;
        }

        bool CanExecuteGeneralCommands() {
            return !WorkingInBackground;
        }

        bool CanExecuteRemoveFileCommand() {
            // Needs a non-null, non-empty selection and no background work.
            return (SelectedFileItems != null) && (SelectedFileItems.Count() > 0) && !WorkingInBackground;
        }

        bool CanExecuteRemoveTextCommand() {
            return (SelectedTextItems != null) && (SelectedTextItems.Count() > 0) && !WorkingInBackground;
        }

        bool CanExecuteRenameCommand() {
            return IsRenamable && (!WorkingInBackground);
        }

        bool CanExecuteTextSortCommand(GridViewColumnExtension<TextItem> column) {
            return (column != null) && !WorkingInBackground && column.Sortable;
        }

        /// <summary>
        /// Only deletions are handled. The loop walks a ToList copy because removing from FileItems
        /// while enumerating it directly would throw. Paths are compared with ordinal,
        /// case-sensitive string equality, and every matching entry is removed.
        /// </summary>
        void Directories_DirectoryChangeEvent(object sender, System.IO.FileSystemEventArgs e) {
            switch (e.ChangeType) {
                case System.IO.WatcherChangeTypes.Deleted: {
                        foreach (FileItem fileItem in FileItems.ToList()) {
                            if (fileItem.InputFilePath.Equals(e.FullPath)) {
                                FileItems.Remove(fileItem);
                            }
                        }
                        OutputFilePatternChanged();
                    }
                    break;
            }
        }

        /// <summary>
        /// Paths are updated in place on the existing items, so identifiers already extracted stay,
        /// and output names are then rebuilt.
        /// </summary>
        void Directories_ObservedFileRenamedEvent(object sender, System.IO.RenamedEventArgs e) {
            foreach (FileItem fileItem in FileItems) {
                if (fileItem.InputFilePath.Equals(e.OldFullPath)) {
                    fileItem.InputFilePath = e.FullPath;
                }
            }
            OutputFilePatternChanged();
        }

        void ExecuteAddFilesCommand() {
            AddFiles(GetFilesFromFileDialog());
        }

        void ExecuteAfterDropCommand() {
            OutputFilePatternChanged();
        }

        void ExecuteClearFilesCommand() {
            // Released like removed files, so that the same files can be opened again.
            RemoveFiles(FileItems.ToList());
        }

        /// <summary>
        /// A file drop list takes precedence; any other data object is read as text. For
        /// "a\r\nb\r\n", removing "\n" gives "a\rb\r", splitting on '\r' gives "a", "b" and "", and
        /// AddTexts drops the empty piece.
        /// </summary>
        void ExecuteDropItemsCommand(DragEventArgs e) {
            if (e.Data is System.Windows.DataObject
                && ((System.Windows.DataObject)e.Data).ContainsFileDropList()
                ) {
                AddFiles(((System.Windows.DataObject)e.Data).GetFileDropList().Cast<string>());
            } else if (e.Data is System.Windows.DataObject) {
                AddTexts(((System.Windows.DataObject)e.Data).GetText().Replace("\n", "").Split('\r'));
            }
        }

        /// <summary>
        /// After sorting, outputs are recomputed because list position drives both file numbering
        /// and the pairing of files with texts.
        /// </summary>
        void ExecuteFileSortCommand(GridViewColumnExtension<FileItem> column) {
            if (!column.Sortable) { return; }

            UpdateSortDescription(column, ref this.fileItemsSortDescription);
            FileItems.Sort(column.Compare, fileItemsSortDescription.Direction);
            OutputFilePatternChanged();
        }

        /// <summary>
        /// The file names and the text identifier ids are copied on the UI thread for the worker.
        /// Passing the text ids lets the generator take them into account for the file pattern.
        /// </summary>
        void ExecuteGenerateFilePatternCommandReference() {
            List<string> fileNames = new List<string>(FileItems.Select(item => item.InputFileName));
            List<string> localIdentifiers = new List<string>(textIdentifiers.Select(item => item.IdentifierId));
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => {
                e.Result = Model.PatternGenerator.GetPattern(fileNames, localIdentifiers);
            };

            worker.RunWorkerCompleted += (o, e) => {
                // The Key is applied as the input regex and the Value as the output pattern. The
                // field is written directly so no separate OutputFilePatternChanged job starts.
                // The RegexInputFileFormat setter then launches UpdateItems, which already copies
                // the new pattern, and the pattern's notification is raised by hand.
                KeyValuePair<string, string> result = (KeyValuePair<string, string>)e.Result;
                outputFilePatternText = result.Value;
                RegexInputFileFormat = result.Key;
                OnPropertyChanged("OutputFilePatternText");
                WorkingInBackground = false;
            };

            WorkingInBackground = true;
            worker.RunWorkerAsync();

        }

        void ExecuteGenerateTextPatternCommandReference() {
            List<string> textNames = new List<string>(TextItems.Select(item => item.Text));
            // Mirrors the file case, passing the file identifier ids. Only the generated regex
            // (the Key) is used for texts.
            List<string> localIdentifiers = new List<string>(fileIdentifiers.Select(item => item.IdentifierId));
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => {
                e.Result = Model.PatternGenerator.GetPattern(textNames, localIdentifiers);
            };

            worker.RunWorkerCompleted += (o, e) => {
                KeyValuePair<string, string> result = (KeyValuePair<string, string>)e.Result;
                RegexInputTextFormat = result.Key;
                WorkingInBackground = false;
            };

            WorkingInBackground = true;
            worker.RunWorkerAsync();

        }

        void ExecuteOpenFolderCommand() {
            AddFiles(GetFilesFromFolderDialog());
        }

        void ExecuteOpenHelpDialogCommand() {
            // An open help window is reused when it accepts focus; otherwise a new one is created
            // and shown without blocking.
            if ((helpDialog != null) && helpDialog.Focus()) { return; }
            helpDialog = new Help();
            helpDialog.Show();
        }

        void ExecutePasteCommand() {
            // Clipboard text is split into lines the same way as dropped text.
            if (Clipboard.ContainsData(DataFormats.Text)) {
                string clipboard = (Clipboard.GetData(DataFormats.Text) as string);
                {
                    if (clipboard != null) {
                        AddTexts(clipboard.Replace("\n", "").Split('\r'));
                    }
                }
            }
        }

        void ExecuteRemoveFileCommand() {
            if (SelectedFileItems != null) {
                // The live selection collection is handed to RemoveFiles.
                RemoveFiles(SelectedFileItems);
            }
        }

        void ExecuteRemoveTextCommand() {
            if (SelectedTextItems != null) {
                RemoveTexts(SelectedTextItems);
            }
        }

        void ExecuteRenameCommand() {
            // A new log is started, then each file is moved separately. A failure is logged and
            // the loop goes on, so one locked or missing file does not stop the others.
            LoggingService.Instance.NewFile();
            foreach (FileItem fileItem in FileItems) {
                try {
                    System.IO.File.Move(fileItem.InputFilePath, fileItem.OutputFilePath);
                    LoggingService.Instance.WriteToLog("Succeed to move file from " + fileItem.InputFilePath + " to " + fileItem.OutputFilePath);
                } catch (Exception e) {
                    LoggingService.Instance.WriteToLog("Fail to move file, Exception source : " + fileItem.InputFilePath + " to " + fileItem.OutputFilePath + " " + e.Message);
                }
            }
            // Output names are rebuilt after the moves.
            OutputFilePatternChanged();
        }

        void ExecuteTextSortCommand(GridViewColumnExtension<TextItem> column) {
            if (!column.Sortable) { return; }

            // Same flow as the file sort, using the text grid's own sort state.
            UpdateSortDescription(column, ref this.textItemsSortDescription);
            TextItems.Sort(column.Compare, textItemsSortDescription.Direction);
            OutputFilePatternChanged();
        }

        static string GetLastOpenFilePath() {
            string openFileLastPath = Properties.Settings.Default.OpenFileLastPath;
            // With no saved folder, the dialog opens in the user's personal documents folder.
            if (string.IsNullOrEmpty(openFileLastPath)) {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return openFileLastPath;
        }

        static string GetLastOpenFolderPath() {
            string openFolderLastPath = Properties.Settings.Default.OpenFolderLastPath;
            if (string.IsNullOrEmpty(openFolderLastPath)) {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return openFolderLastPath;
        }

        static void OpenUpdateExplorer() {
            // Offered only when a newer version is reported. Answering No returns; Yes is the
            // default button and starts the process named below with the update address.
            if (Services.WebServices.Instance.NewVersionAvailable) {
                MessageBoxResult updateResult = MessageBox.Show(
                    string.Format(Properties.Resources.NewVersionAvailableDialogInfo, Services.WebServices.Instance.OnlineVersion ?? string.Empty),
                    Properties.Resources.NewVersionAvailableDialogTitle,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Asterisk,
                    MessageBoxResult.Yes
                    );
                if (MessageBoxResult.No.Equals(updateResult)) { return; }
                System.Diagnostics.Process.Start("IEXPLORE.EXE", Services.WebServices.Instance.UpdateURI);
            }
        }

        /// <summary>
        /// Each file is also released from the scanner's observation. The sequence is enumerated
        /// twice, once to remove and once to count, so ExecuteClearFilesCommand passes a copy
        /// rather than FileItems itself. The notification is raised only if something was passed
        /// in.
        /// </summary>
        void RemoveFiles(IEnumerable<FileItem> files) {
            foreach (FileItem fileItem in files) {
                FileItems.Remove(fileItem);
                Services.DirectoryScannerManager.Instance.RemoveFileToObservation(fileItem);
            }
            if (files.Count() > 0) {
                OnPropertyChanged("FileItems");
            }
        }

        /// <summary>
        /// Texts are removed without recomputing outputs, so files keep their old pairings until
        /// the next recompute.
        /// </summary>
        void RemoveTexts(IEnumerable<TextItem> texts) {
            foreach (TextItem textItem in texts) {
                TextItems.Remove(textItem);
            }
            if (texts.Count() > 0) {
                OnPropertyChanged("TextItems");
            }
        }

        static void SaveOpenFilePath(string path) {
            // Written and saved at once so the next dialog starts in the same place.
            Properties.Settings.Default.OpenFileLastPath = path;
            Properties.Settings.Default.Save();
        }

        static void SaveOpenFolderPath(string path) {
            Properties.Settings.Default.OpenFolderLastPath = path;
            Properties.Settings.Default.Save();
        }

        void WebServices_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only the NewVersionAvailable change is copied; other web service properties are
            // ignored.
            if ("NewVersionAvailable".Equals(e.PropertyName)) {
                NewVersionAvailable = Services.WebServices.Instance.NewVersionAvailable;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reapplies the existing compiled regexes to all items and rebuilds outputs without
        /// recompiling anything. Every input is copied on the UI thread, and the counters are
        /// written by the worker and read in the completion handler.
        /// </summary>
        void IdentifierChanged() {
            List<FileItem> localFileItems = FileItems.ToList();
            List<TextItem> localTextItems = TextItems.ToList();
            List<IdentifierItem> localFileIdentifierItems = fileIdentifiers.ToList();
            List<IdentifierItem> localTextIdentifierItems = textIdentifiers.ToList();
            string localOutputPattern = OutputFilePatternText;
            int localStartIndex = startIndex;
            int fileFails = 0;
            int textFails = 0;
            int conflics = 0;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => {
                // A side whose last pattern failed has a null regex, so its fail count stays 0 in
                // this run.
                if (regexInputFile != null) {
                    UpdateItemIdentifiers(localFileIdentifierItems, localFileItems, regexInputFile, out fileFails);
                }

                if (regexInputText != null) {
                    UpdateItemIdentifiers(localTextIdentifierItems, localTextItems, regexInputText, out textFails);
                }

                // Order matters: texts are paired with files first, files are numbered next, and
                // outputs are built last, since output names can use both.
                UpdateOrder(localFileItems, localTextItems);
                UpdateFileIndexs(localFileItems, localStartIndex);
                UpdateOutputFilenames(localFileItems, localOutputPattern, out conflics);
            };

            // BackgroundWorker raises this on the thread that started it, so bound counters and
            // collections are updated on the UI thread.
            worker.RunWorkerCompleted += (o, e) => {
                NbFileRegexFails = fileFails;
                NbTextRegexFails = textFails;
                NbConflicts = conflics;
                // The check reads the live file collection, not the copy the worker used.
                IsRenamable = (NbFileRegexFails == 0) && (NbTextRegexFails == 0) && (NbConflicts == 0) && (fileItems.Count > 0);
                // Item values were changed in place, so the collections are told to refresh their
                // views.
                FileItems.OnInnerDataChanged();
                TextItems.OnInnerDataChanged();
                WorkingInBackground = false;
            };
            worker.RunWorkerAsync();
        }

        void InitializeIdentifierColumns() {
            IdentifierColumns.Clear();
            // One non-sortable column listing each identifier id.
            IdentifierColumns.Add(new ItemMetaData<IdentifierItem> { HeaderBindingName = "Identifiers", PropertyName = "IdentifierId", Sortable = false });
            OnPropertyChanged("IdentifierColumns");
        }

        void OnUpdateFileCompleted(UpdateIdentifiersResult result) {

            // Stores the result of a file regex update. When the run stopped early, Fails holds
            // the full item count, Conflics is 0 and Regex is null, so IsRenamable turns false.
            RegexInputFileFormatErrorMessage = result.Error;
            // Null lists from the result become empty ones, so later loops over the identifiers do
            // not fail.
            fileIdentifiers = new List<IdentifierItem>(result.ItemIdentifiers ?? new List<IdentifierItem>());
            Identifiers = new ObservableCollection<IdentifierItem>(result.Identifiers ?? new List<IdentifierItem>());
            NbFileRegexFails = result.Fails;
            NbConflicts = result.Conflics;
            IsRenamable = (NbFileRegexFails == 0) && (NbTextRegexFails == 0) && (NbConflicts == 0) && (fileItems.Count > 0);
            regexInputFile = result.Regex;
            FileItems.OnInnerDataChanged();
            WorkingInBackground = false;
            // The column rebuild is queued on the dispatcher after fileIdentifiers has been
            // replaced, so the new columns match the new identifiers.
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(UpdateFileColumns));

        }

        void OnUpdateTextCompleted(UpdateIdentifiersResult result) {

            // Text counterpart of OnUpdateFileCompleted; it also replaces the shared Identifiers
            // list with the merged set.
            RegexInputTextFormatErrorMessage = result.Error;
            textIdentifiers = new List<IdentifierItem>(result.ItemIdentifiers ?? new List<IdentifierItem>());
            Identifiers = new ObservableCollection<IdentifierItem>(result.Identifiers ?? new List<IdentifierItem>());
            NbTextRegexFails = result.Fails;
            NbConflicts = result.Conflics;
            IsRenamable = (NbFileRegexFails == 0) && (NbTextRegexFails == 0) && (NbConflicts == 0) && (fileItems.Count > 0);
            regexInputText = result.Regex;
            TextItems.OnInnerDataChanged();
            WorkingInBackground = false;
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(UpdateTextColumns));

        }

        /// <summary>
        /// Rebuilds numbering, text pairing, output names and the conflict count without touching
        /// identifiers. Regex fail counts are left as they are and only feed into IsRenamable.
        /// </summary>
        void OutputFilePatternChanged() {
            List<FileItem> localFileItems = FileItems.ToList();
            List<TextItem> localTextItems = TextItems.ToList();
            string localOutputPattern = OutputFilePatternText;
            int localStartIndex = startIndex;
            int conflics = 0;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => {
                UpdateOrder(localFileItems, localTextItems);
                UpdateFileIndexs(localFileItems, localStartIndex);
                UpdateOutputFilenames(localFileItems, localOutputPattern, out conflics);
            };
            worker.RunWorkerCompleted += (o, e) => {
                NbConflicts = conflics;
                // Recomputed with the new conflict count and the existing regex fail counts.
                IsRenamable = (NbFileRegexFails == 0) && (NbTextRegexFails == 0) && (NbConflicts == 0) && (fileItems.Count > 0); ;
                FileItems.OnInnerDataChanged();
                TextItems.OnInnerDataChanged();
                WorkingInBackground = false;
            };
            worker.RunWorkerAsync();
        }
        void UpdateColumns() {
            UpdateTextColumns();
            UpdateFileColumns();
        }
        /// <summary>
        /// Column order: index, input name, one column per file identifier, then output name and
        /// error.
        /// </summary>
        void UpdateFileColumns() {
            ObservableCollection<ItemMetaData<FileItem>> columns = new ObservableCollection<ItemMetaData<FileItem>> {
                fileColumnsFileIndex,
                fileColumnsInputFileName
            };

            foreach (IdentifierItem identifierItem in fileIdentifiers) {
                string identifierLocal = identifierItem.IdentifierId;
                // Each comparer captures its own identifierLocal. The property path uses the
                // indexer syntax so the grid binds to IdentifiersValue of that key.
                columns.Add(new ItemMetaData<FileItem> { HeaderName = identifierLocal, PropertyName = string.Format("IdentifiersValue[{0}]", identifierLocal), Comparer = (x, y) => { return x.IdentifiersValue[identifierLocal].CompareTo(y.IdentifiersValue[identifierLocal]); }, Sortable = true });
            }
            columns.Add(fileColumnsOutputFileName);
            columns.Add(fileColumnsErrorMessage);
            FileColumns = columns;
        }
        void UpdateFileIdentifiers(string regexPattern) {
            // Text identifiers are passed as the second list so a name used by both the file and
            // text regexes is reported as a duplicate.
            UpdateItems(regexPattern, fileItems, fileIdentifiers, textIdentifiers, OnUpdateFileCompleted);
        }

        void UpdateItems<T>(string regexPattern, IEnumerable<T> items, IEnumerable<IdentifierItem> firstIdentifierItem, IEnumerable<IdentifierItem> secondIdentifierItem, Action<UpdateIdentifiersResult> onCompleted) where T : Item {
            // The lists, items among them, are copied on the UI thread so the worker walks a fixed
            // sequence even if the bound collections change meanwhile. The FileItem and TextItem
            // objects themselves are the same instances the grids show.
            List<FileItem> localFileItems = FileItems.ToList();
            // items is copied too, so the worker sees the items present when the run started.
            List<TextItem> localTextItems = TextItems.ToList();
            items = items.ToList();
            string localOutputPattern = OutputFilePatternText;
            int localStartIndex = startIndex;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) => {
                // These defaults are what an early return reports: every item counted as failed,
                // no conflicts, and the previous identifiers.
                var result = new UpdateIdentifiersResult { Fails = items.Count(), Conflics = 0, ItemIdentifiers = firstIdentifierItem };
                // Rebuilds the identifier list from the group names in the new pattern, keeping
                // existing IdentifierItem objects where names match.
                ExtractIdentifiers(regexPattern, ref firstIdentifierItem);

                result.ItemIdentifiers = firstIdentifierItem;

                IEnumerable<IdentifierItem> identifierItems;
                string error;
                // On a duplicate name the run stops before compiling, leaving Regex null and
                // Identifiers unset, which the completion handler turns into an empty list.
                if (!MergeIdentifiers(firstIdentifierItem, secondIdentifierItem, out identifierItems, out error)) {
                    result.Error = error;
                    e.Result = result;
                    return;
                }
                result.Identifiers = identifierItems;

                System.Text.RegularExpressions.Regex regex;
                // A pattern that does not compile stops the run with the exception message as the
                // error; the identifiers extracted above are still reported.
                bool regexResult = TryGetRegex(regexPattern, out regex, out error);

                if (!regexResult) {
                    result.Error = error;
                    e.Result = result;
                    return;
                }
                result.Regex = regex;

                int fails;
                // Each item for which UpdateIdentifiers returns true is counted as a fail.
                UpdateItemIdentifiers(firstIdentifierItem, items, regex, out fails);

                // Without an output pattern the run ends here, so the fail count computed above is
                // not copied into the result.
                if (localOutputPattern == null) {
                    result.Error = error;
                    e.Result = result;
                    return;
                }

                // Same pairing, numbering and output steps as OutputFilePatternChanged, done on
                // the copies taken above.
                UpdateOrder(localFileItems, localTextItems);
                UpdateFileIndexs(localFileItems, localStartIndex);
                int conflics;
                UpdateOutputFilenames(localFileItems, localOutputPattern, out conflics);

                result.Error = error;
                result.Fails = fails;
                result.Conflics = conflics;
                e.Result = result;
            };

            worker.RunWorkerCompleted += (o, e) => {
                var result = e.Result as UpdateIdentifiersResult;
                // The completion callback is skipped when no result object is present.
                if (result == null) { return; }
                onCompleted(result);
            };

            worker.RunWorkerAsync();
        }
        void UpdateTextColumns() {
            // Column order for texts: the text itself, one column per text identifier, then the
            // error.
            ObservableCollection<ItemMetaData<TextItem>> columns = new ObservableCollection<ItemMetaData<TextItem>>() {
                textColumnsText,
            };

            foreach (IdentifierItem identifierItem in textIdentifiers) {
                string identifierLocal = identifierItem.IdentifierId;
                columns.Add(new ItemMetaData<TextItem> { HeaderName = identifierLocal, PropertyName = string.Format("IdentifiersValue[{0}]", identifierLocal), Comparer = (x, y) => { return x.IdentifiersValue[identifierLocal].CompareTo(y.IdentifiersValue[identifierLocal]); }, Sortable = true });
            }
            columns.Add(textColumnsErrorMessage);
            TextColumns = columns;
        }
        void UpdateTextIdentifiers(string regexPattern) {
            // Mirrors UpdateFileIdentifiers, with the file identifiers as the second list for the
            // duplicate check.
            UpdateItems(regexPattern, textItems, textIdentifiers, fileIdentifiers, OnUpdateTextCompleted);
        }

        /// <summary>
        /// A null sequence counts as 0 conflicts. Otherwise the scanner marks the items, and the
        /// ones flagged InConflict are counted.
        /// </summary>
        static int CheckForConflicts(IEnumerable<FileItem> fileItems) {
            if (fileItems == null) {
                return 0;
            }

            Services.DirectoryScannerManager.Instance.UpdateConflicts(ref fileItems);
            return fileItems.Count(i => i.InConflict);
        }

        /// <summary>
        /// Keeps the first IdentifierItem for each id so existing items and their settings are
        /// reused. An empty input returns before the reference is reassigned, leaving the list as
        /// it was.
        /// </summary>
        static void ExtractIdentifiers(string input, ref IEnumerable<IdentifierItem> identifiers) {
            Dictionary<string, IdentifierItem> localIdentifiers = new Dictionary<string, IdentifierItem>();
            foreach (IdentifierItem item in identifiers) {
                if (localIdentifiers.ContainsKey(item.IdentifierId) == false) {
                    localIdentifiers[item.IdentifierId] = item;
                }
            }

            List<IdentifierItem> newIdentifiers = new List<IdentifierItem>();
            List<string> identifierNames = new List<string>();
            if (string.IsNullOrEmpty(input)) { return; }
            // The capture keeps "<name" pieces in the split result. For
            // "(?<year>\d+)-(?<month>\d+)" the pieces include "<year" and "<month", and
            // Substring(1) yields year and month.
            string[] split = System.Text.RegularExpressions.Regex.Split(input, "(<[a-zA-Z0-9]+)>");
            foreach (string id in split) {
                if ((id.Length > 1) && (id[0] == '<')) {
                    string trimmedStr = id.Substring(1);
                    IdentifierItem item;
                    if (localIdentifiers.TryGetValue(trimmedStr, out item)) {
                        newIdentifiers.Add(item);
                        localIdentifiers.Remove(trimmedStr);
                    } else {
                        identifierNames.Add(trimmedStr);
                    }
                }
            }

            // A single leftover old id together with a single new name is treated as a rename:
            // with old ids year and mon and the pattern above, the mon item is renamed to month
            // instead of being replaced. In any other case each new name gets a new item from
            // GetIdentifierItem.
            if ((localIdentifiers.Count == 1) && (identifierNames.Count == 1)) {
                KeyValuePair<string, IdentifierItem> localKvp = localIdentifiers.First();
                localKvp.Value.IdentifierId = identifierNames.First();
                newIdentifiers.Add(localKvp.Value);
            } else {
                foreach (var name in identifierNames) {
                    newIdentifiers.Add(IdentifierItem.GetIdentifierItem(name));
                }
            }

            // Sorted with IdentifierItem's own ordering, so the column order does not depend on
            // the order of groups in the pattern.
            newIdentifiers.Sort();
            identifiers = newIdentifiers;
        }

        /// <summary>
        /// Concatenates both lists and keeps the first item for each id. File ids {a, b} with text
        /// ids {b} give false and the error "Error remove duplicates : b"; the trailing ", " is cut
        /// off by the Substring below.
        /// </summary>
        static bool MergeIdentifiers(IEnumerable<IdentifierItem> fileId, IEnumerable<IdentifierItem> textId, out IEnumerable<IdentifierItem> identifiers, out string error) {
            error = string.Empty;
            var all = new List<IdentifierItem>(fileId);
            all.AddRange(textId);
            List<IdentifierItem> items = new List<IdentifierItem>();
            bool needError = false;
            Dictionary<string, IdentifierItem> localIdentifiers = new Dictionary<string, IdentifierItem>();
            StringBuilder duplicateError = new StringBuilder("Error remove duplicates : ");

            foreach (IdentifierItem item in all) {
                if (localIdentifiers.ContainsKey(item.IdentifierId)) {
                    needError = true;
                    duplicateError.Append(string.Format("{0}, ", item.IdentifierId));
                    continue;
                }
                localIdentifiers[item.IdentifierId] = item;
                items.Add(item);
            }

            if (needError) {
                error = duplicateError.ToString().Substring(0, duplicateError.Length - 2);
                // On failure the out list is an empty collection, not null.
                identifiers = new ObservableCollection<IdentifierItem>();
                return false;
            }
            identifiers = items;

            return true;
        }

        static bool TryGetRegex(string regexPattern, out System.Text.RegularExpressions.Regex regex, out string errorMessage) {
            try {
                // Any construction failure, including a null pattern, is caught and its message
                // returned; RegexOptions.Compiled trades a slower build for faster matching over
                // many items.
                regex = new System.Text.RegularExpressions.Regex(regexPattern, System.Text.RegularExpressions.RegexOptions.Compiled);
                errorMessage = string.Empty;
                return true;
            } catch (Exception e) {
                regex = null;
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Numbers the items in sequence order from startIndex, writing FileIndex on the shared
        /// item objects.
        /// </summary>
        static void UpdateFileIndexs(IEnumerable<FileItem> files, int startIndex) {
            var fileItems = files.ToArray();
            int githubBug = 0;
            int index = startIndex;

            for (; githubBug < files.Count(); githubBug++) {
                fileItems[githubBug].FileIndex = index;
                index++;
            }
        }

        /// <summary>
        /// Counts the items whose UpdateIdentifiers call returns true as fails; the result is the
        /// fail total used by the counters.
        /// </summary>
        static void UpdateItemIdentifiers<T>(IEnumerable<IdentifierItem> itemIdentifiers, IEnumerable<T> items, System.Text.RegularExpressions.Regex regex, out int fails) where T : Item {
            fails = 0;
            foreach (T fileItem in items) {
                if (fileItem.UpdateIdentifiers(regex, itemIdentifiers)) {
                    fails++;
                }
            }
        }

        /// <summary>
        /// Pairs the nth file with the nth text by position. The text enumerator is advanced first
        /// so that, with 3 files and 2 texts, the third pass stops without consuming the third
        /// file, and the second loop then sets its text to null. Texts beyond the file count are
        /// ignored.
        /// </summary>
        static void UpdateOrder(IEnumerable<FileItem> files, IEnumerable<TextItem> texts) {
            IEnumerator<TextItem> itemText = texts.GetEnumerator();
            IEnumerator<FileItem> itemFile = files.GetEnumerator();
            while (itemText.MoveNext() && itemFile.MoveNext()) {
                itemFile.Current.InputTextItem = itemText.Current;
            }
            while (itemFile.MoveNext()) {
                itemFile.Current.InputTextItem = null;
            }
        }

        static void UpdateOutputFilenames(IEnumerable<FileItem> fileItems, string outputFilePatternText, out int conflics) {
            // The split keeps the literal pieces together with the matched "${name}" and "#" runs
            // because they are captured; the same array is handed to every item, and conflicts are
            // counted after all names are built.
            string[] split = System.Text.RegularExpressions.Regex.Split(outputFilePatternText, @"(\${[a-zA-Z0-9]+})|(#+)", System.Text.RegularExpressions.RegexOptions.Compiled);
            foreach (FileItem fileItem in fileItems) {
                fileItem.UpdateOutputFileName(split);
            }
            conflics = CheckForConflicts(fileItems);
        }

        /// <summary>
        /// Clicking the column already sorted inverts the direction. A different column starts
        /// ascending and becomes the remembered one. A column with an empty property name never
        /// matches, so it always restarts ascending.
        /// </summary>
        static void UpdateSortDescription<Item>(GridViewColumnExtension<Item> column, ref SortDescription sortDescription) {
            if (!string.IsNullOrEmpty(column.PropertyName)
                                    && (column.PropertyName.Equals(sortDescription.PropertyName))) {
                sortDescription.Direction = SortDescriptionOperations.InvertDirection(sortDescription);
            } else {
                sortDescription.Direction = ListSortDirection.Ascending;
                sortDescription.PropertyName = column.PropertyName;
            }
        }
        #endregion Methods

        #region Static Method
        static IEnumerable<string> GetFilesFromFileDialog() {
            string openFileLastPath = GetLastOpenFilePath();
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog() {
                CheckFileExists = true,
                FileName = string.Empty,
                Multiselect = true,
                Filter = "All files|*.*",
                InitialDirectory = openFileLastPath
            };

            // Cancelling returns an empty array, which AddFiles treats as nothing to add.
            if (System.Windows.Forms.DialogResult.OK != dialog.ShowDialog()) {
                return new string[] { };
            }

            string[] files = dialog.FileNames;
            if (files.Length > 0) {
                // The folder of the first chosen file is saved for the next dialog.
                SaveOpenFilePath(System.IO.Path.GetDirectoryName(files[0]));
            }
            return files;
        }

        static IEnumerable<string> GetFilesFromFolderDialog() {
            string openFolderLastPath = GetLastOpenFolderPath();
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog {
                ShowNewFolderButton = true,
                SelectedPath = openFolderLastPath
            };

            // Cancelling, or a selected path that no longer exists, yields an empty array.
            if (!System.Windows.Forms.DialogResult.OK.Equals(dialog.ShowDialog())
                || !System.IO.Directory.Exists(dialog.SelectedPath)) {
                return new string[] { };
            }

            SaveOpenFolderPath(dialog.SelectedPath);
            // Only files directly in the chosen folder are returned; subfolders are not searched.
            return System.IO.Directory.GetFiles(dialog.SelectedPath);
        }
        #endregion

        #region UpdateToken
        /// <summary>
        /// Carries one UpdateItems run's outcome to OnUpdateFileCompleted or OnUpdateTextCompleted.
        /// Fails starts at the item count and Conflics at zero, and both are overwritten only when
        /// the run reaches its end. Error holds the merge or regex message, Identifiers the merged
        /// file and text identifiers, ItemIdentifiers the identifiers extracted for the updated
        /// side, and Regex the compiled pattern or null when compiling was not reached or failed.
        /// </summary>
        class UpdateIdentifiersResult {


            public int Conflics { get; set; }

            public string Error { get; set; }

            public int Fails { get; set; }

            public IEnumerable<IdentifierItem> Identifiers { get; set; }

            public IEnumerable<IdentifierItem> ItemIdentifiers { get; set; }

            public System.Text.RegularExpressions.Regex Regex { get; set; }
        }
        #endregion
    }
}
