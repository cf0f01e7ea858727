/*
 * Holds the values a property grid shows for Change of State reporting: whether it is on, the
 * seconds between short retries, how many short retries there are, and the minutes before a long
 * retry. Grid attributes on each property set its category, label, order, editor look and allowed
 * range. SingleCOS is a separate per-module on/off flag, labelled with the module's name and
 * address.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.XL4
{
    //===============================================================
    // This is the properties object

    #region COS Properties
    public class sheetCOSProperties
    {
        #region DigInCOSEnabled
        /// <summary>
        /// Defaults to false, so COS starts off.
        /// </summary>
        private bool _cosEnabled;

        [PropertyLook(typeof(PropertyCheckboxLook)),
        PropertyFeel("checkbox"),
        PropertyValueDisplayedAs("Yes", "No"),
        Category("Change of State Configuration"),
        DisplayName("COS Enabled"),
        Description("Indicates if the RTU should send Change of State (COS) packet when ever the digital inputs change state."),
        SortedProperty(1)
        ]
        public bool COSEnabled
        {
            get
            {
                return _cosEnabled;
            }
            set
            {
                _cosEnabled = value;
            }
        }

        #region ShortRetry
        /// <summary>
        /// Fixed text passed to the grid as the "unit" value of ShortRetry, which uses
        /// PropertyUnitLook and the editunit feel.
        /// </summary>
        [ValueAddedToProperty("unit", "ShortRetry")]
        public string ShortRetryUnit
        {
            get
            {
                return "Seconds";
            }
        }

        /// <summary>
        /// Starts at 1, the lowest value the 1 to 255 validator allows. The setter itself accepts
        /// any int; the range is declared only by the attribute.
        /// </summary>
        private int _shortRetry = 1;

        [
        PropertyLook(typeof(PropertyUnitLook)), PropertyFeel("editunit"),
        DisplayName("Short Retry"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 255),
        Category("Change of State Configuration"),
        Description("If the RTU fails to send a COS packet this specifies the number of seconds before a retry occurs."),
        SortedProperty(2)
        ]
        public int ShortRetry
        {
            get
            {
                return _shortRetry;
            }
            set
            {
                _shortRetry = value;
            }
        }
        #endregion

        #region NumRetries
        /// <summary>
        /// The allowed range here is 1 to 254, one less than the two retry periods.
        /// </summary>
        private int _numRetries = 1;

        [
        DisplayName("Num Retries"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 254),
        Category("Change of State Configuration"),
        Description("This specifies how may short retries occur before we wait for the long retry period."),
        SortedProperty(3)
        ]
        public int NumRetries
        {
            get
            {
                return _numRetries;
            }
            set
            {
                _numRetries = value;
            }
        }
        #endregion

        #region LongRetry
        /// <summary>
        /// Follows the same pattern as ShortRetryUnit, giving LongRetry a unit of minutes.
        /// </summary>
        [ValueAddedToProperty("unit", "LongRetry")]
        public string LongRetryUnit
        {
            get
            {
                return "Minutes";
            }
        }

        private int _longRetry = 1;

        [
        PropertyLook(typeof(PropertyUnitLook)), PropertyFeel("editunit"),
        DisplayName("Long Retry"),
        PropertyValidator(typeof(PropertyValidatorRange), 1, 255),
        Category("Change of State Configuration"),
        Description("When all of the short retries have failed, this specifies how many minutes to wait before trying again."),
        SortedProperty(4)
        ]
        public int LongRetry
        {
            get
            {
                return _longRetry;
            }
            set
            {
                _longRetry = value;
            }
        }
        #endregion
        #endregion
    }
    #endregion

    #region SingleCOSitem

    /// <summary>
    /// One instance per module, with its own checkbox flag and a label that is fixed when the
    /// instance is built.
    /// </summary>
    public class SingleCOS
    {
        [
        PropertyLook(typeof(PropertyCheckboxLook)),
        PropertyFeel("checkbox"),
        PropertyValueDisplayedAs("On", "Off")
        ]
        public bool COSEnabled
        {
            get
            {
                return _cosEnabled;
            }
            set
            {
                _cosEnabled = value;
            }
        }
        private bool _cosEnabled;

        private string _cosCategory = "none";

        /// <summary>
        /// Builds the label from the name and address, so a module named Input at address 5 gives
        /// "Input (Addr:5)". This is the only constructor, so the "none" default is always
        /// replaced.
        /// </summary>
        public SingleCOS(string ModuleName, int ModuleAddr)
        {
            _cosCategory = String.Format("{0} (Addr:{1})", ModuleName,
                                                          ModuleAddr);
        }
        public string COSCategory()
        {
            return _cosCategory;
        }
    }

    #endregion
}
