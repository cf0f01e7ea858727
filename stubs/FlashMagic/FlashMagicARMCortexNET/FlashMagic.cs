// Stand-in for the FlashMagicARMCortexNET ISP programming library, with the members
// sheetARMCortexProgram calls. The chip is not rebuilt: FlashChip (../FlashChip.cs) stands for it in
// the working folder.
using FlashMagicStandIn;

namespace FlashMagicARMCortexNET
{
    /// <summary>Chip type; callers also pass raw numbers for parts that have no name here.</summary>
    public enum Devices
    {
        LPC23xx,
        LPC1113FBD48_301,
        LPC1754,
        LPC1759,
        LPC1765,
        LPC1769,
        EFM32_WG850
    }

    public enum EraseTypes
    {
        EraseAllSectorsEraseCodeMemory
    }

    public enum HardwareConfigurations
    {
        None
    }

    public enum Interfaces
    {
        C_RS232
    }

    public enum OperationStatus
    {
        InProgress
    }

    public enum ProgrammingFinishingOptions
    {
        None
    }

    public enum ProgrammingOptions
    {
        Prog_entire_sector
    }

    public class COMOptions
    {
        public int baudrate;
        public int halfduplex;
        public int highspeed;
        public HardwareConfigurations hwconfig;
        public Interfaces interfacetype;
        public int hwt1;
        public int hwt2;
        public int maxbaudrate;
        public double osc;
        public int port;
        public Devices selecteddevice;
        public int usinginterface;
    }

    public class FlashMagic
    {
        /// <summary>Progress callback; a return of 0 stops the operation.</summary>
        public delegate int PROGRESSFUNC(OperationStatus status, uint value, uint value2, object callbackParam);

        readonly FlashChip _chip = new FlashChip();

        public void Connect(COMOptions options)
        {
            _chip.Connect(options.port);
        }

        public void Disconnect()
        {
            _chip.Disconnect();
        }

        public string ReadSignature()
        {
            return _chip.ReadSignature();
        }

        /// <summary>Comms timeouts in seconds; the stand-in chip answers at once, so none applies.</summary>
        public void SetTimeouts(int timeout, int longTimeout)
        {
        }

        public void SetDefaultTimeouts()
        {
        }

        public void Erase(EraseTypes eraseType, int startSector, int endSector, PROGRESSFUNC progress, object callbackParam, string filename)
        {
            _chip.Erase(Adapt(progress, callbackParam));
        }

        public void Program(string filename, int format, int eraseFirst, byte fill, int useFileAddresses,
            string[] pathnames, string[] filenames, int ram, ProgrammingFinishingOptions finishing, ProgrammingOptions options,
            PROGRESSFUNC progress, object callbackParam)
        {
            _chip.Program(filename, eraseFirst != 0, fill, Adapt(progress, callbackParam));
        }

        public void Verify(string filename, int format, PROGRESSFUNC progress, object callbackParam)
        {
            _chip.Verify(filename, Adapt(progress, callbackParam));
        }

        static FlashChip.Progress Adapt(PROGRESSFUNC progress, object callbackParam)
        {
            return (value, value2) => progress == null || progress(OperationStatus.InProgress, value, value2, callbackParam) != 0;
        }
    }
}
