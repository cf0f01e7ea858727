/*
 * Edits the list of module addresses the controller holds and moves that list to and from the
 * device. LoadRTUData requests the stored configuration, and the read reply refills the list from
 * the first count entries. SaveRTUData packs the list into a fixed eight-byte array with a count.
 * Each reply calls _parent.PacketReceived, and both methods return 1 reply to wait for. Add and
 * Remove change only the local list until the next save.
 */
using System;
using System.Windows.Forms;

using Comms.SAC;

namespace Workbench.SAC
{
    /// <summary>
    /// I/O expansion sheet: the list of IPB module addresses (up to eight) the access controller
    /// polls. The device holds a count and eight address bytes.
    /// </summary>
    public class sheetIOModules : Workbench.HandlerBase.CustomSheetBase
    {
        /// <summary>
        /// Add refuses items beyond this, and SaveRTUData always sends exactly this many address
        /// bytes.
        /// </summary>
        private const int MAX_MODULES = 8;

        private guiSAC _parent;
        private SACPacketHandler _packetHandler;

        #region Form Controls ...
        private System.ComponentModel.IContainer components;
        private Label lblTitle;
        private ListBox lstModules;
        private NumericUpDown nudAddress;
        private Button btnAdd;
        private Button btnRemove;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lstModules = new System.Windows.Forms.ListBox();
            this.nudAddress = new System.Windows.Forms.NumericUpDown();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "I/O Expansion Modules";
            // 
            // lstModules
            // 
            this.lstModules.Location = new System.Drawing.Point(7, 36);
            this.lstModules.Name = "lstModules";
            this.lstModules.Size = new System.Drawing.Size(200, 121);
            this.lstModules.TabIndex = 0;
            // 
            // nudAddress
            // 
            this.nudAddress.Location = new System.Drawing.Point(220, 36);
            this.nudAddress.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.nudAddress.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudAddress.Name = "nudAddress";
            this.nudAddress.Size = new System.Drawing.Size(72, 20);
            this.nudAddress.TabIndex = 1;
            this.nudAddress.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(300, 34);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(72, 24);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(300, 64);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(72, 24);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // sheetIOModules
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lstModules);
            this.Controls.Add(this.nudAddress);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnRemove);
            this.Name = "sheetIOModules";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.nudAddress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Constructor

        public sheetIOModules(guiSAC Parent, SACPacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;

            _packetHandler.PacketReadIPBConfigReply += new PacketReadIPBConfigReplyDelegate(_packetHandler_PacketReadIPBConfigReply);
            _packetHandler.PacketWriteIPBConfigReply += new PacketWriteIPBConfigReplyDelegate(_packetHandler_PacketWriteIPBConfigReply);
        }

        #endregion

        /// <summary>
        /// The addresses in the list, in order.
        /// </summary>
        public byte[] Addresses
        {
            get
            {
                // Every item added here is an AddrItem, so the cast holds; items 3 and 17 give {3,
                // 17}.
                byte[] addrList = new byte[lstModules.Items.Count];
                for (int i = 0; i < addrList.Length; i++)
                    addrList[i] = ((AddrItem)lstModules.Items[i]).Address;
                return addrList;
            }
        }

        #region RTU Access

        public int LoadRTUData()
        {
            _packetHandler.SendReadIPBConfig();
            return 1;
        }

        /// <summary>
        /// Sends the count and all eight address slots; unused slots are 0.
        /// </summary>
        public int SaveRTUData()
        {
            // Unused slots stay 0: items 3 and 17 are sent as {3, 17, 0, 0, 0, 0, 0, 0} with count
            // 2.
            byte[] addrList = new byte[MAX_MODULES];
            Array.Copy(Addresses, addrList, lstModules.Items.Count);

            _packetHandler.SendWriteIPBConfig((byte)lstModules.Items.Count, addrList);
            return 1;
        }

        private void _packetHandler_PacketReadIPBConfigReply(byte count, byte[] addrList)
        {
            lstModules.Items.Clear();
            // Both bounds keep the loop inside the reply array: count 3 with a two-byte array adds
            // only two items.
            for (int i = 0; i < count && i < addrList.Length; i++)
                lstModules.Items.Add(new AddrItem(addrList[i]));

            _parent.PacketReceived();
        }

        private void _packetHandler_PacketWriteIPBConfigReply()
        {
            _parent.PacketReceived();
        }

        #endregion

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // nudAddress limits values to 1..255, so the byte cast keeps the value; duplicate
            // addresses are not checked.
            if (lstModules.Items.Count < MAX_MODULES)
                lstModules.Items.Add(new AddrItem((byte)nudAddress.Value));
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so Remove then does nothing.
            if (lstModules.SelectedIndex >= 0)
                lstModules.Items.RemoveAt(lstModules.SelectedIndex);
        }
    }
}
