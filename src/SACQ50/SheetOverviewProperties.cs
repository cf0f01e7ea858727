/*
 * Holds device overview and settings values for a property grid. Its category attributes carry
 * order numbers, 1 for the Overview group and 2 for the daylight-saving and mode groups, and the
 * daylight-saving properties also carry their own order from 1 to 4. The firmware, MAC and product
 * fields start as placeholder text until code assigns real values, and ReadOnly marks stop only
 * grid edits. Every RuntimeHours assignment raises a flag that code reads and resets through
 * IsRuntimeHoursEdited, which the grid does not show. The nested converter removes RuntimeHours
 * from the grid outside the domain that Program.IsVellaZa checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using Comms.SACQ50;
using Workbench.HandlerBase;
using WorkshopPropertyGrid;
using VisualHint.SmartPropertyGrid;

namespace Workbench.SACQ50
{
    /// <summary>
    /// Overview sheet for the SAC-Q50. RuntimeHours is shown only inside the VellaZa domain.
    /// </summary>
    [TypeConverter(typeof(SheetOverviewProperties.PropertiesConverter))]
    class SheetOverviewProperties
    {
        private string _firmwareVer = "v?.??";     //Firmware version
        private string _macAddress = "??????";     //MAC address
        private string _productId = "????";        //Product Id
        /// <summary>
        /// Starts at zero until the device value or a grid edit is assigned through RuntimeHours.
        /// </summary>
        private TimeSpan _runtimeHours = TimeSpan.Zero;
        private String _dlsStart = "Unknown";
        private String _dlsEnd = "Unknown";
        private SACQ50PacketHandler.eSACQ50Mode _sacq50Mode = SACQ50PacketHandler.eSACQ50Mode.modeB;        

        /// <summary>
        /// Becomes true on any RuntimeHours assignment, including one made by code, and stays true
        /// until IsRuntimeHoursEdited is set back to false.
        /// </summary>
        private bool _fRuntimeHoursEdited = false;
        private bool _useDLS = false;
        private bool _inDLS = false;
        /// <summary>
        /// Backs IPBAddress. It starts at 0, below the 1 to 255 range of the grid validator, and
        /// the setter accepts any int.
        /// </summary>
        private int _ipdAddress = 0;

        /// <summary>
        /// Hidden from the grid, but public so code can test and clear the edit flag.
        /// </summary>
        [Browsable(false)]
        public bool IsRuntimeHoursEdited
        {
            get { return (_fRuntimeHoursEdited); }
            set { _fRuntimeHoursEdited = value; }
        }

        [DisplayName("Firmware Version"), SortedCategoryAttribute("Overview", 1), Description("The version of the firmware currently installed in this device."), ReadOnly(true)]
        public string FirmwareVer
        {
            get { return (_firmwareVer); }
            set { _firmwareVer = value; }
        }

        [DisplayName("MAC Address"), SortedCategoryAttribute("Overview", 1), Description("A globally unique address for this device."), ReadOnly(true)]
        public string MACAddress
        {
            get { return (_macAddress); }
            set { _macAddress = value; }
        }

        [DisplayName("Product Id"), SortedCategoryAttribute("Overview", 1), Description("The internal product identifier for this device."), ReadOnly(true)]
        public string ProductId
        {
            get { return (_productId); }
            set { _productId = value; }
        }

        [DisplayName("Runtime Hours"), SortedCategoryAttribute("Overview", 1), Description("The length of time that the device has actually been powered up"), TypeConverter(typeof(RuntimeHoursTypeConverter)), Editor(typeof(RuntimeHoursEditor), typeof(UITypeEditor))]
        public TimeSpan RuntimeHours
        {
            get { return (_runtimeHours); }
            set
            {
                _runtimeHours = value;
                // Setting the flag here means an assignment of the same value still counts as an
                // edit.
                _fRuntimeHoursEdited = true;
            }
        }

        /// <summary>
        /// This is the only editable property in the daylight-saving group; the other three are
        /// read-only in the grid and are filled in by code.
        /// </summary>
        [DisplayName("Use Daylight Saving"), SortedPropertyAttribute(1), SortedCategoryAttribute("Day Light Savings", 2), Description("Set this to get the RTU to automatically adjust for daylight saving"), TypeConverter(typeof(BooleanYesNoTypeConverter))]
        public bool UseDLS
        {
            get { return (_useDLS); }
            set { _useDLS = value; }
        }

        [DisplayName("In Daylight Saving"), SortedPropertyAttribute(2), SortedCategoryAttribute("Day Light Savings", 2), Description("The RTU has adjusted for daylight saving"), TypeConverter(typeof(BooleanYesNoTypeConverter)), ReadOnly(true)]
        public bool InDLS
        {
            get { return (_inDLS); }
            set { _inDLS = value; }
        }

        [DisplayName("DLS Start Date"), SortedPropertyAttribute(3), SortedCategoryAttribute("Day Light Savings", 2), Description("Shows the start date for daylight saving in the current time zone"), ReadOnly(true)]
        public String DLSStart
        {
            get { return (_dlsStart); }
            set { _dlsStart = value; }
        }

        [DisplayName("DLS End Date"), SortedPropertyAttribute(4), SortedCategoryAttribute("Day Light Savings", 2), Description("Shows the end date for daylight saving in the current time zone"), ReadOnly(true)]
        public String DLSEnd
        {
            get { return (_dlsEnd); }
            set { _dlsEnd = value; }
        }

        [DisplayName("SAC-Q50 Mode"), SortedCategoryAttribute("SAC-Q50 Setting", 2), TypeConverter(typeof(EnumDescriptionTypeConverter)), Description("Set the SAC-Q50 setting mode building or gate")]
        public SACQ50PacketHandler.eSACQ50Mode SACQ50Mode
        {
            get { return (_sacq50Mode); }
            set { _sacq50Mode = value; }
        }

        /// <summary>
        /// The range validator acts only on grid edits.
        /// </summary>
        [DisplayName("IPB Address"), SortedCategoryAttribute("SAC-Q50 Setting", 2), PropertyValidator(typeof(PropertyValidatorRange), 1, 255), Description("IPB Address")]
        public Int32 IPBAddress
        {
            get { return _ipdAddress; }
            set { _ipdAddress = value; }
        }

        public class PropertiesConverter : ExpandableObjectConverter
        {

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> pdc = new List<PropertyDescriptor>();

                // The list starts from the base converter's descriptors, so every other property
                // keeps its attributes; the filter drops only by name.
                PropertyDescriptorCollection pdcCollection = base.GetProperties(context, value, attributes);

                foreach (PropertyDescriptor pdescriptor in pdcCollection)
                {
                    // RuntimeHours is left out outside the VellaZa domain, so those users cannot
                    // edit it.
                    if ((pdescriptor.Name == "RuntimeHours") && (!Program.IsVellaZa()))
                        continue;
                    pdc.Add(pdescriptor);
                }

                // The collection is read-only, as in the settings sheet's converter.
                return new PropertyDescriptorCollection(pdc.ToArray(), true);
            }
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                // Returning true tells the grid that this converter supplies the property list.
                return (true);
            }
        }
    }
}
