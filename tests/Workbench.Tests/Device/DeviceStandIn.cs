// Test fixture for the device stand-in (stubs/device): writes a state file, starts
// `socat pty,raw,echo=0,link=COMn EXEC:"python3 device/device.py FRAMING state"` in the test's
// working folder, waits until the link COMn exists, and stops it on Dispose. A packet handler
// opens PortName as it would open a real port (the test run preloads libptyshim.so, see
// test.runsettings). State file lines are described at the top of stubs/device/device.py:
//
//     using (var device = new DeviceStandIn("a5", "product = 0011\nreply 20 = 01 00 07 05 06 07 40\nwrite 21 = 20"))
//     {
//         handler.OpenSerialPort(device.PortName);
//         ...
//     }
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Workbench.Tests.Device
{
    public sealed class DeviceStandIn : IDisposable
    {
        private static int s_nextPort = 70;

        private readonly Process _socat;
        private readonly string _link;

        /// <summary>"COMn": the link to the pty in the working folder.</summary>
        public string PortName { get; }

        /// <summary>socat's and the device program's stderr: each request and its answer.</summary>
        public string LogPath { get; }

        public string Log
        {
            get { return File.Exists(LogPath) ? File.ReadAllText(LogPath) : string.Empty; }
        }

        /// <param name="framing">framing_NAME.py beside device.py, e.g. "a5".</param>
        /// <param name="state">The state file's text.</param>
        public DeviceStandIn(string framing, string state)
        {
            PortName = "COM" + Interlocked.Increment(ref s_nextPort);
            string dir = Environment.CurrentDirectory;
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device", "device.py");
            string statePath = Path.Combine(dir, "device-" + PortName + ".txt");
            string link = _link = Path.Combine(dir, PortName);
            LogPath = Path.Combine(dir, "device-" + PortName + ".log");
            File.WriteAllText(statePath, state);
            File.Delete(link);

            var psi = new ProcessStartInfo("/bin/sh")
            {
                Arguments = string.Format("-c \"exec socat pty,raw,echo=0,link={0} 'EXEC:python3 {1} {2} {3}' 2>'{4}'\"",
                    PortName, script, framing, statePath, LogPath),
                WorkingDirectory = dir,
                UseShellExecute = false,
            };
            psi.EnvironmentVariables.Remove("LD_PRELOAD");
            _socat = Process.Start(psi);

            for (int i = 0; i < 100 && !File.Exists(link); i++)
            {
                if (_socat.HasExited)
                    break;
                Thread.Sleep(50);
            }
            if (!File.Exists(link))
            {
                Dispose();
                throw new InvalidOperationException("device stand-in did not start: " + Log);
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_socat.HasExited)
                    _socat.Kill();
                _socat.WaitForExit(2000);
            }
            catch (InvalidOperationException)
            {
            }
            File.Delete(_link);
        }
    }
}
