/*
 * Holds a device's gate settings as attributed properties for editing, and moves them to and from
 * the device through the packet handler. LoadRTUData sends a read request and SaveRTUData sends a
 * write request. Each returns 1 as the number of replies to wait for. The matching reply handler,
 * subscribed in the constructor, either fills in the properties or just reports completion to the
 * parent through PacketReceived. Relay and input numbers are held 1-based for display, shifted to
 * 0-based bytes on the wire, and shifted back on reply.
 */
using System;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;
using Comms.SAC;
using VellaZa.Controls;

namespace Workbench.SAC
{
    public class sheetGateConfig
    {
        const string Category = "Gate Config";

        #region Private Variables

        private guiSAC _parent;
        private SACPacketHandler _packetHandler;

        /// <summary>
        /// Has no initialiser, so it starts at the enum's zero value until a read reply sets it.
        /// </summary>
        private SACPacketHandler.eGateType _gateType;
        private SACPacketHandler.eGateLetter _gateLetter = SACPacketHandler.eGateLetter.gateA;
        /// <summary>
        /// Default pulse length of 1000 ms, used until a device reply overwrites it; it is above
        /// the validator's minimum of 50.
        /// </summary>
        private int _relayPulseDuration = 1000;
        private int _entryExitDuration = 5000;
        /// <summary>
        /// These four start at 0, outside the 1 to 6 range the grid validator enforces, until a
        /// read reply or a grid edit sets them.
        /// </summary>
        private int _openRelay;
        private int _closeRelay;
        private int _openedInput;
        private int _closedInput;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Subscribing here means gate configuration replies reach this instance from construction
        /// onward, so pktHandler must not be null.
        /// </summary>
        public sheetGateConfig(guiSAC Parent, SACPacketHandler pktHandler)
        {

            _parent = Parent;
            _packetHandler = pktHandler;
            InitialisePacketHandlers();
        }

        #endregion

        #region Private Methods

