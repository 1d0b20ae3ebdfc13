/*
 * Sets Enabled on every query parameter in the list given at construction to the bool passed as
 * command parameter; for example, true enables them all. A null or non-bool parameter leaves them
 * unchanged.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using MELVOLIN.Pro.Module.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    internal class ChangeEnabledStateCommand<TValue> : ICommand
    {
        private readonly IList<QueryParameterViewModel<TValue>> _parameters;

        internal ChangeEnabledStateCommand(IList<QueryParameterViewModel<TValue>> parameters)
        {
            // The list is kept by reference, so parameters added to it later are switched as well.
            _parameters = parameters;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            if (parameter is bool)
            {
                var state = (bool)parameter;
                foreach (var p in _parameters)
                {
                    p.Enabled = state;
                }
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
