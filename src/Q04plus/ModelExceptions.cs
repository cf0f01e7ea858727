using System;

namespace Workbench.Q04plus
{
    /// <summary>
    /// An Exception that stores details of Format/Versioning problems when deserializing JSON.
    /// </summary>
    public class SerializationException : Exception
    {
        /// <summary>
        /// Base of the load errors for file format, version and device type, so a caller can catch
        /// them all in one place.
        /// </summary>
        public SerializationException() : base()
        {
        }
        public SerializationException(string message) : base(message) { }

    }

    /// <summary>
    /// An Exception for JSON deserialization when the file is more recent than this Workbench software can handle.
    /// </summary>
    public class UnsupportedNewerVersionException: SerializationException
    {
        /// <summary>
        /// Highest file version this build reads, next to the version found in the file.
        /// </summary>
        public float SupportedVersion = 0f;
        public float FoundVersion = 0f;
        public UnsupportedNewerVersionException(float supportedVersion, float foundVersion) : base()
        {
            SupportedVersion = supportedVersion;
            FoundVersion = foundVersion;
        }
    }

    /// <summary>
    /// Exception Thrown when the file version is too old for the workbench intends to support. 
    /// </summary>
    public class UnsupportedOldVersionException: SerializationException
    {
        /// <summary>
        /// Oldest file version still read, next to the older version found in the file.
        /// </summary>
        public float SupportedVersion = 0f;
        public float FoundVersion = 0f;
        public UnsupportedOldVersionException(float supportedVersion, float foundVersion) : base()
        {
            SupportedVersion = supportedVersion;
            FoundVersion = foundVersion;
        }
    }

    /// <summary>
    /// Exception Thrown when the file was made for a different device type. 
    /// </summary>
    public class WrongDeviceException: SerializationException
    {
        /// <summary>
        /// Device type this build handles and the one named in the file.
        /// </summary>
        public string SupportedDeviceType = "";
        public string FoundDeviceType = "";
        public WrongDeviceException(string supportedDeviceType, string foundDeviceType) : base()
        {
            SupportedDeviceType = supportedDeviceType;
            FoundDeviceType = foundDeviceType;
        }
    }
}
