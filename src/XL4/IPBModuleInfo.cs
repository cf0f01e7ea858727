/*
 * Describes one module type as a read-only record: the constructor sets every field once and each
 * property only returns its field, so an instance never changes after creation. It carries a
 * display name, the name used when adding a module, a type byte, four I/O count bytes, and flags
 * for whether the module can be added and whether it needs IO4 or IO8 configuration or a comms
 * address.
 */
namespace Workbench.XL4
{
    public class IPBModuleInfo
    {
        private string _displayName = "";
        private string _addModuleName = "";
        private byte _type = 0;
        private byte _numRDI = 0;
        private byte _numRDO = 0;
        private byte _numRAI = 0;
        private byte _numRAO = 0;
        private bool _canAdd = false;
        private bool _reqIO4cfg = false;
        private bool _reqIO8cfg = false;
        private bool _reqCommsAddr = false;

        /// <summary>
        /// Arguments come in a different order from the fields: the four booleans sit between type
        /// and the four counts. Callers must therefore pass the flags before RDI, RDO, RAI and RAO.
        /// </summary>
        public IPBModuleInfo(string displayName, string addModuleName, byte type, bool canAdd, bool reqIO4cfg, bool reqIO8cfg, bool reqCommsAddr, byte numRDI, byte numRDO, byte numRAI, byte numRAO)
        {
            _displayName = displayName;
            _addModuleName = addModuleName;
            _type = type;
            _canAdd = canAdd;
            _reqIO8cfg = reqIO8cfg;
            _reqIO4cfg = reqIO4cfg;
            _reqCommsAddr = reqCommsAddr;
            _numRDI = numRDI;
            _numRDO = numRDO;
            _numRAI = numRAI;
            _numRAO = numRAO;
        }

        public byte RDI
        {
            get { return _numRDI; }
        }
        
        public byte RDO
        {
            get { return _numRDO; }
        }

        public byte RAI
        {
            get { return _numRAI; }
        }

        public byte RAO
        {
            get { return _numRAO; }
        }

        public string DisplayName
        {
            get {return _displayName;}
        }

        public string AddModuleName
        {
            get { return _addModuleName; }
        }

        public bool CanAddModule
        {
            get { return _canAdd; }
        }

        public byte ModuleType
        {
            get { return _type; }
        }

        public bool RequiresIO4Config
        {
            get { return _reqIO4cfg; }
        }

        public bool RequiresIO8Config
        {
            get { return _reqIO8cfg; }
        }

        public bool RequiresCommsAddr
        {
            get { return _reqCommsAddr; }
        }
    }
}
