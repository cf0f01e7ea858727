#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

using Workbench.Controls;
using Workbench.Q04plus.Model.Licence;
using Workbench.Q04plus.Model.Schema;

#endregion

namespace Workbench.Q04plus.GUI.Sheets
{
  /// <summary>
  /// Licensing sheet: the RTU serial number, the licence code and one tick per licensable feature.
  /// "Read Licence" fetches the licence from the RTU, "Write Licence" sends the one shown.
  /// The buttons stay disabled until the unit reports a connection.
  /// </summary>
  public class Licensing : Base
  {
    #region Constants

    private const string CSheetName = "Licensing";

    /// <summary>
    /// Id of the features category; the feature rows follow it from FirstFeaturePropertyId on.
    /// </summary>
    private const int CFeaturesCategoryId = ViewModel.LicenceInfo.FirstFeaturePropertyId - 1;

    #endregion

    #region Members

    private System.ComponentModel.IContainer components;
    private FeedbackButton LicenceReadButton;
    private FeedbackButton LicenceWriteButton;

    #endregion // Members

    #region Constructor

    public Licensing (Q04plus parent, Schema schema)
      : base(parent, schema)
    {
      InitializeComponent();
      ef = new ViewModel.LicenceInfo();
      // No unit is known to be connected when the sheet is built; OnRtuEvent turns the buttons
      // on when RtuConnected arrives.
      EnableButtons(false);
      // Registered under the sheet's own name, so the admin sheet derived from this one does not
      // replace this sheet's subscription.
      SubscribeToRtuEvents(GetSheetName());
    }

    #endregion // Constructor

    #region Windows Form Designer generated code

    protected override void Dispose (bool disposing)
    {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent ()
    {
      LicenceReadButton = new FeedbackButton();
      LicenceWriteButton = new FeedbackButton();
      ((System.ComponentModel.ISupportInitialize) pgSettings).BeginInit();
      SuspendLayout();
      // 
      // pgSettings
      // 
      // The grid gives up one button row at the bottom to the licence buttons.
      pgSettings.Height -= 36;
      // 
      // LicenceReadButton
      // 
      LicenceReadButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      LicenceReadButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      LicenceReadButton.Location = new Point(282, 321);
      LicenceReadButton.Name = "LicenceReadButton";
      LicenceReadButton.Size = new Size(130, 24);
      LicenceReadButton.TabIndex = 44;
      LicenceReadButton.Text = "Read Licence";
      LicenceReadButton.UseVisualStyleBackColor = true;
      LicenceReadButton.Click += new EventHandler(LicenceReadButton_Click);
      // 
      // LicenceWriteButton
      // 
      LicenceWriteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      LicenceWriteButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
      LicenceWriteButton.Location = new Point(412, 321);
      LicenceWriteButton.Name = "LicenceWriteButton";
      LicenceWriteButton.Size = new Size(134, 24);
      LicenceWriteButton.TabIndex = 45;
      LicenceWriteButton.Text = "Write Licence";
      LicenceWriteButton.UseVisualStyleBackColor = true;
      LicenceWriteButton.Click += new EventHandler(LicenceWriteButton_Click);
      // 
      // Licensing
      // 
      Name = "Licensing";
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(LicenceReadButton);
      Controls.Add(LicenceWriteButton);
      Controls.SetChildIndex(LicenceReadButton, 0);
      Controls.SetChildIndex(LicenceWriteButton, 0);
      ((System.ComponentModel.ISupportInitialize) pgSettings).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion // Windows Form Designer generated code

    #region Methods

    #region inherited

    protected override string GetSheetName () { return CSheetName; }

    protected override string GetSheetTitle () { return ee.GetPageTitle(GetSheetName()); }

    /// <summary>
    /// The view model's descriptions and the feature rows' comments are the help texts.
    /// </summary>
    protected override bool SetHelpComments () { return true; }

    public override void SheetSelected (object data)
    {
      pgSettings.BeginUpdate();
      ef.SetModel<Info>(data);
      pgSettings.SelectedObject = ef;
      AppendFeatures();
      base.SheetSelected(data);
      pgSettings.EndUpdate();
    }

    /// <summary>
    /// Shows the licence model again, e.g. after the RTU's licence was read into it. Replies
    /// arrive off the UI thread, so the update is passed to it when the sheet has a handle.
    /// </summary>
    public override void Refresh ()
    {
      if (InvokeRequired) {
        BeginInvoke(new MethodInvoker(Refresh));
        return;
      }
      if (ef.Model != null) {
        SheetSelected(ef.Model);
      }
      base.Refresh();
    }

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

    /// <summary>
    /// A ticked or cleared feature row is written to the licence model before the base reports
    /// the change.
    /// </summary>
    protected override void PropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      Info licenceInfo = ef.GetModel<Info>();
      string feature = e.PropertyEnum.Property.Tag as string;
      if (licenceInfo != null && feature != null && e.PropertyEnum.Property.Id >= ViewModel.LicenceInfo.FirstFeaturePropertyId) {
        licenceInfo.FeatureEnable(feature, (bool) e.PropertyEnum.Property.Value.GetValue());
      }
      base.PropertyChanged(sender, e);
    }

    #endregion // inherited

    #region Custom Methods

    protected void EnableButtons (bool value)
    {
      LicenceReadButton.Enabled = value;
      LicenceWriteButton.Enabled = value;
    }

    /// <summary>
    /// One checkbox row per feature of the licence model, in the model's order, from
    /// FirstFeaturePropertyId on. The feature key is kept in the row's Tag.
    /// </summary>
    private void AppendFeatures ()
    {
      Info licenceInfo = ef.GetModel<Info>();
      if (licenceInfo == null) { return; }

      PropertyEnumerator category = pgSettings.AppendRootCategory(CFeaturesCategoryId, "Features");
      int id = ViewModel.LicenceInfo.FirstFeaturePropertyId;
      foreach (KeyValuePair<string, Info.Feature> feature in licenceInfo.Features) {
        // A feature without a label of its own is shown under its key.
        string label = ee.GetPrefixedString("LicenceInfo", feature.Key, false) ?? feature.Key;
        PropertyEnumerator row = pgSettings.AppendManagedProperty(category, id++, label, typeof(bool),
          feature.Value.Enabled, ee.GetString("PropertyHelp_LicenceInfo_Feature"));
        row.Property.Tag = feature.Key;
        row.Property.Feel = pgSettings.GetRegisteredFeel("checkbox");
        row.Property.Look = new PropertyCheckboxLook();
      }
    }

    private void LicenceReadButton_Click (Object sender, EventArgs e)
    {
      if (!ee.IsOnline) { return; }
      ee.LicenceGet();
    }

    private void LicenceWriteButton_Click (Object sender, EventArgs e)
    {
      if (!ee.IsOnline) { return; }
      ee.LicenceSet();
    }

    #endregion // Custom Methods

    #endregion // Methods
  }
}
