/*
 * An add-in button that opens the user manual from a "doc" folder beside the add-in assembly,
 * using the program the shell associates with the file. When building the path or opening the file
 * fails, it shows a message with the path it tried.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using NLog;
using MELVOLIN.Pro.Module.Resources;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

namespace MELVOLIN.Pro.Module.View
{
    internal class OpenMelvolinHelpButton : Button
    {
        /// <summary>
        /// Taken from localized resources, so the manual's file name can differ per UI language.
        /// </summary>
        private static readonly string FileName = LocalizationResources.ManualFileName;
        /// <summary>
        /// Static and overwritten on each click. The error message shows this value, so if building
        /// the path fails it still holds the previous path or this initial text.
        /// </summary>
        private static string _file = "Ordnepfad zum Handbuch";
        private readonly Logger _logger;

        internal OpenMelvolinHelpButton()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        // ReSharper disable once UnusedMember.Global
        protected override void OnClick()
        {
            try
            {
                _file = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location)
                                              .ToString(), @"doc", FileName);
                // UseShellExecute must be true to open a document through its file association;
                // with false, Process.Start expects an executable.
                Process.Start(new ProcessStartInfo
                              { UseShellExecute = true, FileName = _file });
            }
            catch (Exception)
            {
                var message = LocalizationResources.ManualNotFoundMessage + "\n\n" + _file;
                MessageBox.Show(System.Windows.Application.Current.MainWindow, message,
                                Resources.InfoZoomExtension.ProductName, MessageBoxButton.OK);
            }
        }
    }
}
