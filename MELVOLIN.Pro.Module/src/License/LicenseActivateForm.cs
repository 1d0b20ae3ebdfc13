/*
 * Runs a fixed-size dialog that activates a license through an activator obtained from
 * LicenseManager. The dialog shows the machine's identification code from the activator and takes
 * a typed activation key. The Activate button passes that key back to the activator. On success it
 * tells MelvolinModule, records the result and closes. A link builds a mailto message holding the
 * identification code and license number for requesting a key. Callers show the dialog and then
 * read HasActivationSucceeded.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Wellenia.Desktop.InfoZoom.Licensing;
using Wellenia.Licensing;
using LicenseManager = Wellenia.Desktop.InfoZoom.Licensing.LicenseManager;

namespace MELVOLIN.Pro.Module.License;

public class LicenseActivateForm : Form
{
    /// <summary>
    /// Fetched once in the constructor and shared by the identification code, the already-activated
    /// check and the activation call.
    /// </summary>
    private readonly ILicenseActivator _licenseActivator;
    private bool _succeeded;
    /// <summary>
    /// Read only for the license number placed in the e-mail body.
    /// </summary>
    private ILicenseInformation _licenseInformation;
    private IContainer components;
    private TextBox explanationTextBox;
    private Button activateButton;
    private TextBox identificationTextBox;
    private Label identificationLabel;
    private Label activationLabel;
    private TextBox activationTextBox;
    private LinkLabel linkLabel;

    public LicenseActivateForm(ILicenseInformation licenseInformation)
    {
        // Must come first: the controls are created here, so assigning their texts earlier would
        // dereference null fields. The resource strings below replace the designer's placeholder
        // texts.
        InitializeComponent();
        _licenseInformation = licenseInformation;

        Text = Resources.LicenseInfoFormExt.LicenseActivateForm;
        explanationTextBox.Text = Resources.LicenseInfoFormExt.activationDescription;
        identificationLabel.Text = Resources.LicenseInfoFormExt.identificationLabel;
        activationLabel.Text = Resources.LicenseInfoFormExt.activationLabel;
        linkLabel.Text = Resources.LicenseInfoFormExt.sendEmailLabel;
        activateButton.Text = Resources.LicenseInfoFormExt.activateButtonLabel;
        _licenseActivator = LicenseManager.GetLicenseActivator();
        // The same read-only code is later put into the e-mail body.
        identificationTextBox.Text = _licenseActivator.GetIdentificationCode();
    }

    public static string AssemblyDirectory
    {
        get
        {
            // CodeBase is a file URI, so UriBuilder.Path yields a slash-separated, still-escaped
            // path.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            // Unescaping turns "%20" back into spaces, e.g. "/C:/Program%20Files/a.dll" yields
            // "C:\Program Files".
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }
    }

    private void activateButton_Click(object sender, EventArgs e)
    {
        // An already activated license returns silently: no message, no close, and
        // HasActivationSucceeded stays false.
        if (_licenseActivator.IsLicenseActivated())
        {
            return;
        }

        // The box already forces upper case and at most 24 characters; only surrounding whitespace
        // is removed here.
        var licenseExpression = activationTextBox.Text.Trim();

        if (_licenseActivator.ActivateLicense(licenseExpression))
        {
            MessageBox.Show(Resources.LicenseInfoFormExt.activationSuccess, Resources.InfoZoomExtension.Name,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Set before Close so the caller reads true from HasActivationSucceeded once the
            // dialog has returned.
            _succeeded = true;
            // Runs after the success flag is set and before Close.
            MelvolinModule.Current.LicensedActivated();
            Close();
        }
        else
        {
            MessageBox.Show(Resources.LicenseInfoFormExt.activationFailed, Resources.InfoZoomExtension.Name,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    /// <summary>
    /// True only when this dialog itself performed a successful activation.
    /// </summary>
    public bool HasActivationSucceeded()
    {
        return _succeeded;
    }

    /// <summary>
    /// Only spaces are escaped, so "a b" becomes "a%20b" and every other character passes through
    /// unchanged.
    /// </summary>
    private string UrlEncode(string s)
    {
        return s.Replace(" ", "%20");
    }

    /// <summary>
    /// In the body format, the trimmed identification code fills placeholder {0} and the license
    /// number fills {1}. Subject and body are inserted into the URL exactly as the resources give
    /// them.
    /// </summary>
    private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Change the color of the link text by setting LinkVisited
        // to true.
        linkLabel.LinkVisited = true;

        //Call the Process.Start method to open the default mail client
        //with a mailto URL:
        var url = string.Format("mailto:licensing@vendor.example?Subject={0}&Body={1}",
            Resources.LicenseInfoFormExt.melvolinLicensing,
            string.Format(Resources.LicenseInfoFormExt.melvolinLicenseEmailBody,
                identificationTextBox.Text.Trim(), _licenseInformation.GetLicenseNumber()));

        try
        {
            // UseShellExecute must be true: on .NET 6 it defaults to false, and a mailto URL can
            // only be opened through the shell's default mail client.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Owned components are released only on an explicit Dispose, not from the finalizer path where
    /// disposing is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Equal MinimumSize and MaximumSize together with disabled maximize and minimize keep the
    /// dialog at 403 by 224. Designer texts here are replaced by the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        explanationTextBox = new TextBox();
        activateButton = new Button();
        identificationTextBox = new TextBox();
        identificationLabel = new Label();
        activationLabel = new Label();
        activationTextBox = new TextBox();
        linkLabel = new LinkLabel();
        SuspendLayout();
        // 
        // explanationTextBox
        // 
        explanationTextBox.BackColor = SystemColors.ButtonFace;
        explanationTextBox.Enabled = false;
        explanationTextBox.HideSelection = false;
        explanationTextBox.Location = new Point(15, 12);
        explanationTextBox.Multiline = true;
        explanationTextBox.Name = "explanationTextBox";
        explanationTextBox.Size = new Size(360, 62);
        explanationTextBox.TabIndex = 1;
        explanationTextBox.TextAlign = HorizontalAlignment.Center;
        // 
        // activateButton
        // 
        activateButton.Location = new Point(161, 151);
        activateButton.Name = "activateButton";
        activateButton.Size = new Size(75, 23);
        activateButton.TabIndex = 2;
        activateButton.Text = "Activate";
        activateButton.UseVisualStyleBackColor = true;
        activateButton.Click += new EventHandler(activateButton_Click);
        // 
        // identificationTextBox
        // 
        identificationTextBox.Location = new Point(15, 115);
        identificationTextBox.Name = "identificationTextBox";
        identificationTextBox.ReadOnly = true;
        identificationTextBox.Size = new Size(179, 20);
        identificationTextBox.TabIndex = 3;
        // 
        // identificationLabel
        // 
        identificationLabel.AutoSize = true;
        identificationLabel.Location = new Point(16, 93);
        identificationLabel.Name = "identificationLabel";
        identificationLabel.Size = new Size(105, 13);
        identificationLabel.TabIndex = 4;
        identificationLabel.Text = "Identification number";
        // 
        // activationLabel
        // 
        activationLabel.AutoSize = true;
        activationLabel.Location = new Point(199, 92);
        activationLabel.Name = "activationLabel";
        activationLabel.Size = new Size(79, 13);
        activationLabel.TabIndex = 5;
        activationLabel.Text = "activationLabel";
        // 
        // activationTextBox
        // 
        activationTextBox.CharacterCasing = CharacterCasing.Upper;
        activationTextBox.Location = new Point(200, 115);
        activationTextBox.MaxLength = 24;
        activationTextBox.Name = "activationTextBox";
        activationTextBox.Size = new Size(175, 20);
        activationTextBox.TabIndex = 6;
        // 
        // linkLabel
        // 
        linkLabel.AutoSize = true;
        linkLabel.Location = new Point(17, 52);
        linkLabel.Name = "linkLabel";
        linkLabel.Size = new Size(131, 13);
        linkLabel.TabIndex = 7;
        linkLabel.TabStop = true;
        linkLabel.Text = "Send E-Mail to Wellenia";
        linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
        // 
        // LicenseActivateForm
        // 
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(387, 186);
        Controls.Add(linkLabel);
        Controls.Add(activationTextBox);
        Controls.Add(activationLabel);
        Controls.Add(identificationLabel);
        Controls.Add(identificationTextBox);
        Controls.Add(explanationTextBox);
        Controls.Add(activateButton);
        MaximizeBox = false;
        MaximumSize = new Size(403, 224);
        MinimizeBox = false;
        MinimumSize = new Size(403, 224);
        Name = "LicenseActivateForm";
        ShowIcon = false;
        Text = "LicenseActivateForm";
        ResumeLayout(false);
        PerformLayout();
    }
}
