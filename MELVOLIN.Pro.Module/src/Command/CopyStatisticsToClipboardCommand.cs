/*
 * Wraps the dock pane view model's clipboard copy in an always-enabled command and logs any
 * exception from the copy instead of letting it reach the caller.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using ViewModel;
    using NLog;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Copies the dock pane's statistics to the clipboard.
    /// </summary>
    internal class CopyStatisticsToClipboardCommand : ICommand
    {
        private readonly TableViewDockpaneViewModel _viewModel;
        private readonly Logger _logger;

        internal CopyStatisticsToClipboardCommand(TableViewDockpaneViewModel viewModel)
        {
            _viewModel = viewModel;
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Always true, so Execute may run whatever state the view model is in.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A failed copy is logged.
            try
            {
                _viewModel.CopyToClipboard();
            }
            catch (Exception ex)
            {
                // Only the message is logged, without the stack trace, and the exception is not
                // rethrown.
                _logger.Error(ex.Message);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
