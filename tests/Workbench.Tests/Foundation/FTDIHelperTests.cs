/*
 * Checks that FTDIHelper.GetFTDIPorts lists port names taken from files in the current working
 * folder: null when there are none, COM3 ahead of COM12, and COMX left out.
 */
using System;
using System.IO;
using Comms.Helper;
using Xunit;

namespace Workbench.Tests.Foundation
{
    public class FTDIHelperTests
    {
        [Fact]
        public void PortsPresentInTheWorkingFolderAreListed_AndNoneGivesNull()
        {
            string saved = Environment.CurrentDirectory;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                // The working folder is process-wide, so it is restored in the finally block
                // before the temporary folder is deleted.
                Environment.CurrentDirectory = dir;
                Assert.Null(FTDIHelper.GetFTDIPorts());

                File.WriteAllText("COM12", "");
                File.WriteAllText("COM3", "");
                File.WriteAllText("COMX", "");
                Assert.Equal(new[] { "COM3", "COM12" }, FTDIHelper.GetFTDIPorts());
            }
            finally
            {
                Environment.CurrentDirectory = saved;
                Directory.Delete(dir, true);
            }
        }
    }
}
