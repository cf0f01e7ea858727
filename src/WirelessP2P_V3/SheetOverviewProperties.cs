/*
 * Holds the identity and runtime-hours values shown in a property grid for one device, with "?"
 * placeholders until values are assigned. Assigning RuntimeHours also raises RuntimeHoursEdited, a
 * flag hidden from the grid that stays true until something sets it false. This lets callers tell
 * a changed hours value from the untouched default.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

using VellaZa.Controls;



using Workbench;
using Workbench.HandlerBase;



namespace Workbench.WirelessP2P_V3
{
	public class SheetOverviewProperties : PropertySheetBase
	{
        /// <summary>
        /// Puts only the MAC back to its placeholder, so a stale address is not shown. The other
        /// fields keep their values.
        /// </summary>
        public void ClearMacAddress()
        {
            _macAddress = "??????";
        }


        [ReadOnly(true)]
        [Category("Overview")]
        [Description("A globally unique address for this device.")]
        [DisplayName("MAC Address")]
        public string MACAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }
       
        [ReadOnly(true)]
        [Category("Overview")]
        [Description("The version of the firmware currently installed in this device.")]
        [DisplayName("Firmware Version")]
        public string FirmwareVer
        {
            get { return _firmwareVer; }
            set { _firmwareVer = value; }
        }
      
        [ReadOnly(true)]
		[Category("Overview")]
		[Description("The internal product identifier for this device.")]
		[DisplayName("Product Id")]
		public string ProductId
		{
			get { return _productId; }
			set { _productId = value; }
		}

        [Browsable(false)]
        public bool RuntimeHoursEdited
        {
            get { return _fRuntimeHoursEdited; }
            set { _fRuntimeHoursEdited = value; }
        }

        [Category("Overview")]
        [Description("The length of time that the device has actually been powered up")]
        [DisplayName("Runtime Hours")]
        [TypeConverter(typeof(RuntimeHoursTypeConverter))]
        [Editor(typeof(RuntimeHoursEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TimeSpan RuntimeHours
        {
            get { return _runtimeHours; }
            // Any assignment marks the hours as edited, even one of the same value or one made by
            // code rather than the grid editor. Code that loads a device value here must clear
            // RuntimeHoursEdited afterwards if the load is not to count as an edit.
            set { _runtimeHours = value; _fRuntimeHoursEdited = true; ; }
        }


        private string _macAddress = "??????";
        private string _firmwareVer = "v?.??";
        private string _productId = "????";

        private TimeSpan _runtimeHours = TimeSpan.Zero;
        private bool _fRuntimeHoursEdited = false;

	}
}
