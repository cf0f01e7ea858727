/*
 * Models a Q-comms slave module on top of CommsIOModule, adding a polling flag, a poll interval,
 * an attempt count, an ack timeout and a notional point count. The constructor creates the
 * PointCount and then loads starting values through Model.GetDefaultValue. ToObject and FromObject
 * move the four polling settings only for format version 2.0 and later. The notional point count
 * is written and read at every version.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.Model
{
    /// <summary>
    /// A Q-comms comms module
    /// </summary>
    public class QCommsModule : CommsIOModule
    {
        #region Constructor(s)

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="schema"></param>
        /// <param name="owner"></param>
        public QCommsModule(Settings.Settings settings, Schema.Schema schema, Model owner)
            : base(settings, schema, owner, true, "QComms")
        {
            // Created before SetupDefaults runs, because ToObject and FromObject both call into
            // it.
            m_notionalPointCount = new PointCount(settings, schema);

            // setup any defaults
            SetupDefaults(schema);
        }

        #endregion

        #region Public Methods

        public bool PollEnabled
        {
            get
            {
                return (m_pollEnabled);
            }
            set
            {
                m_pollEnabled = value;
            }
        }

        public int PollInterval
        {
            get
            {
                return (m_pollInterval);
            }
            set
            {
                m_pollInterval = value;
            }
        }

        public int MaxAttempts
        {
            get
            {
                return (m_maxAttempts);
            }
            set
            {
                m_maxAttempts = value;
            }
        }

        public int AckTimeout
        {
            get
            {
                return (m_ackTimeout);
            }
            set
            {
                m_ackTimeout = value;
            }
        }

        public PointCount NotionalPointCount
        {
            get
            {
                return (m_notionalPointCount);
            }
            set
            {
                m_notionalPointCount = value;
            }
        }

        #endregion

        #region Private Methods

        private void SetupDefaults(Schema.Schema schema)
        {
            // Each setting takes Model.GetDefaultValue for its key together with the literal
            // shown, and the result replaces the field initialiser. MaxAttempts has no
            // initialiser, so it is 0 until this runs.
            Address = Model.GetDefaultValue<int>(schema, CKeyAddress, 1);
            PollEnabled = Model.GetDefaultValue<bool>(schema, CKeyPollEnabled, true);
            PollInterval = Model.GetDefaultValue<int>(schema, CKeyPollInterval, 10000);
            MaxAttempts = Model.GetDefaultValue<int>(schema, CKeyMaxAttempts, 5);
            AckTimeout = Model.GetDefaultValue<int>(schema, CKeyAckTimeout, 5000);
        }

        /// <summary>
        /// Returns the key of the instance
        /// </summary>
        /// <returns></returns>
        public override string GetKeyString()
        {
            // Every instance returns the same key, "qcomms slave".
            return (CKeySelf);
        }

        /// <summary>
        /// Does our own validation
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Reports invalid for every configuration, whatever the settings hold.
            return (false);
        }

        /// <summary>
        /// Generates the object 
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public override Dictionary<string, Object> ToObject(float version)
        {
            Dictionary<string, Object> obj = base.ToObject(version);

            // Example: at version 1.5 the object holds only the base entries and the notional
            // point count. At 2.0 and above, the four polling keys are added too.
            if (version >= 2.0f)
            {
                obj[CKeyPollEnabled] = PollEnabled;
                obj[CKeyPollInterval] = PollInterval;
                obj[CKeyMaxAttempts] = MaxAttempts;
                obj[CKeyAckTimeout] =AckTimeout;
            }

            // Written at every version, as whatever PointCount.ToObject returns for that version.
            obj[CKeyNotionalPointCount] = m_notionalPointCount.ToObject(version);

            return (obj);
        }

        /// <summary>
        /// Generates the object from a object model that has initially been deserialised from JSON
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public override bool FromObject(Object obj, float version)
        {
            // The base class reads its own keys first. Its return value is ignored, and this
            // method always returns true.
            base.FromObject(obj, version);

            JObject jObj = obj as JObject;

            // Uses the same 2.0 boundary as ToObject, so data from an older version keeps the
            // current polling values, which on a new instance are the ones set by SetupDefaults.
            // Inside the block, a missing key also leaves its value unchanged.
            if (version >= 2.0)
            {

                if (jObj[CKeyPollEnabled] != null)
                {
                    m_pollEnabled = (bool)jObj[CKeyPollEnabled];
                }

                if (jObj[CKeyPollInterval] != null)
                {
                    m_pollInterval = (int)jObj[CKeyPollInterval];
                }

                if (jObj[CKeyMaxAttempts] != null)
                {
                    m_maxAttempts = (int)jObj[CKeyMaxAttempts];
                }

                if (jObj[CKeyAckTimeout] != null)
                {
                    m_ackTimeout=(int)jObj[CKeyAckTimeout];
                }
            }

            // Read at any version when present. The existing PointCount instance is filled in
            // place rather than replaced.
            if (jObj[CKeyNotionalPointCount] != null)
            {
                m_notionalPointCount.FromObject(jObj[CKeyNotionalPointCount], version);
            }

            return (true);
        }

        #endregion

        #region Constants

        // Fixed Keys for the various Model elements that this resource manages
        public const string CKeySelf = "qcomms slave";
        public const string CKeyPollEnabled = "polling enabled";
        public const string CKeyPollInterval = "polling interval";
        public const string CKeyMaxAttempts = "max attempts";
        public const string CKeyAckTimeout = "ack timeout";
        public const string CKeyNotionalPointCount = "notional point count";

        #endregion

        #region Private Data

        // private data
        private bool m_pollEnabled = true;
        private int m_pollInterval = 10000;
        private int m_maxAttempts;
        private int m_ackTimeout = 5000;

        private PointCount m_notionalPointCount;

        #endregion
    }
}
