/*
 * Runs the view model's Filter with its SearchText as read at Execute time, so whatever binding
 * has set by then is used. Exceptions reach the caller, and CanExecute is always true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MELVOLIN.UI.ViewModel;

namespace MELVOLIN.UI.Commands
{
    class SearchCommand : ICommand
    {
        readonly CoordSysPickerViewModel _coordSysPickerViewModel;

        internal SearchCommand(CoordSysPickerViewModel coordSysPickerViewModel)
        {
            _coordSysPickerViewModel = coordSysPickerViewModel;
        }

		public event EventHandler CanExecuteChanged;

		public virtual bool CanExecute(object parameter)
		{
			return true;
		}

		public virtual void Execute(object parameter)
		{
			try
			{
                _coordSysPickerViewModel.Filter(_coordSysPickerViewModel.SearchText);
            }
			catch (Exception ex)
			{
				throw;
			}
		}
	}
}
