/*
 * Defines the handler for the Security Access Controller and the property object its overview
 * sheet shows in a property grid. guiSAC builds one SAC packet handler in its constructor, hands
 * it to each sheet it creates, and registers those sheets in the main form's tree view. Loading
 * and saving ask each sheet for its requests and add the reply counts the sheets return into one
 * counter. PacketReceived counts that down and tells the main form when the load or save has
 * finished. SheetOverviewProperties holds the overview values, with placeholder text until real
 * values are stored, and its nested converter decides which of them the grid lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;
using Workbench.Base;
using Workbench.HandlerBase;

namespace Workbench.SAC
{
    /// <summary>
    /// The converter hides RuntimeHours from the grid unless Program.IsVellaZa() returns true.
    /// </summary>
    [TypeConverter(typeof(SheetOverviewProperties.PropertiesConverter))]
    internal class SheetOverviewProperties
    {
        /// <summary>
        /// Placeholder shown in the grid until a value from the device is stored; the firmware
        /// version and product id fields below follow the same pattern.
        /// </summary>
        private string _macAddress = "??????";

        private string _firmwareVer = "v?.??";

        private string _productId = "????";

        private TimeSpan _runtimeHours = TimeSpan.Zero;

        /// <summary>
        /// Both daylight-saving dates are held as display text rather than dates, and read
        /// "Unknown" until set.
        /// </summary>
        private string _dlsStart = "Unknown";

        private string _dlsEnd = "Unknown";

        /// <summary>
        /// Set by the RuntimeHours setter and left true after any assignment until it is cleared
        /// through IsRuntimeHoursEdited.
        /// </summary>
        private bool _fRuntimeHoursEdited;

        private bool _useDLS;

        private bool _inDLS;

        [Browsable(false)]
        public bool IsRuntimeHoursEdited
        {
            get
            {
                return _fRuntimeHoursEdited;
            }
            set
            {
                _fRuntimeHoursEdited = value;
            }
        }

        [DisplayName("MAC Address")]
        [Description("A globally unique address for this device.")]
        [ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        public string MACAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                _macAddress = value;
            }
        }

        [ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        [DisplayName("Firmware Version")]
        [Description("The version of the firmware currently installed in this device.")]
        public string FirmwareVer
        {
            get
            {
                return _firmwareVer;
            }
            set
            {
                _firmwareVer = value;
            }
        }

        [SortedCategory("Overview", 1)]
        [Description("The internal product identifier for this device.")]
        [DisplayName("Product Id")]
        [ReadOnly(true)]
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                _productId = value;
            }
        }

        /// <summary>
        /// Uses its own converter and editor, and the class converter can drop this row from the
        /// grid altogether.
        /// </summary>
        [Description("The length of time that the device has actually been powered up")]
        [SortedCategory("Overview", 1)]
        [DisplayName("Runtime Hours")]
        [TypeConverter(typeof(RuntimeHoursTypeConverter))]
        [Editor(typeof(RuntimeHoursEditor), typeof(UITypeEditor))]
        public TimeSpan RuntimeHours
        {
            get
            {
                return _runtimeHours;
            }
            set
            {
                _runtimeHours = value;
                // Every assignment marks the value as edited, even one that stores a reading from
                // the device or writes back the same span, so the flag records writes rather than
                // changes in value.
                _fRuntimeHoursEdited = true;
            }
        }

        /// <summary>
        /// The numbers in SortedCategory and SortedProperty set this group's position after
        /// Overview and the order of the four daylight-saving rows within it.
        /// </summary>
        [Description("Set this to get the RTU to automatically adjust for daylight saving")]
        [SortedProperty(1)]
        [TypeConverter(typeof(BooleanYesNoTypeConverter))]
        [DisplayName("Use Daylight Saving")]
        [SortedCategory("Day Light Savings", 2)]
        public bool UseDLS
        {
            get
            {
                return _useDLS;
            }
            set
            {
                _useDLS = value;
            }
        }

        [TypeConverter(typeof(BooleanYesNoTypeConverter))]
        [SortedCategory("Day Light Savings", 2)]
        [SortedProperty(2)]
        [Description("The RTU has adjusted for daylight saving")]
        [ReadOnly(true)]
        [DisplayName("In Daylight Saving")]
        public bool InDLS
        {
            get
            {
                return _inDLS;
            }
            set
            {
                _inDLS = value;
            }
        }

        [DisplayName("DLS Start Date")]
        [SortedProperty(3)]
        [SortedCategory("Day Light Savings", 2)]
        [Description("Shows the start date for daylight saving in the current time zone")]
        [ReadOnly(true)]
        public string DLSStart
        {
            get
            {
                return _dlsStart;
            }
            set
            {
                _dlsStart = value;
            }
        }

        [SortedCategory("Day Light Savings", 2)]
        [SortedProperty(4)]
        [Description("Shows the end date for daylight saving in the current time zone")]
        [DisplayName("DLS End Date")]
        [ReadOnly(true)]
        public string DLSEnd
        {
            get
            {
                return _dlsEnd;
            }
            set
            {
                _dlsEnd = value;
            }
        }

        /// <summary>
        /// An expandable converter, so the grid can ask for this object's child properties; the set
        /// is rebuilt and filtered on every call.
        /// </summary>
        public class PropertiesConverter : ExpandableObjectConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> list = new List<PropertyDescriptor>();
                // Starts from the default descriptors for the value, with the grid's attribute
                // filter already applied.
                PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
                foreach (PropertyDescriptor property in properties)
                {
                    // The match is on the property name string, so renaming RuntimeHours would
                    // stop it from being filtered.
                    if (property.Name != "RuntimeHours" || Program.IsVellaZa())
                    {
                        list.Add(property);
                    }
                }
                // The true argument makes the returned collection read-only.
                return new PropertyDescriptorCollection(list.ToArray(), true);
            }

            /// <summary>
            /// Returning true tells the grid to call GetProperties instead of treating the object
            /// as having no child rows.
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Owns the shared packet handler, the seven sheets and the reply counter that turns many
    /// device replies into one completion call on the main form.
    /// </summary>
    public class guiSAC : DeviceHandlerBase
    {
        private sheetOverview _sheetOverview;

        private sheetGateConfig _sheetGateConfig;

        private sheetAuthConfig _sheetAuthConfig;

        private sheetComms _sheetComms;

        private sheetIOModules _sheetIOModules;

        private Workbench.HandlerBase.sheetARMCortexProgram _sheetProgram;

        private Comms.HopeRFV3Base.sheetHopeRF_V3 _sheetHopeRFV3;

        /// <summary>
        /// Replies still expected for the current load or save. LoadFromDevice and SaveToDevice set
        /// it, and PacketReceived counts it down.
        /// </summary>
        private int _outstandingPacketReplies;

        /// <summary>
        /// True for a load and false for a save, and PacketReceived uses it to choose which
        /// completion to report when the count reaches zero.
        /// </summary>
        private bool _fLoading;

        public override string DeviceName
        {
            get
            {
                return "Security Access Controller";
            }
        }

        public override string DeviceShortName
        {
            get
            {
                return "SAC";
            }
        }

        public override string DeviceMenuName
        {
            get
            {
                return "&Security Access Controller";
            }
        }

        public override string ProductId
        {
            get
            {
                return "0x0016";
            }
        }

        /// <summary>
        /// Taken from the overview sheet, unlike ProductId, which is a fixed string.
        /// </summary>
        public override string FirmwareVersion
        {
            get
            {
                return _sheetOverview.FirmwareVersion;
            }
        }

        public override int GetDefaultOperatingMode()
        {
            return 10;
        }

        public guiSAC(frmMain parent)
        {
            _parent = parent;
            // Created before the sheets because each of them takes it. The casts to
            // SACPacketHandler and HopeRF_V3_PacketHandler below depend on this concrete type.
            _packetHandler = new Comms.SAC.SACPacketHandler();
            _packetHandler.USBDisconnected += _packetHandler_USBDisconnected;
            _packetHandler.PacketReplyFailure += _packetHandler_PacketReplyFailure;
            _sheetOverview = new sheetOverview(this, (Comms.SAC.SACPacketHandler)_packetHandler);
            _sheetGateConfig = new sheetGateConfig(this, (Comms.SAC.SACPacketHandler)_packetHandler);
            _sheetAuthConfig = new sheetAuthConfig(this, (Comms.SAC.SACPacketHandler)_packetHandler);
            _sheetComms = new sheetComms(this, (Comms.SAC.SACPacketHandler)_packetHandler);
            _sheetIOModules = new sheetIOModules(this, (Comms.SAC.SACPacketHandler)_packetHandler);
            // The firmware sheet takes the handler as its base type with fixed arguments, and it
            // has no part in LoadFromDevice or SaveToDevice.
            _sheetProgram = new Workbench.HandlerBase.sheetARMCortexProgram(this, _packetHandler, 12.0, (FlashMagicARMCortexNET.Devices)2009, new string[] { "637610039" });
            _sheetHopeRFV3 = new Comms.HopeRFV3Base.sheetHopeRF_V3(this, (Comms.HopeRFV3Base.HopeRF_V3_PacketHandler)_packetHandler, false);
        }

        /// <summary>
        /// A failed reply is counted as received, so a load or save can still reach zero and report
        /// completion instead of waiting for a reply that will not arrive.
        /// </summary>
        private void _packetHandler_PacketReplyFailure(string Reason)
        {
            if (_outstandingPacketReplies > 0)
            {
                PacketReceived();
            }
        }

        /// <summary>
        /// Any USB disconnect takes the whole main form offline.
        /// </summary>
        private void _packetHandler_USBDisconnected()
        {
            _parent.MakeOffline(true);
        }

        /// <summary>
        /// Every sheet is added under a Categories root that itself opens the overview sheet, and
        /// all AddTreeNode calls sit between InitTreeView and EndInitTreeView.
        /// </summary>
        public override void Initialise()
        {
            _parent.InitTreeView();
            TreeNode tnRoot = _parent.AddTreeNode("Categories", _sheetOverview, 0, null);
            _parent.AddTreeNode("Overview", _sheetOverview, 5, tnRoot);
            _parent.AddTreeNode("Communications", _sheetComms, 24, tnRoot);
            _parent.AddTreeNode("Gate Configuration", _sheetGateConfig, 7, tnRoot);
            _parent.AddTreeNode("Wireless", _sheetHopeRFV3, 27, tnRoot);
            _parent.AddTreeNode("I/O Expansion Configuration", _sheetIOModules, 7, tnRoot);
            _parent.AddTreeNode("Authentication", _sheetAuthConfig, 26, tnRoot);
            _parent.AddTreeNode("Firmware Upgrade", _sheetProgram, 14, tnRoot);
            _parent.EndInitTreeView();
        }

        /// <summary>
        /// Returns the handler's result, so a port that fails to open reports false to the caller.
        /// </summary>
        public override bool ConnectToDevice(string port)
        {
            return _packetHandler.OpenPort(port);
        }

        /// <summary>
        /// The counts returned by the six LoadRTUData calls are summed into the countdown. For
        /// example, returns of 3, 2, 1, 1, 2 and 1 give 10, and the tenth PacketReceived call
        /// finishes the load.
        /// </summary>
        public override void LoadFromDevice()
        {
            _fLoading = true;
            // Reset before adding, so a count left over from an unfinished operation cannot delay
            // completion.
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.LoadRTUData();
            _outstandingPacketReplies += _sheetGateConfig.LoadRTUData();
            _outstandingPacketReplies += _sheetAuthConfig.LoadRTUData();
            _outstandingPacketReplies += _sheetIOModules.LoadRTUData();
            _outstandingPacketReplies += _sheetComms.LoadRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.LoadRTUData();
        }

        /// <summary>
        /// Only the six SaveRTUData counts are added. The LoadRTUData calls that follow re-read the
        /// sheets, but their returned counts are discarded, so SaveComplete depends on the save
        /// replies alone.
        /// </summary>
        public override void SaveToDevice()
        {
            _fLoading = false;
            _outstandingPacketReplies = 0;
            _outstandingPacketReplies += _sheetOverview.SaveRTUData();
            _outstandingPacketReplies += _sheetGateConfig.SaveRTUData();
            _outstandingPacketReplies += _sheetAuthConfig.SaveRTUData();
            _outstandingPacketReplies += _sheetIOModules.SaveRTUData();
            _outstandingPacketReplies += _sheetComms.SaveRTUData();
            _outstandingPacketReplies += _sheetHopeRFV3.SaveRTUData();
            _sheetOverview.LoadRTUData();
            _sheetGateConfig.LoadRTUData();
            _sheetIOModules.LoadRTUData();
            _sheetAuthConfig.LoadRTUData();
            _sheetComms.LoadRTUData();
            _sheetHopeRFV3.LoadRTUData();
        }

        /// <summary>
        /// Counts one reply down and reports completion once, on the step that reaches zero. At
        /// zero the call returns straight away, so replies beyond the expected number cannot push
        /// the counter negative or report completion twice.
        /// </summary>
        public override void PacketReceived()
        {
            if (_outstandingPacketReplies == 0)
            {
                return;
            }
            _outstandingPacketReplies--;
            if (_outstandingPacketReplies == 0)
            {
                if (_fLoading)
                {
                    // On a load the overview sheet is told before the main form.
                    _sheetOverview.LoadComplete();
                    _parent.LoadComplete();
                    return;
                }
                // Reached only for a save, because the load branch returns above.
                _parent.SaveComplete();
            }
        }

        /// <summary>
        /// Empty for this device, so none of its configuration is written to the ini file.
        /// </summary>
        public override void SaveToDisk(IniFile saveFile)
        {
        }

        /// <summary>
        /// Empty as well, so loading from disk leaves every sheet unchanged.
        /// </summary>
        public override void LoadFromDisk(IniFile loadFile)
        {
        }
    }
}
