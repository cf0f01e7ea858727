/*
 * Carries four read-only device identity strings (MAC address, firmware version, product id and
 * PIN) for display in a single Overview category of a property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using VisualHint.SmartPropertyGrid;

namespace Workbench.SmsLite
{
    /// <summary>
    /// Implemention of overview property sheet
    /// </summary>
    class SheetOverviewProperties
    {
        /// <summary>
        /// ReadOnly(true) stops editing in the grid only, and the public setters remain so that
        /// code can fill in the values.
        /// </summary>
        [DisplayName("MAC Address"), Description("A globally unique address for this device."), ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        [DisplayName("Firmware Version"), Description("The version of the firmware currently installed in this device."), ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }

        [DisplayName("Product Id"), Description("The internal product identifier for this device."), ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        [DisplayName("PIN"), Description("The PIN for this device."), ReadOnly(true)]
        [SortedCategory("Overview", 1)]
        public string Pin
        {
            get { return _pin; }
            set { _pin = value; }
        }

        /// <summary>
        /// These question-mark placeholders are what the sheet shows until real values are
        /// assigned.
        /// </summary>
        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";
        private string _pin = "???";
    }
}
