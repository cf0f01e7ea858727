/*
 * Holds calibration constants for six analogue inputs and the supply battery for display in a
 * property grid. Each constant is set through a write-only property. Each channel has one
 * read-only string property that combines its zero, offset and gain (only offset and gain for the
 * battery), so the grid shows one row per channel. For example, A1Zero = 10, A1Offset = -3 and
 * A1Gain = 512 make the Analogue 1 row read "Zero: 10;    Offset: -3;    Gain: 512".
 */
namespace Workbench.XL4
{
    public class sheetCalibrationProperties
    {

        /// <summary>
        /// Backing values for Analogue 1; they stay 0 until set, so a channel that is never written
        /// shows all zeros.
        /// </summary>
        private int _a1Zero;
        private int _a1Offset;
        private int _a1Gain;

        /// <summary>
        /// SortedProperty 1 to 7 orders the rows by channel, with the battery row last, in its own
        /// Battery Configuration category.
        /// </summary>
        [System.ComponentModel.DisplayName("Analogue 1")]
        [VisualHint.SmartPropertyGrid.SortedProperty(1)]
        [System.ComponentModel.Category("Analogue Configuration")]
        public string A1Calibation
        {
            // The string is rebuilt on every read, so it reflects the latest setter calls without
            // any refresh step in this class.
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a1Zero, _a1Offset, _a1Gain); }
        }

        /// <summary>
        /// Write-only: the value appears in the grid only through A1Calibation, which carries the
        /// display attributes.
        /// </summary>
        public int A1Zero
        {
            set { _a1Zero = value; }
        }

        public int A1Offset
        {
            set { _a1Offset = value; }
        }

        public int A1Gain
        {
            set { _a1Gain = value; }
        }

        /// <summary>
        /// The same three values for Analogue 2, shown through A2Calibation; channels 3 to 6 follow
        /// the same pattern.
        /// </summary>
        private int _a2Zero;
        private int _a2Offset;
        private int _a2Gain;

        [VisualHint.SmartPropertyGrid.SortedProperty(2)]
        [System.ComponentModel.Category("Analogue Configuration")]
        [System.ComponentModel.DisplayName("Analogue 2")]
        public string A2Calibation
        {
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a2Zero, _a2Offset, _a2Gain); }
        }

        public int A2Zero
        {
            set { _a2Zero = value; }
        }

        public int A2Offset
        {
            set { _a2Offset = value; }
        }

        public int A2Gain
        {
            set { _a2Gain = value; }
        }


        private int _a3Zero;
        private int _a3Offset;
        private int _a3Gain;

        [System.ComponentModel.DisplayName("Analogue 3")]
        [VisualHint.SmartPropertyGrid.SortedProperty(3)]
        [System.ComponentModel.Category("Analogue Configuration")]
        public string A3Calibation
        {
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a3Zero, _a3Offset, _a3Gain); }
        }

        public int A3Zero
        {
            set { _a3Zero = value; }
        }

        public int A3Offset
        {
            set { _a3Offset = value; }
        }

        public int A3Gain
        {
            set { _a3Gain = value; }
        }

        private int _a4Zero;
        private int _a4Offset;
        private int _a4Gain;

        [System.ComponentModel.DisplayName("Analogue 4")]
        [VisualHint.SmartPropertyGrid.SortedProperty(4)]
        [System.ComponentModel.Category("Analogue Configuration")]
        public string A4Calibation
        {
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a4Zero, _a4Offset, _a4Gain); }
        }

        public int A4Zero
        {
            set { _a4Zero = value; }
        }

        public int A4Offset
        {
            set { _a4Offset = value; }
        }

        public int A4Gain
        {
            set { _a4Gain = value; }
        }

        private int _a5Zero;
        private int _a5Offset;
        private int _a5Gain;

        [System.ComponentModel.Category("Analogue Configuration")]
        [System.ComponentModel.DisplayName("Analogue 5")]
        [VisualHint.SmartPropertyGrid.SortedProperty(5)]
        public string A5Calibation
        {
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a5Zero, _a5Offset, _a5Gain); }
        }

        public int A5Zero
        {
            set { _a5Zero = value; }
        }

        public int A5Offset
        {
            set { _a5Offset = value; }
        }

        public int A5Gain
        {
            set { _a5Gain = value; }
        }

        private int _a6Zero;
        private int _a6Offset;
        private int _a6Gain;

        [VisualHint.SmartPropertyGrid.SortedProperty(6)]
        [System.ComponentModel.DisplayName("Analogue 6")]
        [System.ComponentModel.Category("Analogue Configuration")]
        public string A6Calibation
        {
            get { return string.Format("Zero: {0};    Offset: {1};    Gain: {2}", _a6Zero, _a6Offset, _a6Gain); }
        }

        public int A6Zero
        {
            set { _a6Zero = value; }
        }

        public int A6Offset
        {
            set { _a6Offset = value; }
        }

        public int A6Gain
        {
            set { _a6Gain = value; }
        }

        /// <summary>
        /// The battery has no zero value, so its row shows only offset and gain.
        /// </summary>
        private int _batOffset;
        private int _batGain;

        [System.ComponentModel.DisplayName("Supply Battery")]
        [VisualHint.SmartPropertyGrid.SortedProperty(7)]
        [System.ComponentModel.Category("Battery Configuration")]
        public string BatteryCalibation
        {
            // For example, BatOffset 5 and BatGain 1000 give "Offset: 5;    Gain: 1000".
            get { return string.Format("Offset: {0};    Gain: {1}", _batOffset, _batGain); }
        }

        public int BatOffset
        {
            set { _batOffset = value; }
        }

        public int BatGain
        {
            set { _batGain = value; }
        }
    }
}
