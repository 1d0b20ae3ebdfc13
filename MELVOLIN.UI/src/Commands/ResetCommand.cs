/*
 * Clears the search text and then calls the view model's Reset, catching and ignoring any
 * exception. CanExecute always returns true and CanExecuteChanged is never raised, so the button
 * stays enabled. ToolTip and SearchHint supply localized text for binding.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MELVOLIN.UI.Resources;
using MELVOLIN.UI.ViewModel;

namespace MELVOLIN.UI.Commands
{
    class ResetCommand : ICommand
    {
        readonly CoordSysPickerViewModel _coordSysPickerViewModel;

        internal ResetCommand(CoordSysPickerViewModel coordSysPickerViewModel)
        {
            _coordSysPickerViewModel = coordSysPickerViewModel;
        }

        public event EventHandler CanExecuteChanged;

        public string ToolTip => CoordSystemResources.ResetCommandTooltip;

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            try
            {
                _coordSysPickerViewModel.SearchText = "";
                _coordSysPickerViewModel.Reset();
            }
            catch (Exception)
            {
            }
        }

        public string SearchHint => CoordSystemResources.SearchHint;
    }
}
