/*
 * Lists the COM port names of present serial-port devices whose friendly name starts with "usb
 * serial port", using the Windows SetupAPI. GetFTDIPorts opens a device information list for the
 * ports class and walks it by index. It reads each device's friendly name into one reused buffer
 * and cuts the "COMn" text out of the matching names. It joins the matches with commas while
 * scanning, then splits them back into an array. The list handle is released before returning.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Comms.Helper
{
    public class FTDIHelper
    {
        private const string PORTNAME = "usb serial port";

        private static readonly Guid GUID_DEVCLASS_PORTS = new Guid("{0x86E0D1E0, 0x8089, 0x11D0, {0x9C, 0xE4, 0x08, 0x00, 0x3E, 0x30, 0x1F, 0x73}}");

        /// <summary>
        /// Mirrors the Win32 SP_DEVINFO_DATA layout; SetupAPI checks cbSize against the marshalled
        /// size of this struct.
        /// </summary>
        private struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll")]
        private static extern IntPtr SetupDiGetClassDevsA(ref Guid ClassGuid, uint Enumerator, IntPtr hwndParent, uint Flags);

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        private const uint DIGCF_PRESENT = 0x00000002;
        private const uint DIGCF_DEVICEINTERFACE = 0x00000010;
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, uint Property, out uint PropertyRegDataType, Byte[] PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize);
        private const uint SPDRP_FRIENDLYNAME = 0x0000000C;

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr hDevInfo);

        /// <summary>
        /// Returns e.g. { "COM3", "COM7" }, or null rather than an empty array when no device
        /// matches.
        /// </summary>
        public static string[] GetFTDIPorts()
        {
            string comPorts = string.Empty;
            Guid MyClassGuid = GUID_DEVCLASS_PORTS;
            uint EnumIndex = 0;
            uint BufferSize = 300;
            Byte[] DataBuffer = new Byte[BufferSize];
            uint ReqSize = 0;
            uint RegDataType = 0;

            SP_DEVINFO_DATA DeviceInfoData = new SP_DEVINFO_DATA();
            // SetupAPI requires cbSize to be set before the first enumeration call.
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVINFO_DATA));

            IntPtr lpDeviceInfoSet = SetupDiGetClassDevsA(ref MyClassGuid, 0, IntPtr.Zero, DIGCF_DEVICEINTERFACE | DIGCF_PRESENT);


            // The post-increment starts at index 0, and the loop ends at the first index for which
            // the call returns false.
            while (SetupDiEnumDeviceInfo(lpDeviceInfoSet, EnumIndex++, ref DeviceInfoData) == true)
            {

                if (SetupDiGetDeviceRegistryProperty(lpDeviceInfoSet, ref DeviceInfoData, SPDRP_FRIENDLYNAME,
                   out RegDataType, DataBuffer, BufferSize, out ReqSize) == true)
                {
                    Encoding.Unicode.GetString(DataBuffer);
                    // The friendly name is UTF-16, so the bytes are decoded as Unicode; the prefix
                    // is compared after ToLower, so case does not matter.
                    if (Encoding.Unicode.GetString(DataBuffer).Substring(0, PORTNAME.Length).ToLower() == PORTNAME)
                    {
                        string portName = Encoding.Unicode.GetString(DataBuffer);

                        if (comPorts != string.Empty)
                        {
                            comPorts += ",";
                        }
                        // For "USB Serial Port (COM3)", IndexOf("COM") is 17 and ')' is at 21, so
                        // Substring(17, 4) gives "COM3".
                        comPorts += portName.Substring(portName.IndexOf("COM"), portName.IndexOf(')') - portName.IndexOf("COM"));
                    }
                }
            }
            // Frees the list returned by SetupDiGetClassDevsA once enumeration is done.
            SetupDiDestroyDeviceInfoList(lpDeviceInfoSet);
            if (comPorts.Length > 0)
            {
                return comPorts.Split(new char[] { ',' });
            }

            return null;
        }
    }
}
