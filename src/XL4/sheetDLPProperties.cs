/*
 * Status and statistics for a loaded DLP, shaped for a SmartPropertyGrid. The attributes on each
 * property set its category, display name, help text, read-only state and sort position. Only the
 * rate is editable in the grid, and it is shown with an "ms" unit and checked against a 50–2500
 * range. The state and run texts start as "N/A" and the statistics start at zero until something
 * assigns them.
 */
using System;
using System.ComponentModel;

using Comms.XL4;
using VisualHint.SmartPropertyGrid;

namespace Workbench.XL4
{
    public class sheetDLPProperties
    {
        #region Members

        private String _dlpState;
        private String _dlpRun;
        private uint _dlpExecCount = 0;
        private uint _dlpTotalTime = 0;
        private Int32 _dlpRate = 500;
        private Byte _dlpMinTime = 0;
        private Byte _dlpMaxTime = 0;

        /// <summary>
        /// The sheet that created these properties, kept for passing messages back to it.
        /// </summary>
        private sheetDLP _parent;          // Reference to parent for messaging purposes

        #endregion

        #region Class constructor

        public sheetDLPProperties(sheetDLP parent)
        {
            _parent = parent;

            _dlpState = "N/A";
            _dlpRun = "N/A";
        }

        #endregion

        #region Properties

        [Category("DLP Status"),                                        // Categorised for display in the grid
                DisplayName("DLP State"),
                Description("Indicates if there is a DLP loaded or not."),
                ReadOnly(true),
                SortedProperty(1)]
        public string DLPState
        {
            get { return _dlpState; }
            set { _dlpState = value; }
        }

        [Category("DLP Status"), 
                DisplayName("DLP Run"),
                Description("Indicates if the loaded DLP is running or paused"),
                ReadOnly(true),
                SortedProperty(2)]
        public string DLPRunning
        {
            get { return _dlpRun; }
            set { _dlpRun = value; }
        }

        /// <summary>
        /// This ties the constant "ms" to DLPRate as its "unit" value, which the unit look and
        /// editor on DLPRate display beside the number.
        /// </summary>
        [ValueAddedToProperty("unit", "DLPRate")]
        public string DLPRateUnit
        {
            get { return "ms"; }
        }


        /// <summary>
        /// The validator limits grid edits to 50–2500. The setter itself accepts any Int32, so code
        /// that assigns DLPRate directly is not range-checked.
        /// </summary>
        [Category("DLP Status"),
                DisplayName("DLP Rate"),
                Description("Specifies in milliseconds how often the DLP gets executed (50 to 2500)"),
                PropertyLook(typeof(PropertyUnitLook)),
                PropertyFeel("editunit"),
                PropertyValidator(typeof(WorkshopPropertyGrid.PropertyValidatorRange), 50, 2500),
                SortedProperty(3)]
        public Int32 DLPRate
        {
            get { return _dlpRate; }
            set { _dlpRate = value; }
        }

        /// <summary>
        /// The SortedProperty numbers set the order of rows in the grid, from state (1) through max
        /// time (8).
        /// </summary>
        [Category("Statistics"), 
                DisplayName("Execution Count"),
                Description("Statistics associated with the current running DLP. " + 
                            "These can be used in order to optimise the DLP Rate."),
                ReadOnly(true),
                SortedProperty(4)]
        public uint ExecCount
        {
            get { return _dlpExecCount; }
            set { _dlpExecCount = value; }
        }

        [Category("Statistics"), 
                DisplayName("Total Time"),
                Description("Statistics associated with the current running DLP. These can be used in order to optimise the DLP Rate."), 
                ReadOnly(true),
                SortedProperty(5)]
        public uint TotalTime
        {
            get { return _dlpTotalTime; }
            set { _dlpTotalTime = value; }
        }

        /// <summary>
        /// The timing fields are bytes, so each holds only 0 to 255.
        /// </summary>
        [Category("Statistics"), 
                DisplayName("Min Time"),
                Description("Statistics associated with the current running DLP. These can be used in order to optimise the DLP Rate."), 
                ReadOnly(true),
                SortedProperty(7)]
        public Byte MinTime
        {
            get { return _dlpMinTime; }
            set { _dlpMinTime = value; }
        }

        [Category("Statistics"), 
                DisplayName("Max Time"),
                Description("Statistics associated with the current running DLP. These can be used in order to optimise the DLP Rate."), 
                ReadOnly(true),
                SortedProperty(8)]
        public Byte MaxTime
        {
            get { return _dlpMaxTime; }
            set { _dlpMaxTime = value; }
        }

        #endregion
    }
}
