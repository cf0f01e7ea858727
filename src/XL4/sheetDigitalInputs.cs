/*
 * Shows each digital input's real and telemetry state in a read-only property grid. When the sheet
 * is selected, the parent fills _diPoints and BuildGrid groups the points by module. While online,
 * a 300 ms timer asks for both states. Each reply unpacks one bit per input into the points. Only
 * the telemetry reply repaints the grid, so a change in the real state shows at the next telemetry
 * reply. Deselecting the sheet stops polling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VellaZa.Controls;
using Workbench.HandlerBase;
using VisualHint.SmartPropertyGrid;
using Comms.XL4;

namespace Workbench.XL4
{
    public partial class sheetDigitalInputs : CustomSheetBase
    {
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private SingleDIPoint[] _diPoints;
        /// <summary>
        /// This is a WinForms timer, so Tick runs on the UI thread. It starts stopped and runs only
        /// while the sheet is selected and the device is online.
        /// </summary>
        private Timer _tmrRefreshDigitals;

        public sheetDigitalInputs(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = SystemColors.ControlText;

            _tmrRefreshDigitals = new Timer();
            _tmrRefreshDigitals.Interval = 300;
            _tmrRefreshDigitals.Tick += new System.EventHandler(_tmrRefreshDigitals_Tick);
            _tmrRefreshDigitals.Stop();

            _packetHandler.PacketReadRDIReply += new PacketReadRDIReplyDelegate(_packetHandler_PacketReadRDIReply);
            _packetHandler.PacketReadTDIReply += new PacketReadTDIReplyDelegate(_packetHandler_PacketReadTDIReply);
        }

        public override void SheetSelected()
        {
            // The parent may replace the array, so the grid is rebuilt from it on every selection.
            _parent.UpdateDIInformation(ref _diPoints);
            BuildGrid();

            // Polling starts only if the device was online at selection time; Tick checks again on
            // each tick.
            if (_parent.IsOnline)
                _tmrRefreshDigitals.Start();
        }

        public override void SheetDeselected()
        {
            _tmrRefreshDigitals.Stop();
        }

        /// <summary>
        /// Starts a new category each time the module string changes between neighbouring points,
        /// so a module that comes back later gets a second category. categoryId numbers both
        /// categories and rows, keeping every id unique. Example: points in modules A, A, B give
        /// category 1 (A), rows 2 and 3, category 4 (B) and row 5, labelled Digital Input:3 (module
        /// offset:1).
        /// </summary>
        private void BuildGrid()
        {
            int categoryId = 1;
            string module = "";
            PropertyEnumerator enumIo = null;
            int moduleOffset = 1;

            pgSettings.Clear();

            for (int i = 0; i < _diPoints.GetLength(0); i++)
            {
                if (_diPoints[i].IOModule() != module)
                {
                    module = _diPoints[i].IOModule();
                    enumIo = pgSettings.AppendRootCategory(categoryId++, module);
                    moduleOffset = 1;
                }
                pgSettings.AppendProperty(enumIo, categoryId++, string.Format("Digital Input:{0} (module offset:{1})", i + 1, moduleOffset),
                    _diPoints[i], "diState", "");

                moduleOffset++;
            }
        }

        private void _tmrRefreshDigitals_Tick(object sender, EventArgs e)
        {
            if (_parent.IsOnline)
            {
                _packetHandler.SendReadRDIs();
                _packetHandler.SendReadTDIs();
            }
        }

        #region ITabbedView Members

        public int LoadRTUData()
        {
            return 0;
        }

        public void LoadComplete()
        {
        }

        #endregion

        private void _packetHandler_PacketReadRDIReply(byte[] diPoints)
        {
            // Stops at 8 bits per received byte or at the number of known points, whichever comes
            // first. Example: 2 bytes and 10 points give i = 0..9.
            for (int i = 0; i < diPoints.GetLength(0) * 8 && i < _diPoints.GetLength(0); i++)
                _diPoints[i].SetRealState(BitFromByteArray(diPoints, i) ? 1 : 0);
        }

        private void _packetHandler_PacketReadTDIReply(byte[] diPoints)
        {
            for (int i = 0; i < diPoints.GetLength(0) * 8 && i < _diPoints.GetLength(0); i++)
                _diPoints[i].SetTelemetryState(BitFromByteArray(diPoints, i) ? 1 : 0);

            pgSettings.Refresh();
        }
    }

    public class SingleDIPoint
    {
        private string _ioModule = "-";
        private int _realState = 0;
        private int _telemetryState = 0;

        public SingleDIPoint(string ModuleName, int ModuleAddr)
        {
            // The address is part of the grouping key, so two modules with the same name but
            // different addresses get separate categories.
            _ioModule = string.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }

        public string IOModule()
        {
            return _ioModule;
        }

        public void SetRealState(int newState)
        {
            _realState = newState;
        }

        public void SetTelemetryState(int newState)
        {
            _telemetryState = newState;
        }

        public string diState
        {
            get
            {
                // Shows, for example, "1 Real;    0 Telemetry"; each state is 0 or 1 as set by the
                // reply handlers.
                return string.Format("{0} Real;    {1} Telemetry", _realState, _telemetryState);
            }
        }
    }
}
