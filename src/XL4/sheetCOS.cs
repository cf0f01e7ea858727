/*
 * Edits an RTU's change-of-state settings in a property grid: a master on/off switch, three retry
 * values and one enable flag per digital input. The per-input flags live on the SingleCOS objects
 * that the parent supplies through UpdateCOSInformation. _cosMask holds the same flags packed one
 * bit per input. SheetDeselected packs the flags into the mask. The mask is unpacked back into the
 * flags after a device reply, a file load or a sheet selection. Writing to the device and saving
 * to file both pack first, so the grid's current edits are what gets sent or saved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VellaZa.Controls;

namespace Workbench.XL4
{
    public class sheetCOS : Workbench.HandlerBase.CustomSheetBase
    {

        private const string Category = "CoS";
        /// <summary>
        /// Input t is bit t%8 of byte t/8, so 32 bytes cover 256 inputs. A device reply replaces
        /// this array with the one it carried, whatever its length.
        /// </summary>
        private byte[] _cosMask = new byte[32];
        // Set by LoadRTUData: only that read is counted, not the reads that follow IPB writes.
        private bool _loadReplyPending = false;
        private System.ComponentModel.IContainer components = null;
        private VisualHint.SmartPropertyGrid.PropertyGrid pgSettings;
        private Button btnUpdate;
        private Button btnSelectAll;
        private Button btnSelectNone;

        private guiXL4 _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;
        private sheetCOSProperties _cosProperties;
        /// <summary>
        /// Filled, and possibly replaced, by the parent through UpdateCOSInformation before each
        /// use.
        /// </summary>
        private SingleCOS[] _cosList;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pgSettings = new VisualHint.SmartPropertyGrid.PropertyGrid();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnSelectNone = new System.Windows.Forms.Button();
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
            this.pgSettings.Location = new System.Drawing.Point(0, 0);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.TabKey;
            this.pgSettings.SelectedNotFocusedBackColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 332);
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
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSelectAll.Location = new System.Drawing.Point(14, 351);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(98, 24);
            this.btnSelectAll.TabIndex = 1;
            this.btnSelectAll.Text = "Select All";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnSelectNone
            // 
            this.btnSelectNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelectNone.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSelectNone.Location = new System.Drawing.Point(118, 351);
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.Size = new System.Drawing.Size(98, 24);
            this.btnSelectNone.TabIndex = 2;
            this.btnSelectNone.Text = "Select None";
            this.btnSelectNone.UseVisualStyleBackColor = true;
            this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
            // 
            // sheetCOS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSelectNone);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetCOS";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)(this.pgSettings)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Constructor

        public sheetCOS(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _cosProperties = new sheetCOSProperties();

            _parent = Parent;
            _packetHandler = pktHandler;
            InitialisePacketHandlers();

            pgSettings.SelectedObject = _cosProperties;
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);

            // Fills _cosList. The grid's per-input rows are not built until UpdateGrid runs.
            _parent.UpdateCOSInformation(ref _cosList);
        }

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadCOSMaskReply += new Comms.XL4.PacketReadCOSMaskReplyDelegate(_packetHandler_PacketReadCOSMaskReply);
        }

        /// <summary>
        /// Only a change to the property with id 1 rebuilds the grid; any other edit leaves the
        /// layout as it is.
        /// </summary>
        void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            if (e.PropertyEnum.Property.Id == 1)
            {
                UpdateGrid();
            }
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Re-fetches the input list and reapplies the stored mask, so the flags match the last
        /// read, load or deselect. Update RTU is enabled only while online.
        /// </summary>
        public override void SheetSelected()
        {
            _parent.UpdateCOSInformation(ref _cosList);
            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                _cosList[t].COSEnabled = BitFromByteArray(_cosMask, t);
            }
            UpdateGrid();
            btnUpdate.Enabled = _parent.IsOnline;
        }

        /// <summary>
        /// Clearing first means a disabled input leaves its bit at 0. For example, input 10 sets
        /// bit 2 of byte 1, which is 0x04.
        /// </summary>
        public override void SheetDeselected()
        {
            Array.Clear(_cosMask, 0, _cosMask.GetLength(0));
            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                if (_cosList[t].COSEnabled)
                    _cosMask[t / 8] |= (byte)(1 << (t % 8));
            }
        }

        #endregion

        #region GUI Functions

        /// <summary>
        /// With the master switch off, only the sheetCOSProperties rows show and both select
        /// buttons are disabled. Otherwise a new root category starts whenever COSCategory differs
        /// from the previous entry's, so entries must arrive grouped. For categories A, A, B the
        /// rows are "Digital Input 1" and "Digital Input 2" under A, then "Digital Input 1" under
        /// B, with overall ids 1, 2 and 3. Grid ids start at 100.
        /// </summary>
        private void UpdateGrid()
        {
            pgSettings.SelectedObject = _cosProperties;

            btnSelectAll.Enabled = _cosProperties.COSEnabled;
            btnSelectNone.Enabled = _cosProperties.COSEnabled;

            if (!_cosProperties.COSEnabled)  return;

            int i = 100;
            string category = "None";
            VisualHint.SmartPropertyGrid.PropertyEnumerator catEnum = null;
            int counter = 1;

            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                if (_cosList[t].COSCategory() != category)
                {
                    category = _cosList[t].COSCategory();
                    catEnum = pgSettings.AppendRootCategory(i++, category);
                    counter = 1;
                }

                pgSettings.AppendProperty(catEnum, i++, String.Format("Digital Input {0}", counter), _cosList[t],
                    "COSEnabled", String.Format("Overall Digital Input Point Id = {0}", t + 1));

                counter++;
            }
        }

        #endregion

        #region Load / Save

        /// <summary>
        /// Returns 1 at once. The reply arrives later through
        /// _packetHandler_PacketReadCOSMaskReply.
        /// </summary>
        public int LoadRTUData()
        {
            _loadReplyPending = true;
            _packetHandler.SendReadCOSMask();
            return 1;
        }

        public int SaveRTUData()
        {
            WriteCOSMask();
            return 1;
        }

        #endregion

        #region Packet Handlers

        /// <summary>
        /// Copies the retry settings and master switch into the properties and unpacks the new mask
        /// into the input flags. The grid is not rebuilt here. The parent is told only once for
        /// each LoadRTUData call.
        /// </summary>
        void _packetHandler_PacketReadCOSMaskReply(byte[] cosMask, byte shortDelay, byte shortRetries, byte longDelay, bool cosEnabled)
        {
            _cosMask = cosMask;

            _cosProperties.ShortRetry = shortDelay;
            _cosProperties.NumRetries = shortRetries;
            _cosProperties.LongRetry = longDelay;
            _cosProperties.COSEnabled = cosEnabled;

            _parent.UpdateCOSInformation(ref _cosList);

            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                _cosList[t].COSEnabled = BitFromByteArray(_cosMask, t);
            }

            if (_loadReplyPending)
            {
                _loadReplyPending = false;
                _parent.PacketReceived();
            }
        }

        #endregion

        #region Special Functions

        /// <summary>
        /// Packs the flags before sending, so the mask always reflects the grid. The retry values
        /// are narrowed to bytes for the packet.
        /// </summary>
        private void WriteCOSMask()
        {
            SheetDeselected();  // Builds the mask from COSEnabled
            _packetHandler.SendWriteCOSMask(_cosMask, (byte)_cosProperties.ShortRetry, (byte)_cosProperties.NumRetries, (byte)_cosProperties.LongRetry, _cosProperties.COSEnabled);
        }

        #region Button Events

        /// <summary>
        /// Only the flags change here; the mask is packed later, when the sheet is deselected,
        /// written or saved.
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                _cosList[t].COSEnabled = true;
            }
            pgSettings.Refresh();
        }

        private void btnSelectNone_Click(object sender, EventArgs e)
        {
            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                _cosList[t].COSEnabled = false;
            }
            pgSettings.Refresh();
        }

        /// <summary>
        /// Sends the current edits straight to the device.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            WriteCOSMask();
        }

        #endregion

        #endregion

        #region Programmer File I/O

        /// <summary>
        /// Writes the mask as 64 hex characters, two per byte. Any byte past the mask's length is
        /// written as "FF"; for example, a byte of 5 becomes "05".
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
            SheetDeselected();  // Builds the mask from COSEnabled

            saveFile.IniWriteValue(Category, "Status", _cosProperties.COSEnabled ? "On" : "Off");

            saveFile.IniWriteValue(Category, "Long Retry Time", _cosProperties.LongRetry.ToString());
            saveFile.IniWriteValue(Category, "Short Retry Time", _cosProperties.ShortRetry.ToString());
            saveFile.IniWriteValue(Category, "Retries", _cosProperties.NumRetries.ToString());

            string mask = "";
            int bNo;
            for (bNo = 0; bNo < 32; bNo++)
            {
                if (bNo < _cosMask.GetLength(0))
                {
                    mask += _cosMask[bNo].ToString("X2");
                }
                else
                {
                    mask += "FF";
                }
            }

            saveFile.IniWriteValue(Category, "Mask", mask);
        }

        /// <summary>
        /// Missing keys default to Off, 15, 7 and 5 retries. For the mask, each two-character pair
        /// becomes one byte, and any pair past the end of the string gives 0xFF. So the default
        /// "FF" enables every input, and "ABC" gives 0xAB followed by 31 bytes of 0xFF. A non-hex
        /// pair makes byte.Parse throw FormatException.
        /// </summary>
        public void LoadFromDisk(IniFile loadFile)
        {
            _cosProperties.COSEnabled = loadFile.IniReadBool(Category, "Status", false);
            _cosProperties.LongRetry = loadFile.IniReadInt(Category, "Long Retry Time", 15);
            _cosProperties.ShortRetry = loadFile.IniReadInt(Category, "Short Retry Time", 7);
            _cosProperties.NumRetries = loadFile.IniReadInt(Category, "Retries", 5);

            _cosMask = new byte[32];
            string mask = loadFile.IniReadValue(Category, "Mask", "FF");
            for (int bNo = 0; bNo < 32; bNo++)
            {
                string s = "FF";
                if ((bNo * 2) + 2 <= mask.Length)
                {
                    s = mask.Substring(bNo * 2, 2);
                }
                _cosMask[bNo] = byte.Parse(s, System.Globalization.NumberStyles.HexNumber);
            }

            _parent.UpdateCOSInformation(ref _cosList);

            for (int t = 0; t < _cosList.GetLength(0); t++)
            {
                _cosList[t].COSEnabled = BitFromByteArray(_cosMask, t);
            }

            UpdateGrid();
        }

        #endregion
    }
}
