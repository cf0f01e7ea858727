using System;
using System.Collections.Generic;
using VellaZa.Controls;

namespace Workbench.XL4
{
    /// <summary>
    /// This class describes a single IPB Module.
    /// </summary>
    public class IPBModule
    {
        //Offset Size   Description
        //0      byte   Address
        //1      byte   Module Type
        //2      byte   Comms Add (If present)
        //3      byte   Number of RDI
        //4      byte   Number of RDO
        //5      byte   Number of NDI
        //6      byte   Number of NDO
        //7      byte   Number of RAI
        //8      byte   Number of RAO
        //9      byte   Number of NAI
        //10     byte   Number of NAO

        #region Class Members

        private byte _addr;

        private byte _type;

        /// <summary>
        /// Not part of the 11-byte block or the answer file. Only the base station constructor and
        /// the IsMaster setter set it, so modules loaded from a buffer or a file are never master.
        /// </summary>
        private bool _isMaster;
        private byte _commAddr;

        private byte _numRDI;
        private byte _numRDO;

        private byte _numNDI;
        private byte _numNDO;

        private byte _numRAI;
        private byte _numRAO;

        private byte _numNAI;
        private byte _numNAO;

        #endregion

        /// <summary>
        /// Default constructor, Initialises members.
        /// </summary>
        public IPBModule()
        {
            // Every field starts at 255. 0xff is not a key of ModuleInfo, so RequiresIO4Config,
            // RequiresIO8Config and RequiresCommsAddress throw until a real type is set.
            _addr = 255;
            _type = 255;
            _isMaster = false;
            _commAddr = 255;
            _numRDI = 255;
            _numRDO = 255;
            _numNDI = 255;
            _numNDO = 255;
            _numRAI = 255;
            _numRAO = 255;
            _numNAI = 255;
            _numNAO = 255;
        }


        /// <summary>
        /// Construction with address, makes a Base Station.
        /// </summary>
        /// <param name="address">Modbus address of Base Station</param>
        public IPBModule(int address)
        {
            // Type and the R counts come from the 0x22 table entry. NDI, NDO, NAI, NAO and the
            // comms address stay 0, and ToBuffer sends that zero comms address as 0xff.
            _addr = (byte)address;

            IPBModuleInfo info = ModuleInfo[0x22];
            _type = info.ModuleType;
            _isMaster = true;
            _numRDI = info.RDI;
            _numRDO = info.RDO;
            _numRAI = info.RAI;
            _numRAO = info.RAO;
        }

        /// <summary>
        /// Construction from number of IO points.
        /// Used in intialising entire rack.
        /// </summary>
        public IPBModule(byte type, int address, byte rdi, byte rdo, byte rai, byte rao)
        {
            _addr = (byte)address;
            _type = (byte)address;

            // type must be a key of ModuleInfo or the indexer throws KeyNotFoundException. The N
            // counts and the comms address are left at 0.
            IPBModuleInfo info = ModuleInfo[type];
            _type = info.ModuleType;
            _numRDI = rdi;
            _numRDO = rdo;
            _numRAI = rai;
            _numRAO = rao;
        }

        /// <summary>
        /// Construction from buffer, used to be able to send 
        /// this class in a message recieved by comms layer.
        /// </summary>
        /// <param name="buffer">Source Buffer</param>
        /// <param name="offset">Offset to start of this XL4Module block.</param>
        public IPBModule(byte[] buffer, int offset)
        {
            // Reads 11 bytes in the order of the table above, so the buffer must hold at least
            // offset + 11 bytes. offset is a local copy here, so the caller's value does not
            // advance, unlike in ToBuffer.
            _addr = buffer[offset++];
            _type = buffer[offset++];
            _commAddr = buffer[offset++];
            _numRDI = buffer[offset++];
            _numRDO = buffer[offset++];
            _numNDI = buffer[offset++];
            _numNDO = buffer[offset++];
            _numRAI = buffer[offset++];
            _numRAO = buffer[offset++];
            _numNAI = buffer[offset++];
            _numNAO = buffer[offset++];
        }

