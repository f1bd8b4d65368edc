/*
 * A serializable pattern and replacement pair that applies a regex replacement to text. Instances
 * compare, test equality and hash by both strings. Each setter raises a change notification and
 * keeps the previous value in LastPattern or LastReplacement.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace SharpF2.ModelView
{
[Serializable]
public class ReplaceFilter : INotifyPropertyChanged, IComparable<ReplaceFilter>
{
  public ReplaceFilter(string pattern, string replacement)
  {
    Pattern = pattern;
    Replacement = replacement;
  }

  public ReplaceFilter()
  {
    Pattern = string.Empty;
    Replacement = string.Empty;
  }

  public event PropertyChangedEventHandler PropertyChanged;

  /// <summary>
  /// Orders by Pattern first, then by Replacement. For example, ("a","z") sorts before ("b","a")
  /// because the patterns already differ.
  /// </summary>
  public int CompareTo(ReplaceFilter other)
  {
    int p = Pattern.CompareTo(other.Pattern);
    int r = Replacement.CompareTo(other.Replacement);

    if (p != 0 || r != 0)
      return p != 0 ? p : r;

    return 0;
  }

  public string LastPattern { get; private set; }

  public string LastReplacement { get; private set; }

  private string pattern;
  public string Pattern
  {
    get { return pattern; }
    set
    {
      // The old value is saved before it is overwritten. The first assignment from a constructor
      // therefore sets LastPattern to null.
      LastPattern = pattern;
      pattern = value;
      NotifyPropertyChanged("Pattern");
    }
  }

  private string replacement;
  public string Replacement
  {
    get { return replacement; }
    set
    {
      LastReplacement = replacement;
      replacement = value;
      NotifyPropertyChanged("Replacement");
    }
  }

  public override bool Equals(object obj)
  {
    var other = obj as ReplaceFilter;

    if (other == null)
      return false;

    return this.Pattern.Equals(other.Pattern) && this.Replacement.Equals(other.Replacement);
  }

  public override int GetHashCode()
  {
    // Hashes the concatenation, so ("ab","c") and ("a","bc") share a hash code while Equals still
    // tells them apart.
    return (Pattern + Replacement).GetHashCode();
  }

  public string Filter(string input)
  {
    string ret = string.Empty;

    try
    {
      // A null input, pattern or replacement yields an empty string. Other exceptions, such as
      // ArgumentException for an invalid pattern, are not caught here.
      ret = Regex.Replace(input, this.Pattern, this.Replacement);
    }
    catch (ArgumentNullException)
    {
    }
    return ret;
  }

  private void NotifyPropertyChanged(String info)
  {
	if (this.PropertyChanged != null)
	    this.PropertyChanged(this, new PropertyChangedEventArgs(info));
  }
}
}
