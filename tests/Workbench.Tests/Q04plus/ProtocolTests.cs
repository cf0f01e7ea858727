// Q04 Plus protocol through Q04PlusPacketHandler and the command handlers Q04plus uses, against
// the device stand-in (stubs/device/framing_q04plus.py): JSON-RPC state read and write, bulk
// transfer of a configuration, live IO and the licence read.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Tests.Device;
using Xunit;
using BulkTransfer = Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer;
using Licence = Workbench.Q04plus.Comms.WorkbenchProtocol.Licence;
using RtuIO = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;
using RtuState = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuState;

namespace Workbench.Tests.Q04plus
{
    public sealed class ProtocolTests : IDisposable
    {
        private const string State =
            "reply readSerial = \"1234\"\n" +
            "write writeSerial = readSerial\n" +
            "reply getLicence = {\"licence\":{\"serial\":\"1234\",\"code\":\"0123456789ABCDEF0123\",\"features\":{\"qcomms slave\":true,\"modbus master\":false}}}\n" +
            "reply 63 02 = 00 64 00 C8\n" +
            "reply readRunHours = 0\n" +
            "reply clearRunHours = 0\n" +
            "reply readRTC = {\"day\":0,\"month\":0,\"year\":0,\"hour\":0,\"minute\":0,\"second\":0}\n";

        private readonly DeviceStandIn m_device = new DeviceStandIn("q04plus", State);
        /// <summary>
        /// Captured before the constructor clears it, and put back in Dispose.
        /// </summary>
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;
        private readonly Q04PlusPacketHandler m_handler;
        private readonly Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.RtuState.CommandHandler m_rtuState;
        private readonly BulkTransfer.CommandHandler m_bulk;
        private readonly CommandHandler m_io;

        public ProtocolTests()
        {
            // The handlers post their callbacks to the context they are built on; the test thread
            // waits for them, so they go to the thread pool as they do without a message loop.
            SynchronizationContext.SetSynchronizationContext(null);
            // All three command handlers share this packet handler. The port is opened only after
            // they are built.
            m_handler = new Q04PlusPacketHandler(4000, 3);
            m_rtuState = new Workbench.Q04plus.Comms.WorkbenchProtocol.JsonRPC.RtuState.CommandHandler(m_handler);
            m_bulk = new BulkTransfer.CommandHandler(m_handler);
            m_io = new CommandHandler(m_handler);
            Assert.True(m_handler.OpenPort(m_device.PortName));
        }

        public void Dispose()
        {
            m_handler.Reset();
            m_device.Dispose();
            SynchronizationContext.SetSynchronizationContext(m_context);
        }

        // Sends one request and waits for its final (non-progress) result
        private static Tuple<Result, object> Send(Func<HandleResponseDelegate, Result> send)
        {
            // Progress callbacks are ignored, and TrySetResult keeps only the first final result.
            // The send's own result and the reply must both be free of errors, or the test fails
            // with their description. Fifteen seconds without a final reply fails as "no reply".
            var done = new TaskCompletionSource<Tuple<Result, object>>();
            Result sent = send((result, data) =>
            {
                if (result.Code != Result.ErrorCode.Progress)
                    done.TrySetResult(Tuple.Create(result, data));
            });
            Assert.False(sent.IsError(), sent.Description);
            Assert.True(done.Task.Wait(15000), "no reply");
            Assert.False(done.Task.Result.Item1.IsError(), done.Task.Result.Item1.Description);
            return done.Task.Result;
        }

        [Fact]
        public void SerialNumberIsReadAndWritten()
        {
            // Item2 is the reply data, here the serial number string.
            Assert.Equal("1234", Send(cb => m_rtuState.SendRequest(new RtuState.SerialNumberRead(cb))).Item2);

            // The write's reply data is not used; the read after it proves the change.
            Send(cb => m_rtuState.SendRequest(new RtuState.SerialNumberWrite(cb, "5678")));
            Assert.Equal("5678", Send(cb => m_rtuState.SendRequest(new RtuState.SerialNumberRead(cb))).Item2);
        }

