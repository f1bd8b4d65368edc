/*
 * Holds the renaming settings for one identifier and applies them to a text value. Filter first
 * zero-pads an all-digit value when integer mode is on, then runs the replace filters in list
 * order, then applies the case rule. A default set of these settings lives in the application
 * settings as plain "name:value" lines. SetIdentifierItem writes them through Save, and
 * GetIdentifierItem reads them back through Load and then stamps the requested identifier onto the
 * result. Changes to the case rule, the integer options and the attached replace filters are
 * announced through PropertyChanged so a bound view model can refresh.
 */
namespace SharpF2.ModelView
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows;
    using SharpF2.Model;
    using SharpF2.Properties;

    /// <summary>
    /// Ordering uses IdentifierId only; the filter settings play no part in CompareTo.
    /// </summary>
    [Serializable]
    public class IdentifierItem : INotifyPropertyChanged, IComparable
    {
        #region Private Fields

        private CaseFilterEnums caseFilter;

        /// <summary>
        /// Target width for zero padding, held between 0 and 15 by the IntegerLength setter.
        /// </summary>
        private uint integerLength;

        private bool isAnInteger;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Starts with no case change, no replace filters, integer mode off and an empty
        /// identifier; Load falls back to this state when the stored text cannot be read.
        /// </summary>
        public IdentifierItem()
        {
            CaseFilter = CaseFilterEnums.NoChange;
            ReplaceFilters = new ObservableCollection<ReplaceFilter>();
            IdentifierId = string.Empty;
            IsAnInteger = false;
            IntegerLength = 0;
        }

        public IdentifierItem(string identifierId)
        {
            CaseFilter = CaseFilterEnums.NoChange;
            ReplaceFilters = new ObservableCollection<ReplaceFilter>();
            IdentifierId = identifierId;
            IsAnInteger = false;
            IntegerLength = 0;
        }

        /// <summary>
        /// The new collection holds the same ReplaceFilter objects as the source, so editing a
        /// filter through either item changes both, while adding or removing filters affects only
        /// one. No change handlers are attached to the copied filters.
        /// </summary>
        public IdentifierItem(IdentifierItem item)
        {
            CaseFilter = item.CaseFilter;
            ReplaceFilters = new ObservableCollection<ReplaceFilter>(item.ReplaceFilters);
            IdentifierId = item.IdentifierId;
            IsAnInteger = item.IsAnInteger;
            IntegerLength = item.IntegerLength;
        }

        #endregion Public Constructors

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        public CaseFilterEnums CaseFilter
        {
            get
            {
                return caseFilter;
            }

            set
            {
                caseFilter = value;
                NotifyPropertyChanged("CaseFilter");
            }
        }

        public string IdentifierId { get; set; }

        public uint IntegerLength
        {
            get
            {
                return integerLength;
            }

            set
            {
                // Assigning 20 stores 15, and the change is still announced.
                integerLength = value > 15u
                    ? 15u
                    : value;
                NotifyPropertyChanged("IntegerLength");
            }
        }

        public bool IsAnInteger
        {
            get
            {
                return isAnInteger;
            }

            set
            {
                isAnInteger = value;
                NotifyPropertyChanged("IsAnInteger");
            }
        }

        public ObservableCollection<ReplaceFilter> ReplaceFilters { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Builds a fresh item from the stored default on each call, so callers never share one
        /// instance; only IdentifierId comes from the argument.
        /// </summary>
        public static IdentifierItem GetIdentifierItem(string identifierId)
        {
            IdentifierItem newItem;
            Load(Settings.Default.DefaultIdentifierItem, out newItem);
            newItem.IdentifierId = identifierId;
            return newItem;
        }

        /// <summary>
        /// Persists the item's settings as the new default, but not its identifier; Reload then
        /// makes Settings.Default reflect what was just saved.
        /// </summary>
        public static void SetIdentifierItem(IdentifierItem item)
        {
            string xml;
            Save(item, out xml);
            Settings.Default.DefaultIdentifierItem = xml;
            Settings.Default.Save();
            Settings.Default.Reload();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Objects that are not IdentifierItems, null included, compare as equal (0); otherwise the
        /// identifiers are compared with culture-sensitive string ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            var o = obj as IdentifierItem;

            if (o == null)
            {
                return 0;
            }

            return IdentifierId.CompareTo(o.IdentifierId);
        }
        
        /// <summary>
        /// Null filters and filters the collection already contains by its equality are ignored, so
        /// this method subscribes to a filter at most once. The notification uses the view model's
        /// list name so that a listener can rebuild the shared filter list.
        /// </summary>
        public void AddReplaceFilter(ReplaceFilter filter)
        {
            if (filter == null)
            {
                return;
            }

            if (ReplaceFilters.Contains(filter))
            {
                return;
            }

            ReplaceFilters.Add(filter);
            filter.PropertyChanged += Filter_PropertyChanged;
            NotifyPropertyChanged("SelectedIdentifiersReplaceFilters");
        }

        public string Filter(string input)
        {
            var result = input;

            // Pad integers
            int integer;
            // NumberStyles.None accepts digits only, so "-5", " 5" or "5a" skip padding. Parsing
            // drops leading zeros before padding: with IntegerLength 3, "7" becomes "007" and
            // "0042" becomes "042".
            if (IsAnInteger && int.TryParse(input, NumberStyles.None, CultureInfo.CurrentCulture, out integer))
            {
                var newValue = integer.ToString();
                // IntegerLength is uint and Length is int, so the subtraction is done as long and
                // cannot wrap. With length 3 and "12345" it gives -2, and the value is kept
                // unpadded.
                if (IntegerLength - newValue.Length > 0)
                {
                    var padding = new string('0', (int)(IntegerLength - newValue.Length));
                    result = padding + newValue;
                }
                else
                {
                    result = newValue;
                }
            }

            // Serve Replace Filter
            foreach (var replaceFilter in ReplaceFilters)
            {
                // Each filter works on the previous filter's output, so list order matters.
                result = replaceFilter.Filter(result);
            }

            // Serve Case Filter
            switch (CaseFilter)
            {
                case CaseFilterEnums.NoChange:
                    break;
                case CaseFilterEnums.UpperCase:
                    result = result.ToUpperInvariant();
                    break;
                case CaseFilterEnums.LowerCase:
                    result = result.ToLowerInvariant();
                    break;
                case CaseFilterEnums.FirstLetterUpperCase:
                    result = StringFilter.FirstLetterUpperCase(result);
                    break;
                case CaseFilterEnums.CapitalizeWords:
                    result = StringFilter.CapitalizeWords(result);
                    break;
                default:
                    // Reached only for a value outside the five named cases, such as one cast from
                    // an integer.
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        public void RemoveReplaceFilter(ReplaceFilter filter)
        {
            ReplaceFilters.Remove(filter);
            NotifyPropertyChanged("SelectedIdentifiersReplaceFilters");
        }

        /// <summary>
        /// Reads one "name:value" pair per line and splits at the first colon, so values may
        /// themselves contain colons. Unknown names are skipped. A line without a colon discards
        /// everything read so far and yields a plain new item. Any parse exception shows its
        /// message and also yields a plain new item.
        /// </summary>
        private static void Load(string xml, out IdentifierItem item)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    item = new IdentifierItem();
                    var pattern = string.Empty; string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var separator = line.IndexOf(':');
                        if (separator < 0)
                        {
                            item = new IdentifierItem();
                            return;
                        }

                        var name = line.Substring(0, separator);
                        var value = line.Substring(separator + 1);

                        switch (name)
                        {
                            case "CaseFilter":
                                // Writes the field rather than the property, so no event is
                                // raised; Enum.Parse expects the enum name, which is how Save
                                // writes it.
                                item.caseFilter = (CaseFilterEnums)Enum.Parse(typeof(CaseFilterEnums), value);
                                break;

                            case "IsAnInteger":
                                item.IsAnInteger = bool.Parse(value);
                                break;

                            case "IntegerLength":
                                item.IntegerLength = uint.Parse(value, NumberStyles.None);
                                break;

                            case "ReplaceFilter.Pattern":
                                // Remembered until a later Replacement line pairs with it; the
                                // filter is created only then.
                                pattern = value;
                                break;

                            case "ReplaceFilter.Replacement":
                                // A Replacement line that comes before any Pattern line, or after
                                // an empty one, adds no filter.
                                if (!string.IsNullOrEmpty(pattern))
                                {
                                    item.ReplaceFilters.Add(new ReplaceFilter(pattern, value));
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                item = new IdentifierItem();
            }
        }

        /// <summary>
        /// Writes the three scalar settings, then a Pattern line and a Replacement line for each
        /// filter, in the order Load pairs them. The identifier is not written. Any exception
        /// leaves the output empty.
        /// </summary>
        private static void Save(IdentifierItem item, out string xml)
        {
            try
            {
                var builder = new StringBuilder();
                builder.AppendLine(string.Format("CaseFilter:{0}", item.CaseFilter));
                builder.AppendLine(string.Format("IsAnInteger:{0}", item.IsAnInteger));
                builder.AppendLine(string.Format("IntegerLength:{0}", item.IntegerLength));

                foreach (var replaceFilter in item.ReplaceFilters)
                {
                    builder.AppendLine(string.Format("ReplaceFilter.Pattern:{0}", replaceFilter.Pattern));
                    builder.AppendLine(string.Format("ReplaceFilter.Replacement:{0}", replaceFilter.Replacement));
                }

                xml = builder.ToString();
            }
            catch (Exception)
            {
                xml = string.Empty;
            }
        }

        /// <summary>
        /// Relays any change on a filter attached through AddReplaceFilter as a change of the
        /// shared filter list.
        /// </summary>
        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("SelectedIdentifiersReplaceFilters");
        }

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
        #endregion Private Methods
    }
}
