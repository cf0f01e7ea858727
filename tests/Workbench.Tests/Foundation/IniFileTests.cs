/*
 * Writes values of several types into two sections of an INI file, then rereads it through a new
 * IniFile. It checks each value, the overwrite of a key, and the defaults given for a missing key
 * or section.
 */
using System.ComponentModel;
using System.IO;
using VellaZa.Controls;
using Xunit;

namespace Workbench.Tests.Foundation
{
    public class IniFileTests
    {
        private enum Mode
        {
            /// <summary>
            /// The enum round trip below uses this member, which is the one carrying a Description.
            /// </summary>
            [Description("Slow mode")]
            Slow,
            Fast
        }

        [Fact]
        public void ValuesWrittenToSeveralSectionsReadBack_AndMissingKeysGiveTheDefault()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            try
            {
                IniFile file = new IniFile(path);
                file.IniWriteValue("Radio", "Channel", "5");
                file.IniWriteValue("Radio", "Name", "Site one");
                file.IniWriteValue("Logging", "Interval", "2.5");
                file.IniWriteEnum("Logging", "Mode", Mode.Slow);
                // Rewrites a key that was already written, so the read expects 6, not 5.
                file.IniWriteValue("Radio", "Channel", "6");

                IniFile reread = new IniFile(path);
                // Section and key are given in a different case from the one they were written in,
                // so the lookup must ignore case.
                Assert.Equal(6, reread.IniReadInt("radio", "CHANNEL", 0));
                Assert.Equal("Site one", reread.IniReadValue("Radio", "Name", ""));
                Assert.Equal(2.5, reread.IniReadDouble("Logging", "Interval", 0));
                Assert.Equal(Mode.Slow, reread.IniReadEnum("Logging", "Mode", Mode.Fast));
                Assert.Equal(42, reread.IniReadInt("Radio", "Missing", 42));
                Assert.Equal("none", reread.IniReadValue("NoSection", "Name", "none"));
                Assert.True(reread.IniReadBool("Logging", "Absent", true));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
