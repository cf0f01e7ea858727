/*
 * Models the configuration of a DNP3 slave and turns it into a nested dictionary keyed by the
 * string constants declared below. The constructor first fills the three-slot class-delay array
 * and then reads comm-port defaults from the schema. ToObject later serializes that port state
 * together with fixed TCP values and the output of the nested Session and DataLink classes.
 * Session and DataLink hold only values set by their own constructors and expose nothing to change
 * them, so their part of the output is the same for every instance. The version argument is passed
 * down to each nested ToObject call.
 */
using System;
using System.Collections.Generic;

namespace Workbench.Q04plus.Model {
    /// <summary>
    /// The base class is given the tag "DNP3" together with settings and schema. Members used but
    /// not declared here, such as Settings, CommPort, m_commsPortSettings, CKeyComPort and
    /// CKeyEnabled, are inherited.
    /// </summary>
    public class DNP3Slave : Slave {
        /// <summary>
        /// GetKeyString returns this value. The other constants name entries in the dictionaries
        /// built by ToObject, both here and in the nested classes, so renaming one changes the key
        /// that gets written.
        /// </summary>
        public const string CKeySelf = "dnp3 slave";
        public const string CKeyComms = "comms";
        public const string CKeySession = "session";
        public const string CKeyDataLink = "dataLink";
        public const string CKeyConfirmMode = "confirmMode";
        public const string CKeyConfirmTimeout = "confirmTimeout";
        public const string CKeyMaxRetries = "maxRetries";
        public const string CKeyNetworkType = "networkType";
        public const string CKeyOfflinePollPeriod = "offlinePollPeriod";
        public const string CKeyRxFrameTimeout = "rxFrameTimeout";
        public const string CKeyType = "type";
        /// <summary>
        /// This key and the next one contain spaces. Along with CKeyType, they are written inside
        /// the comms dictionary rather than at the top level.
        /// </summary>
        public const string CKeyTcpPort = "tcp port";
        public const string CKeyKeepAliveInterval = "keepalive interval";
        /// <summary>
        /// Keys from here down are used only by the nested Session class's ToObject.
        /// </summary>
        public const string CKeySource = "source";
        public const string CKeyDestination = "destination";
        public const string CKeyLinkStatusPeriod = "linkStatusPeriod";
        public const string CKeyValidateSourceAddress = "validateSourceAddress";
        public const string CKeyEnableSelfAddress = "enableSelfAddress";
        public const string CKeyMultiFragRespAllowed = "multiFragRespAllowed";
        public const string CKeyMultiFragConfirm = "multiFragConfirm";
        public const string CKeyApplConfirmTimeout = "applConfirmTimeout";
        public const string CKeySelectTimeout = "selectTimeout";
        public const string CKeyRespondNeedTime = "respondNeedTime";
        public const string CKeyUnsolAllowed = "unsolAllowed";
        public const string CKeySendUnsolWhenOnline = "sendUnsolWhenOnline";
        public const string CKeyUnsolClassMask = "unsolClassMask";
        public const string CKeyUnsolMaxRetries = "unsolMaxRetries";
        public const string CKeyUnsolRetryDelay = "unsolRetryDelay";
        public const string CKeyUnsolOfflineRetryDelay = "unsolOfflineRetryDelay";
        public const string CKeyUnsolClass1MaxDelay = "unsolClass1MaxDelay";
        public const string CKeyUnsolClass2MaxDelay = "unsolClass2MaxDelay";
        public const string CKeyUnsolClass3MaxDelay = "unsolClass3MaxDelay";
        public const string CKeyUnsolClass1MaxEvents = "unsolClass1MaxEvents";
        public const string CKeyUnsolClass2MaxEvents = "unsolClass2MaxEvents";
        public const string CKeyUnsolClass3MaxEvents = "unsolClass3MaxEvents";
        public const string CKeyObj01DefaultVariation = "obj01DefaultVariation";
        public const string CKeyObj02DefaultVariation = "obj02DefaultVariation";
        public const string CKeyObj03DefaultVariation = "obj03DefaultVariation";
        public const string CKeyObj04DefaultVariation = "obj04DefaultVariation";
        public const string CKeyObj10DefaultVariation = "obj10DefaultVariation";
        public const string CKeyObj11DefaultVariation = "obj11DefaultVariation";
        public const string CKeyObj13DefaultVariation = "obj13DefaultVariation";
        public const string CKeyObj20DefaultVariation = "obj20DefaultVariation";
        public const string CKeyObj21DefaultVariation = "obj21DefaultVariation";
        public const string CKeyObj22DefaultVariation = "obj22DefaultVariation";
        public const string CKeyObj23DefaultVariation = "obj23DefaultVariation";
        public const string CKeyObj30DefaultVariation = "obj30DefaultVariation";
        public const string CKeyObj32DefaultVariation = "obj32DefaultVariation";
        public const string CKeyObj34DefaultVariation = "obj34DefaultVariation";
        public const string CKeyObj40DefaultVariation = "obj40DefaultVariation";
        public const string CKeyObj42DefaultVariation = "obj42DefaultVariation";
        public const string CKeyObj43DefaultVariation = "obj43DefaultVariation";
        public const string CKeyDeleteOldestEvent = "deleteOldestEvent";