        /// <summary>
        /// Construction from an Answer file (Q20)
        /// </summary>
        /// <param name="loadFile">file to load from</param>
        /// <param name="Category">The INI Category to read from</param>
        /// <param name="moduleNum">.The module number</param>
        public IPBModule(IniFile loadFile, string Category, int moduleNum)
        {
            // Key prefix keeps its trailing space, e.g. module 2 reads "Module 2 Address".
            string ModName = string.Format("Module {0} ", moduleNum);
            
            // A missing key gives 0xff. The cast keeps only the low 8 bits, so 300 becomes 44.
            _addr = (byte)loadFile.IniReadInt(Category, ModName + "Address", 0xff);

            // This is in hex format
            string sType = loadFile.IniReadValue(Category, ModName + "Type", "FF");
            // ToINI writes the type as hex without a prefix, so 0x26 round-trips as "26". A
            // non-hex value throws FormatException and one above FF throws OverflowException.
            _type = byte.Parse(sType, System.Globalization.NumberStyles.HexNumber);
            
            _commAddr = (byte)loadFile.IniReadInt(Category, ModName + "CommAddr", 0xff);

            _numRDI = (byte)loadFile.IniReadInt(Category, ModName + "RDI", 0xff);
            _numRDO = (byte)loadFile.IniReadInt(Category, ModName + "RDO", 0xff);
            _numNDI = (byte)loadFile.IniReadInt(Category, ModName + "NDI", 0xff);
            _numNDO = (byte)loadFile.IniReadInt(Category, ModName + "NDO", 0xff);
            _numRAI = (byte)loadFile.IniReadInt(Category, ModName + "RAI", 0xff);
            _numRAO = (byte)loadFile.IniReadInt(Category, ModName + "RAO", 0xff);
            _numNAI = (byte)loadFile.IniReadInt(Category, ModName + "NAI", 0xff);
            _numNAO = (byte)loadFile.IniReadInt(Category, ModName + "NAO", 0xff);
        }

        /// <summary>
        /// Saves to the specified file
        /// </summary>
        /// <param name="saveFile">The config file</param>
        /// <param name="Category">The INI category</param>
        /// <param name="moduleNum">Module number</param>
        public void ToINI(IniFile saveFile, string Category, int moduleNum)
        {
            string ModName = string.Format("Module {0} ", moduleNum);
            saveFile.IniWriteValue(Category, ModName + "Address", _addr.ToString());
            // Hex here to match the parse in the loading constructor; every other field is
            // decimal.
            saveFile.IniWriteValue(Category, ModName + "Type", _type.ToString("X"));
            saveFile.IniWriteValue(Category, ModName + "CommAddr", _commAddr.ToString());
            saveFile.IniWriteValue(Category, ModName + "RDI", _numRDI.ToString());
            saveFile.IniWriteValue(Category, ModName + "RDO", _numRDO.ToString());
            saveFile.IniWriteValue(Category, ModName + "NDI", _numNDI.ToString());
            saveFile.IniWriteValue(Category, ModName + "NDO", _numNDO.ToString());
            saveFile.IniWriteValue(Category, ModName + "RAI", _numRAI.ToString());
            saveFile.IniWriteValue(Category, ModName + "RAO", _numRAO.ToString());
            saveFile.IniWriteValue(Category, ModName + "NAI", _numNAI.ToString());
            saveFile.IniWriteValue(Category, ModName + "NAO", _numNAO.ToString());
        }


