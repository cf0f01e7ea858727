/*
 * Shows an RTU's notional digital outputs as grid rows, each with a Toggle button, and keeps them
 * in step with the device. On selection the parent supplies the point list and the grid is
 * rebuilt. While online, a 300 ms timer requests the current states, and each reply writes them
 * into the points and refreshes the grid. Pressing a row's button flips that point and sends all
 * states as one packed bitmap. Rows are matched to points by the grid property id stored in each
 * point's Id.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Workbench.XL4
{
    public class sheetNotionalDigitalOutputs : Workbench.HandlerBase.CustomSheetBase
    {
        private System.ComponentModel.IContainer components = null;
        private WorkshopPropertyGrid.WorkshopPropertyGrid pgSettings;
        private Label lblTitle;

        private guiXL4 _parent;
        private Comms.XL4.XL4PacketHandler _packetHandler;
        private SingleNDOPoint[] _ndoPoints;
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread.
        /// </summary>
        private Timer _tmrRefreshDigitals;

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
            this.pgSettings =
                new WorkshopPropertyGrid.WorkshopPropertyGrid();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)
                (this.pgSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor =
                (
                    (AnchorStyles)
                    (
                        (
                            (AnchorStyles.Top | AnchorStyles.Bottom)
                        |
                            AnchorStyles.Left)
                        | AnchorStyles.Right)
                );
            this.pgSettings.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pgSettings.CommentsHeight = 65;
            this.pgSettings.CommentsVisibility = true;
            this.pgSettings.DisabledForeColor =
                System.Drawing.SystemColors.ControlDark;
            this.pgSettings.DisableModeGrayedOut = false;
            this.pgSettings.GridColor = System.Drawing.SystemColors.Control;
            this.pgSettings.Location = new System.Drawing.Point(0, 32);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.NavigationKeyMode =
                VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.
                    TabKey;
            this.pgSettings.SelectedNotFocusedBackColor =
                System.Drawing.SystemColors.Control;
            this.pgSettings.Size = new System.Drawing.Size(471, 363);
            this.pgSettings.TabIndex = 0;
            this.pgSettings.TabKeyNavigationMode =
                VisualHint.SmartPropertyGrid.PropertyGrid.
                    TabKeyNavigationModes.TabKeyWithAutoFocus;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font =
                new System.Drawing.Font("Arial", 9.75F,
                    System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.
                        Point, ((System.Byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(4, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(184, 16);
            this.lblTitle.TabIndex = 38;
            this.lblTitle.Text = "Notional Digital Outputs";
            // 
            // sheetNotionalDigitalOutputs
            // 
            this.AutoScaleDimensions =
                new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pgSettings);
            this.Name = "sheetNotionalDigitalOutputs";
            this.Size = new System.Drawing.Size(471, 395);
            ((System.ComponentModel.ISupportInitialize)
                (this.pgSettings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Held while a point is flipped and the bitmap is built from all points.
        /// </summary>
        object _critSec = new object();

        public sheetNotionalDigitalOutputs(guiXL4 Parent,
            Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;

            // Overrides the designer settings for comments, disabled colour and key navigation.
            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = SystemColors.ControlText;
            pgSettings.NavigationKeyMode =
                VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.
                    ArrowKeys;

            pgSettings.InPlaceCtrlVisible +=
                new VisualHint.SmartPropertyGrid.PropertyGrid.InPlaceCtrlVisibleEventHandler(
                pgSettings_InPlaceCtrlVisible);
            pgSettings.PropertyButtonClicked +=
                new VisualHint.SmartPropertyGrid.PropertyGrid.
                    PropertyButtonClickedEventHandler(
                pgSettings_PropertyButtonClicked);

            // Created stopped; SheetSelected starts it only when online.
            _tmrRefreshDigitals = new Timer();
            _tmrRefreshDigitals.Interval = 300;
            _tmrRefreshDigitals.Tick += new EventHandler(_tmrRefreshDigitals_Tick);
            _tmrRefreshDigitals.Stop();

            // Subscribed once, for the lifetime of the sheet.
            _packetHandler.PacketReadNDOReply +=
                new Comms.XL4.PacketReadNDOReplyDelegate(
                _packetHandler_PacketReadNDOReply);
        }

        /// <summary>
        /// Category rows have no matching point and give -1, so they are ignored. Any nonzero state
        /// flips to 0, and 0 flips to 1.
        /// </summary>
        private void pgSettings_PropertyButtonClicked(object sender,
            VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
        {
            int index = DOIndexFromId(e.PropertyEnum.Property.Id);
            if (index != -1)
            {
                lock (_critSec)
                {
                    _ndoPoints[index].doState =
                        (_ndoPoints[index].doState == 0) ? 1 : 0;
                    SendDigitalOutputs();
                }
                e.PropertyChanged = true;
            }
        }

        /// <summary>
        /// The button is labelled only when the grid holds appended rows and no selected objects.
        /// </summary>
        private void pgSettings_InPlaceCtrlVisible(object sender,
            VisualHint.SmartPropertyGrid.InPlaceCtrlVisibleEventArgs e)
        {
            if (pgSettings.SelectedObjects.Length > 0)
                return;

            if (e.InPlaceCtrl is VisualHint.SmartPropertyGrid.PropInPlaceButton)
                (e.InPlaceCtrl as VisualHint.SmartPropertyGrid.PropInPlaceButton).
                    ButtonText = "Toggle";
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// The grid is rebuilt on every selection, so changes to the parent's point list show up.
        /// </summary>
        public override void SheetSelected()
        {
            _parent.UpdateNDOInformation(ref _ndoPoints);
            BuildGrid();
            if (_parent.IsOnline) _tmrRefreshDigitals.Start();
        }

        public override void SheetDeselected()
        {
            _tmrRefreshDigitals.Stop();
        }

        #endregion

        #region GUI Functions

        /// <summary>
        /// Categories and rows share one id counter, starting at 1. For modules M1 with two points
        /// and M2 with one, M1 gets id 1, its points 2 and 3, M2 gets 4 and its point 5. The row
        /// labels read offsets 1, 2 and then 1 again. Each point's Id records its row for
        /// DOIndexFromId.
        /// </summary>
        private void BuildGrid()
        {
            int i = 1;
            string category = "";
            VisualHint.SmartPropertyGrid.PropertyEnumerator catEnum = null;
            int counter = 1;

            pgSettings.Clear();

            for (int t = 0; t < _ndoPoints.GetLength(0); t++)
            {
                if (_ndoPoints[t].IOModule() != category)
                {
                    category = _ndoPoints[t].IOModule();
                    catEnum = pgSettings.AppendRootCategory(i++, category);
                    counter = 1;
                }

                VisualHint.SmartPropertyGrid.PropertyEnumerator pe =
                    pgSettings.AppendProperty(catEnum, i,
                        String.Format(
                            "Notional Digital Output:{0} (module offset:{1})",
                            t + 1, counter),
                        _ndoPoints[t],
                        "doState", "");
                pe.Property.Feel = pgSettings.GetRegisteredFeel("button");
                _ndoPoints[t].Id = i;
                i++;
                counter++;
            }
        }

        void _tmrRefreshDigitals_Tick(object sender, EventArgs e)
        {
            // The timer keeps running after going offline but sends nothing.
            if (!_parent.IsOnline) return;
            _packetHandler.SendReadNDOs();
        }

        /// <summary>
        /// A linear search that returns -1 when no point carries the id.
        /// </summary>
        private int DOIndexFromId(int Id)
        {
            for (int t = 0; t < _ndoPoints.GetLength(0); t++)
            {
                if (_ndoPoints[t].Id == Id)
                {
                    return t;
                }
            }
            return -1;
        }

        #endregion

        #region Load / Save

        /// <summary>
        /// Returns 0 and requests nothing from the device.
        /// </summary>
        public int LoadRTUData()
        {
            return 0;
        }

        public void LoadComplete()
        {
        }
        #endregion

        #region Packet Handlers

        /// <summary>
        /// Stops at whichever runs out first, reply bits or points. A 4-byte reply with 40 points
        /// updates the first 32, and the rest keep their old state.
        /// </summary>
        private void _packetHandler_PacketReadNDOReply(byte[] doPoints)
        {
            int t;

            for (t = 0; t < doPoints.GetLength(0) * 8 && t < _ndoPoints.GetLength(0); t++)
            {
                _ndoPoints[t].doState = BitFromByteArray(doPoints, t) ? 1 : 0;
            }

            pgSettings.Refresh();

            // Pushes the new state into the selected row's value so its editor shows it. Property
            // is null when nothing is selected.
            VisualHint.SmartPropertyGrid.PropertyEnumerator pe1 = pgSettings.SelectedPropertyEnumerator;
            if (pe1.Property != null)
            {
                int index = DOIndexFromId(pe1.Property.Id);
                if (index != -1)
                {
                    pe1.Property.Value.SetValue(_ndoPoints[index].doState);
                }
            }
        }

        /// <summary>
        /// Point t maps to bit t%8 of byte t/8; for example, point 10 sets 0x04 in byte 1. Points
        /// past 256 are not sent.
        /// </summary>
        private void SendDigitalOutputs()
        {
            byte[] doPoints = new byte[32];
            Array.Clear(doPoints, 0, doPoints.GetLength(0));
            for (int t = 0; t < doPoints.GetLength(0) * 8 && t < _ndoPoints.GetLength(0); t++)
            {
                if (_ndoPoints[t].doState != 0)
                {
                    doPoints[t / 8] |= (byte)(1 << (t % 8));
                }
            }
            _packetHandler.SendWriteNDOs(doPoints);
        }
        #endregion
    }
}