        private void InitialisePacketHandlers()
        {
            _packetHandler.PacketReadGateConfigReply += new PacketReadGateConfigReplyDelegate(_packetHandler_PacketReadGateConfigReply);
            _packetHandler.PacketWriteGateConfigReply += new PacketWriteGateConfigReplyDelegate(_packetHandler_PacketWriteGateConfigReply);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The type converter controls how enum values are shown and parsed in the grid.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]     
        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.Description("Specifes the type of gate that is being controlled.")]
        [System.ComponentModel.DisplayName("Gate Type")]
        [VisualHint.SmartPropertyGrid.SortedProperty(1)]
        public SACPacketHandler.eGateType GateType
        {
            get { return _gateType; }
            set { _gateType = value; }
        }

        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.TypeConverterAttribute(typeof(Workbench.HandlerBase.EnumDescriptionTypeConverter))]        
        [System.ComponentModel.Description("Identifies this gate to the RA2 remote control. This should be a unique value for gates within the 50m RA2 range.")]
        [System.ComponentModel.DisplayName("Gate Letter")]
        [VisualHint.SmartPropertyGrid.SortedProperty(2)]
        public SACPacketHandler.eGateLetter GateLetter
        {
            get { return _gateLetter; }
            set { _gateLetter = value; }
        }

        /// <summary>
        /// The range validator rejects grid entries below 50, and the upper bound is
        /// Int32.MaxValue, so any value entered in the grid is non-negative before SaveRTUData
        /// casts it to UInt32.
        /// </summary>
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 50, Int32.MaxValue})]
        [System.ComponentModel.DisplayName("Relay Pulse Duration")]
        [System.ComponentModel.Description("The duration in milliseconds of the pulse to activate the gate.")]
        [System.ComponentModel.Category("Gate Configuration")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(3)]
        public int RelayPulseDuration
        {
            get { return _relayPulseDuration; }
            set { _relayPulseDuration = value; }
        }

        /// <summary>
        /// Supplies the "ms" suffix that PropertyUnitLook draws next to RelayPulseDuration; the
        /// second argument must match that property's name.
        /// </summary>
        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "RelayPulseDuration")]
        public string RelayPulseDurationUnit
        {
            get { return "ms"; }
        }

        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 50, Int32.MaxValue })]
        [System.ComponentModel.DisplayName("Entry Exit Duration")]
        [System.ComponentModel.Description("How long the gate should remain open before it is automatically locked")]
        [System.ComponentModel.Category("Gate Configuration")]
        [VisualHint.SmartPropertyGrid.PropertyFeel("editunit")]
        [VisualHint.SmartPropertyGrid.PropertyLook(typeof(VisualHint.SmartPropertyGrid.PropertyUnitLook))]
        [VisualHint.SmartPropertyGrid.SortedProperty(4)]
        public int EntryExitDuration
        {
            get { return _entryExitDuration; }
            set { _entryExitDuration = value; }
        }

        [VisualHint.SmartPropertyGrid.ValueAddedToProperty("unit", "EntryExitDuration")]
        public string EntryExitDurationUnit
        {
            get { return "ms"; }
        }

        /// <summary>
        /// In the grid, relays are numbered 1 to 6; SaveRTUData subtracts 1, so the device receives
        /// 0 to 5.
        /// </summary>
        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 1, 6 })]
        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.Description("The relay output number that is activated to open the gate")]
        [System.ComponentModel.DisplayName("Open Relay")]
        [VisualHint.SmartPropertyGrid.SortedProperty(5)]
        public int OpenRelay
        {
            get { return _openRelay; }
            set { _openRelay = value; }
        }

        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 1, 6 })]
        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.Description("The relay output number that is activated to close the gate")]
        [System.ComponentModel.DisplayName("Close Relay")]
        [VisualHint.SmartPropertyGrid.SortedProperty(6)]
        public int CloseRelay
        {
            get { return _closeRelay; }
            set { _closeRelay = value; }
        }

        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 1, 6 })]
        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.Description("The feedback input number that gets triggered when the gate is opened")]
        [System.ComponentModel.DisplayName("Opened Input")]
        [VisualHint.SmartPropertyGrid.SortedProperty(7)]        
        public int OpenedInput
        {
            get { return _openedInput; }
            set { _openedInput = value; }
        }

        [VisualHint.SmartPropertyGrid.PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), new object[] { 1, 6 })]
        [System.ComponentModel.Category("Gate Configuration")]
        [System.ComponentModel.Description("The feedback input number that gets triggered when the gate is opened")]
        [System.ComponentModel.DisplayName("Closed Input")]
        [VisualHint.SmartPropertyGrid.SortedProperty(8)]        
        public int ClosedInput
        {
            get { return _closedInput; }
            set { _closedInput = value; }
        }

        #endregion

        #region Access Functions

        /// <summary>
        /// Only sends the read request; the properties change later, when the reply event fires.
        /// Returns 1 because this request produces one reply, which calls _parent.PacketReceived.
        /// </summary>
        public int LoadRTUData()
        {

            _packetHandler.SendReadGateConfiguration();
            return 1;
        }

        public int SaveRTUData()
        {

            // Each relay and input is converted from its 1-based display number to a 0-based byte:
            // OpenRelay 3 is sent as 2. A value still at its default of 0 becomes (Byte)(-1),
            // which wraps to 255 in an unchecked context. GateLetter is sent as its enum's
            // underlying value in one byte.
            _packetHandler.SendWriteGateConfiguration(
                    GateType,
                    (UInt32)RelayPulseDuration,
                    (UInt32)EntryExitDuration,
                    (Byte)(OpenRelay - 1),
                    (Byte)(CloseRelay - 1),
                    (Byte)(OpenedInput - 1),
                    (Byte)(ClosedInput - 1),
                    (Byte)GateLetter
                );
            return 1;


        }

        #endregion

        #region Packet Handlers

        /// <summary>
        /// The write reply carries no data; its only role is to count as the one reply that
        /// SaveRTUData's return value promised.
        /// </summary>
        void _packetHandler_PacketWriteGateConfigReply()
        {
            _parent.PacketReceived();
        }

        /// <summary>
        /// Reverses the conversions in SaveRTUData: a received openRelay of 2 shows as 3. The uint
        /// durations are cast to int, so a received value above Int32.MaxValue would become
        /// negative. The gate letter byte is cast back to the enum whether or not a member has that
        /// value.
        /// </summary>
        void _packetHandler_PacketReadGateConfigReply(SACPacketHandler.eGateType gateType, uint relayPulseDuration, uint entryExitDuration, byte openRelay, byte closeRelay, byte openedInput, byte closedInput, byte gateLetter)
        {
            GateType = gateType;
            RelayPulseDuration = (int)relayPulseDuration;
            EntryExitDuration = (int)entryExitDuration;
            OpenRelay = openRelay + 1;
            CloseRelay = closeRelay + 1;
            OpenedInput = openedInput + 1;
            ClosedInput = closedInput + 1;
            GateLetter = (SACPacketHandler.eGateLetter)gateLetter;
            // Called only after every property is assigned, so whatever the parent does on
            // completion sees the new values.
            _parent.PacketReceived();
        }

        #endregion

        /// <summary>
        /// Writes nothing to saveFile, so this class adds no gate settings to the file;
        /// LoadFromDisk likewise reads nothing.
        /// </summary>
        public void SaveToDisk(VellaZa.Controls.IniFile saveFile)
        {
            
        }

        public void LoadFromDisk(VellaZa.Controls.IniFile loadFile)
        {
            
        }
        
    }
}