        /// <summary>
        /// Fills the provided buffer with MAxOpen address block for sending to comms layer.
        /// </summary>
        /// <param name="buffer">Provided buffer</param>
        /// <param name="offset">Offset to addddress block within buffer.</param>
        public void ToBuffer(ref byte[] buffer, ref int offset)
        {
            //Offset Size   Description
            //0      byte   Address
            //1      byte   Module Type
            //2      byte   Comms Add (If present)
            //3      byte   Number of RDI
            //4      byte   Number of RDO
            //5      byte   Number of NDI
            //6      byte   Number of NDO
            //7      byte   Number of RAI
            //8      byte   Number of RAO
            //9      byte   Number of NAI
            //10     byte   Number of NAO

            buffer[offset++] = _addr;
            buffer[offset++] = _type;
            // A comms address of 0 goes out as 0xff, so both mean no address; the display column
            // treats them alike.
            buffer[offset++] = (_commAddr == 0) ? (byte)0xff : _commAddr;
            buffer[offset++] = _numRDI;
            buffer[offset++] = _numRDO;
            buffer[offset++] = _numNDI;
            buffer[offset++] = _numNDO;
            buffer[offset++] = _numRAI;
            buffer[offset++] = _numRAO;
            buffer[offset++] = _numNAI;
            // offset ends 11 bytes past where it began, ready for the next module block.
            buffer[offset++] = _numNAO;
        }


        /// <summary>
        /// Construct for addition of new module to rack, 
        /// from user selection in the "Add Module" dialog.
        /// </summary>
        /// <param name="address">Modbus address</param>
        /// <param name="addModuleName">User recognisable name</param>
        public IPBModule(int address, string addModuleName)
        {
            // The first entry whose AddModuleName equals the selection wins. Only RDI, RDO, RAI
            // and RAO come from the table; the N counts and comms address stay 0.
            foreach (int modType in ModuleInfo.Keys)
            {
                IPBModuleInfo info = ModuleInfo[modType];
                if (info.AddModuleName == addModuleName)
                {
                    _addr = (byte)address;
                    _type = info.ModuleType;
                    _numRDI = info.RDI;
                    _numRDO = info.RDO;
                    _numRAI = info.RAI;
                    _numRAO = info.RAO;
                    return;
                }
            }
            // No entry carries the selected name.
            throw new Exception("Unknown Module Type");
        }

        /// <summary>
        /// Get & Set module address.
        /// </summary>
        public int ModuleAddress
        {
            get { return _addr; }
            // Only the low 8 bits are kept, e.g. 260 is stored as 4.
            set { _addr = (byte)value; }
        }

        /// <summary>
        /// Display text of VellaZa type id
        /// </summary>
        public string ModuleId
        {
            get
            {
                // 0xF2 and 0xF5 share the text MODB. Any other type shows as Q plus two hex
                // digits, e.g. 0x26 gives "Q26" and 0x05 gives "Q05".
                switch (_type)
                {
                    case 0xf2: return "MODB"; 
                    case 0xf5: return "MODB"; 
                    case 0xf4: return "DNP3"; 

                    default:
                        return string.Format("Q{0:X2}", _type);
                }
            }
        }

