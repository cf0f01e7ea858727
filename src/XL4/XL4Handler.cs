/*
 * Defines two serial port functions for a device configured through a property grid: a radio
 * configuration with leader tone and settle time, and an SDI-12 function with up to eight
 * measurements. Each function subscribes to reply events of the shared packet handler in its
 * constructor and adds its properties to the grid when asked. It then either requests the values
 * from the device or applies its fixed serial settings at once. Device replies update the
 * properties and refresh the grid once one is attached. Saving sends write packets, and INI load
 * and save keep the same values in a file.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Newtonsoft.Json;
using VellaZa.Controls;

using Comms;
using Comms.XL4;
using Workbench.XL4;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    /// <summary>
    /// Holds its two timings in milliseconds and exchanges them with the device in units of 10 ms.
    /// </summary>
    public class portFnRadioConfig : portFnBase
    {
        const string _portFnName = "Radio Config";
        const String Category = "Radio";

        /// <summary>
        /// Stays null until LoadDeviceFunctionSpecificProperties attaches a grid, and the reply
        /// handler checks for that before touching it.
        /// </summary>
        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;
        private XL4PacketHandler _packetHandler = null;
        private guiXL4 _parent = null;

        public override string PortFunctionName
        {
            get { return (_portFnName); }
        }

        //SETTINGS
        private int _radioSettle = 200; //SETTLE TIME
        private int _leaderTone = 10; //LEADER TONE

        public portFnRadioConfig(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;

            // Attached once in the constructor, so every radio-config reply from this handler
            // updates this object, even before a grid is attached.
            _packetHandler.PacketReadRadioConfigReply += new PacketReadRadioConfigReplyDelegate(_packetHandler_PacketReadRadioConfigReply);
        }

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            PropertyEnumerator enumSettings;
            _wpgSettings = wpgSettings;
            // The incoming rootEnum is replaced by a new root category, so both timings appear
            // under that category. Because id is passed by reference and increased for each
            // appended item, the caller's next item gets a fresh identifier.
            rootEnum = _wpgSettings.AppendRootCategory(id++, "Radio Configuration");

            //NB Property has the following constructor parameters:
            // uniqueID, displayName, objBrowsed, SettingName, SettingDescription
            enumSettings = _wpgSettings.AppendProperty(rootEnum, id++, "Leader Tone", this, "LeaderTone", "The length of the leader tone in milliseconds before the data transmission begins (Range 10-500)");
            // Binds the grid's unit value to PeriodUnit on this object, so the fixed text "ms"
            // goes with the number.
            enumSettings.Property.AddValue("unit", this, "PeriodUnit", null);
            enumSettings.Property.Look = new PropertyUnitLook();
            enumSettings.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            enumSettings = _wpgSettings.AppendProperty(rootEnum, id++, "Settle Time", this, "SettleTime", "A delay in milliseconds between receiving data and transmitting a response (Range 10-500)");
            enumSettings.Property.AddValue("unit", this, "PeriodUnit", null);
            enumSettings.Property.Look = new PropertyUnitLook();
            enumSettings.Property.Feel = _wpgSettings.GetRegisteredFeel("editunit");
            
            // When reading from the device, the serial settings are applied later by the reply
            // handler; otherwise they are applied here.
            if (loadFromRTU)
                _packetHandler.SendReadRadioConfig();
            else
                EnableCommsSettings(true);
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // When the parent is offline nothing is sent, and the values stay only in this object
            // and in whatever SaveToDisk writes.
            if (_parent.IsOnline)
            {
                // Integer division turns milliseconds into device units, so 255 ms is sent as 25
                // and reads back as 250. Within the validator range of 10 to 500, the bytes stay
                // between 1 and 50.
                _packetHandler.SendWriteRadioConfig((byte)(SettleTime / 10), (byte)(LeaderTone / 10));
                // The read right after the write makes the reply handler replace the shown values
                // with what the device reports.
                _packetHandler.SendReadRadioConfig();
            }
        }

        private void EnableCommsSettings(bool enableOnly)
        {
            // Passes the fixed settings to the base class helper: 1200 baud, odd parity, one stop
            // bit and no flow control, each with the flag beside it.
            SetBaudParityFlow(enableOnly, _wpgSettings,
                XL4PacketHandler.RS232BaudRates.Baud1200, true,
                XL4PacketHandler.RS232Parity.ParityOdd, true,
                XL4PacketHandler.RS232StopBits.StopBits1, false,
                XL4PacketHandler.RS232FlowControl.FlowNone, false);

            _wpgSettings.Refresh();
        }

        private void _packetHandler_PacketReadRadioConfigReply(byte settleTime, byte leadertoneTime)
        {
            // Multiplies device units by ten, so a byte of 25 becomes 250 ms. The setters do not
            // check range, so a byte above 50 gives more than the 500 the validator allows.
            LeaderTone = leadertoneTime * 10;
            SettleTime = settleTime * 10;

            if (_wpgSettings != null)
            {
                EnableCommsSettings(true);
                _wpgSettings.Refresh();
            }
        }

        //Loads function specific items from IniFile
        public override void LoadFromDisk(IniFile loadFile)
        {
            // The file holds milliseconds, the same units as the properties.
            LeaderTone = loadFile.IniReadInt(Category, "Leader Tone", 200);
            SettleTime = loadFile.IniReadInt(Category, "TX On Delay", 5);
        }

        //Saves function specific items to IniFile
        public override void SaveToDisk(IniFile saveFile)
        {
            saveFile.IniWriteValue(Category, "Leader Tone", LeaderTone.ToString());
            saveFile.IniWriteValue(Category, "Tx On Delay", SettleTime.ToString());
        }

        public string PeriodUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// The range attribute is a grid validator; the setter stores any value it is given.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 10, 500)]
        public int LeaderTone
        {
            get { return _leaderTone; }
            set { _leaderTone = value; }
        }

        [PropertyValidator(typeof(PropertyValidatorRange), 10, 500)]
        public int SettleTime
        {
            get { return _radioSettle; }
            set { _radioSettle = value; }
        }
    }

    /// <summary>
    /// Holds eight fixed measurement slots. Only the first NumMeasurements slots are shown,
    /// written, read and saved.
    /// </summary>
    public class portFnSDI12 : portFnBase
    {
        const string _portFnName = "SDI-12";
        const byte _ipbAddress = 0xF6;      //SDI-12 Uses 0xF6 
        /// <summary>
        /// Sets the size of the slot array and caps the grid loop.
        /// </summary>
        const int MAX_MEASUREMENTS = 8;
        const String Category = "SDI12";

        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings = null;
        private XL4PacketHandler _packetHandler = null;
        private guiXL4 _parent = null;

        public override string PortFunctionName
        {
            get { return (_portFnName); }
        }

        //SETTINGS
        private int _numMeasurements = 1;   //number of configured measurements
        /// <summary>
        /// The constructor fills all eight slots, so any index below MAX_MEASUREMENTS finds an
        /// object unless a MeasurementN setter stores null.
        /// </summary>
        private Workbench.XL4.SDI12.Measurement[] _measurements = new Workbench.XL4.SDI12.Measurement[MAX_MEASUREMENTS];

        public portFnSDI12(guiXL4 parent, XL4PacketHandler packetHandler)
        {
            _packetHandler = packetHandler;
            _parent = parent;

            for (int i = 0; i < MAX_MEASUREMENTS; i++)
                _measurements[i] = new Workbench.XL4.SDI12.Measurement(i);

            _packetHandler.PacketReadSDI12SettingsReply += new PacketReadSDI12SettingsReplyDelegate(_packetHandler_PacketReadSDI12SettingsReply);
            _packetHandler.PacketReadSDI12MeasurementReply += new PacketReadSDI12MeasurementReplyDelegate(_packetHandler_PacketReadSDI12MeasurementReply);
        }

        public override XL4PacketHandler.RS232BaudRates PortBaudRate
        {
            // Reports 9600 baud for this port, the same rate that EnableCommsSettings applies.
            get { return XL4PacketHandler.RS232BaudRates.Baud9600; }
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // Writes the settings to the device first, then rebuilds the IPB entry from the same
            // measurement counts.
            WriteSDI12Settings();
            UpdateIPBTable();
        }

        private void UpdateIPBTable()
        {         
            Byte nRAIOffset = 0;
            byte nRAITableSize = 0;

            // Each configured measurement gets its running start offset into the value table. With
            // NumValues of 3, 2 and 4, the offsets are 0, 3 and 5 and the table size is 9; a
            // NumValues of zero or less adds nothing.
            for(int i = 0; i < _numMeasurements; i++)
            {
                _measurements[i].RAIOffset = nRAIOffset;

                for (int j = 0; j < _measurements[i].NumValues; j++)
                    nRAIOffset++;
            }

            nRAITableSize = (byte)nRAIOffset;

            //Patch/Update IPB table
            //Only 1 module regardless of the number of measurements, as they are uploaded in one hit
            IPBModule ipbModuleSDI12 = new IPBModule((byte)0xF6, 0xF6, 0, 0, nRAITableSize, 0);
            // One module covers all measurements and is handed to the parent under _ipbAddress.
            _parent.UpdateIPBModules(_ipbAddress, ipbModuleSDI12);
        }
        
        private void EnableCommsSettings(Boolean enableOnly)
        {
            // Fixed settings for this function: 9600 baud, no parity, one stop bit and no flow
            // control.
            SetBaudParityFlow(enableOnly, _wpgSettings,
                XL4PacketHandler.RS232BaudRates.Baud9600, false,
                XL4PacketHandler.RS232Parity.ParityNone, false,
                XL4PacketHandler.RS232StopBits.StopBits1, false,
                XL4PacketHandler.RS232FlowControl.FlowNone, false);

            _wpgSettings.Refresh();
        }

        private void WriteSDI12Settings()
        {
            // Sends the count first, then one write per configured slot; slots past the count are
            // not sent.
            _packetHandler.SendWriteSDI12Settings(_numMeasurements);

            for (int Index = 0; Index < _numMeasurements; Index++)
                _measurements[Index].SendWriteSDI12Measurement(_packetHandler);
        }

        void _packetHandler_PacketReadSDI12SettingsReply(int NumMeas)
        {
            // A reported count of 0 becomes one measurement, so at least one slot is always
            // requested and shown.
            if (NumMeas == 0)
                NumMeas = 1;

            _numMeasurements = NumMeas;

            // Each request is answered later through the measurement handler, which fills the slot
            // with that index.
            for (int Index = 0; Index < _numMeasurements; Index++)
                _packetHandler.SendReadSDI12Measurements(Index);

            if (_wpgSettings != null)
            {
                // This refresh runs before the measurement replies arrive, so the measurement
                // values shown here may still be the old ones.
                EnableCommsSettings(true);
                _wpgSettings.Refresh();
            }
        }

        void _packetHandler_PacketReadSDI12MeasurementReply(int SensorNum, int MeasNum, int SamplingInt, bool UseCRC,
            bool Mode, int NumValues, SDI12.MeasuredValue[] Values)
        {
            // Clamping keeps every measurement at least one value wide in the RAI offsets computed
            // by UpdateIPBTable.
            if (NumValues < 1)
                NumValues = 1;

            // MeasNum selects the array slot directly, so the device's measurement index and the
            // slot index must agree.
            _measurements[MeasNum].SetValues(SensorNum, SamplingInt, UseCRC, Mode, NumValues, Values);
            
            // The grid refreshes only on the reply for the last configured index, once per read
            // rather than once per measurement.
            if (_wpgSettings != null && MeasNum == _numMeasurements - 1)            
                _wpgSettings.Refresh();
        }
        
        //Loads function specific items from IniFile
        public override void LoadFromDisk(IniFile loadFile)
        {
            // The NumMeasurements setter does not apply the 1-8 grid validator, so the count is
            // capped at MAX_MEASUREMENTS here. Only the first count slots are loaded, under keys
            // "SDI12-0", "SDI12-1" and so on.
            NumMeasurements = Math.Min(loadFile.IniReadInt(Category, "NumMeasurements", 1), MAX_MEASUREMENTS);

            //Load settings for number of configured measurements
            for (int Index = 0; Index < _numMeasurements; Index++)
                _measurements[Index].LoadFromDisk(String.Format("{0}-{1}", Category, Index), loadFile);

            //Also calls UpdateIPBTable() that's why we need to empty or reload this. IPB tables will not be loaded if not calling this..
            SaveDeviceFunctionSpecificProperties();
        }

        //Saves function specific items to IniFile
        public override void SaveToDisk(IniFile saveFile)
        {
            // Writes the count and then each configured slot under the same "SDI12-index" sections
            // that LoadFromDisk reads back.
            saveFile.IniWriteValue(Category, "NumMeasurements", _numMeasurements.ToString());

            for (int Index = 0; Index < _numMeasurements; Index++)
                _measurements[Index].SaveToDisk(String.Format("{0}-{1}", Category, Index), saveFile);
        }

        public override void LoadDeviceFunctionSpecificProperties(WorkshopPropertyGrid.WorkshopPropertyGrid propGrid, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU)
        {
            _wpgSettings = propGrid;
            PropertyEnumerator measEnum;

            // Adds the count property, then one expandable node per configured measurement, bound
            // by name to Measurement1 through Measurement8.
            _wpgSettings.AppendProperty(rootEnum, id++, "Number of Measurements", this, "NumMeasurements", "There can be a maximum of 8 measurements");
            
            // The second bound keeps the loop inside the array even if the NumMeasurements setter
            // was given more than eight.
            for (int ctrX = 0; ctrX < _numMeasurements && ctrX < MAX_MEASUREMENTS; ctrX++)
            {
                measEnum = _wpgSettings.AppendProperty(rootEnum, id++, String.Format("Measurement {0}", ctrX + 1),
                                            this, String.Format("Measurement{0}", ctrX + 1), "Expand to see the configuration settings for this Measurement");
                
                // Each measurement appends its own child properties under its node and keeps
                // advancing the shared id.
                _measurements[ctrX].LoadDynamicProperties(propGrid, measEnum, ref id);
            }

            // As in the radio function, the serial settings wait for the device reply when
            // reading, and are applied at once otherwise.
            if (loadFromRTU)
                _packetHandler.SendReadSDI12Settings();
            else
                EnableCommsSettings(true);
        }

        /// <summary>
        /// The 1 to 8 range is enforced only by the grid validator; the setter stores any value.
        /// </summary>
        [PropertyValidator(typeof(PropertyValidatorRange), 1, 8)]
        public int NumMeasurements
        {
            get { return _numMeasurements; }
            set { _numMeasurements = value; }
        }

        /// <summary>
        /// These eight properties exist so that grid nodes can bind by name, with MeasurementN
        /// mapped to slot N minus 1, so Measurement1 reads slot 0.
        /// </summary>
        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement1
        {
            get { return (_measurements[0]); }
            set { _measurements[0] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement2
        {
            get { return (_measurements[1]); }
            set { _measurements[1] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement3
        {
            get { return (_measurements[2]); }
            set { _measurements[2] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement4
        {
            get { return (_measurements[3]); }
            set { _measurements[3] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement5
        {
            get { return (_measurements[4]); }
            set { _measurements[4] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement6
        {
            get { return (_measurements[5]); }
            set { _measurements[5] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement7
        {
            get { return (_measurements[6]); }
            set { _measurements[6] = value; }
        }

        [TypeConverter(typeof(XL4.SDI12.MeasurementConverter))]
        public XL4.SDI12.Measurement Measurement8
        {
            get { return (_measurements[7]); }
            set { _measurements[7] = value; }
        }
    }
}
