/*
 * Code-behind for the picker tree. It stores the newly selected item in SelectedItemHelper and
 * forwards the selection to any SelectionChanged listener with the original sender and event args.
 * It also scrolls an expanded node's children into view.
 */
using System;
using System.Windows.Controls;
using MELVOLIN.UI.Model;
using System.Windows;
using System.Windows.Media;

namespace MELVOLIN.UI.View
{
  public partial class CoordSysPickerView : UserControl
  {
    public EventHandler SelectionChanged;
    public CoordSysPickerView()
    {
      InitializeComponent();
    }
    private void CoordSystemTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      try
      {
        SelectedItemHelper.Content = e.NewValue;
        if (SelectionChanged != null)
        {
          SelectionChanged(sender, e);
        }
      }
      catch (System.Exception)
      {


      }
    }

    private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
    {
      try
      {
        TreeViewItem item = e.OriginalSource as TreeViewItem;
        if (item != null)
        {
          int count = VisualTreeHelper.GetChildrenCount(item);
          if (0 < count)
          {
            // Children are brought into view from last to first, so the first child is scrolled to
            // last and the view ends at the top of the expanded branch.
            for (int i = count - 1; 0 <= i; i--)
            {
              (VisualTreeHelper.GetChild(item, i) as FrameworkElement).BringIntoView();
            }
          }
          else
          {
            // An item with no visual children yet is brought into view itself.
            item.BringIntoView();
          }
        }
      }
      catch (System.Exception)
      {

      }

    }

    
  }
}