        /// <summary>
        /// Display text of VellaZa name
        /// </summary>
        public string ModuleName
        {
            get
            {
                // The master flag takes priority, so a master shows this name whatever its type
                // byte.
                if (_isMaster)
                {
                    return "DATRAN XL4";
                }
                else if (ModuleInfo.ContainsKey(_type))
                {
                    return ModuleInfo[_type].DisplayName;
                }
                else
                {
                    return "Unknown Module";
                }
            }
        }
        /// <summary>
        /// Read-only indexer giving the display text of each column.
        /// </summary>
        public string this[int index]
        {
            get
            {
                // Columns: 0 id, 1 name, 2 address, 3 comms address, 4 to 11 the point counts.
                // Columns 6, 7, 10 and 11 consult ModuleInfo and throw for a type not in it.
                // Out-of-range indexes give an empty string.
                switch (index)
                {
                    case 0: return ModuleId;
                    case 1: return ModuleName;
                    case 2: return _addr.ToString();
                    // 0 and 0xff both mean no comms address and show as a dash.
                    case 3: return ((_commAddr == 0xff) || (_commAddr == 0x00)) ? "-" : _commAddr.ToString();
                    case 4: return _numRDI.ToString();
                    case 5: return _numRDO.ToString();
                    // The N counts are blanked for types that do not need IO8 configuration.
                    case 6: return (!RequiresIO8Config) ? "" : _numNDI.ToString();
                    case 7: return (!RequiresIO8Config) ? "" : _numNDO.ToString();
                    case 8: return _numRAI.ToString();
                    case 9: return _numRAO.ToString();
                    case 10: return (!RequiresIO8Config) ? "" : _numNAI.ToString();
                    case 11: return (!RequiresIO8Config) ? "" : _numNAO.ToString();
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Redundant Digital Inputs
        /// </summary>
        public byte RDI
        {
            get { return _numRDI; }
            set { _numRDI = value; }
        }

        /// <summary>
        /// Redundant Digital Outputs
        /// </summary>
        public byte RDO
        {
            get { return _numRDO; }
            set { _numRDO = value; }
        }

        /// <summary>
        /// Redundant Analogue Inputs
        /// </summary>
        public byte RAI
        {
            get { return _numRAI; }
            set { _numRAI = value; }
        }

        /// <summary>
        /// Redundant Analogue Outputs
        /// </summary>
        public byte RAO
        {
            get { return _numRAO; }
            set { _numRAO = value; }
        }

        /// <summary>
        /// Non-Redundant Digital Inputs
        /// </summary>
        public byte NDI
        {
            get { return _numNDI; }
            set { _numNDI = value; }
        }

        /// <summary>
        /// Non-Redundant Digital Outputs
        /// </summary>
        public byte NDO
        {
            get { return _numNDO; }
            set { _numNDO = value; }
        }

        /// <summary>
        /// Non-Redundant Analogue Inputs
        /// </summary>
        public byte NAI
        {
            get { return _numNAI; }
            set { _numNAI = value; }
        }

        /// <summary>
        /// Non-Redundant Analogue Outputs
        /// </summary>
        public byte NAO
        {
            get { return _numNAO; }
            set { _numNAO = value; }
        }

        /// <summary>
        /// Comms address, only valid for fixed address devices.
        /// </summary>
        public byte CommsAddr
        {
            get { return _commAddr; }
            set { _commAddr = value; }
        }

        /// <summary>
        /// Determines if this is the IsMaster module
        /// </summary>
        public bool IsMaster
        {
            get { return _isMaster; }
            set { _isMaster = value; }
        }


        #region Edit validation related properties
        // Some IO modules require LevelI/O 8 to have its io configuration setting also

        /// <summary>
        /// Determines whether the specified module requires a configuration value for the Network Aware I/O 4, this means RDI, RDO, RAO and RAI
        /// </summary>
        public bool RequiresIO4Config
        {
            // Throws KeyNotFoundException when _type is not a key of ModuleInfo, e.g. the 0xff set
            // by the default constructor.
            get { return ModuleInfo[this._type].RequiresIO4Config; }

        }

        /// <summary>
        /// Determines whether the specified module requires a configuration value for the IO8, this means NDI, NDO, NAI and NAO
        /// </summary>
        public bool RequiresIO8Config
        {
            get
            {
                // Same lookup as RequiresIO4Config; throws for a type missing from ModuleInfo.
                return ModuleInfo[this._type].RequiresIO8Config;
            }

        }

        /// <summary>
        /// Determines whether the specified module requires a COMMS Address
        /// </summary>
        public bool RequiresCommsAddress
        {
            get
            {
                // Same lookup; throws for a type missing from ModuleInfo.
                return ModuleInfo[this._type].RequiresCommsAddr;
            }

        }

        #endregion

        #region Static members

        /// <summary>
        /// Key is the  module type Base Station = 0
        /// </summary>
        public static Dictionary<int, IPBModuleInfo> ModuleInfo = new Dictionary<int, IPBModuleInfo>()
        {
            {0x00, new IPBModuleInfo("Base Station","DATRAN VI Base Station",0, true, false,  false, false,   8, 8,   6, 2)},
            {0x20, new IPBModuleInfo("QRTU","Q20-QRTU Slave (Radio)", 0x20, true, false,  true, false,   0, 0,   0, 0)}, 
            {0x22, new IPBModuleInfo("DATRAN RTU","Q22- RTU Slave (Radio)", 0x22, true, false,  true, false,   8, 8,   6, 2)}, 
            {0x23, new IPBModuleInfo("eXcel Exp", "Q23- eXcel Expansion",0x23, true, false,  false, false,   8, 8,   6, 2)}, 
            {0x25, new IPBModuleInfo("32 I/O", "",0x25, false, false,  false, false,   0, 0,   0, 0)}, 
            {0x26, new IPBModuleInfo("16 RDI/8 RDO", "Q26- 16 RDI/8 RDO", 0x26, true, false,  false, false,   16, 8,   0, 0)}, 
            {0x30, new IPBModuleInfo("24 RDI", "Q30- 24 RDI",0x30, true, false,  false, false,   24, 0,   0, 0)}, 
            {0x31, new IPBModuleInfo("24 RDO", "Q31- 24 RDO",0x31, true, false,  false, false,   0, 24,   0, 0)}, 
            {0x32, new IPBModuleInfo("8 RAI", "Q32- 8 RAI",0x32,  true, false,  false, false,   0, 0,   8, 0)}, 
            {0x33, new IPBModuleInfo("8 RAO", "Q33- 8 RAO",0x33,  true, false,  false, false,   0, 0,   0, 8)}, 
            {0x34, new IPBModuleInfo("4 RAI/4 RAO", "Q34- 4 RAI/4 RAO",0x34, true, false,  false, false,   0, 0,   4, 4)}, 
            {0x35, new IPBModuleInfo("PLC Comms", "Q35- PLC Comms Module",0x35,  true, true,  false, false,   0, 0,   0, 0)}, 
            {0x36, new IPBModuleInfo("IPB Slave", "Q36- IPB Slave",0x36,  true, false,  false, false,   24, 16,   4, 0)}, 
            {0x37, new IPBModuleInfo("Remote Slave", "Q37- Remote Slave",0x37,  true, false,  true, true,   0, 0,   0, 0)}, 
            {0x48, new IPBModuleInfo("DATRAN eXpress", "Q48- DATRAN eXpress",0x48,  true, false,  false, false,   8, 8,   4, 2)},  
            {0x50, new IPBModuleInfo("Card Reader", "Q50- Card Reader", 0x50, true, false,  false, false,   8, 8,   4, 0)}, 
            {0xF0, new IPBModuleInfo("DF1 PLC Module","", 0xf0, false, false,  false, false,   0,0,   0,0)},            
            {0xF1, new IPBModuleInfo("MTxPC","", 0xf1, false, false,  false, false,   0, 0,   0, 0)},  
            {0xF2, new IPBModuleInfo("RTU as Slave","", 0xf2, false, false,  false, false,  0, 0,   0, 0)},   
            {0xF3, new IPBModuleInfo("RTU Console", "", 0xf3, false, false,  false, false,   8, 0,   1, 1)},
            {0xF4, new IPBModuleInfo("DNP3 Extension", "", 0xf4, false, false,  false, false,   0, 0,   0, 0)},
            {0xF5, new IPBModuleInfo("Modbus Slave","Modbus Slave", 0xf5, true, true,  false, false,   0, 0,   0, 0)},       
            {0xF6, new IPBModuleInfo("SDI-12", "SDI-12", 0xf6, false, false,  false, false,   0, 0,   0, 0)}
        };   
        #endregion
    }
}
