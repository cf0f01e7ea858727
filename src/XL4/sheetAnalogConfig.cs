/*
 * Property-grid sheet for the six XL4 analogue channels, backed by a sheetAnalogProperties
 * instance that the grid edits. Values come either from the device, where LoadRTUData sends a read
 * request and the reply event fills the properties, or from an INI file through LoadFromDisk. They
 * go out through SaveRTUData, the Update RTU button or SaveToDisk. UpdateDifferentials disables
 * two grid rows while a paired channel is differential, and the properties object calls it back on
 * each differential change. The Update RTU button starts disabled, LoadComplete enables it, and
 * ConnectionTerminated disables it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;

using Workbench.Controls;
using Workbench.HandlerBase;

using Comms.XL4;

namespace Workbench.XL4
{
    public class sheetAnalogConfig : CustomSheetBase
    {
        /// <summary>
        /// INI section name used for every key in SaveToDisk and LoadFromDisk.
        /// </summary>
        private const string Category = "Analogues";

        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private sheetAnalogProperties _anlProperties;

        private System.ComponentModel.IContainer components = null;
        private VisualHint.SmartPropertyGrid.PropertyGrid pgSettings;
        private Workbench.Controls.FeedbackButton btnUpdate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblInstructions;

        public sheetAnalogProperties AnalogProperties
        {
            get { return _anlProperties; }
        }

        /// <summary>
        /// InitializeComponent must run first so that pgSettings exists before it is configured.
        /// Setting DisabledForeColor to ControlDark replaces the designer's ControlText, so rows
        /// disabled by UpdateDifferentials look dimmed.
        /// </summary>
        public sheetAnalogConfig(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _anlProperties = new sheetAnalogProperties(this);

            _parent = Parent;
            _packetHandler = pktHandler;
            _packetHandler.PacketReadHardwareConfigReply += new PacketReadHardwareConfigReplyDelegate(_packetHandler_PacketReadHardwareConfigReply);

            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlDark;
            pgSettings.SelectedObject = _anlProperties;
            
            UpdateDifferentials();

            btnUpdate.Enabled = false;
        }

        /// <summary>
        /// A differential channel 1 disables the grid property with id 3, and a differential
        /// channel 3 disables the one with id 6. In sheetAnalogProperties the SortedProperty
        /// numbers 3 and 6 belong to Analog2Range and Analog4Range. Each branch re-enables its row
        /// when the channel is single ended, so the method can be called again at any time.
        /// </summary>
        public void UpdateDifferentials()
        {
            if (_anlProperties.Analog1Differential)
                pgSettings.EnableProperty(pgSettings.FindProperty(3), false);
            else
                pgSettings.EnableProperty(pgSettings.FindProperty(3), true);

            if (_anlProperties.Analog3Differential)
                pgSettings.EnableProperty(pgSettings.FindProperty(6), false);
            else
                pgSettings.EnableProperty(pgSettings.FindProperty(6), true);
        }

        /// <summary>
        /// Stops the button from sending once the link drops.
        /// </summary>
        public override void ConnectionTerminated()
        {
            btnUpdate.Enabled = false;
        }
        /// <summary>
        /// Only sends the read request and returns 1 at once; the values arrive later through the
        /// PacketReadHardwareConfigReply handler.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadAnalogHardwareConfig();

            return 1;
        }
        public void LoadComplete()
        {
            btnUpdate.Enabled = true;
        }
        /// <summary>
        /// Sends the current property values and returns 1 without waiting for any reply.
        /// </summary>
        public int SaveRTUData()
        {
            WriteAnalogHardwareConfig();

            return 1;
        }

        /// <summary>
        /// Copies the reply into the properties. The two differential setters each call
        /// UpdateDifferentials, so the disabled rows follow the device. Refresh redraws the grid
        /// before the parent is told that a packet arrived.
        /// </summary>
        private void _packetHandler_PacketReadHardwareConfigReply(XL4PacketHandler.AnalogRange a1Range, bool a1Diff, XL4PacketHandler.AnalogRange a2Range, XL4PacketHandler.AnalogRange a3Range, bool a3Diff, XL4PacketHandler.AnalogRange a4Range, XL4PacketHandler.AnalogRange a5Range, bool a5Input, XL4PacketHandler.AnalogRange a6Range, bool a6Input)
        {
            _anlProperties.Analog1Range = a1Range;
            _anlProperties.Analog1Differential = a1Diff;
            _anlProperties.Analog2Range = a2Range;
            _anlProperties.Analog3Range = a3Range;
            _anlProperties.Analog3Differential = a3Diff;
            _anlProperties.Analog4Range = a4Range;
            _anlProperties.Analog5Range = a5Range;
            _anlProperties.Analog5Type = a5Input;
            _anlProperties.Analog6Range = a6Range;
            _anlProperties.Analog6Type = a6Input;
            pgSettings.Refresh();

            _parent.PacketReceived();
        }
        /// <summary>
        /// The argument order mirrors the reply handler's parameter order, channel by channel.
        /// </summary>
        private void WriteAnalogHardwareConfig()
        {
            _packetHandler.SendWriteAnalogHardwareConfig(_anlProperties.Analog1Range, 
                                                         _anlProperties.Analog1Differential, 
                                                         _anlProperties.Analog2Range, 
                                                         _anlProperties.Analog3Range, 
                                                         _anlProperties.Analog3Differential, 
                                                         _anlProperties.Analog4Range, 
                                                         _anlProperties.Analog5Range, 
                                                         _anlProperties.Analog5Type,
                                                         _anlProperties.Analog6Range,
                                                         _anlProperties.Analog6Type);
        }
        /// <summary>
        /// Reads back right after writing, so the grid shows what the device returns rather than
        /// what was typed.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            WriteAnalogHardwareConfig();
            _packetHandler.SendReadAnalogHardwareConfig();
        }

        /// <summary>
        /// Bools are stored as words: the differential flag as "Differential" or "Single Ended",
        /// and the type flag as "Input" or "Output".
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteEnum(Category, "Channel 1 Range", _anlProperties.Analog1Range);
            saveFile.IniWriteValue(Category, "Channel 1 Type", _anlProperties.Analog1Differential ? "Differential" : "Single Ended");
            saveFile.IniWriteEnum(Category, "Channel 2 Range", _anlProperties.Analog2Range);
            saveFile.IniWriteEnum(Category, "Channel 3 Range", _anlProperties.Analog3Range);
            saveFile.IniWriteValue(Category, "Channel 3 Type", _anlProperties.Analog3Differential ? "Differential" : "Single Ended");
            saveFile.IniWriteEnum(Category, "Channel 4 Range", _anlProperties.Analog4Range);
            saveFile.IniWriteEnum(Category, "Channel 5 Range", _anlProperties.Analog5Range);
            saveFile.IniWriteValue(Category, "Channel 5 Direction", _anlProperties.Analog5Type ? "Input" : "Output");
            saveFile.IniWriteEnum(Category, "Channel 6 Range", _anlProperties.Analog6Range);
            saveFile.IniWriteValue(Category, "Channel 6 Direction", _anlProperties.Analog6Type ? "Input" : "Output");
        }
        /// <summary>
        /// Missing keys fall back to Range4to20mA, single ended and input. The text comparison is
        /// exact, so any other word, such as "input" in lower case, reads as single ended or
        /// output. UpdateDifferentials and Refresh run at the end so the grid matches the new
        /// values.
        /// </summary>
        public void LoadFromDisk(IniFile loadFile)
        {
            _anlProperties.Analog1Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 1 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog1Differential = loadFile.IniReadValue(Category, "Channel 1 Type", "Single Ended") == "Differential";
            _anlProperties.Analog2Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 2 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog3Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 3 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog3Differential = loadFile.IniReadValue(Category, "Channel 3 Type", "Single Ended") == "Differential";
            _anlProperties.Analog4Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 4 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog5Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 5 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog5Type = loadFile.IniReadValue(Category, "Channel 5 Direction", "Input") == "Input";
            _anlProperties.Analog6Range = loadFile.IniReadEnum<XL4PacketHandler.AnalogRange>(Category, "Channel 6 Range", XL4PacketHandler.AnalogRange.Range4to20mA);
            _anlProperties.Analog6Type = loadFile.IniReadValue(Category, "Channel 6 Direction", "Input") == "Input";

            UpdateDifferentials();
            pgSettings.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the title label, the instruction text loaded from resources, the grid below
        /// them and the Update RTU button at the bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(sheetAnalogConfig));
            this.pgSettings = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this.btnUpdate = new Workbench.Controls.FeedbackButton();
            this.label1 = new System.Windows.Forms.Label();
            this.lblInstructions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 97);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.ArrowKeys;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 240);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode = VisualHint.SmartPropertyGrid.PropertyGrid.TabKeyNavigationModes.TabKeyWithAutoFocus;
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpdate.Location = new System.Drawing.Point(361, 351);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 24);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.Text = "Update RTU";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 16);
            this.label1.TabIndex = 4;
            this.label1.Text = "Analogue Configuration";
            // 
            // lblInstructions
            // 
            this.lblInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstructions.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstructions.Location = new System.Drawing.Point(4, 34);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(464, 60);
            this.lblInstructions.TabIndex = 5;
            this.lblInstructions.Text = resources.GetString("lblInstructions.Text");
            // 
            // sheetAnalogConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetAnalogConfig";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
