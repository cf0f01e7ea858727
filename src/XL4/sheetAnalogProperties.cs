/*
 * Data object edited in the XL4 analogue sheet's property grid. It holds one range for each of six
 * channels, a differential flag for channels 1 and 3, and an input/output flag for channels 5 and
 * 6. The attributes set each row's label, category, help text and order. The differential setters
 * call back into the owning sheetAnalogConfig, so dependent rows are enabled or disabled as soon
 * as a flag changes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using VisualHint.SmartPropertyGrid;

using Comms.XL4;

using Workbench.HandlerBase;

namespace Workbench.XL4
{
    public class sheetAnalogProperties
    {
        /// <summary>
        /// The owning sheet, used only to call UpdateDifferentials; a null parent turns those calls
        /// off.
        /// </summary>
        private sheetAnalogConfig _parent;

        //Properties
        private XL4PacketHandler.AnalogRange _an1Range;
        /// <summary>
        /// True when channel 1 is differential; sheetAnalogConfig saves it as "Differential" in the
        /// INI file.
        /// </summary>
        private bool _an1Differential;
        private XL4PacketHandler.AnalogRange _an2Range;
        private XL4PacketHandler.AnalogRange _an3Range;
        private bool _an3Differential;
        private XL4PacketHandler.AnalogRange _an4Range;
        private XL4PacketHandler.AnalogRange _an5Range;
        /// <summary>
        /// True means input and false means output, matching "Input" and "Output" in the INI file.
        /// </summary>
        private bool _an5Input;
        private XL4PacketHandler.AnalogRange _an6Range;
        private bool _an6Input;

        /// <summary>
        /// The properties start at each type's default value until a device reply or a file load
        /// fills them.
        /// </summary>
        public sheetAnalogProperties(sheetAnalogConfig parent)
        {
            _parent = parent;
        }

        #region Properties
        //
        // Analog 1 Properties
        //
        [DisplayName("Analogue 1: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(1)]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog1Range
        {
            get { return _an1Range; }
            // A plain store with no side effects, unlike the differential setters; the range
            // setters for channels 2 to 6 behave the same way.
            set
            {
                _an1Range = value;

            }
        }
        /// <summary>
        /// SortedProperty numbers 1 to 10 fix the row order, and this row is 2, just after channel
        /// 1's range. The two PropertyValueDisplayedAs strings label the bool in the grid.
        /// </summary>
        [DisplayName("Analogue 1: Configured as")]
        [Category("Analogue Configuration")]
        [Description("Single Ended refers to the input voltage or current is reference to ground. A differential provides for none ground referenced or as a current loop.")]
        [SortedProperty(2)]
        [PropertyValueDisplayedAs("Differential Input", "Singled Ended Input")]        
        public bool Analog1Differential
        {
            get { return _an1Differential; }
            set 
            { 
                // The value is stored before the parent is called, so UpdateDifferentials reads
                // the new value.
                _an1Differential = value;
                // This also fires during sheetAnalogConfig's reply handler and LoadFromDisk, not
                // only on user edits.
                if (_parent != null)
                    _parent.UpdateDifferentials();
            }
        }
        
        //
        // Analog 2 Properties
        //
        [DisplayName("Analogue 2: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(3)]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog2Range
        {
            get { return _an2Range; }
            set
            {
                _an2Range = value;

            }
        }

        //
        // Analog 3 Properties
        //
        [DisplayName("Analogue 3: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(4)]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog3Range
        {
            get { return _an3Range; }
            set
            {
                _an3Range = value;

            }
        }
        [DisplayName("Analogue 3: Configured as")]
        [Category("Analogue Configuration")]
        [Description("Single Ended refers to the input voltage or current is reference to ground. A differential provides for none ground referenced or as a current loop.")]
        [SortedProperty(5)]
        [PropertyValueDisplayedAs("Differential Input", "Singled Ended Input")]
        public bool Analog3Differential
        {
            get { return _an3Differential; }
            set
            {
                _an3Differential = value;
                // Same pattern as channel 1; UpdateDifferentials ties this flag to grid id 6.
                if (_parent != null)
                    _parent.UpdateDifferentials();
            }
        }

        //
        // Analog 4 Properties
        //
        [DisplayName("Analogue 4: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(6)]
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog4Range
        {
            get { return _an4Range; }
            set
            {
                _an4Range = value;

            }
        }

        //
        // Analog 5 Properties
        //
        [DisplayName("Analogue 5: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(7)]        
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog5Range
        {
            get { return _an5Range; }
            set
            {
                _an5Range = value;

            }
        }
        /// <summary>
        /// Unlike channels 1 and 3, the type flags of channels 5 and 6 don't call back to the
        /// parent, so changing them enables or disables no rows.
        /// </summary>
        [DisplayName("Analogue 5: Configured as")]
        [Category("Analogue Configuration")]
        [Description("Specifies if this analogue will be used as an additional input or an output.")]
        [SortedProperty(8)]       
        [PropertyValueDisplayedAs("Analogue Input", "Analogue Output")]
        public bool Analog5Type
        {
            get { return _an5Input; }
            set { _an5Input = value; }
        }

        //
        // Analog 6 Properties
        //
        [DisplayName("Analogue 6: Range")]
        [Category("Analogue Configuration")]
        [Description("Specifies which of the different voltage or current setting this analog will operate as.")]
        [SortedProperty(9)]        
        [TypeConverter(typeof(EnumDescriptionTypeConverter))]
        public XL4PacketHandler.AnalogRange Analog6Range
        {
            get { return _an6Range; }
            set
            {
                _an6Range = value;

            }
        }
        /// <summary>
        /// Same meaning as Analog5Type, for channel 6: true is input.
        /// </summary>
        [DisplayName("Analogue 6: Configured as")]
        [Category("Analogue Configuration")]
        [Description("Specifies if this analogue will be used as an additional input or an output.")]
        [SortedProperty(10)]       
        [PropertyValueDisplayedAs("Analogue Input", "Analogue Output")]
        public bool Analog6Type
        {
            get { return _an6Input; }
            set { _an6Input = value; }
        }

        #endregion
    }
}