        /// <summary>
        /// None of the four fields behind the public properties below is read by ToObject, so
        /// values set through these properties do not appear in the serialized output.
        /// </summary>
        private int m_masterAddress;
        private bool m_allowUnsolicited;
        private TimeSpan m_confirmationTimeout;
        private TimeSpan m_retryDelay;

        public int MasterAddress {
            get { return m_masterAddress; }
            set { m_masterAddress = value; }
        }

        public bool AllowUnsolicited {
            get { return m_allowUnsolicited; }
            set { m_allowUnsolicited = value; }
        }

        public TimeSpan ConfirmationTimeout {
            get { return m_confirmationTimeout; }
            set { m_confirmationTimeout = value; }
        }

        public TimeSpan RetryDelay {
            get { return m_retryDelay; }
            set { m_retryDelay = value; }
        }

        /// <summary>
        /// A public field sized to three. The constructor fills each slot so none starts null, but
        /// callers can still replace an element or the whole array. ToObject does not include it.
        /// </summary>
        public ClassMessageDelayModel[] ClassMessageDelay = new ClassMessageDelayModel[3];
        /// <summary>
        /// Each instance gets its own Session and DataLink. No member replaces or changes them
        /// afterwards, so they keep their constructor defaults.
        /// </summary>
        private Session m_session = new Session();
        private DataLink m_dataLink = new DataLink();

        /// <summary>
        /// The base constructor runs before this body, so SetupDefaults sees whatever state the
        /// base establishes. The array is filled before SetupDefaults runs.
        /// </summary>
        public DNP3Slave(Workbench.Q04plus.Model.Settings.Settings settings, Workbench.Q04plus.Model.Schema.Schema schema) : base(settings, schema, "DNP3") {
            for (int i = 0; i < ClassMessageDelay.Length; ++i) {
                ClassMessageDelay[i] = new ClassMessageDelayModel();
            }

            // This is only a second reference to the same schema object, not a copy.
            Workbench.Q04plus.Model.Schema.Schema tmpSchema = schema;
            SetupDefaults(tmpSchema);
        }

        /// <summary>
        /// This must run before ToObject, because ToObject dereferences m_commsPortSettings and
        /// this is the only place that assigns it.
        /// </summary>
        private void SetupDefaults(Workbench.Q04plus.Model.Schema.Schema schema) {
            // The comms node is looked up by CKeyComms. ToObject writes these port settings and
            // CommPort back under the same key.
            m_commsPortSettings = new ComPortSettings(Settings, schema.GetNode(CKeyComms));
            // The key path is comms followed by CKeyComPort, the same pair ToObject uses when it
            // writes CommPort back. Reading and writing therefore agree on where the port lives.
            CommPort = schema.GetDefaultValue<string>(new string[] { CKeyComms, CKeyComPort }, "");
        }

        /// <summary>
        /// Returns CKeySelf, "dnp3 slave", as the key identifying this model.
        /// </summary>
        public override string GetKeyString() {
            return CKeySelf;
        }

        public override bool Validate() {
            return false;
        }

