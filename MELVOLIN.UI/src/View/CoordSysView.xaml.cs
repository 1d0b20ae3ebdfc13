/*
 * Dialog window wrapping the picker control, which shares the window's picker view model. The text
 * box shows the selected entry. OK copies the selected WKID into Wkid and sets DialogResult to
 * true. Cancel, or OK with no coordinate system selected, closes the window without setting a
 * result.
 */
using MELVOLIN.UI.Model;
using MELVOLIN.UI.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MELVOLIN.UI.View
{
  public partial class CoordSysView : Window
  {

    /// <summary>
    /// Constructing this view model loads the whole tree, so each new dialog rebuilds it.
    /// </summary>
    private ViewModel.CoordSysPickerViewModel _vm = new CoordSysPickerViewModel();
    public CoordSysView(Window owner)
    {
      InitializeComponent();
      DataContext = _vm;
      CoordinatePicker.DataContext = _vm;
      Cancel.Content = MELVOLIN.UI.Resources.CoordSystemResources.Cancel;
      this.Title = MELVOLIN.UI.Resources.CoordSystemResources.Title;
      Owner = owner;
      CoordinatePicker.SelectionChanged += OnSelectionChanged;
    }

    public int Wkid { get; set; }

    private void OnSelectionChanged(object sender, EventArgs e)
    {
      try
      {
        System.Windows.RoutedPropertyChangedEventArgs<object> args =
                  e as System.Windows.RoutedPropertyChangedEventArgs<object>;

        if (args != null)
        {
          if (args.NewValue is CoordSystemInfo)
          {
            CoordSystemInfo csi = args.NewValue as CoordSystemInfo;
            this.CoordText.Text = csi.ToString();
          }
          else
          {
            // Selecting a region or category clears the text.
            this.CoordText.Text = "";
          }
        }
      }
      catch (System.Exception)
      { }

    }

    private void Close_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // Both buttons share this handler and are told apart by their XAML name "OK".
        if (((Button)sender).Name == "OK")
        {
          if (_vm.SelectedCoordSystemInfo != null)
          {
            Wkid = _vm.SelectedCoordSystemInfo.Wkid;
            DialogResult = true;
          }
        }
        Close();
      }
      catch (System.Exception)
      {

      }
    }
  }
}
