// Stand-in for the ArcGIS Pro host's message box: it hands on to WPF's.
using System.Windows;

namespace ArcGIS.Desktop.Framework.Dialogs
{
    /// <summary>
    /// Each overload calls WPF's matching Show, so dialogs look like plain WPF ones, not like the
    /// host's themed message box.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText) =>
            System.Windows.MessageBox.Show(messageText);

        public static MessageBoxResult Show(string messageText, string caption) =>
            System.Windows.MessageBox.Show(messageText, caption);

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button,
            MessageBoxImage icon) =>
            System.Windows.MessageBox.Show(messageText, caption, button, icon);

        public static MessageBoxResult Show(Window owner, string messageText, string caption) =>
            System.Windows.MessageBox.Show(owner, messageText, caption);

        public static MessageBoxResult Show(Window owner, string messageText, string caption,
            MessageBoxButton button) =>
            System.Windows.MessageBox.Show(owner, messageText, caption, button);

        public static MessageBoxResult Show(Window owner, string messageText, string caption,
            MessageBoxButton button, MessageBoxImage icon) =>
            System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
    }
}