        public override Dictionary<string, object> ToObject(float version) {
            // The instance's own ComPortSettings, created in SetupDefaults, is written on every
            // call. The nested port settings therefore follow whatever that instance holds when
            // ToObject runs.
            ComPortSettings commsPortSettings = m_commsPortSettings;
            // This dictionary is built fresh on each call, so a caller can change it without
            // touching this instance's fields.
            Dictionary<string, object> settings = new Dictionary<string, object>();
            // The port name comes from the inherited CommPort, which SetupDefaults loaded from the
            // schema unless it has since been reassigned.
            settings[CKeyComPort] = CommPort;
            settings["com port settings"] = commsPortSettings.ToObject(version);
            // The TCP port, connection type and keepalive interval are literals, not fields, so
            // they come out the same on every call. For example, "tcp port" is always 20000 and
            // "type" is always "tcp".
            settings[CKeyTcpPort] = 20000;
            settings[CKeyType] = "tcp";
            settings[CKeyKeepAliveInterval] = 300000;

            // The base dictionary is taken first and then written into. Because the indexer
            // overwrites, any value the base put under CKeyEnabled, CKeyComms, CKeySession or
            // CKeyDataLink is replaced, and the enabled entry always comes out false.
            Dictionary<string, object> jsonObject = base.ToObject(version);
            jsonObject[CKeyEnabled] = false;
            jsonObject[CKeyComms] = settings;
            // Session and DataLink accept version but do not read it, so every version yields the
            // same nested entries.
            jsonObject[CKeySession] = m_session.ToObject(version);
            jsonObject[CKeyDataLink] = m_dataLink.ToObject(version);
            return jsonObject;
        }

        public override bool FromObject(object obj, float version) {
            return true;
        }

        /// <summary>
        /// Holds the data-link settings written under CKeyDataLink. All fields are private with no
        /// setters, so ToObject always reports the defaults set in the constructor.
        /// </summary>
        public class DataLink {
            private string m_confirmMode = "never";
            private int m_confirmTimeout = 1000;
            private int m_maxRetries = 3;
            private string m_networkType = "";
            private int m_offlinePollPeriod = 10000;
            private int m_rxFrameTimeout = 1000;

            /// <summary>
            /// The constructor assigns the same values the field initializers already gave. It runs
            /// after them, so a default changed only in an initializer would be overwritten here.
            /// </summary>
            public DataLink() {
                m_confirmMode = "never";
                m_confirmTimeout = 1000;
                m_maxRetries = 3;
                m_networkType = "";
                m_offlinePollPeriod = 10000;
                m_rxFrameTimeout = 1000;
            }

            /// <summary>
            /// Writes each of the six fields as a boxed value under a key taken from the outer
            /// class. Nested classes can use those constants without qualification. With nothing
            /// changing the fields, the result is always the defaults, for example maxRetries 3 and
            /// confirmMode "never".
            /// </summary>
            public Dictionary<string, object> ToObject(float version) {
                Dictionary<string, object> jsonObject = new Dictionary<string, object>();
                jsonObject[CKeyConfirmMode] = m_confirmMode;
                jsonObject[CKeyConfirmTimeout] = m_confirmTimeout;
                jsonObject[CKeyMaxRetries] = m_maxRetries;
                jsonObject[CKeyNetworkType] = m_networkType;
                jsonObject[CKeyOfflinePollPeriod] = m_offlinePollPeriod;
                jsonObject[CKeyRxFrameTimeout] = m_rxFrameTimeout;
                return jsonObject;
            }
        }

