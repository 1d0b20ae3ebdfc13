/*
 * Removes the tab item passed as command parameter from the single shared table model instance.
 * The command is always executable, and a parameter of any other type does nothing.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using Model;
    using System;
    using System.Windows.Input;

    public class CloseTabItemCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var tabItem = parameter as MelvolinTabItem;

            // Any parameter that is not an MelvolinTabItem is ignored.
            if (tabItem == null)
            {
                return;
            }

            MelvolinTableModel.GetInstance().RemoveTabItem(tabItem);
        }

        public event EventHandler CanExecuteChanged;
    }
}
