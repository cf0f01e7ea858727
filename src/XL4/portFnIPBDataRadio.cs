/*
 * A port function exposing one setting, the RTU communications address. It subscribes to the
 * packet handler's base-address reply at construction. Loading the properties can ask the device
 * for the address; the reply overwrites the field and refreshes the grid. Saving writes the
 * address to the device and then passes it to the parent. The same value is stored in an INI file
 * under section Module, key Address.
 */
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using Comms.XL4;
using VellaZa.Controls;
namespace Workbench.XL4
{
    /// <summary>
    /// port function for an IPB over Data Radio link
    /// </summary>
    public class portFnIPBDataRadio : portFnBase
    {
        private const string _portFnName = "IPB over Data Radio";
        private const string Category = "Module";

        public override string PortFunctionName
        {
            get { return ( _portFnName ); }
        }

        private WorkshopPropertyGrid.WorkshopPropertyGrid _wpgSettings;
        private XL4PacketHandler _packetHandler;
        private guiXL4 _parent;

        private int _rtuAddress = 1;
        /// <summary>
        /// The 1 to 250 range is declared only by this attribute; the setter, LoadFromDisk and the
        /// reply handler all accept any int.
        /// </summary>
        [PropertyValidator( typeof( WorkshopPropertyGrid.PropertyValidatorRange ), 1, 250 )]
        public int RTUAddress
        {
            get { return ( _rtuAddress ); }
            set { _rtuAddress = value; }
        }

        public portFnIPBDataRadio( guiXL4 parent, XL4PacketHandler packetHandler )
        {
            _packetHandler = packetHandler;
            _parent = parent;

            _packetHandler.PacketReadBaseCommsAddressReply += new PacketReadBaseCommsAddressReplyDelegate( _packetHandler_PacketReadBaseCommsAddressReply );
        }

        public override void LoadDeviceFunctionSpecificProperties( WorkshopPropertyGrid.WorkshopPropertyGrid wpgSettings, PropertyEnumerator rootEnum, ref int id, bool loadFromRTU )
        {
            // The grid is kept so that a later address reply can refresh it.
            _wpgSettings = wpgSettings;

            // Binds the RTUAddress property by name and advances id for the next property the
            // caller appends.
            _wpgSettings.AppendProperty( rootEnum, id++, "RTU Address", this, "RTUAddress", "Specifies the RTUs communications address as used for connectivity with DATRAN (range 1 to 250)" );
            // When loading from the RTU, the grid first shows the current field value, which is
            // replaced once the reply arrives.
            if( loadFromRTU )
                _packetHandler.SendReadBaseCommsAddress();
        }

        public override void SaveDeviceFunctionSpecificProperties()
        {
            // The device is written before the parent is updated, and both receive the current
            // field value.
            _packetHandler.SendWriteBaseCommsAddress( _rtuAddress );
            _parent.UpdateMasterAddress( _rtuAddress );
        }

        private void _packetHandler_PacketReadBaseCommsAddressReply( int address )
        {
            _rtuAddress = address;

            // A reply can arrive before any grid has been loaded; in that case only the field
            // changes.
            if( !( _wpgSettings is null ) )
                _wpgSettings.Refresh();
        }

        public override void LoadFromDisk( IniFile loadFile )
        {
            // A missing key gives 1; a non-numeric value makes int.Parse inside IniReadInt throw.
            RTUAddress = loadFile.IniReadInt( Category, "Address", 1 );
        }

        public override void SaveToDisk( IniFile saveFile )
        {
            saveFile.IniWriteValue( Category, "Address", _rtuAddress.ToString() );
        }
    }
}
