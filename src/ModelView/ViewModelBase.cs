/*
 * Shared base for view models that supplies PropertyChanged and a helper raising it by property
 * name.
 */
using System.ComponentModel;

namespace SharpF2.ModelView
{
public abstract class ViewModelBase : INotifyPropertyChanged
{
  public event PropertyChangedEventHandler PropertyChanged;

  protected void OnPropertyChanged(string propertyName)
  {
    // Copying to a local keeps the call safe if the last handler unsubscribes between the null
    // check and the invocation.
    PropertyChangedEventHandler handler = PropertyChanged;
    if (handler != null)
      handler(this, new PropertyChangedEventArgs(propertyName));
  }
}
}
