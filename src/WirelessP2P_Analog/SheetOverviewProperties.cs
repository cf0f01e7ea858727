/*
 * Holds the overview values that a property grid shows for this device: the MAC address, firmware
 * version and product id as read-only text, and a runtime span with its own converter and editor.
 * The text fields start as question-mark placeholders until real values are stored, and
 * ClearMacAddress puts the MAC placeholder back. Every write to RuntimeHours also raises a flag
 * that code can read or reset through RuntimeHoursEdited.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Workbench.HandlerBase;

namespace Workbench.WirelessP2P_Analog
{
    public class SheetOverviewProperties : HandlerBase.PropertySheetBase
    {
        private string _macAddress = "??????";

        private string _firmwareVer = "v?.??";

        private string _productId = "????";

        private TimeSpan _runtimeHours = TimeSpan.Zero;

        private bool _fRuntimeHoursEdited;

        /// <summary>
        /// Restores the placeholder the field starts with, so the grid shows an unknown address
        /// again.
        /// </summary>
        public void ClearMacAddress()
        {
            _macAddress = "??????";
        }

        /// <summary>
        /// Browsable(false) keeps this flag out of the grid, so only code can read or reset it.
        /// </summary>
        [Browsable(false)]
        public bool RuntimeHoursEdited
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

        [Description("A globally unique address for this device.")]
        [Category("Overview")]
        [DisplayName("MAC Address")]
        [ReadOnly(true)]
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

        [Category("Overview")]
        [DisplayName("Firmware Version")]
        [Description("The version of the firmware currently installed in this device.")]
        [ReadOnly(true)]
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

        [Category("Overview")]
        [DisplayName("Product Id")]
        [Description("The internal product identifier for this device.")]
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
        /// The only row the grid lets the user edit, since the other three are marked ReadOnly.
        /// </summary>
        [Category("Overview")]
        [DisplayName("Runtime Hours")]
        [Description("The length of time that the device has actually been powered up")]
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
                // Set on every assignment, including one from code that stores a value read from
                // the device.
                _fRuntimeHoursEdited = true;
            }
        }
    }
}