        /// <summary>
        /// Holds the session settings written under CKeySession. As with DataLink, the fields are
        /// private with no setters, and ToObject is the only behavior.
        /// </summary>
        public class Session {
            private int m_source;
            private int m_destination;
            private int m_linkStatusPeriod;
            private bool m_validateSourceAddress;
            private bool m_enableSelfAddress;
            private bool m_multiFragRespAllowed;
            private bool m_multiFragConfirm;
            private int m_applConfirmTimeout;
            private int m_selectTimeout;
            private bool m_respondNeedTime;
            private bool m_unsolAllowed;
            private bool m_sendUnsolWhenOnline;
            private int m_unsolClassMask;
            private int m_unsolMaxRetries;
            private int m_unsolRetryDelay;
            private int m_unsolOfflineRetryDelay;
            private int m_unsolClass1MaxDelay;
            private int m_unsolClass2MaxDelay;
            private int m_unsolClass3MaxDelay;
            private int m_unsolClass1MaxEvents;
            private int m_unsolClass2MaxEvents;
            private int m_unsolClass3MaxEvents;
            private int m_obj01DefaultVariation;
            private int m_obj02DefaultVariation;
            private int m_obj03DefaultVariation;
            private int m_obj04DefaultVariation;
            private int m_obj10DefaultVariation;
            private int m_obj11DefaultVariation;
            private int m_obj13DefaultVariation;
            private int m_obj20DefaultVariation;
            private int m_obj21DefaultVariation;
            private int m_obj22DefaultVariation;
            private int m_obj23DefaultVariation;
            private int m_obj30DefaultVariation;
            private int m_obj32DefaultVariation;
            private int m_obj34DefaultVariation;
            private int m_obj40DefaultVariation;
            private int m_obj42DefaultVariation;
            private int m_obj43DefaultVariation;
            private bool m_deleteOldestEvent;

            /// <summary>
            /// Every field is assigned here rather than by an initializer. The unsolicited delays
            /// and event limits for classes 1 to 3 share the same values, 5000 and 5.
            /// </summary>
            public Session() {
                // Source 4 and destination 3 are written as-is. Nothing here compares them with
                // the outer class's MasterAddress.
                m_source = 4;
                m_destination = 3;
                m_linkStatusPeriod = 0;
                m_validateSourceAddress = false;
                m_enableSelfAddress = false;
                m_multiFragRespAllowed = true;
                m_multiFragConfirm = true;
                m_applConfirmTimeout = 10000;
                m_selectTimeout = 5000;
                m_respondNeedTime = true;
                m_unsolAllowed = true;
                m_sendUnsolWhenOnline = false;
                // The class mask is stored and written as a plain int. Nothing here checks or
                // splits its bits.
                m_unsolClassMask = 7;
                m_unsolMaxRetries = 3;
                m_unsolRetryDelay = 5000;
                m_unsolOfflineRetryDelay = 30000;
                m_unsolClass1MaxDelay = 5000;
                m_unsolClass2MaxDelay = 5000;
                m_unsolClass3MaxDelay = 5000;
                m_unsolClass1MaxEvents = 5;
                m_unsolClass2MaxEvents = 5;
                m_unsolClass3MaxEvents = 5;
                // The default-variation numbers are written unchanged. Nothing here checks them
                // against a range or against each other.
                m_obj01DefaultVariation = 1;
                m_obj02DefaultVariation = 2;
                m_obj03DefaultVariation = 1;
                m_obj04DefaultVariation = 3;
                m_obj10DefaultVariation = 1;
                m_obj11DefaultVariation = 1;
                m_obj13DefaultVariation = 1;
                m_obj20DefaultVariation = 5;
                m_obj21DefaultVariation = 9;
                m_obj22DefaultVariation = 1;
                m_obj23DefaultVariation = 1;
                m_obj30DefaultVariation = 3;
                m_obj32DefaultVariation = 3;
                m_obj34DefaultVariation = 2;
                m_obj40DefaultVariation = 1;
                m_obj42DefaultVariation = 3;
                m_obj43DefaultVariation = 3;
                m_deleteOldestEvent = true;
            }

