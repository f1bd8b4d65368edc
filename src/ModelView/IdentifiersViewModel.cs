/*
 * Presents the settings of all currently selected identifiers as one editable set and writes each
 * edit back to every one of them. A combined value shows only where the selected items agree. The
 * case flags mark a rule only when all items share it, and the integer length is blank when
 * lengths differ. The listed replace filters are the intersection of the items' lists, rebuilt by
 * UpdateReplaceFilters whenever the selection or its filters change. Setters and commands change
 * each selected item and then raise UpdateFileItemsEvent so that a subscriber can recompute names.
 * A default item loaded from the application settings is the baseline that decides whether Reset
 * and Set As Default can run.
 */
namespace SharpF2.ModelView
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using SharpF2.Commands;
    using SharpF2.Model;
    using SharpF2.Properties;

    public class IdentifiersViewModel : ViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// Backing value for WorkingInBackground; writing this field directly skips the paired flag
        /// and the command refresh that the property performs.
        /// </summary>
        public bool workingInBackground;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Filters common to all selected items. UpdateReplaceFilters replaces this with a new
        /// collection whenever the selection is non-empty and subscribes to each element.
        /// </summary>
        private ObservableCollection<ReplaceFilter> itemsReplaceFilters = new ObservableCollection<ReplaceFilter>();

        private DelegateCommand addReplaceFilterCommand;

        /// <summary>
        /// Baseline that Reset and Set As Default compare against; it is loaded at construction and
        /// again after a new default is saved.
        /// </summary>
        private IdentifierItem currentDefaultIdentifierItem;

        private DelegateCommand<ReplaceFilter> removeReplaceFilterCommand;

        private DelegateCommand resetCommand;

        /// <summary>
        /// The five case flags act as a radio group: at most one is true, set through
        /// UpdateSelectedIdentifiersCaseFilter, and all are false when the selected items disagree.
        /// </summary>
        private bool selectedIdentifierCapitalizeWords;

        private bool selectedIdentifierFirstLetterUpperCase;

        private ObservableCollection<IdentifierItem> selectedIdentifierItems;

        private bool selectedIdentifierLowerCase;

        private bool selectedIdentifierNoChange;

        /// <summary>
        /// Pattern and replacement typed for the next filter to add; they are not tied to any
        /// existing filter.
        /// </summary>
        private string selectedIdentifierPattern = string.Empty;

        private string selectedIdentifierReplacement = string.Empty;

        private bool selectedIdentifierUpperCase;

        private DelegateCommand setAsDefaultCommand;

        /// <summary>
        /// Selection saved by BackupSelection for LimitSelection to narrow.
        /// </summary>
        private ObservableCollection<IdentifierItem> tempSelectedIdentifierItems;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Going through the setter also syncs the flags and the shared filter list, which for an
        /// empty selection leaves both unchanged and empty.
        /// </summary>
        public IdentifiersViewModel()
        {
            SelectedIdentifierItems = new ObservableCollection<IdentifierItem>();
            currentDefaultIdentifierItem = IdentifierItem.GetIdentifierItem(string.Empty);
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// Raised after edits that change how names are filtered, so that a subscriber can reapply
        /// the filters.
        /// </summary>
        public event EventHandler UpdateFileItemsEvent;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Created on first read and cached, so every binding gets the same instance; the other
        /// command properties follow the same pattern.
        /// </summary>
        public ICommand AddReplaceFilterCommand
        {
            get
            {
                if (addReplaceFilterCommand != null)
                {
                    return addReplaceFilterCommand;
                }

                addReplaceFilterCommand = new DelegateCommand(ExecuteAddReplaceFilterCommand, CanExecuteAddReplaceFilterCommand);

                return addReplaceFilterCommand;
            }
        }

        public bool HasSelectedIdentifier
        {
            get
            {
                if (SelectedIdentifierItems == null)
                {
                    return false;
                }

                return SelectedIdentifierItems.Count() > 0;
            }
        }

        /// <summary>
        /// Its own setter raises no notification; WorkingInBackground keeps it as its inverse and
        /// raises the notification for it.
        /// </summary>
        public bool NotWorkingInBackground { get; set; }

        public ICommand RemoveReplaceFilterCommand
        {
            get
            {
                if (removeReplaceFilterCommand != null)
                {
                    return removeReplaceFilterCommand;
                }

                removeReplaceFilterCommand = new DelegateCommand<ReplaceFilter>(ExecuteRemoveReplaceFilterCommand);

                return removeReplaceFilterCommand;
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                if (resetCommand != null)
                {
                    return resetCommand;
                }

                resetCommand = new DelegateCommand(ExecuteResetCommand, CanExecuteResetCommand);

                return resetCommand;
            }
        }

        public ObservableCollection<IdentifierItem> SelectedIdentifierItems
        {
            get
            {
                return selectedIdentifierItems;
            }

            // The case flags and the shared filter list are rebuilt from the new items before the
            // notifications, so bindings read current values. Assigning a selection does not raise
            // UpdateFileItemsEvent.
            set
            {
                selectedIdentifierItems = value;

                SelectedIdentifierItemsChangedUpdateCaseFilter();
                UpdateReplaceFilters();

                OnPropertyChanged("SelectedIdentifierItems");
                OnPropertyChanged("SelectedIdentifiersIsAnInteger");
                OnPropertyChanged("SelectedIdentifiersIntegerLength");
                OnPropertyChanged("HasSelectedIdentifier");
            }
        }

        public bool SelectedIdentifiersCapitalizeWords
        {
            get
            {
                return selectedIdentifierCapitalizeWords;
            }

            set
            {
                // The value passed does not pick the outcome. Any assignment, true or false,
                // applies this rule to every selected item, and the five flags are then rewritten
                // so that this one reads true. The other four case setters behave the same way.
                selectedIdentifierCapitalizeWords = value;
                SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums.CapitalizeWords);
                UpdateFileItems();
                OnPropertyChanged("SelectedIdentifiersCapitalizeWords");
            }
        }

        public bool SelectedIdentifiersFirstLetterUpperCase
        {
            get
            {
                return selectedIdentifierFirstLetterUpperCase;
            }

            set
            {
                selectedIdentifierFirstLetterUpperCase = value;
                SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums.FirstLetterUpperCase);
                UpdateFileItems();
                OnPropertyChanged("SelectedIdentifiersFirstLetterUpperCase");
            }
        }

        public string SelectedIdentifiersIntegerLength
        {
            get
            {
                // Blank when nothing is selected or when the lengths differ, so a mixed selection
                // shows empty text instead of one item's value.
                if ((SelectedIdentifierItems == null) || (SelectedIdentifierItems.Count == 0) ||
                    (SelectedIdentifierItems.First() == null))
                {
                    return string.Empty;
                }

                if (!SelectedIdentifierItems.All(i => i.IntegerLength == SelectedIdentifierItems.First().IntegerLength))
                {
                    return string.Empty;
                }

                return SelectedIdentifierItems.First().IntegerLength.ToString();
            }

            set
            {
                uint integerByteLength;
                // Only plain digits are accepted; other text leaves the items unchanged, but the
                // refresh and the notification still run. IdentifierItem caps each length at 15,
                // so "20" stores 15 and the getter then returns "15".
                if (uint.TryParse(value, NumberStyles.None, CultureInfo.CurrentCulture, out integerByteLength))
                {
                    foreach (var item in SelectedIdentifierItems)
                    {
                        item.IntegerLength = integerByteLength;
                    }
                }

                UpdateFileItems();

                OnPropertyChanged("SelectedIdentifiersIntegerLength");
            }
        }

        public bool SelectedIdentifiersIsAnInteger
        {
            get
            {
                if (SelectedIdentifierItems == null)
                {
                    return false;
                }

                // All is true for an empty sequence, so this reads true when the selection is
                // empty.
                return SelectedIdentifierItems.All(i => i.IsAnInteger);
            }

            set
            {
                if (SelectedIdentifierItems == null)
                {
                    return;
                }

                foreach (var item in SelectedIdentifierItems)
                {
                    item.IsAnInteger = value;
                }

                UpdateFileItems();

                OnPropertyChanged("SelectedIdentifiersIsAnInteger");
            }
        }

        public bool SelectedIdentifiersLowerCase
        {
            get
            {
                return selectedIdentifierLowerCase;
            }

            set
            {
                selectedIdentifierLowerCase = value;
                SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums.LowerCase);
                UpdateFileItems();
                OnPropertyChanged("SelectedIdentifiersLowerCase");
            }
        }

        public bool SelectedIdentifiersNoChange
        {
            get
            {
                return selectedIdentifierNoChange;
            }

            set
            {
                selectedIdentifierNoChange = value;
                SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums.NoChange);
                UpdateFileItems();
                OnPropertyChanged("SelectedIdentifiersNoChange");
            }
        }

        public string SelectedIdentifiersPattern
        {
            get
            {
                return selectedIdentifierPattern;
            }

            set
            {
                // Repeating the same text raises no notifications; the same check guards
                // SelectedIdentifiersReplacement.
                if (selectedIdentifierPattern == value)
                {
                    return;
                }

                selectedIdentifierPattern = value;
                OnPropertyChanged("SelectedIdentifiersPattern");
                OnPropertyChanged("HasSelectedIdentifier");
            }
        }

        public ObservableCollection<ReplaceFilter> SelectedIdentifiersReplaceFilters
        {
            get
            {
                return itemsReplaceFilters;
            }

            set
            {
                itemsReplaceFilters = value;
                OnPropertyChanged("SelectedIdentifiersReplaceFilters");
            }
        }

        public string SelectedIdentifiersReplacement
        {
            get
            {
                return selectedIdentifierReplacement;
            }

            set
            {
                if (selectedIdentifierReplacement == value)
                {
                    return;
                }

                selectedIdentifierReplacement = value;
                OnPropertyChanged("SelectedIdentifiersReplacement");
            }
        }

        public bool SelectedIdentifiersUpperCase
        {
            get
            {
                return selectedIdentifierUpperCase;
            }

            set
            {
                selectedIdentifierUpperCase = value;
                SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums.UpperCase);
                UpdateFileItems();
                OnPropertyChanged("SelectedIdentifiersUpperCase");
            }
        }

        public ICommand SetAsDefaultCommand
        {
            get
            {
                if (setAsDefaultCommand != null)
                {
                    return setAsDefaultCommand;
                }

                setAsDefaultCommand = new DelegateCommand(ExecuteSetAsDefaultCommand, CanExecuteSetAsDefaultCommand);

                return setAsDefaultCommand;
            }
        }

        public bool WorkingInBackground
        {
            get
            {
                return workingInBackground;
            }

            set
            {
                // Keeps NotWorkingInBackground as the inverse and lets the add and remove commands
                // re-evaluate whether they can run.
                workingInBackground = value;
                NotWorkingInBackground = !value;

                DelegateCommandUtility.RaiseCanExecuteChanged(addReplaceFilterCommand);
                DelegateCommandUtility.RaiseCanExecuteChanged(removeReplaceFilterCommand);
                OnPropertyChanged("WorkingInBackground");
                OnPropertyChanged("NotWorkingInBackground");
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Stores the reference, not a copy. The selection setter later assigns a new collection,
        /// so that assignment leaves the backup as it was.
        /// </summary>
        public void BackupSelection()
        {
            tempSelectedIdentifierItems = SelectedIdentifierItems;
        }

        /// <summary>
        /// Call this only after BackupSelection. It keeps, in backup order, the items of
        /// newCollection whose IdentifierId matches a backed-up item, so the selection ends up
        /// holding the new objects: a backup of A and B with a new collection of B and C gives the
        /// new B. Duplicate ids on either side produce repeated entries.
        /// </summary>
        public void LimitSelection(IEnumerable<IdentifierItem> newCollection)
        {
            var findAll = tempSelectedIdentifierItems.Join(
                newCollection,
                currentItem => currentItem.IdentifierId,
                newItem => newItem.IdentifierId,
                (currentItem, newItem) => newItem);

            SelectedIdentifierItems = new ObservableCollection<IdentifierItem>(findAll);
        }

        /// <summary>
        /// Compares settings only and ignores IdentifierId. The filter lists are sorted before the
        /// pairwise CompareTo, so two items holding the same filters in a different order count as
        /// equal.
        /// </summary>
        private static bool CompareIdentifierItem(IdentifierItem a, IdentifierItem b)
        {
            var result = a.CaseFilter == b.CaseFilter && a.IsAnInteger == b.IsAnInteger &&
                a.IntegerLength == b.IntegerLength;

            if (!result)
            {
                return false;
            }

            if (a.ReplaceFilters.Count != b.ReplaceFilters.Count)
            {
                return false;
            }

            var arrA = a.ReplaceFilters.ToArray();
            Array.Sort(arrA);
            var arrB = b.ReplaceFilters.ToArray();
            Array.Sort(arrB);

            for (var i = 0; i < arrA.Count(); i++)
            {
                var compResult = arrA[i].CompareTo(arrB[i]);
                if (compResult != 0)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Disabled when no pattern is typed or when any selected item already has a filter with
        /// exactly that pattern. With an empty selection and a typed pattern it returns true, and
        /// running the command then changes nothing.
        /// </summary>
        private bool CanExecuteAddReplaceFilterCommand()
        {
            if (String.IsNullOrEmpty(SelectedIdentifiersPattern))
            {
                return false;
            }

            foreach (var item in SelectedIdentifierItems)
            {
                foreach (var filter in item.ReplaceFilters)
                {
                    if (filter.Pattern.Equals(SelectedIdentifiersPattern))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Enabled as soon as one selected item differs from the stored default.
        /// </summary>
        private bool CanExecuteResetCommand()
        {
            if (SelectedIdentifierItems.Count == 0)
            {
                return false;
            }

            foreach (var item in SelectedIdentifierItems)
            {
                if (!CompareIdentifierItem(item, currentDefaultIdentifierItem))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the first item is saved, so with several items selected a default is offered only
        /// when all of them share identical settings, and those settings must also differ from the
        /// current default.
        /// </summary>
        private bool CanExecuteSetAsDefaultCommand()
        {
            if (SelectedIdentifierItems.Count == 0)
            {
                return false;
            }

            if (SelectedIdentifierItems.Count == 1)
            {
                return !CompareIdentifierItem(SelectedIdentifierItems[0], currentDefaultIdentifierItem);
            }

            var itemToSetAsDefaultItem = SelectedIdentifierItems[0];
            var allAreEqual = SelectedIdentifierItems.All(i => CompareIdentifierItem(i, itemToSetAsDefaultItem));

            if (!allAreEqual)
            {
                return false;
            }

            return !CompareIdentifierItem(itemToSetAsDefaultItem, currentDefaultIdentifierItem);
        }

        /// <summary>
        /// Writes the fields rather than the setters, because the setters would apply a case rule
        /// to every item.
        /// </summary>
        private void DefaultSelectedIdentifiersCaseFilter()
        {
            selectedIdentifierNoChange = false;
            selectedIdentifierLowerCase = false;
            selectedIdentifierUpperCase = false;
            selectedIdentifierFirstLetterUpperCase = false;
            selectedIdentifierCapitalizeWords = false;

            OnPropertyChanged("SelectedIdentifiersNoChange");
            OnPropertyChanged("SelectedIdentifiersLowerCase");
            OnPropertyChanged("SelectedIdentifiersUpperCase");
            OnPropertyChanged("SelectedIdentifiersFirstLetterUpperCase");
            OnPropertyChanged("SelectedIdentifiersCapitalizeWords");
        }

        private void ExecuteAddReplaceFilterCommand()
        {
            if (SelectedIdentifierItems == null)
            {
                return;
            }

            // Each item gets its own filter object. The shared list keeps these objects in step
            // through SelectedIdentifiersReplaceFilters_PropertyChanged.
            foreach (var item in SelectedIdentifierItems)
            {
                var newFilter = new ReplaceFilter(SelectedIdentifiersPattern, SelectedIdentifiersReplacement);
                newFilter.PropertyChanged += FilterPropertyChanged;
                item.AddReplaceFilter(newFilter);
            }

            // Enumerable.Intersect uses ReplaceFilter's default equality, so these separate
            // objects appear in the shared list only as far as that equality matches them.
            UpdateReplaceFilters();
            UpdateFileItems();
        }

        private void ExecuteRemoveReplaceFilterCommand(ReplaceFilter o)
        {
            if (SelectedIdentifierItems == null)
            {
                return;
            }

            // Each item removes the first filter its collection considers equal to o.
            foreach (var item in SelectedIdentifierItems)
            {
                o.PropertyChanged -= FilterPropertyChanged;
                item.RemoveReplaceFilter(o);
            }

            UpdateReplaceFilters();
            UpdateFileItems();
        }

        private void ExecuteResetCommand()
        {
            if (SelectedIdentifierItems.Count == 0)
            {
                return;
            }

            // A fresh load keeps the baseline's own filter objects out of the items, so later
            // edits cannot alter the baseline. After a reset, all selected items do share this
            // loaded item's filter objects.
            var newItem = IdentifierItem.GetIdentifierItem(string.Empty);
            foreach (var item in SelectedIdentifierItems)
            {
                item.CaseFilter = newItem.CaseFilter;
                item.IntegerLength = newItem.IntegerLength;
                item.IsAnInteger = newItem.IsAnInteger;
                item.ReplaceFilters = new ObservableCollection<ReplaceFilter>(newItem.ReplaceFilters);
            }

            // Repeats the refresh done by the selection setter, because the items changed in
            // place; unlike that setter, this method also raises UpdateFileItemsEvent.
            SelectedIdentifierItemsChangedUpdateCaseFilter();
            UpdateReplaceFilters();
            OnPropertyChanged("SelectedIdentifierItems");
            OnPropertyChanged("SelectedIdentifiersIsAnInteger");
            OnPropertyChanged("SelectedIdentifiersIntegerLength");
            OnPropertyChanged("HasSelectedIdentifier");
            UpdateFileItems();
        }

        private void ExecuteSetAsDefaultCommand()
        {
            if (SelectedIdentifierItems.Count == 0)
            {
                return;
            }

            var item = SelectedIdentifierItems[0];
            IdentifierItem.SetIdentifierItem(item);
            // Reloads the saved default, as at start, so that later edits to the selected item and
            // its filters do not move the baseline.
            currentDefaultIdentifierItem = IdentifierItem.GetIdentifierItem(string.Empty);
        }

        /// <summary>
        /// Attached to each filter created by the add command, so editing any of those filters
        /// triggers a refresh.
        /// </summary>
        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFileItems();
        }

        private void SelectedIdentifierItemsChangedUpdateCaseFilter()
        {
            // With no selection, the flags keep their previous state.
            if ((SelectedIdentifierItems == null) || (SelectedIdentifierItems.Count() == 0))
            {
                return;
            }

            var firstFilter = SelectedIdentifierItems.First().CaseFilter;

            if (SelectedIdentifierItems.All(i => i.CaseFilter == firstFilter))
            {
                UpdateSelectedIdentifiersCaseFilter(firstFilter);
            }
            else
            {
                DefaultSelectedIdentifiersCaseFilter();
            }
        }

        /// <summary>
        /// Keeps the filters of all selected items in step when a filter in the shared list is
        /// edited. The shared-list handlers are detached first, because the propagated assignments
        /// can land on filters in that list and would otherwise re-enter this method. They are
        /// attached again before the refresh.
        /// </summary>
        private void SelectedIdentifiersReplaceFilters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var filter = sender as ReplaceFilter;

            if (filter == null)
            {
                return;
            }

            foreach (var replaceFilter in SelectedIdentifiersReplaceFilters)
            {
                replaceFilter.PropertyChanged -= SelectedIdentifiersReplaceFilters_PropertyChanged;
            }

            // A pattern edit is copied to every other filter whose Pattern equals the edited
            // filter's LastPattern. A replacement edit is copied only to filters with the same
            // Pattern whose Replacement equals its LastReplacement. Other property names copy
            // nothing but still trigger the refresh.
            if ("Pattern".Equals(e.PropertyName))
            {
                foreach (var item in SelectedIdentifierItems)
                {
                    foreach (var replaceFilter in item.ReplaceFilters)
                    {
                        if (!ReferenceEquals(replaceFilter, filter) && replaceFilter.Pattern == filter.LastPattern)
                        {
                            replaceFilter.Pattern = filter.Pattern;
                        }
                    }
                }
            }
            else if ("Replacement".Equals(e.PropertyName))
            {
                foreach (var item in SelectedIdentifierItems)
                {
                    foreach (var replaceFilter in item.ReplaceFilters)
                    {
                        if (!ReferenceEquals(replaceFilter, filter) && replaceFilter.Pattern == filter.Pattern &&
                            replaceFilter.Replacement == filter.LastReplacement)
                        {
                            replaceFilter.Replacement = filter.Replacement;
                        }
                    }
                }
            }

            foreach (var replaceFilter in SelectedIdentifiersReplaceFilters)
            {
                replaceFilter.PropertyChanged += SelectedIdentifiersReplaceFilters_PropertyChanged;
            }

            UpdateFileItems();
        }

        /// <summary>
        /// Writes the rule into each item and then syncs the flags; the calling setter raises the
        /// refresh.
        /// </summary>
        private void SetSelectedIdentifierItemsCaseFilter(CaseFilterEnums caseFilter)
        {
            foreach (var identifier in SelectedIdentifierItems)
            {
                identifier.CaseFilter = caseFilter;
            }

            UpdateSelectedIdentifiersCaseFilter(caseFilter);
        }

        private void UpdateFileItems()
        {
            if (UpdateFileItemsEvent != null)
            {
                UpdateFileItemsEvent(this, EventArgs.Empty);
            }
        }

        private void UpdateReplaceFilters()
        {
            // Detaching from the old list first stops filters dropped from it from driving
            // propagation.
            foreach (var replaceFilter in SelectedIdentifiersReplaceFilters)
            {
                replaceFilter.PropertyChanged -= SelectedIdentifiersReplaceFilters_PropertyChanged;
            }

            // With an empty selection the method returns right after this, so the list stays
            // empty.
            SelectedIdentifiersReplaceFilters.Clear();


            using (var item = SelectedIdentifierItems.GetEnumerator())
            {
                if (!item.MoveNext())
                {
                    return;
                }

                var intersect = item.Current.ReplaceFilters.ToList();
                while (item.MoveNext())
                {
                    // Intersect returns the distinct filters of the current item that the running
                    // list contains, so the result holds the last item's objects in that item's
                    // order. Lists {p1, p2} and {p2, p3} leave only the second item's p2. A single
                    // item's list is taken as it is, duplicates included.
                    intersect = new List<ReplaceFilter>(item.Current.ReplaceFilters.Intersect(intersect));
                }

                // Assigning through the property raises the change notification for the new
                // collection.
                SelectedIdentifiersReplaceFilters = new ObservableCollection<ReplaceFilter>(intersect);
                foreach (var replaceFilter in SelectedIdentifiersReplaceFilters)
                {
                    replaceFilter.PropertyChanged += SelectedIdentifiersReplaceFilters_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Writes the fields directly so that no rule is reapplied to the items and no refresh is
        /// raised. A value outside the five cases leaves every flag false.
        /// </summary>
        private void UpdateSelectedIdentifiersCaseFilter(CaseFilterEnums caseFilter)
        {
            selectedIdentifierNoChange = false;
            selectedIdentifierLowerCase = false;
            selectedIdentifierUpperCase = false;
            selectedIdentifierFirstLetterUpperCase = false;
            selectedIdentifierCapitalizeWords = false;

            switch (caseFilter)
            {
                case CaseFilterEnums.NoChange:
                    selectedIdentifierNoChange = true;
                    break;
                case CaseFilterEnums.LowerCase:
                    selectedIdentifierLowerCase = true;
                    break;
                case CaseFilterEnums.UpperCase:
                    selectedIdentifierUpperCase = true;
                    break;
                case CaseFilterEnums.FirstLetterUpperCase:
                    selectedIdentifierFirstLetterUpperCase = true;
                    break;
                case CaseFilterEnums.CapitalizeWords:
                    selectedIdentifierCapitalizeWords = true;
                    break;
            }

            OnPropertyChanged("SelectedIdentifiersNoChange");
            OnPropertyChanged("SelectedIdentifiersLowerCase");
            OnPropertyChanged("SelectedIdentifiersUpperCase");
            OnPropertyChanged("SelectedIdentifiersFirstLetterUpperCase");
            OnPropertyChanged("SelectedIdentifiersCapitalizeWords");
        }

        #endregion Private Methods
    }
}
