/*
 * Shows the digital output points in a property grid, with one category per IO module and a Toggle
 * button on each point. SheetSelected first gets the points from the parent, then builds the grid,
 * and starts a 300 ms poll if the parent is online. Each poll tick requests RDO and TDO readbacks,
 * and the replies update each point's real and telemetry states. A toggle flips one point's
 * telemetry state and writes every telemetry state back as a bitmap. _critSec keeps toggles and
 * TDO replies from interleaving their updates of telemetry states.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using System.Threading;
using Workbench.Q04plus.GUI;
using Workbench.Q04plus.Comms;
using Comms.XL4;

namespace Workbench.XL4
{
    public partial class sheetDigitalOutputs : HandlerBase.CustomSheetBase
    {
        private object _critSec = new object();
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        /// <summary>
        /// This array is filled by the parent in SheetSelected, and each element's Id links it to
        /// its grid property.
        /// </summary>
        private SingleDOPoint[] _doPoints;
        private System.Windows.Forms.Timer _tmrRefreshDigitals;
     
        public sheetDigitalOutputs(guiXL4 Parent, XL4PacketHandler pktHandler)
            : base()
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = System.Drawing.SystemColors.ControlText;
            pgSettings.NavigationKeyMode = VisualHint.SmartPropertyGrid.PropertyGrid.NavigationKeyModes.None;
            pgSettings.InPlaceCtrlVisible += new VisualHint.SmartPropertyGrid.PropertyGrid.InPlaceCtrlVisibleEventHandler(pgSettings_InPlaceCtrlVisible);
            pgSettings.PropertyButtonClicked += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyButtonClickedEventHandler(pgSettings_PropertyButtonClicked);

            // The WinForms timer ticks on the UI thread; Stop leaves it idle until the sheet is
            // selected while online.
            _tmrRefreshDigitals = new System.Windows.Forms.Timer();
            _tmrRefreshDigitals.Interval = 300;
            _tmrRefreshDigitals.Tick += new EventHandler(_tmrRefreshDigitals_Tick);
            _tmrRefreshDigitals.Stop();

            _packetHandler.PacketReadRDOReply += new PacketReadRDOReplyDelegate(_packetHandler_PacketReadRDOReply);
            _packetHandler.PacketReadTDOReply += new PacketReadTDOReplyDelegate(_packetHandler_PacketReadTDOReply);
        }      

        /// <summary>
        /// The lock keeps a TDO reply from overwriting the flipped state between the flip and the
        /// send. Clicks on properties that are not points give -1 and do nothing.
        /// </summary>
        void pgSettings_PropertyButtonClicked(object sender, VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
        {
            int index = DOIndexFromId(e.PropertyEnum.Property.Id);
            if (index != -1)
            {
                lock (_critSec)
                {
                    _doPoints[index].SetTelemetryState(_doPoints[index].TelemetryState == 0 ? 1 : 0);
                    SendDigitalOutputs();
                }
                e.PropertyChanged = true;
            }
        }

        void pgSettings_InPlaceCtrlVisible(object sender, VisualHint.SmartPropertyGrid.InPlaceCtrlVisibleEventArgs e)
        {
            // The Toggle caption is applied only while the grid has no selected objects.
            if (((object[])pgSettings.SelectedObjects).Length > 0)
            {
                return;
            }

            if (e.InPlaceCtrl is VisualHint.SmartPropertyGrid.PropInPlaceButton)
            {
                ((e.InPlaceCtrl) as VisualHint.SmartPropertyGrid.PropInPlaceButton).ButtonText = "Toggle";
            }
        }

        public override void SheetSelected()
        {
            _parent.UpdateDOInformation(ref _doPoints);
            BuildGrid();

            if (_parent.IsOnline)
            {
                _tmrRefreshDigitals.Start();
            }
        }
        
        public override void SheetDeselected()
        {
            _tmrRefreshDigitals.Stop();
        }

        /// <summary>
        /// Categories use IDs from the same counter as points. For example, module A with two
        /// points and module B with one point gives A=1, points 2 and 3, B=4, point 5. A new
        /// category is started whenever the module name changes from the previous point, so points
        /// must be grouped by module to get one category per module.
        /// </summary>
        private void BuildGrid()
        {
            int iPropID = 1;
            string currentModule = ""; 
            VisualHint.SmartPropertyGrid.PropertyEnumerator rootCat = null;
            int modOffset = 1;
            
            pgSettings.Clear();

            for (int i = 0; i < _doPoints.GetLength(0); i++)
            {
                if (_doPoints[i].IOModule() != currentModule)
                {
                    currentModule = _doPoints[i].IOModule();
                    rootCat = pgSettings.AppendRootCategory(iPropID++, currentModule);
                    modOffset = 1;                
                }
                // The label shows the point's overall 1-based number and its 1-based position
                // within its module.
                VisualHint.SmartPropertyGrid.PropertyEnumerator appProp = pgSettings.AppendProperty(
                    rootCat,
                    iPropID, 
                    string.Format("Digital Output:{0} (module offset:{1})", i + 1, modOffset), 
                    _doPoints[i],
                    "doState", 
                    "");

                appProp.Property.Feel = pgSettings.GetRegisteredFeel("button"); 
                _doPoints[i].Id = iPropID;
                iPropID++;
                modOffset++;
            }
        }

        void _tmrRefreshDigitals_Tick(object sender, EventArgs e)
        {
            if (_parent.IsOnline)
            {
                _packetHandler.SendReadRDOs();
                _packetHandler.SendReadTDOs();
            }
        }

        /// <summary>
        /// Performs a linear search and returns -1 for category IDs or unknown IDs.
        /// </summary>
        private int DOIndexFromId(int Id)
        {
            for (int i = 0; i < _doPoints.GetLength(0); i++)
            {
                if (_doPoints[i].Id == Id)
                {
                    return i;
                }
            }
            
            return -1;
        }

        public int LoadRTUData()
        {
			return 0;
        }

        public void LoadComplete()
        {
        }

        void _packetHandler_PacketReadRDOReply(byte[] doPoints)
        {
            // The loop bound takes the smaller of the reply's bit count and the point count, so
            // extra bits or extra points are ignored.
            for (int i = 0; i < (doPoints.GetLength(0) * 8) && i < _doPoints.GetLength(0); i++)
            {
                _doPoints[i].SetRealState((BitFromByteArray(doPoints, i) ? 1 : 0));
            }
        }

        void _packetHandler_PacketReadTDOReply(byte[] doPoints)
        {
            lock (_critSec)
            {
                for (int i = 0; i < (doPoints.GetLength(0) * 8) && i < _doPoints.GetLength(0); i++)
                {
                    _doPoints[i].SetTelemetryState((BitFromByteArray(doPoints, i) ? 1 : 0));
                }
            }
            // After the refresh, the selected property's value is set from the point's doState, so
            // the open editor shows the new state.
            pgSettings.Refresh();
            PropertyEnumerator pe = pgSettings.SelectedPropertyEnumerator;
            if (pe.Property != null)
            {
                int index = DOIndexFromId(pe.Property.Id);
                if (index != -1)
                {
                    pe.Property.Value.SetValue(_doPoints[index].doState);
                }
            }
        }

        /// <summary>
        /// Every telemetry state is packed least-significant bit first into 32 bytes, which covers
        /// up to 256 points. For example, point 10 sets bit 2 (mask 0x04) of byte 1. Points beyond
        /// 256 are not sent, and bits for missing points stay 0.
        /// </summary>
        private void SendDigitalOutputs()
        {
            byte[] bytes = new byte[32];
            System.Array.Clear(bytes, 0, 32);

            for (int i = 0; i < (bytes.GetLength(0) * 8) && i < _doPoints.GetLength(0); i++)
            {
                if (_doPoints[i].TelemetryState != 0)
                {
                    bytes[i / 8] = (byte)(bytes[i / 8] | (0x01 << (i % 8)));
                }
            }
            _packetHandler.SendWriteTDOs(bytes);
        }
    }
}
