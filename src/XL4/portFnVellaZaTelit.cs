using VellaZa.Controls;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;

namespace Workbench.XL4 {
    /// <summary>
    /// This port function provides cellular telco functions for Encounter RTUs
    /// </summary>
    public class portFnVellaZaTelit : portFnGPRS {
        #region Constants

        private const string _portFnName = "VellaZa CM910 Modem";

        #endregion Constants

        #region Constructor/Destructor

        /// <summary>
        /// Constructor - sets the default handlers
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="packetHandler"></param>
        public portFnVellaZaTelit(guiXL4 parent, Comms.XL4.XL4PacketHandler packetHandler)
            : base(parent, packetHandler) {
        }

        /// <summary>
        /// Gets a friendly named description for this port
        /// </summary>
        public override string PortFunctionName {
            get { return _portFnName; }
        }

        /// <summary>
        /// The baud rate is fixed for this modem and cannot be set by the user.
        /// </summary>
        public override Comms.XL4.XL4PacketHandler.RS232BaudRates PortBaudRate {
            get { return Comms.XL4.XL4PacketHandler.RS232BaudRates.Baud115200; }
        }

        #endregion Constructor/Destructor
    }
}
