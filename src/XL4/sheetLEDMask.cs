/*
 * Edits three device bit masks as checkbox properties: which error conditions flash the error LED,
 * and which RDO and RAI channels are included. Each bool reads or changes one bit of _errorLED,
 * _errorRDO or _errorRAI, and every setter at once writes all three masks to the device through
 * the packet handler. LoadRTUData requests the masks, and the reply handler replaces the fields
 * and tells the parent. SaveToDisk and LoadFromDisk keep the same bits as On/Off entries in one
 * ini section.
 */
using System.ComponentModel; 
using System.Windows.Forms;
using System.ComponentModel.Design;

using VellaZa.Controls;

using Comms;
using Comms.XL4;


using VisualHint.SmartPropertyGrid;

using Workbench;

namespace Workbench.XL4
{
    public class sheetLEDMask
    {
        #region Construction
        /// <summary>
        /// Subscribes to the mask reply at construction so that a reply to LoadRTUData updates the
        /// fields. Until a reply or file load arrives, all masks are zero and every checkbox reads
        /// Disabled.
        /// </summary>
        public sheetLEDMask(guiXL4 Parent, XL4PacketHandler pktHandler)
        {
            _parent = Parent;
            _packetHandler = pktHandler;

            InitialisePacketHandlers();

        }

        /// <summary>
        /// Each sheet instance adds its own handler, so one reply updates every sheet built on this
        /// packet handler.
        /// </summary>
        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadLEDMaskReply
                += new PacketReadLEDMaskReplyDelegate(_packetHandler_PacketReadLEDMaskReply);
        }


        #endregion


        #region StaticData

        /// <summary>
        /// Ini section name used only by SaveToDisk and LoadFromDisk; it is not the grid category
        /// text. Changing it makes LoadFromDisk read a different section from the one older saved
        /// files were written to.
        /// </summary>
        private const string Category = "Error Mask";
        #endregion

        #region Properties

