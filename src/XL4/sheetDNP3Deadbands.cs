/*
 * Edits one 16-bit deadband per analogue input, grouped by I/O module in a property grid. The
 * parent supplies the SingleDNP3Deadband array by reference, and SheetSelected and SaveToDisk ask
 * for it again before use. Reads go out through the packet handler and the reply copies values
 * into the array. Set All, Clear All and INI loading change only the local array. Nothing reaches
 * the device until Update RTU or SaveRTUData sends the whole table.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using Workbench.Base;
using Workbench.HandlerBase;
using Workbench.Controls;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    public partial class sheetDNP3Deadbands : CustomSheetBase
    {
        guiXL4 _parent;
        private const string Category = "DNP3";
        private Comms.XL4.XL4PacketHandler _packetHandler;
        SingleDNP3Deadband[] _deadbands;

        /// <summary>
        /// Constructor that takes parent as a parameter
        /// </summary>
        /// <param name="Parent">Parent for this sheet</param>
        /// <param name="pktHandler">Packet handler for this sheet</param>
        public sheetDNP3Deadbands(guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
        {
            InitializeComponent();

            _parent = Parent;
            _packetHandler = pktHandler;
            pgSettings.CommentsVisibility = false;
            btnUpdate.Enabled = false;
            // Overrides the "16" set in the designer, so the Set All box starts at 64.
            edtSetAll.Text = "64";

            _packetHandler.PacketReadDNP3DeadbandReply += new Comms.XL4.PacketReadDNP3DeadbandReplyDelegate(_packetHandler_PacketReadDNP3DeadbandReply);

            // The parent fills the array through ref and may replace it, so BuildGrid and the
            // loops below assume this call has run first.
            _parent.UpdateDNP3DeadbandInformation(ref _deadbands);
        }

        public override void SheetSelected()
        {
            _parent.UpdateDNP3DeadbandInformation(ref _deadbands);
            // The read reply arrives later and fills the grid that BuildGrid builds here.
            _packetHandler.SendReadDNP3Deadband();
            BuildGrid();

            btnUpdate.Enabled = _parent.IsOnline;
        }

        /// <summary>
        /// Starts a new root category only when the module label differs from the previous entry,
        /// so only consecutive entries are grouped. One counter numbers both categories and
        /// properties. Modules A, A, B give category A as 1, properties 2 and 3 with offsets 1 and
        /// 2, then category B as 4 and property 5 with offset 1.
        /// </summary>
        void BuildGrid()
        {
            int index = 1;
            string ioModule = "";
            PropertyEnumerator ioModuleCategory = null;
            int moduleOffset = 1;

            pgSettings.Clear();
            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                if (_deadbands[i].IOModule() != ioModule)
                {
                    ioModule = _deadbands[i].IOModule();
                    ioModuleCategory = pgSettings.AppendRootCategory(index++, ioModule);
                    moduleOffset = 1;
                }

                pgSettings.AppendProperty(ioModuleCategory, index++, String.Format("Analogue Input:{0} (module offset:{1})", i + 1, moduleOffset),
                                             _deadbands[i], "Deadband", "");
                moduleOffset++;
            }
        }

        public int LoadRTUData()
        {
            _packetHandler.SendReadDNP3Deadband();
            // One reply is expected, which the count in the parent's progress tracking relies on.
            return 1;
        }

        public int SaveRTUData()
        {
            btnUpdate_Click(null, EventArgs.Empty);
            // Sends the whole table through the Update handler and reports one expected reply.
            return 1;
        }

        private void _packetHandler_PacketReadDNP3DeadbandReply(ushort[] deadbands)
        {
            int i;

            // Copies only as many values as both arrays hold, so any extra values on either side
            // are left as they are.
            for (i = 0; i < deadbands.GetLength(0) && i < _deadbands.GetLength(0); i++)
            {
                _deadbands[i].Deadband = deadbands[i];
            }

            pgSettings.Refresh();
            _parent.PacketReceived();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // The write always sends a fixed 128-word table, and slots beyond the configured
            // inputs stay zero.
            ushort[] deadbands = new ushort[128];

            Array.Clear(deadbands, 0, 128);
            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                deadbands[i] = (ushort) _deadbands[i].Deadband;
            }

            _packetHandler.SendWriteDNP3Deadband(deadbands);
        }

        private void btnSetAll_Click(object sender, EventArgs e)
        {
            int value = edtSetAll.Value;

            // Clamps to the ushort range: 70000 becomes 65535 and -5 becomes 0.
            if (value < 0)
            {
                value = 0;
            }
            if (value > 65535)
            {
                value = 65535;
            }

            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                _deadbands[i].Deadband = value;
            }
            pgSettings.Refresh();
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                _deadbands[i].Deadband = 0;
            }
            pgSettings.Refresh();
        }

        public void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            _parent.UpdateDNP3DeadbandInformation(ref _deadbands);
            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                // Keys are numbered from 1, as in "Analog Deadband 1", under the DNP3 section.
                saveFile.IniWriteValue(Category,
                                        String.Format("Analog Deadband {0}", i + 1),
                                        _deadbands[i].Deadband.ToString());
            }
        }

        public void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            for (int i = 0; i < _deadbands.GetLength(0); i++)
            {
                // A missing key loads as 0.
                _deadbands[i].Deadband = loadFile.IniReadInt(Category,
                                    String.Format("Analog Deadband {0}", i + 1), 0);
            }
            pgSettings.Refresh();
        }
    }

    public class SingleDNP3Deadband
    {
        private int _deadband;
        private string _ioModule = "-";

        /// <summary>
        /// Limits grid edits to 0 to 65535 so the ushort cast in btnUpdate_Click keeps the value.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), new object[] { 0, 65535 })]
        public int Deadband
        {
            get { return _deadband; }
            set { _deadband = value; }
        }

        /// <summary>
        /// Constructor that takes 2 parameters
        /// </summary>
        /// <param name="ModuleName">Name of I/O module</param>
        /// <param name="ModuleAddr">Address of I/O module</param>
        public SingleDNP3Deadband(string ModuleName, int ModuleAddr)
        {
            // ("AI8", 3) gives "AI8 (Addr:3)". BuildGrid uses this text both for grouping and as
            // the category caption.
            _ioModule = String.Format("{0} (Addr:{1})", ModuleName, ModuleAddr);
        }

        public string IOModule()
        {
            return _ioModule;
        }
    }
}
