// Plain stand-in for the chip that the FlashMagic ISP libraries program over a COM port (the chip is a
// device and is not rebuilt). Built into both FlashMagicARMNET and FlashMagicARMCortexNET.
// The chip on port n is two files in the working folder: "COMn.chip", whose first line is the
// signature the chip reports (no such file: no chip answers on that port), and "COMn.flash", the
// chip's flash as a binary image from address 0 (0xFF where erased). Programming reads the Intel HEX
// file, checks every record and its checksum and writes the data into the flash image; verifying
// compares the HEX data with it. Every failure throws, as the callers expect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace FlashMagicStandIn
{
    internal class FlashChip
    {
        internal const int SectorSize = 4096;
        internal const int BlockSize = 1024;
        const long MaxFlash = 16L * 1024 * 1024;

        /// <summary>Reports progress; false when the caller asks to stop.</summary>
        internal delegate bool Progress(uint value, uint value2);

        string _port;

        internal void Connect(int port)
        {
            if (port <= 0)
                throw new IOException("No COM port to connect to");
            string name = "COM" + port;
            if (!File.Exists(ChipFile(name)))
                throw new IOException("No response from the device on " + name);
            _port = name;
        }

        internal void Disconnect()
        {
            _port = null;
        }

        internal string ReadSignature()
        {
            CheckConnected();
            using (StreamReader reader = new StreamReader(ChipFile(_port)))
                return (reader.ReadLine() ?? "").Trim();
        }

        /// <summary>Erases the whole flash, reporting each sector number.</summary>
        internal void Erase(Progress progress)
        {
            CheckConnected();
            byte[] flash = ReadFlash();
            int sectors = Math.Max(1, (flash.Length + SectorSize - 1) / SectorSize);
            for (int sector = 0; sector < sectors; sector++)
                Report(progress, (uint)sector, (uint)sectors);
            File.WriteAllBytes(FlashFile(_port), new byte[0]);
        }

        /// <summary>Writes the HEX file's data into the flash, reporting each block address. With
        /// eraseFirst the sectors it touches are erased first; bytes of the HEX span that no record
        /// holds get the fill byte.</summary>
        internal void Program(string hexFile, bool eraseFirst, byte fill, Progress progress)
        {
            CheckConnected();
            List<KeyValuePair<uint, byte[]>> records = ReadHex(hexFile);
            uint low, high;
            Span(records, out low, out high);

            byte[] flash = ReadFlash();
            if (flash.Length < high)
            {
                int old = flash.Length;
                Array.Resize(ref flash, (int)high);
                for (int i = old; i < flash.Length; i++)
                    flash[i] = 0xFF;
            }
            if (eraseFirst)
            {
                for (long i = low / SectorSize * SectorSize; i < Math.Min(flash.Length, (high + SectorSize - 1) / SectorSize * SectorSize); i++)
                    flash[i] = 0xFF;
            }
            for (long i = low; i < high; i++)
                flash[i] = fill;
            foreach (KeyValuePair<uint, byte[]> record in records)
                Array.Copy(record.Value, 0, flash, record.Key, record.Value.Length);

            for (uint block = low / BlockSize * BlockSize; block < high; block += BlockSize)
                Report(progress, block, high - low);
            File.WriteAllBytes(FlashFile(_port), flash);
        }

        /// <summary>Compares the HEX file's data with the flash, reporting each block address.</summary>
        internal void Verify(string hexFile, Progress progress)
        {
            CheckConnected();
            List<KeyValuePair<uint, byte[]>> records = ReadHex(hexFile);
            uint low, high;
            Span(records, out low, out high);
            byte[] flash = ReadFlash();

            Dictionary<uint, byte> expected = new Dictionary<uint, byte>();
            foreach (KeyValuePair<uint, byte[]> record in records)
            {
                for (uint i = 0; i < record.Value.Length; i++)
                    expected[record.Key + i] = record.Value[i];
            }
            for (uint block = low / BlockSize * BlockSize; block < high; block += BlockSize)
            {
                Report(progress, block, high - low);
                for (uint address = block; address < block + BlockSize; address++)
                {
                    byte value;
                    if (expected.TryGetValue(address, out value) && (address >= flash.Length || flash[address] != value))
                        throw new IOException(string.Format("Verify failed at address 0x{0:X8}", address));
                }
            }
        }

        /// <summary>Reads an Intel HEX file into (address, data) records, checking each record.</summary>
        internal static List<KeyValuePair<uint, byte[]>> ReadHex(string hexFile)
        {
            List<KeyValuePair<uint, byte[]>> records = new List<KeyValuePair<uint, byte[]>>();
            uint baseAddress = 0;
            bool end = false;
            int lineNo = 0;

            foreach (string rawLine in File.ReadAllLines(hexFile))
            {
                lineNo++;
                string line = rawLine.Trim();
                if (line.Length == 0)
                    continue;
                if (end)
                    throw HexError(lineNo, "data after the end-of-file record");
                if (line[0] != ':' || line.Length < 11 || (line.Length - 1) % 2 != 0)
                    throw HexError(lineNo, "not an Intel HEX record");

                byte[] bytes = new byte[(line.Length - 1) / 2];
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (!byte.TryParse(line.Substring(1 + i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                        throw HexError(lineNo, "bad hex digits");
                }
                int count = bytes[0];
                if (bytes.Length != count + 5)
                    throw HexError(lineNo, "record length does not match its byte count");
                byte sum = 0;
                foreach (byte b in bytes)
                    sum += b;
                if (sum != 0)
                    throw HexError(lineNo, "checksum error");

                uint offset = (uint)((bytes[1] << 8) | bytes[2]);
                switch (bytes[3])
                {
                    case 0x00:
                        byte[] data = new byte[count];
                        Array.Copy(bytes, 4, data, 0, count);
                        if (baseAddress + offset + (long)count > MaxFlash)
                            throw HexError(lineNo, "address outside the chip's flash");
                        records.Add(new KeyValuePair<uint, byte[]>(baseAddress + offset, data));
                        break;
                    case 0x01:
                        end = true;
                        break;
                    case 0x02:
                        baseAddress = (uint)(((bytes[4] << 8) | bytes[5]) << 4);
                        break;
                    case 0x04:
                        baseAddress = (uint)(((bytes[4] << 8) | bytes[5]) << 16);
                        break;
                    case 0x03:
                    case 0x05:
                        // start address: nothing to program
                        break;
                    default:
                        throw HexError(lineNo, "unknown record type");
                }
            }
            if (!end)
                throw new InvalidDataException("Bad HEX file: no end-of-file record");
            if (records.Count == 0)
                throw new InvalidDataException("Bad HEX file: no data");
            return records;
        }

        static Exception HexError(int lineNo, string what)
        {
            return new InvalidDataException(string.Format("Bad HEX file at line {0}: {1}", lineNo, what));
        }

        static void Span(List<KeyValuePair<uint, byte[]>> records, out uint low, out uint high)
        {
            low = uint.MaxValue;
            high = 0;
            foreach (KeyValuePair<uint, byte[]> record in records)
            {
                low = Math.Min(low, record.Key);
                high = Math.Max(high, record.Key + (uint)record.Value.Length);
            }
        }

        static void Report(Progress progress, uint value, uint value2)
        {
            if (progress != null && !progress(value, value2))
                throw new OperationCanceledException("Operation cancelled");
        }

        void CheckConnected()
        {
            if (_port == null)
                throw new InvalidOperationException("Not connected to a device");
        }

        byte[] ReadFlash()
        {
            string file = FlashFile(_port);
            return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
        }

        static string ChipFile(string port)
        {
            return Path.Combine(Environment.CurrentDirectory, port + ".chip");
        }

        static string FlashFile(string port)
        {
            return Path.Combine(Environment.CurrentDirectory, port + ".flash");
        }
    }
}