        #region Error Masks
        /// <summary>
        /// Error LED bits are: MainBattery 0x1, MainComms 0x4, IPBComms 0x8, DigitalOutputs 0x10,
        /// AnalogInputs 0x20, DLPError 0x40. No property uses 0x2, so that bit keeps whatever the
        /// last reply set and is written back unchanged with every send.
        /// </summary>
        [SortedProperty(1)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash once if the main battery has failed.")]
        [DisplayName("Main Battery - 1 flash")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool MainBattery
        {
            get { return (_errorLED & 0x1) != 0;  }
            // Setting ORs the bit in and clearing ANDs with its complement, then all three masks
            // are sent. For example, with _errorLED at 0x15 and value false, the result is 0x15 &
            // ~0x1 = 0x14, and the write packet carries 0x14 with the current RDO and RAI masks. A
            // packet goes out on every assignment, even when the bit already had that value.
            set { if(value) _errorLED |= 0x1; else _errorLED &= ~0x1;  SendLEDErrorMasks(); }
        }

        [SortedProperty(2)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash 3 times if the main comms has failed.")]
        [DisplayName("Main Comms - 3 flashes")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]

        public bool MainComms
        {
            get { return (_errorLED & 0x4) != 0; }
            set { if (value) _errorLED |= 0x4; else _errorLED &= ~0x4; SendLEDErrorMasks(); }
        }

        [SortedProperty(3)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash 4 times if the IPB Comms has failed.")]
        [DisplayName("IPB Comms - 4 flashes")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool IPBComms
        {
            get { return (_errorLED & 0x8) != 0; }
            set { if (value) _errorLED |= 0x8; else _errorLED &= ~0x8; SendLEDErrorMasks(); }
        }

        [SortedProperty(4)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash 5 times if the specified RDOs are open circuit.")]
        [DisplayName("Digital Outputs - 5 flashes")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool DigitalOutputs
        {
            get { return (_errorLED & 0x10) != 0; }
            set { if (value) _errorLED |= 0x10; else _errorLED &= ~0x10; SendLEDErrorMasks(); }
        }

        [SortedProperty(5)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash 6 times if the specified RAIs are out of range.")]
        [DisplayName("Analog Inputs - 6 flashes")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool AnalogInputs
        {
            get { return (_errorLED & 0x20) != 0; }
            set { if (value) _errorLED |= 0x20; else _errorLED &= ~0x20; SendLEDErrorMasks(); }
        }

        [SortedProperty(6)]
        [Category("Error LED Masks")]
        [Description("Causes the Error LED to flash 7 times if the DLP has failed.")]
        [DisplayName("DLP Error - 7 flashes")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool DLPError
        {
            get { return (_errorLED & 0x40) != 0; }
            set { if (value) _errorLED |= 0x40; else _errorLED &= ~0x40; SendLEDErrorMasks();}
        }
        #endregion

        #region RDO Mask
        /// <summary>
        /// RDO1 to RDO8 map to bits 0x1 through 0x80 of _errorRDO in order, so RDOn is 1 &lt;&lt;
        /// (n-1); for example, RDO5 is 0x10. Bits above 0x80 have no property and pass through
        /// unchanged from the last reply.
        /// </summary>
        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 1")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO1
        {
            get { return (_errorRDO & 0x1) != 0; }
            set { if (value) _errorRDO |= 0x1; else _errorRDO &= ~0x1; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 2")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO2
        {
            get { return (_errorRDO & 0x2) != 0; }
            set { if (value) _errorRDO |= 0x2; else _errorRDO &= ~0x2; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 3")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO3
        {
            get { return (_errorRDO & 0x4) != 0; }
            set { if (value) _errorRDO |= 0x4; else _errorRDO &= ~0x4; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 4")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO4
        {
            get { return (_errorRDO & 0x8) != 0; }
            set { if (value) _errorRDO |= 0x8; else _errorRDO &= ~0x8; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 5")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO5
        {
            get { return (_errorRDO & 0x10) != 0; }
            set { if (value) _errorRDO |= 0x10; else _errorRDO &= ~0x10; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 6")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO6
        {
            get { return (_errorRDO & 0x20) != 0; }
            set { if (value) _errorRDO |= 0x20; else _errorRDO &= ~0x20; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 7")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO7
        {
            get { return (_errorRDO & 0x40) != 0; }
            set { if (value) _errorRDO |= 0x40; else _errorRDO &= ~0x40; SendLEDErrorMasks(); }
        }

        [Category("RDO Error Enable")]
        [Description("Select this RDO to be included in the Digital Outputs Error LED Mask")]
        [DisplayName("RDO 8")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RDO8
        {
            get { return (_errorRDO & 0x80) != 0; }
            set { if (value) _errorRDO |= 0x80; else _errorRDO &= ~0x80; SendLEDErrorMasks(); }
        }


        #endregion
        
        #region RAI Mask
        /// <summary>
        /// RAI1 to RAI6 map to bits 0x1 through 0x20 of _errorRAI, following the same pattern as
        /// the RDO bits. 0x40 and higher bits have no property and are kept as received.
        /// </summary>
        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 1")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI1
        {
            get { return (_errorRAI & 0x1) != 0; }
            set { if (value) _errorRAI |= 0x1; else _errorRAI &= ~0x1; SendLEDErrorMasks(); }
        }

        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 2")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI2
        {
            get { return (_errorRAI & 0x2) != 0; }
            set { if (value) _errorRAI |= 0x2; else _errorRAI &= ~0x2; SendLEDErrorMasks(); }
        }

        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 3")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI3
        {
            get { return (_errorRAI & 0x4) != 0; }
            set { if (value) _errorRAI |= 0x4; else _errorRAI &= ~0x4; SendLEDErrorMasks(); }
        }

        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 4")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI4
        {
            get { return (_errorRAI & 0x8) != 0; }
            set { if (value) _errorRAI |= 0x8; else _errorRAI &= ~0x8; SendLEDErrorMasks(); }
        }

        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 5")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI5
        {
            get { return (_errorRAI & 0x10) != 0; }
            set { if (value) _errorRAI |= 0x10; else _errorRAI &= ~0x10; SendLEDErrorMasks(); }
        }

        [Category("RAI Error Enable")]
        [Description("Select this RAI to be included in the Analog Inputs Error LED Mask")]
        [DisplayName("RAI 6")]
        [PropertyValueDisplayedAs("Enabled", "Disabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        public bool RAI6
        {
            get { return (_errorRAI & 0x20) != 0; }
            set { if (value) _errorRAI |= 0x20; else _errorRAI &= ~0x20; SendLEDErrorMasks(); }
        }
        #endregion

        #endregion

        #region Data Load/Save

        /// <summary>
        /// Only requests the masks; the fields change later, when the reply handler runs. Reading
        /// the properties straight after this call still gives the old values.
        /// </summary>
        public int LoadRTUData()
        {
            _packetHandler.SendReadLEDEnableMask();

            return 1;  // One packet being sent
        }

        /// <summary>
        /// Resends the masks already held here. Since each setter has already sent its change, this
        /// writes the same values again. It returns 1, like LoadRTUData, for the one packet sent.
        /// </summary>
        public int SaveRTUData()
        {
            SendLEDErrorMasks();
            return 1;
        }


        /// <summary>
        /// Assigns the fields directly rather than through the properties, so applying a reply
        /// sends nothing back to the device. The parent is then notified once per reply.
        /// </summary>
        private void _packetHandler_PacketReadLEDMaskReply(int errLED, int errRDO, int errRAI)
        {
            _errorLED = errLED;
            _errorRDO = errRDO;
            _errorRAI = errRAI;

            _parent.PacketReceived();
        }

        /// <summary>
        /// Always sends all three masks together, so changing one RDO bit also rewrites the error
        /// LED and RAI masks with the values held here.
        /// </summary>
        private void SendLEDErrorMasks()
        {
            _packetHandler.SendWriteLEDEnableMask(_errorLED, _errorRDO, _errorRAI);
        }
        #endregion

        #region Local Variables

        /// <summary>
        /// Zero is the state shown before any device reply or file load.
        /// </summary>
        int _errorLED = 0;
        int _errorRDO = 0;
        int _errorRAI = 0;
        /// <summary>
        /// _parent is notified after each reply and supplies the PropertyGrid that LoadFromDisk
        /// refreshes.
        /// </summary>
        guiXL4 _parent;

        XL4PacketHandler _packetHandler;

        #endregion

        #region Load / Save from disk

        /// <summary>
        /// Writes each bit as "On" or "Off" under the Category section, reading it through the
        /// properties. Key names differ from grid names (for example, "Analogue Inputs" for
        /// AnalogInputs) and must stay matched with LoadFromDisk. Bit 0x2 of the LED mask and RDO
        /// or RAI bits without a property are not saved.
        /// </summary>
        public void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Main Battery", MainBattery ? "On" : "Off");
            saveFile.IniWriteValue(Category, "Main Comms", MainComms ? "On" : "Off");
            saveFile.IniWriteValue(Category, "IPB Comms", IPBComms ? "On" : "Off");
            saveFile.IniWriteValue(Category, "Digital Outputs", DigitalOutputs ? "On" : "Off");
            saveFile.IniWriteValue(Category, "Analogue Inputs", AnalogInputs ? "On" : "Off");
            saveFile.IniWriteValue(Category, "DLP Error", DLPError ? "On" : "Off");

            saveFile.IniWriteValue(Category, "RDO1", RDO1 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO2", RDO2 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO3", RDO3 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO4", RDO4 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO5", RDO5 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO6", RDO6 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO7", RDO7 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RDO8", RDO8 ? "On" : "Off");

            saveFile.IniWriteValue(Category, "RAI1", RAI1 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RAI2", RAI2 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RAI3", RAI3 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RAI4", RAI4 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RAI5", RAI5 ? "On" : "Off");
            saveFile.IniWriteValue(Category, "RAI6", RAI6 ? "On" : "Off");

        }

        /// <summary>
        /// Assigns through the properties, so each of the twenty assignments sends a full write
        /// packet, and the device holds the file's values only after the last one. Bits without a
        /// property keep their current values, because each setter touches only its own bit. The
        /// grid is refreshed at the end so the checkboxes show the loaded values.
        /// </summary>
        public void LoadFromDisk(IniFile loadFile)
        {
            MainBattery = loadFile.IniReadBool(Category, "Main Battery", false);
            MainComms = loadFile.IniReadBool(Category, "Main Comms", false);
            IPBComms = loadFile.IniReadBool(Category, "IPB Comms", false);
            DigitalOutputs = loadFile.IniReadBool(Category, "Digital Outputs", false);
            AnalogInputs = loadFile.IniReadBool(Category, "Analogue Inputs", false);
            DLPError = loadFile.IniReadBool(Category, "DLP Error", false);

            // By this point the device has already received the six error LED bits from the file,
            // while its RDO and RAI masks still hold their pre-load values until the lines below
            // run.
            RDO1 = loadFile.IniReadBool(Category, "RDO1", false);
            RDO2 = loadFile.IniReadBool(Category, "RDO2", false);
            RDO3 = loadFile.IniReadBool(Category, "RDO3", false);
            RDO4 = loadFile.IniReadBool(Category, "RDO4", false);
            RDO5 = loadFile.IniReadBool(Category, "RDO5", false);
            RDO6 = loadFile.IniReadBool(Category, "RDO6", false);
            RDO7 = loadFile.IniReadBool(Category, "RDO7", false);
            RDO8 = loadFile.IniReadBool(Category, "RDO8", false);

            RAI1 = loadFile.IniReadBool(Category, "RAI1", false);
            RAI2 = loadFile.IniReadBool(Category, "RAI2", false);
            RAI3 = loadFile.IniReadBool(Category, "RAI3", false);
            RAI4 = loadFile.IniReadBool(Category, "RAI4", false);
            RAI5 = loadFile.IniReadBool(Category, "RAI5", false);
            RAI6 = loadFile.IniReadBool(Category, "RAI6", false);

            ((Control)_parent.PropertyGrid).Refresh();
        }


        #endregion
    }


}
