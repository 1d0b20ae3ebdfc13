/*
 * Base ICommand for the toolbar buttons, holding the shared view model that subclasses read and
 * change in their Execute and CanExecute overrides. It subscribes to the view model's
 * PropertyChanged when one is given. CanExecuteChanged is routed to WPF's
 * CommandManager.RequerySuggested, so bound buttons re-query CanExecute whenever the
 * CommandManager raises that event. By default a command is always enabled and Execute does
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    internal class BaseToolbarCommand : ICommand
    {
        public MelvolinUserControlViewModel MelvolinUserControlViewModel { get; set; }

        internal BaseToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel)
        {
            MelvolinUserControlViewModel = melvolinUserControlViewModel;

            // With a null view model the command stays unsubscribed, and subclasses that read the
            // view model would throw a NullReferenceException.
            if (MelvolinUserControlViewModel is not null)
            {
                MelvolinUserControlViewModel.PropertyChanged += ViewModelPropertyChanged;
            }

        }
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            OnExecuteChanged();
        }

        /// <summary>
        /// True only when the parameter is a ToggleButton whose IsChecked is exactly true; a null
        /// IsChecked counts as false.
        /// </summary>
        protected bool GetCheck(object parameter)
        {
            return ((parameter as ToggleButton)?.IsChecked == true);
        }

        /// <summary>
        /// Handlers attach to the static RequerySuggested event rather than to this instance, so
        /// WPF decides when CanExecute is queried again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        internal void OnExecuteChanged()
        {
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }
}
