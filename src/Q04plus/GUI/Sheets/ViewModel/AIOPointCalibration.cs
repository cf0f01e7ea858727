/*
 * Holds editable copies of the two raw calibration values of an analogue point for the
 * property-sheet view.
 */
using VisualHint.SmartPropertyGrid;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class AIOPointCalibration
    {
        /// <summary>
        /// Values are copied once, so later changes on either side are not seen by the other.
        /// </summary>
        public AIOPointCalibration (Model.AIOPointCalibration dataIOPoint)
        {
            m_value1 = dataIOPoint.Value1;
            m_value2 = dataIOPoint.Value2;
        }

        private int m_value1;
        private int m_value2;
        private string m_valueTemplate = "Raw 10%: {0}, Raw 90%: {1}";

        public int Value1 {
            get {
                return m_value1;
            }
            set {
                m_value1 = value;
            }
        }
        public int Value2 {
            get {
                return m_value2;
            }
            set {
                m_value2 = value;
            }
        }
    }
}
