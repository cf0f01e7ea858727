using System.Windows.Forms;
using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;
using VisualHint.SmartPropertyGrid.SpgSfpeAdapter;
using WorkshopPropertyGrid;

namespace Workbench.XL4 {
    /// <summary>
    /// This port function provides cellular telco functions for Encounter RTUs
    /// </summary>
    public class portFnEM770W : portFnGPRS {
        #region Constants

        private const string _portFnName = "Maxon EM770W Modem";

        #endregion Constants

        #region Constructor/Destructor

        /// <summary>
        /// Constructor - sets the default handlers
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="packetHandler"></param>
        public portFnEM770W(guiXL4 parent, Comms.XL4.XL4PacketHandler packetHandler)
            : base(parent, packetHandler) {
            // These must be cleared before LoadDeviceFunctionSpecificProperties runs. PDP values
            // are still loaded, saved and sent even though they are hidden.
            _displayPDPAddress = false;
            _displayRSSIValue = false;
            _displayModemFirmwareVer = false;
        }

        /// <summary>
        /// Gets a friendly named description for this port
        /// </summary>
        public override string PortFunctionName {
            get { return _portFnName; }
        }

        public override Comms.XL4.XL4PacketHandler.RS232BaudRates PortBaudRate {
            get { return Comms.XL4.XL4PacketHandler.RS232BaudRates.Baud38400; }
        }

        #endregion Constructor/Destructor
    }
}