        [Fact]
        public void RunHoursOfZeroAreReadAndCleared()
        {
            // Zero hours come back as a double, so 0.0 is compared.
            Assert.Equal(0.0, Send(cb => m_rtuState.SendRequest(new RtuState.RunHoursRead(cb))).Item2);
            Assert.Equal(0.0, Send(cb => m_rtuState.SendRequest(new RtuState.RunHoursClear(cb))).Item2);
        }

        [Fact]
        public void UnsetClockIsAnErrorAndTheLinkGoesOn()
        {
            var done = new TaskCompletionSource<Result>();
            // Send is not used here because it fails on any error result, and this reply is
            // expected to be one.
            m_rtuState.SendRequest(new RtuState.RTCTimeRead((result, data) => done.TrySetResult(result)));
            Assert.True(done.Task.Wait(15000), "no reply");
            Assert.Equal(Result.ErrorCode.JsonApplication, done.Task.Result.Code);

            // A request made after the error still gets its answer, showing the handler kept the
            // link.
            Assert.Equal("1234", Send(cb => m_rtuState.SendRequest(new RtuState.SerialNumberRead(cb))).Item2);
        }

        [Fact]
        public void ConfigurationIsWrittenAndReadByBulkTransfer()
        {
            // several segments, the last one short
            byte[] config = Encoding.ASCII.GetBytes("{\"file version\":4.0,\"device type\":\"XL4\",\"pad\":\"" + new string('x', 600) + "\"}");

            var written = (BulkTransfer.WriteData)Send(cb => m_bulk.Write("config.json", config, cb)).Item2;
            // TotalBytes counts every byte written, across all segments.
            Assert.Equal((uint)config.Length, written.TotalBytes);

            var read = (BulkTransfer.ReadData)Send(cb => m_bulk.Read("config.json", cb)).Item2;
            // Byte-for-byte equality shows the segments were joined in order.
            Assert.Equal(config, read.Data);
        }

        private static int[] Values(object data)
        {
            // RtuIO.Data is internal to the program; its Values are public IOPoints
            var points = (RtuIO.IOPoint[])data.GetType().GetField("Values").GetValue(data);
            // GetValue gives each point as an int, with digital points as 1 or 0.
            return points.Select(p => p.GetValue()).ToArray();
        }

        [Fact]
        public void LiveIOIsReadAndWritten()
        {
            Assert.Equal(new[] { 100, 200 }, Values(Send(cb => m_io.SendRequest(new RtuIO.ReadAnalogues(cb, RtuIO.DataType.TYPE_RAI, 0, 2))).Item2));

            // Writes a single value, 4095, at index 1 only.
            Send(cb => m_io.SendRequest(new RtuIO.WriteAnalogues(cb, RtuIO.DataType.TYPE_RAO, 1, 1, new ushort[] { 4095 })));
            // Reading from index 0 shows index 0 untouched at 0 and index 1 holding the written
            // value.
            Assert.Equal(new[] { 0, 4095 }, Values(Send(cb => m_io.SendRequest(new RtuIO.ReadAnalogues(cb, RtuIO.DataType.TYPE_RAO, 0, 2))).Item2));

            // Eight digitals starting at index 8, so the write and the read cover the same range.
            Send(cb => m_io.SendRequest(new RtuIO.WriteDigitals(cb, RtuIO.DataType.TYPE_RDO, 8, 8, new[] { true, false, true, false, false, false, false, true })));
            Assert.Equal(new[] { 1, 0, 1, 0, 0, 0, 0, 1 }, Values(Send(cb => m_io.SendRequest(new RtuIO.ReadDigitals(cb, RtuIO.DataType.TYPE_RDO, 8, 8))).Item2));
        }

        [Fact]
        public void LicenceIsRead()
        {
            var licence = (Licence.LicenceGet.Data)Send(cb => m_rtuState.SendRequest(new Licence.LicenceGet(cb))).Item2;

            Assert.Equal("1234", licence.SerialNumber);
            Assert.Equal("0123456789ABCDEF0123", licence.Code);
            // Features is indexed by the feature names in the getLicence reply, and each true or
            // false comes through as given.
            Assert.True(licence.Features["qcomms slave"]);
            Assert.False(licence.Features["modbus master"]);
        }
    }
}
