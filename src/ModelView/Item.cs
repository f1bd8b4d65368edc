/*
 * A view-model item that extracts named values from its RegexText using a regex's named groups.
 * UpdateIdentifiers runs the regex once and expands each identifier's group. It passes each result
 * through that identifier's filter and stores it under the identifier id. It then raises a change
 * notification so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SharpF2.ModelView
{
public class Item : INotifyPropertyChanged
{
  public event PropertyChangedEventHandler PropertyChanged;

  public string ErrorMessage
  {
    get { return errorMessage; }
    set
    {
      errorMessage = value;
      NotifyPropertyChanged("ErrorMessage");
    }
  }

  public Dictionary<string,string> IdentifiersValue
  {
    get { return identifiersValue; }
    set
    {
      identifiersValue = value; 
      NotifyPropertyChanged ("IdentifiersValue");
    }
  }

  private Dictionary<string, string> identifiersValue = new Dictionary<string,string>();

  protected string RegexText { get; set; }
  protected string errorMessage;

  /// <summary>
  /// Returns true when parsing failed. It also returns true when regex or identifiers is null, and
  /// in that case the existing values are left untouched.
  /// </summary>
  public bool UpdateIdentifiers(Regex regex, IEnumerable<IdentifierItem> identifiers)
  {
    if ((regex == null) || (identifiers == null))
      return true;

    bool parsingFailed = false;
    // Values from an earlier run are cleared first, so a failed match leaves the dictionary empty.
    IdentifiersValue.Clear();
    
    try
    {
      var match = regex.Match(RegexText);
      if (match.Success)
      {
        foreach (IdentifierItem i in identifiers)
        {
          // Result substitutes the named group. A name that is not a group in the regex stays as
          // literal ${name} text, which the StartsWith check skips unless the filter changed it.
          var m = match.Result("${" + i.IdentifierId + "}");
          m = i.Filter(m);

          if (!m.StartsWith("${"))
            IdentifiersValue[i.IdentifierId] = m;
        }
      }
      else
        parsingFailed = true;
    }
    catch (ArgumentNullException e)
    {
      ErrorMessage = e.Message;
      parsingFailed = true;
    }

    // Notification is raised here because Clear and indexer writes on the dictionary bypass the
    // IdentifiersValue setter.
    NotifyPropertyChanged("IdentifiersValue");
    return parsingFailed;
  }

  protected void NotifyPropertyChanged(string info)
  {
	if (PropertyChanged != null)
	    PropertyChanged(this, new PropertyChangedEventArgs(info));
  }
}
}
