/*
 * Shows the installed license and lets the user install a license file or start activation. On
 * load, and after each install or activation attempt, UpdateLicenseStatusText reads the current
 * license again and refills the level, description and status boxes and the activate button's
 * visibility. OpenNewLicense validates and installs a chosen .lic file, checks the extension state
 * when no activation is needed, and then tells the module that a license was activated.
 */
namespace MELVOLIN.Pro.Module.License
{
    using Wellenia.Licensing;
    using Wellenia.Desktop.InfoZoom.Licensing;
    using NLog;
    using MELVOLIN.Pro.Module.Resources;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Forms;
    using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

    public class LicenseInfoForm : Form
    {
        /// <summary>
        /// Logs failures while installing a license; it is created in the constructor after
        /// InitializeComponent.
        /// </summary>
        private readonly Logger _logger;
        /// <summary>
        /// Holds designer components; they are released in Dispose only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button licenseButton;
        private GroupBox licenseGroup;
        private Label licenseLabel;
        private Label descLabel;
        private TextBox tbLicenseDescription;
        private TextBox tbLicenseLevel;
        private Button acceptButton;
        private Button activateButton;
        private Label statusLabel;
        private TextBox tbLicenseStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseInfoForm"/> class.
        /// </summary>

        public LicenseInfoForm()
        {
            // This must come first: it creates the controls that the following lines set texts on,
            // and they would be null before it runs.
            this.InitializeComponent();
            _logger = LogManager.GetCurrentClassLogger();

            // These texts are set after the designer resources are applied, so the localized
            // strings replace whatever ApplyResources set.
            this.Text = LicenseInfoFormExt.melvolinLicensing;
            this.acceptButton.Text = LicenseInfoFormExt.acceptButtonLabel;
            this.licenseButton.Text = LicenseInfoFormExt.licenseInstallButton;
            this.descLabel.Text = LicenseInfoFormExt.descLabel;
            this.licenseLabel.Text = LicenseInfoFormExt.levelLabel;
            this.licenseGroup.Text = LicenseInfoFormExt.licenseInfoGroupLabel;
        }

