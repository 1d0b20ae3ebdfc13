/*
 * Holds one flag that asks the view to move keyboard focus to the search box. PropertyChanged is
 * raised with the property's name on every set, even when the value does not change.
 */
using System.ComponentModel;

namespace MELVOLIN.UI.ViewModel
{
  public class CoordSysViewModel : INotifyPropertyChanged
  {

    private bool _focusToSearchTextBox;
    public bool FocusToSearchTextBox
    {
      get { return _focusToSearchTextBox; }
      set 
      {
        _focusToSearchTextBox = value;
        OnPropertyChanged("FocusToSearchTextBox");
      }
    }
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propName = "")
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propName));
      }
    }
  }
}
