/*
 * Disconnect command: enabled only while the view model reports a connection, and executing it
 * clears both the connection flag and the connected dataset.
 */
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    internal class ConnectionStatusToolbarCommand : BaseToolbarCommand
    {
        internal ConnectionStatusToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel) : base(melvolinUserControlViewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return MelvolinUserControlViewModel.IsConnected;
        }

        public override void Execute(object parameter)
        {
            // The flag is cleared before the dataset; each change raises PropertyChanged only if
            // the view model's setters do.
            MelvolinUserControlViewModel.IsConnected = false;
            MelvolinUserControlViewModel.ConnectedDataset = null;
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.ConnectionStatusToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.ConnectionStatusToolbarCommandToolTip;
    }
}
