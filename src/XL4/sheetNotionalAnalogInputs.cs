/*
 * Shows the notional analogue input values in a read-only property grid. On selection, the parent
 * fills _naiPoints and BuildGrid adds one category per run of points from the same module. While
 * online, a 300 ms timer requests the values, and each reply copies them into the points by
 * position and repaints the grid. Deselecting the sheet stops the timer.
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
    public partial class sheetNotionalAnalogInputs : CustomSheetBase
    {
        private guiXL4 _parent;
        private XL4PacketHandler _packetHandler;
        private SingleNAIPoint[] _naiPoints;
        private Timer _tmrRefreshIO;


        public sheetNotionalAnalogInputs(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            InitializeComponent();
            _parent = Parent;
            _packetHandler = pktHandler;

            pgSettings.CommentsVisibility = false;
            pgSettings.DisabledForeColor = SystemColors.ControlText;

            _tmrRefreshIO = new Timer();
            _tmrRefreshIO.Interval = 300;
            _tmrRefreshIO.Tick += new System.EventHandler(_tmrRefreshIO_Tick);
            _tmrRefreshIO.Stop();

            _packetHandler.PacketReadNAIReply += new PacketReadNAIReplyDelegate(_packetHandler_PacketReadNAIReply);
        }

        public override void SheetSelected()
        {
            // The parent may replace the array, so the grid is always rebuilt after this call.
            _parent.UpdateNAIInformation(ref _naiPoints);
            BuildGrid();

            if (_parent.IsOnline)
                _tmrRefreshIO.Start();
        }

        public override void SheetDeselected()
        {
            _tmrRefreshIO.Stop();
        }

        /// <summary>
        /// Groups the same way as the digital sheet: a new category each time the module string
        /// changes. categoryId is shared between categories and rows, so every id is unique.
        /// </summary>
        private void BuildGrid()
        {
            int categoryId = 1;
            string module = "";
            PropertyEnumerator enumIo = null;
            int moduleOffset = 1;

            pgSettings.Clear();

            for (int i = 0; i < _naiPoints.GetLength(0); i++)
            {
                if (_naiPoints[i].IOModule() != module)
                {
                    module = _naiPoints[i].IOModule();
                    enumIo = pgSettings.AppendRootCategory(categoryId++, module);
                    moduleOffset = 1;
                }
                pgSettings.AppendProperty(enumIo, categoryId++, string.Format("Notional Analogue Input:{0} (module offset:{1})", i + 1, moduleOffset),
                    _naiPoints[i], "aiState", "");

                moduleOffset++;
            }
        }

        private void _tmrRefreshIO_Tick(object sender, EventArgs e)
        {
            if (_parent.IsOnline)
                _packetHandler.SendReadNAIs();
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

        /// <summary>
        /// Copies values by position and stops at the shorter of the reply and the known points.
        /// Extra values are dropped, and points with no value keep their old value.
        /// </summary>
        private void _packetHandler_PacketReadNAIReply(ushort[] aiPoints)
        {
            for (int i = 0; i < aiPoints.GetLength(0) && i < _naiPoints.GetLength(0); i++)
                _naiPoints[i].SetState(aiPoints[i]);

            pgSettings.Refresh();
        }
    }
}
