using System;
using System.IO;

namespace Workbench.Q04plus
{
    /// <summary>
    /// Where a device handler finds its data files and keeps its working files, the names of the
    /// resources on the RTU, and the comms settings. The schemas and default settings ship in a
    /// folder named after the device beside the program; the working directory (files read from or
    /// written to the RTU) is a per-user folder that is created when first asked for.
    /// </summary>
    public class AppConfig
    {
        private const string C_DataFolder = "Q04plus";
        private const string C_ConfigSchemaFilename = "config-schema.json";
        private const string C_DeviceSpecificConfigSchemaFilename = "calibration-schema.json";
        private const string C_LicenceSchemaFilename = "licence-schema.json";
        private const string C_DefaultSettingsFilename = "settings.json";
        private const string C_LicenceKeyFilename = "licence.key";

        // Resource names on the RTU (bulk transfer names are at most 32 characters)
        private const string C_RtuConfigFilename = "config.json";
        private const string C_RtuDeviceSpecificConfigFilename = "calibration.json";
        private const string C_RtuDLPFilename = "dlp.dlp";
        private const string C_RtuDataLoggingFilename = "datalog.db";

        private const int C_DefaultIOPollingInterval = 1000;
        private const int C_CommsTimeout = 4000;
        private const int C_CommsRetries = 3;
        private const int C_VirtualListViewThreshold = 1000;

        private string m_deviceShortName;

        public AppConfig(string deviceShortName)
        {
            m_deviceShortName = deviceShortName;
        }

        private string DataFilepath(string filename)
        {
            return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, C_DataFolder), filename);
        }

        public string GetConfigSchemaFilepath() { return DataFilepath(C_ConfigSchemaFilename); }
        public string GetDeviceSpecificConfigSchemaFilepath() { return DataFilepath(C_DeviceSpecificConfigSchemaFilename); }
        public string GetLicenceSchemaFilepath() { return DataFilepath(C_LicenceSchemaFilename); }
        public string GetDefaultSettingsFilepath() { return DataFilepath(C_DefaultSettingsFilename); }
        public string GetLicenceKeyFilepath() { return DataFilepath(C_LicenceKeyFilename); }

        public string GetRtuConfigFilename() { return C_RtuConfigFilename; }
        public string GetRtuDeviceSpecificConfigFilename() { return C_RtuDeviceSpecificConfigFilename; }
        public string GetRtuDLPFilename() { return C_RtuDLPFilename; }
        public string GetRtuDataLoggingFilename() { return C_RtuDataLoggingFilename; }

        /// <summary>
        /// The last configuration written to the RTU is kept here.
        /// </summary>
        public string GetDefaultRtuConfigFilepath()
        {
            return Path.Combine(WorkingDirectory(), C_RtuConfigFilename);
        }

        public string WorkingDirectory()
        {
            string dir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VellaZa Workbench"), m_deviceShortName);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public int GetDefaultIOPollingInterval() { return C_DefaultIOPollingInterval; }
        public int GetCommsTimeout() { return C_CommsTimeout; }
        public int GetCommsRetries() { return C_CommsRetries; }
        public int GetVirtualListViewThreshold() { return C_VirtualListViewThreshold; }
    }
}
