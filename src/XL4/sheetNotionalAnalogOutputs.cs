/*
 * Shows the notional analogue outputs in an editable property grid and writes them back to the
 * device. On selection, the parent fills _naoPoints and BuildGrid adds the rows, recording each
 * row's grid id on its point. A 300 ms timer polls the current values while online, and replies
 * overwrite the points. Any edit in the grid sends every output at once in a fixed 128-value
 * array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VellaZa.Controls;
using Workbench.HandlerBase;
using VisualHint.SmartPropertyGrid;
using Comms.XL4;

namespace Workbench.XL4
{
    public partial class sheetNotionalAnalogOutputs : CustomSheetBase
    {
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private SingleNAOPoint[] _naoPoints;
        private Timer _tmrRefreshIO;
        private object _critSec = new object();

        public sheetNotionalAnalogOutputs(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = SystemColors.ControlText;
            // Every edit in the grid triggers a full write of all outputs, not only the one that
            // changed.
            pgSettings.PropertyChanged += new VisualHint.SmartPropertyGrid.PropertyGrid.PropertyChangedEventHandler(pgSettings_PropertyChanged);

            _tmrRefreshIO = new Timer();
            _tmrRefreshIO.Interval = 300;
            _tmrRefreshIO.Tick += new System.EventHandler(_tmrRefreshIO_Tick);
            _tmrRefreshIO.Stop();

            _packetHandler.PacketReadNAOReply += new PacketReadNAOReplyDelegate(_packetHandler_PacketReadNAOReply);
        }

        public override void SheetSelected()
        {
            _parent.UpdateNAOInformation(ref _naoPoints);
            BuildGrid();

            if (_parent.IsOnline)
                _tmrRefreshIO.Start();
        }

        public override void SheetDeselected()
        {
            _tmrRefreshIO.Stop();
        }

        private void BuildGrid()
        {
            int categoryId = 1;
            string module = "";
            PropertyEnumerator enumIo = null;
            int moduleOffset = 1;

            pgSettings.Clear();

            for (int i = 0; i < _naoPoints.GetLength(0); i++)
            {
                if (_naoPoints[i].IOModule() != module)
                {
                    module = _naoPoints[i].IOModule();
                    enumIo = pgSettings.AppendRootCategory(categoryId++, module);
                    moduleOffset = 1;
                }
                // categoryId is not increased here, unlike the input sheets, so the same id can be
                // stored on the point below before moving on.
                pgSettings.AppendProperty(enumIo, categoryId, string.Format("Notional Analogue Output:{0} (module offset:{1})", i + 1, moduleOffset),
                    _naoPoints[i], "aoState", "");

                // Records which grid row belongs to this point, so AOIndexFromId can map a grid id
                // back to an array index.
                _naoPoints[i].Id = categoryId;
                categoryId++;

                moduleOffset++;
            }
        }

        private void _tmrRefreshIO_Tick(object sender, EventArgs e)
        {
            if (_parent.IsOnline)
                _packetHandler.SendReadNAOs();
        }

        /// <summary>
        /// Does a linear search; it returns -1 for a category id or any id not set by BuildGrid.
        /// </summary>
        private int AOIndexFromId(int Id)
        {
            for (int i = 0; i < _naoPoints.GetLength(0); i++)
            {
                if (_naoPoints[i].Id == Id)
                {
                    return i;
                }
            }

            return -1;
        }

        private void pgSettings_PropertyChanged(object sender, VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            SendAnalogOutputs();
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

        private void _packetHandler_PacketReadNAOReply(ushort[] aoPoints)
        {
            for (int i = 0; i < aoPoints.GetLength(0) && i < _naoPoints.GetLength(0); i++)
            {
                // A polling reply overwrites the points, so a value typed in the grid is replaced
                // by whatever the device reports next.
                _naoPoints[i].aoState = aoPoints[i];
            }

            pgSettings.Refresh();
        }

        /// <summary>
        /// Always sends 128 values: unused entries are zero and points beyond index 127 are not
        /// sent. Example: with 40 points, entries 0..39 hold their values and 40..127 are 0.
        /// </summary>
        private void SendAnalogOutputs()
        {
            ushort[] aoPoints = new ushort[128];

            Array.Clear(aoPoints, 0, 128);

            for (int i = 0; i < aoPoints.GetLength(0) && i < _naoPoints.GetLength(0); i++)
            {
                // The cast to ushort keeps only the low 16 bits of each value.
                aoPoints[i] = (ushort) _naoPoints[i].aoState;
            }

            _packetHandler.SendWriteNAOs(aoPoints);

        }
    }
}
