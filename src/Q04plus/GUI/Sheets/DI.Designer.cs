using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using Workbench.Q04plus.Model;

namespace Workbench.Q04plus.GUI.Sheets
{
    public class DI : IO
    {
        #region Construction
        public DI(Q04plus parent)
            : base(parent)
        {
            PointLabel = "Digital Input";
            SheetTitle = "Digital Inputs";

            m_dataPoller.ADataType = DataPoller.IOType.Digital;
            m_dataPoller.ADirection = DataPoller.Direction.Input;
        }

        #endregion

        #region Overriden Methods

        protected override bool HasRawValues() { return false; }

        protected override int GetPointCount(IOModule ioModule) { return ioModule.DI; }

        protected override IOPoint GetPointValue(string value)
        {
            return new DIOPoint((byte)GetDigitalPointValue(value));
        }
        protected override DataType GetDataType(DataPoller.DataViewType type)
        {
            DataType ret;
            switch (type)
            {
                case DataPoller.DataViewType.Real: ret = DataType.TYPE_RDI; break;
                case DataPoller.DataViewType.Telemetry: ret = DataType.TYPE_TDI; break;
                case DataPoller.DataViewType.Notional: ret = DataType.TYPE_NDI; break;
                default: ret = DataType.TYPE_TDI; break;
            }

            return ret;
        }

        #endregion
    }
}
