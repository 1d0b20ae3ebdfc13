namespace MELVOLIN.Pro.Module.Command
{
    using ViewModel;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Copies the dock pane's statistics to the clipboard.
    /// </summary>
    internal class CopyStatisticsToClipboardCommand : ICommand
    {
        private readonly TableViewDockpaneViewModel _model;

        internal CopyStatisticsToClipboardCommand(TableViewDockpaneViewModel model)
        {
            _model = model;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Any exception from copying is swallowed, so a failed copy gives no message.
            try
            {
                _model.CopyToClipboard();
            }
            catch (Exception)
            {
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
