/*
 * Shows tray balloon notifications through one lazily created shared instance and hides the tray
 * icon again when the balloon closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELVOLIN.Pro.Module.Model
{
    class NotificationDialog : INotificationDialog
    {
        private readonly NotifyIcon _notifyIcon;
        private static INotificationDialog _instance = null;

        private NotificationDialog()
        {
            _notifyIcon = new NotifyIcon();
            _notifyIcon.BalloonTipClosed += NotifyIconOnBalloonTipClosed;
        }

        public static INotificationDialog GetInstance()
        {
            if (_instance == null)
            {
                // Created on the first request; later calls return the same dialog.
                _instance = new NotificationDialog();
            }

            return _instance;
        }

        private void NotifyIconOnBalloonTipClosed(Object sender, EventArgs eventArgs)
        {
            _notifyIcon.Visible = false;
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public void Show()
        {
            // The icon is created only on the first Show. Set Title and Message before calling,
            // since the balloon reads them here and is requested for 4000 milliseconds.
            _notifyIcon.Icon ??= new Icon(SystemIcons.Hand, 40, 40);
            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(4000, Title, Message, ToolTipIcon.Info);
        }
    }
}
