/*
 * A licensing sheet that adds serial-number writing and local licence generation and checking to
 * the base Licensing sheet. Its buttons start disabled and then follow RTU connect and disconnect
 * events, received through a subscription keyed by the sheet name. Generation and validation both
 * read the Info model from ef, check it with Info.Validate and take the first 16 characters of
 * ee.GenerateLicence. Generation stores those characters in Info.Code, while validation compares
 * them with it. Writing the serial number goes through ee only while it reports being online.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using ResponseType = Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.Response;

using Workbench.Controls;
using Workbench.Q04plus.Model.Licence;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
  public class LicensingPrivate : Licensing
  {
     #region Constants

    #region fields

    /// <summary>
    /// GetSheetName returns this value, and the constructor uses it as the key when subscribing to
    /// RTU events.
    /// </summary>
    private const string CSheetName = "LicensingPrivate";

    #endregion
    #endregion

    #region Members

    private System.ComponentModel.IContainer components;
    private FeedbackButton SerialNumberWriteButton;
    private FeedbackButton LicenceValidateButton;
    private FeedbackButton LicenceGenerationButton;
    private FeedbackButton LicenceExportButton;

    #endregion // Members

    #region Constructor

    /// <summary>
    /// InitializeComponent must run first because the following lines use the buttons it creates.
    /// The buttons stay disabled until an RtuConnected event arrives.
    /// </summary>
    public LicensingPrivate (Q04plus parent, Workbench.Q04plus.Model.Schema.Schema schema)
      : base(parent, schema)
    {
      InitializeComponent();
      LicenceExportButton.Visible = false;
      EnableButtons(false);
      SubscribeToRtuEvents(GetSheetName());
    }

    #endregion // Constructor

    #region Windows Form Designer generated code

    /// <summary>
    /// Disposes the designer components only on an explicit dispose, then lets the base sheet
    /// release its own resources.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// pgSettings belongs to the base sheet; its BeginInit and EndInit bracket the changes made
    /// here.
    /// </summary>
    private void InitializeComponent ()
    {
      // All four buttons are anchored bottom-right, so they keep their offsets from that corner
      // when the sheet is resized.
      SerialNumberWriteButton = new FeedbackButton();
      LicenceValidateButton = new FeedbackButton();
      LicenceGenerationButton = new FeedbackButton();
      LicenceExportButton = new FeedbackButton();
      ((System.ComponentModel.ISupportInitialize) pgSettings).BeginInit();
      // Layout is suspended while the buttons are configured and added, then resumed and performed
      // once at the end.
      SuspendLayout();
      // 
      // SerialNumberWriteButton
      // 
      SerialNumberWriteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      SerialNumberWriteButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      SerialNumberWriteButton.Location = new Point(55, 351);
      SerialNumberWriteButton.Name = "SerialWriteButton";
      SerialNumberWriteButton.Size = new Size(130, 24);
      SerialNumberWriteButton.TabIndex = 43;
      SerialNumberWriteButton.Text = "Write Serial Number";
      SerialNumberWriteButton.UseVisualStyleBackColor = true;
      SerialNumberWriteButton.Click += new EventHandler(SerialWriteButton_Click);
      // 
      // LicenceValidateButton
      // 
      LicenceValidateButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      LicenceValidateButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      LicenceValidateButton.Location = new Point(282, 351);
      LicenceValidateButton.Name = "LicenceValidateButton";
      LicenceValidateButton.Size = new Size(130, 24);
      LicenceValidateButton.TabIndex = 42;
      LicenceValidateButton.Text = "Validate Licence";
      LicenceValidateButton.UseVisualStyleBackColor = true;
      LicenceValidateButton.Click += new EventHandler(ValidateLicenceButton_Click);
      // 
      // LicenceGenerationButton
      // 
      LicenceGenerationButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      LicenceGenerationButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      LicenceGenerationButton.Location = new Point(412, 351);
      LicenceGenerationButton.Name = "LicenceGenerationButton";
      LicenceGenerationButton.Size = new Size(134, 24);
      LicenceGenerationButton.TabIndex = 3;
      LicenceGenerationButton.Text = "Generate Licence";
      LicenceGenerationButton.UseVisualStyleBackColor = true;
      LicenceGenerationButton.Click += new EventHandler(LicenceRequestButton_Click);
      // 
      // LicenceExportButton
      // 
      LicenceExportButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      LicenceExportButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      LicenceExportButton.Location = new Point(190, 351);
      LicenceExportButton.Name = "LicenceExportButton";
      LicenceExportButton.Size = new Size(130, 24);
      LicenceExportButton.TabIndex = 41;
      LicenceExportButton.Text = "Export Licence";
      LicenceExportButton.UseVisualStyleBackColor = true;
      LicenceExportButton.Click += new EventHandler(ExportLicenceButton_Click);
      // 
      // LicensingPrivate
      // 
      Name = "Licensing";
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(SerialNumberWriteButton);
      Controls.Add(LicenceValidateButton);
      Controls.Add(LicenceGenerationButton);
      Controls.Add(LicenceExportButton);
      // Each SetChildIndex(..., 0) moves a button to the front, so the last one moved,
      // LicenceExportButton, ends up frontmost.
      Controls.SetChildIndex(SerialNumberWriteButton, 0);
      Controls.SetChildIndex(LicenceValidateButton, 0);
      Controls.SetChildIndex(LicenceGenerationButton, 0);
      Controls.SetChildIndex(LicenceExportButton, 0);
      ((System.ComponentModel.ISupportInitialize) pgSettings).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion // Windows Form Designer generated code

    #region Methods

    #region Public Methods

    #region inherited

    protected override string GetSheetName () { return CSheetName; }

    protected override bool SetHelpComments () { return true; }

    /// <summary>
    /// Events other than connect and disconnect leave the buttons as they are.
    /// </summary>
    public override void OnRtuEvent (RtuEvent rtuEvent)
    {
      if (rtuEvent == RtuEvent.RtuDisconnected) {
        EnableButtons(false);
        return;
      }
      if (rtuEvent == RtuEvent.RtuConnected) {
        EnableButtons(true);
      }
    }

    #endregion // inherited

    #endregion // Public Methods

    #region Custom Methods

    /// <summary>
    /// Adds the serial-number button to whatever base.EnableButtons toggles, so both sets follow a
    /// single call.
    /// </summary>
    private void EnableButtons(bool value)
    {
      SerialNumberWriteButton.Enabled = value;
      base.EnableButtons(value);
    }

    /// <summary>
    /// Validate the licence info before performing an action on it
    /// </summary>
    /// <param name="licenceInfo"></param>
    /// <returns></returns>
    private bool ValidateLicenceInfo (Info licenceInfo)
    {
      // Returns false only after telling the user, so callers just need to stop.
      if (!licenceInfo.Validate()) {
        MessageBox.Show("Could not generate the licence, check all the fields are there", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Generate the licence code for the selected features
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void LicenceRequestButton_Click (Object sender, EventArgs e)
    {
      // A null model makes ValidateLicenceInfo throw, and the catch below reports that as a
      // generation error.
      Info licenceInfo = ef.GetModel<Info>();

      // Everything that can throw is inside this try, from the model check to Substring on a
      // result shorter than 16 characters.
      try {
        if (!ValidateLicenceInfo(licenceInfo)) { return; }

        // cut off the ----- at the end of the line
        string licence = ee.GenerateLicence(licenceInfo).Substring(0, 16);
        licenceInfo.Code = licence;

        // Redraws the sheet so that the new Code is shown.
        Refresh();
      } catch (Exception ex) {
        MessageBox.Show($"Error while generating the licence.\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Check that the licence code matches the selected features
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValidateLicenceButton_Click (Object sender, EventArgs e)
    {
      // Takes the same generation path as LicenceRequestButton_Click, so the same features give
      // the same 16 characters. Here the result is only compared and never stored.
      Info licenceInfo = ef.GetModel<Info>();

      try {
        if (!ValidateLicenceInfo(licenceInfo)) { return; }

        // cut off the ----- at the end of the line
        string licence = ee.GenerateLicence(licenceInfo).Substring(0, 16);
        // The string comparison is ordinal and case-sensitive, so a code entered in a different
        // case does not match.
        if (licence != licenceInfo.Code) {
          MessageBox.Show("The licence doesn't match the selected features", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        } else {
          MessageBox.Show("The licence matches the features", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      } catch (Exception ex) {
        MessageBox.Show($"Error while generating the licence.\n{ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void SerialWriteButton_Click (Object sender, EventArgs e)
    {
      // Clicks while offline are ignored without any message.
      if (!ee.IsOnline) { return; }

      Info licenceInfo = ef.GetModel<Info>();

      // Checked here because this handler has no try/catch to report a null model.
      if (licenceInfo == null) {
        MessageBox.Show("Cannot get the serial number from the application therefore can't write it to the RTU", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      // Sends whatever SerialNumber the model holds, without calling Validate first.
      ee.WriteSerialNumber(licenceInfo.SerialNumber);
    }

    private void ExportLicenceButton_Click (Object sender, EventArgs e)
    {
      MessageBox.Show("Not implemented yet", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    #endregion // Custom Methods 
  }

  #endregion // Methods

}