            /// <summary>
            /// Emits one entry per field, in the same order as the field list. Dictionary
            /// enumeration order is not part of its contract, though, so anything reading this
            /// output should look entries up by key.
            /// </summary>
            public Dictionary<string, object> ToObject(float version) {
                Dictionary<string, object> jsonObject = new Dictionary<string, object>();
                jsonObject[CKeySource] = m_source;
                jsonObject[CKeyDestination] = m_destination;
                jsonObject[CKeyLinkStatusPeriod] = m_linkStatusPeriod;
                jsonObject[CKeyValidateSourceAddress] = m_validateSourceAddress;
                jsonObject[CKeyEnableSelfAddress] = m_enableSelfAddress;
                jsonObject[CKeyMultiFragRespAllowed] = m_multiFragRespAllowed;
                jsonObject[CKeyMultiFragConfirm] = m_multiFragConfirm;
                jsonObject[CKeyApplConfirmTimeout] = m_applConfirmTimeout;
                jsonObject[CKeySelectTimeout] = m_selectTimeout;
                jsonObject[CKeyRespondNeedTime] = m_respondNeedTime;
                jsonObject[CKeyUnsolAllowed] = m_unsolAllowed;
                jsonObject[CKeySendUnsolWhenOnline] = m_sendUnsolWhenOnline;
                jsonObject[CKeyUnsolClassMask] = m_unsolClassMask;
                jsonObject[CKeyUnsolMaxRetries] = m_unsolMaxRetries;
                jsonObject[CKeyUnsolRetryDelay] = m_unsolRetryDelay;
                jsonObject[CKeyUnsolOfflineRetryDelay] = m_unsolOfflineRetryDelay;
                jsonObject[CKeyUnsolClass1MaxDelay] = m_unsolClass1MaxDelay;
                jsonObject[CKeyUnsolClass2MaxDelay] = m_unsolClass2MaxDelay;
                jsonObject[CKeyUnsolClass3MaxDelay] = m_unsolClass3MaxDelay;
                jsonObject[CKeyUnsolClass1MaxEvents] = m_unsolClass1MaxEvents;
                jsonObject[CKeyUnsolClass2MaxEvents] = m_unsolClass2MaxEvents;
                jsonObject[CKeyUnsolClass3MaxEvents] = m_unsolClass3MaxEvents;
                jsonObject[CKeyObj01DefaultVariation] = m_obj01DefaultVariation;
                jsonObject[CKeyObj02DefaultVariation] = m_obj02DefaultVariation;
                jsonObject[CKeyObj03DefaultVariation] = m_obj03DefaultVariation;
                jsonObject[CKeyObj04DefaultVariation] = m_obj04DefaultVariation;
                jsonObject[CKeyObj10DefaultVariation] = m_obj10DefaultVariation;
                jsonObject[CKeyObj11DefaultVariation] = m_obj11DefaultVariation;
                jsonObject[CKeyObj13DefaultVariation] = m_obj13DefaultVariation;
                jsonObject[CKeyObj20DefaultVariation] = m_obj20DefaultVariation;
                jsonObject[CKeyObj21DefaultVariation] = m_obj21DefaultVariation;
                jsonObject[CKeyObj22DefaultVariation] = m_obj22DefaultVariation;
                jsonObject[CKeyObj23DefaultVariation] = m_obj23DefaultVariation;
                jsonObject[CKeyObj30DefaultVariation] = m_obj30DefaultVariation;
                jsonObject[CKeyObj32DefaultVariation] = m_obj32DefaultVariation;
                jsonObject[CKeyObj34DefaultVariation] = m_obj34DefaultVariation;
                jsonObject[CKeyObj40DefaultVariation] = m_obj40DefaultVariation;
                jsonObject[CKeyObj42DefaultVariation] = m_obj42DefaultVariation;
                jsonObject[CKeyObj43DefaultVariation] = m_obj43DefaultVariation;
                // The last entry is the only boolean after the variation numbers. It defaults to
                // true in the constructor.
                jsonObject[CKeyDeleteOldestEvent] = m_deleteOldestEvent;
                return jsonObject;
            }
        }

        /// <summary>
        /// Pairs an on/off flag with a delay for one slot of ClassMessageDelay. Nothing here sets
        /// them, so they start at their type defaults, false and TimeSpan.Zero, until a caller
        /// assigns them.
        /// </summary>
        public class ClassMessageDelayModel {
            private bool m_enabled;
            private TimeSpan m_delay;

            /// <summary>
            /// Plain get/set with no validation, so any bool, or any TimeSpan in the next property,
            /// including a negative one, is accepted.
            /// </summary>
            public bool Enabled {
                get { return m_enabled; }
                set { m_enabled = value; }
            }

            public TimeSpan Delay {
                get { return m_delay; }
                set { m_delay = value; }
            }
        }
    }
}
