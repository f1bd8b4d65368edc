/*
 * An Item whose Text also becomes its RegexText, so UpdateIdentifiers parses whatever Text holds.
 */
using System;
using SharpF2.Commands;

namespace SharpF2.ModelView
{
public class TextItem : Item
{
  public TextItem()
  {
    Text = String.Empty;
  }

  public TextItem(String text)
  {
    Text = text;
  }

  private string text;
  public string Text
  {
    get { return text; }
    set
    {
      text = value;
      RegexText = value;
      NotifyPropertyChanged("Text");
    }
  }
}
}
