/*
 * Holds the RTU address that DATRAN uses to reach this unit, shown as one property in the settings
 * grid. The value lives in one field that the grid, the device reply, the save path and the INI
 * file all share. Loading adds the grid row and can ask the device for its address, and the reply
 * arrives later through the packet handler's event. Saving sends the address to the device and
 * passes it to the parent.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Comms.XL4;
using VellaZa.Controls;
namespace Workbench.XL4
{
    /// <summary>
    /// port function for serial base communications with DATRAN
    /// </summary>
    public class portFnDATRANBaseComms : portFnBase
    {
        private const string _portFnName = "DATRAN Base Comms";
        private const string Category = "Module";

        public override string PortFunctionName
        {
            get { return ( _portFnName ); }
        }

        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        private XL4PacketHandler _packetHandler;
        private guiXL4 _parent;

        /// <summary>
        /// Starts at 1 until a device reply or a disk load replaces it; the grid validator limits
        /// edits to 1 to 250.
        /// </summary>
        private int _rtuAddress = 1;
        [PropertyValidator( typeof( WorkshopPropertyGrid.PropertyValidatorRange ), 1, 250 )]
        public int RTUAddress
        {
            get { return ( _rtuAddress ); }
            set { _rtuAddress = value; }
        }

        public portFnDATRANBaseComms( guiXL4 parent, XL4PacketHandler packetHandler )
        {
            _packetHandler = packetHandler;
            _parent = parent;

            _packetHandler.PacketReadBaseCommsAddressReply += new PacketReadBaseCommsAddressReplyDelegate( _packetHandler_PacketReadBaseCommsAddressReply );
        }

        public override void LoadDeviceFunctionSpecificProperties( WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU )
        {
            _wpgSettings = wpgSettings;

            _wpgSettings.AppendProperty( rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)" );
            // The request does not wait for an answer: the grid first shows the current field, and
            // the reply handler updates it.
            if( loadFromRTU )
                _packetHandler.SendReadBaseCommsAddress();
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            _packetHandler.SendWriteBaseCommsAddress( _rtuAddress );
            _parent.UpdateMasterAddress( _rtuAddress );
        }

        private void _packetHandler_PacketReadBaseCommsAddressReply( int address )
        {
            _rtuAddress = address;

            // The grid is only known once the properties have been loaded, so a reply that arrives
            // earlier just updates the field.
            if( !( _wpgSettings is null ) )
                _wpgSettings.Refresh();
        }

        public override void LoadFromDisk( IniFile loadFile )
        {
            RTUAddress = loadFile.IniReadInt( Category, "Address", 1 );
        }

        public override void SaveToDisk( IniFile saveFile )
        {
            // Written as decimal text under the same section and key that LoadFromDisk reads.
            saveFile.IniWriteValue( Category, "Address", _rtuAddress.ToString() );
        }
    }
}