        public static string AssemblyDirectory
        {
            get
            {
                // Turns the executing assembly's code base URI into a directory path; unescaping
                // turns characters such as %20 back into spaces.
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Opens a new license from disk
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event args></param>
        private void OpenNewLicense(object sender, EventArgs e)
        {
            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = @"(*.lic)|*.lic",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };

                // Display OpenFileDialog by calling ShowDialog method
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Read text from file
                    var newLicense = LicenseManager.GetLicenseInformationFromFile(openFileDialog.FileName);
                    // A null result or an invalid key shows an error and stops before anything is
                    // installed.
                    if ((newLicense != null) && newLicense.IsLicenseKeyValid())
                    {
                        // Try to store as new license
                        if (newLicense.InstallAsDefaultLicense())
                        {
                            // When activation is still needed, no success message appears here;
                            // the code falls through to refresh the status and notify the module,
                            // and activation is left to the activate button.
                            if (!newLicense.IsActivationNeeded())
                            {
                                // Any state other than Enabled is logged and returns before
                                // LicensedActivated is called.
                                var activationResult = MelvolinModule.StateCheck(true);
                                if (activationResult != ArcGIS.Desktop.Framework.Contracts.ExtensionState.Enabled)
                                {
                                    _logger.Error("Unexpected behaviour: TryActivation failed here");
                                    this.UpdateLicenseStatusText();
                                    return;
                                }

                                MessageBox.Show(LicenseInfoFormExt.licenseUpdateSuccess, InfoZoomExtension.Name, MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                            }
                        }
                        else
                        {
                            MessageBox.Show(LicenseInfoFormExt.licenseUpdateFailed, InfoZoomExtension.Name, MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            this.UpdateLicenseStatusText();
                            return;
                        }
                    } else
                    {
                        MessageBox.Show(LicenseInfoFormExt.licenseFileInvalid, InfoZoomExtension.Name,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        this.UpdateLicenseStatusText();
                        return;
                    }

                    // Reached only after a successful install; the status is refreshed before the
                    // module is notified.
                    this.UpdateLicenseStatusText();
                    // MelvolinModule has to check that the license is valid:
                    MelvolinModule.Current.LicensedActivated();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the file dialog or the license manager, is
                // only logged; no message is shown and the form stays open.
                _logger.Error("Exception while opening new license: {0}", ex);
            }
        }

        private string GetLicenseInformationText(ILicenseInformation licenseInformation)
        {
            // Returns an empty string for an invalid key; otherwise the level, followed by
            // optional suffixes.
            var result = "";
            if (licenseInformation.IsLicenseKeyValid())
            {
                result = licenseInformation.GetLicenseLevel().ToString();
                if (licenseInformation.IsTimeLimited())
                {
                    // For a time-limited license the result is the level, a comma, then the
                    // timeLimited resource with the expiration date filled in as a long date ("D")
                    // in the current UI culture.
                    result += string.Format(", " + LicenseInfoFormExt.timeLimited,
                        licenseInformation.GetExpirationDate().ToString("D", CultureInfo.CurrentUICulture));
                }

                if (licenseInformation.HasTrailPeriodExpired())
                {
                    result += @", " + LicenseInfoFormExt.trialVersion;
                }
            }

            return result;
        }

        private void UpdateLicenseStatusText()
        {
            // The license is read again on every call, so the boxes show what the license manager
            // holds now.
            var licenseInformation = LicenseManager.GetLicenseInformation();
            if (!licenseInformation.IsLicenseKeyValid())
            {
                var unknown = LicenseInfoFormExt.licenseFileNA;
                // With no valid key, all three boxes show the same not-available text and the
                // activate button is hidden.
                this.tbLicenseLevel.Text = this.tbLicenseDescription.Text = this.tbLicenseStatus.Text = unknown;
                this.activateButton.Hide();
            }
            else
            {
                this.tbLicenseLevel.Text = GetLicenseInformationText(licenseInformation);
                // Each '|'-separated part of the description becomes its own line, so "A|B" shows
                // as two lines.
                this.tbLicenseDescription.Lines = licenseInformation.GetLicenseDescription().Split('|');

                this.statusLabel.Text = LicenseInfoFormExt.statusLabel;

                // Status is set in order: activation state first, then an expired time limit, then
                // a version mismatch; each later check overwrites the earlier text.
                if (!licenseInformation.IsActivationNeeded())
                {
                    this.tbLicenseStatus.Text = LicenseInfoFormExt.StatusLabelLicenseIsActiveUnbound;
                    this.activateButton.Hide();
                }
                else
                {
                    this.activateButton.Text = LicenseInfoFormExt.activateButtonLabel;

                    // The activate button is shown only when activation is needed and the
                    // activator reports the license as not activated.
                    if (LicenseManager.GetLicenseActivator().IsLicenseActivated())
                    {
                        this.tbLicenseStatus.Text = LicenseInfoFormExt.StatusLabelLicenseIsActiveBound;
                        this.activateButton.Hide();
                    }
                    else
                    {
                        this.tbLicenseStatus.Text = LicenseInfoFormExt.StatusLabelLicenseIsNotActivated;
                        this.activateButton.Show();
                    }
                }

                if( licenseInformation.IsTimeLimited() && licenseInformation.HasTrailPeriodExpired() )
                {
                    this.tbLicenseStatus.Text = LicenseInfoFormExt.StatusLabelLicenseHasExpired;
                }

                // This is checked last, so a license that does not support this extension version
                // is reported even when it is active or expired.
                var isMismatched = !licenseInformation.IsExtensionVersionSupported(MelvolinModule.GetExtensionVersion());
                if (isMismatched)
                {
                    this.tbLicenseStatus.Text = LicenseInfoFormExt.StatusLabelLicenseMELVOLINMismatch;
                }
            }
        }

        /// <summary>
        /// Close this dialog.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">Event arguments.</param>
        private void CloseDialog(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Because the status is filled on Load rather than in the constructor, the form shows
            // the license as it is when the form is displayed.
            UpdateLicenseStatusText();
        }

        private void activateButton_Click(object sender, EventArgs e)
        {
            var licenseActivateForm = new LicenseActivateForm(LicenseManager.GetLicenseInformation());
            // ShowDialog blocks until the activation form closes, so the status refresh below sees
            // the result of activation.
            licenseActivateForm.ShowDialog();
            this.UpdateLicenseStatusText();
            licenseActivateForm.HasActivationSucceeded();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseInfoForm));
            this.licenseButton = new System.Windows.Forms.Button();
            this.licenseGroup = new System.Windows.Forms.GroupBox();
            this.activateButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.tbLicenseStatus = new System.Windows.Forms.TextBox();
            this.tbLicenseDescription = new System.Windows.Forms.TextBox();
            this.tbLicenseLevel = new System.Windows.Forms.TextBox();
            this.descLabel = new System.Windows.Forms.Label();
            this.licenseLabel = new System.Windows.Forms.Label();
            this.acceptButton = new System.Windows.Forms.Button();
            this.licenseGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // licenseButton
            // 
            resources.ApplyResources(this.licenseButton, "licenseButton");
            this.licenseButton.Name = "licenseButton";
            this.licenseButton.UseVisualStyleBackColor = true;
            this.licenseButton.Click += new System.EventHandler(this.OpenNewLicense);
            // 
            // licenseGroup
            // 
            resources.ApplyResources(this.licenseGroup, "licenseGroup");
            this.licenseGroup.Controls.Add(this.activateButton);
            this.licenseGroup.Controls.Add(this.statusLabel);
            this.licenseGroup.Controls.Add(this.tbLicenseStatus);
            this.licenseGroup.Controls.Add(this.tbLicenseDescription);
            this.licenseGroup.Controls.Add(this.tbLicenseLevel);
            this.licenseGroup.Controls.Add(this.descLabel);
            this.licenseGroup.Controls.Add(this.licenseLabel);
            this.licenseGroup.Name = "licenseGroup";
            this.licenseGroup.TabStop = false;
            this.licenseGroup.UseCompatibleTextRendering = true;
            // 
            // activateButton
            // 
            resources.ApplyResources(this.activateButton, "activateButton");
            this.activateButton.Name = "activateButton";
            this.activateButton.UseVisualStyleBackColor = true;
            this.activateButton.Click += new System.EventHandler(this.activateButton_Click);
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // tbLicenseStatus
            // 
            this.tbLicenseStatus.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbLicenseStatus, "tbLicenseStatus");
            this.tbLicenseStatus.Name = "tbLicenseStatus";
            this.tbLicenseStatus.ReadOnly = true;
            // 
            // tbLicenseDescription
            // 
            this.tbLicenseDescription.AcceptsReturn = true;
            this.tbLicenseDescription.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbLicenseDescription, "tbLicenseDescription");
            this.tbLicenseDescription.Name = "tbLicenseDescription";
            this.tbLicenseDescription.ReadOnly = true;
            // 
            // tbLicenseLevel
            // 
            this.tbLicenseLevel.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tbLicenseLevel, "tbLicenseLevel");
            this.tbLicenseLevel.Name = "tbLicenseLevel";
            this.tbLicenseLevel.ReadOnly = true;
            // 
            // descLabel
            // 
            resources.ApplyResources(this.descLabel, "descLabel");
            this.descLabel.Name = "descLabel";
            // 
            // licenseLabel
            // 
            resources.ApplyResources(this.licenseLabel, "licenseLabel");
            this.licenseLabel.Name = "licenseLabel";
            // 
            // acceptButton
            // 
            resources.ApplyResources(this.acceptButton, "acceptButton");
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.CloseDialog);
            // 
            // LicenseInfoForm
            // 
            this.AcceptButton = this.acceptButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.licenseButton);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.licenseGroup);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseInfoForm";
            this.Load += new System.EventHandler(this.OnLoad);
            this.licenseGroup.ResumeLayout(false);
            this.licenseGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
