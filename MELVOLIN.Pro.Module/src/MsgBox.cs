/*
 * Shows a message box with an exception's message and stack trace on separate lines, or a plain
 * string.
 */
using System;
using ArcGIS.Desktop.Framework.Dialogs;

namespace MELVOLIN.Pro.Module
{
    public static class MsgBox
    {
        public static void Show(Exception ex)
        {
            MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
        }

        public static void Show(string msg)
        {
            MessageBox.Show(msg);
        }
    }
}
