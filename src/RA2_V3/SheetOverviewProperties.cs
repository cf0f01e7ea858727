/*
 * Holds one device's identity and two numeric settings for display and editing in a property grid.
 * The three Overview strings are read-only in the grid and start as placeholder text until code
 * assigns them. The campus and card codes are editable, and their attributes ask the grid to check
 * the ranges 0-255 and 0-65535. Each property simply reads or writes its backing field with no
 * checks of its own, so code that sets them directly can store any value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Workbench.HandlerBase;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.RA2_V3
{
    public class SheetOverviewProperties : PropertySheetBase
    {
        /// <summary>
        /// Both codes start at 100, which lies inside both allowed ranges.
        /// </summary>
        private const int DEF_CAMPUS_CODE = 100;
        private const int DEF_CARD_CODE = 100;

        /// <summary>
        /// Resets only the MAC address to its placeholder. Firmware version and product id keep
        /// whatever was last assigned.
        /// </summary>
        public void ClearMacAddress()
        {
            _macAddress = "??????";
        }

        private string _macAddress = "??????";
        /// <summary>
        /// ReadOnly only stops editing in the grid. The public setter still lets code assign the
        /// value.
        /// </summary>
        [DisplayName("MAC Address"), Description("A globally unique address for this device."), Category("Overview")]
        [ReadOnly(true), SortedCategory("Overview", 1)]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        private string _firmwareVer = "v?.??";
        [DisplayName("Firmware Version"), Description("The version of the firmware currently installed in this device."), Category("Overview")]
        [ReadOnly(true), SortedCategory("Overview", 1)]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }

        private string _productId = "????";
        [DisplayName("Product Id"), Description("The internal product identifier for this device."), Category("Overview")]
        [ReadOnly(true), SortedCategory("Overview", 1)]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        private int _campusCode = DEF_CAMPUS_CODE;
        /// <summary>
        /// The validator's upper bound is byte.MaxValue, which gives 0-255 as the description says.
        /// The setter itself accepts any int.
        /// </summary>
        [DisplayName("Campus Code"), Description("The Campus (or Facility) Code is an identifier used to specify a unique location (range 0-255)")]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, (int)byte.MaxValue)]
        [SortedCategory("Device Settings", 2)]
        public int CampusCode
        {
            get { return _campusCode; }
            set { _campusCode = value; }
        }

        private int _cardCode = DEF_CARD_CODE;
        /// <summary>
        /// The upper bound ushort.MaxValue gives the 0-65535 range named in the description.
        /// </summary>
        [DisplayName("Card Code"), Description("The Card Code identifies this RA2 device and should be unique for the Campus Code. (range 0-65535)")]
        [PropertyValidator(typeof(PropertyValidatorRange), 0, (int)ushort.MaxValue)]
        [SortedCategory("Device Settings", 2)]
        public int CardCode
        {
            get { return _cardCode; }
            set { _cardCode = value; }
        }
    }
}
