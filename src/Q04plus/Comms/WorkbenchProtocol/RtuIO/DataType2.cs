using System;
using System.Linq;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO
{
    /// <summary>
    /// Class containing an enum to specify which type of I/O a channel is configured to be.
    /// </summary>
    public class DataType2
    {
        /// <summary>
        /// The numeric values are not in declaration order; they must stay as they are wherever
        /// they match the unit's encoding.
        /// </summary>
        public enum Type 
        {
            /// <summary>
            /// Real Digital Input
            /// </summary>
            TYPE_RDI    = 0,   

            /// <summary>
            /// Real Digital Output
            /// </summary>
            TYPE_RDO    = 1,   

            /// <summary>
            /// Notional Digital Input
            /// </summary>
            TYPE_NDI    = 4,   

            /// <summary>
            /// Notional Digital Output
            /// </summary>
            TYPE_NDO    = 5,   

            /// <summary>
            /// Telemetry Digital Input
            /// </summary>
            TYPE_TDI    = 8,   

            /// <summary>
            /// Telemetry Digital Output
            /// </summary>
            TYPE_TDO    = 9,   

            /// <summary>
            /// Speed Input
            /// </summary>
            TYPE_SPD    = 12,  

            /// <summary>
            /// Real Analogue Input
            /// </summary>
            TYPE_RAI    = 2,   

            /// <summary>
            /// Real Analogue Output
            /// </summary>
            TYPE_RAO    = 3,   

            /// <summary>
            /// Notional Analogue Input
            /// </summary>
            TYPE_NAI    = 6,   

            /// <summary>
            /// Notional Analogue Output
            /// </summary>
            TYPE_NAO    = 7,   

            /// <summary>
            /// Telemetry Analogue Input
            /// </summary>
            TYPE_TAI    = 10,  

            /// <summary>
            /// Telemetry Analogue Output
            /// </summary>
            TYPE_TAO    = 11,  

            /// <summary>
            /// Special Analogue Type NOT AVAILABLE TO USERS
            /// </summary>
            TYPE_SPA    = 13,

            /// <summary>
            /// polarisation Analogue Input, NOT AVAILBLE TO USERS
            /// </summary>
            TYPE_PAI    = 14,

            /// <summary>
            /// Generic type for ADC input values NOT AVAILABLE TO USERS
            /// </summary>
            TYPE_ADC    = 15
        }

        /// <summary>
        /// Plain field with no validation; any Type value, including the types not available to
        /// users, can be set.
        /// </summary>
        private Type m_value;

        /// <summary>
        /// The DataType encapsulating either a channel type, or a value read from ADC (ADC = 15)
        /// </summary>
        /// <value>The DataType enum.</value>
        public Type Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Test if enum's value is one of logical digital types
        /// </summary>
        /// <returns></returns>
        public bool IsDigital()
        {
            // TYPE_SPD, SPA, PAI and ADC belong to neither the digital nor the analogue group, so
            // both tests return false for them.
            return Value == Type.TYPE_RDI || Value == Type.TYPE_RDO || Value == Type.TYPE_TDI || Value == Type.TYPE_TDO || Value == Type.TYPE_NDI || Value == Type.TYPE_NDO;
        }

        /// <summary>
        /// Test if enum's value is one of logical analogue types
        /// </summary>
        /// <returns></returns>
        public bool IsAnalogue()
        {
            return Value == Type.TYPE_RAI || Value == Type.TYPE_RAO || Value == Type.TYPE_TAI || Value == Type.TYPE_TAO || Value == Type.TYPE_NAI || Value == Type.TYPE_NAO;
        }

        /// <summary>
        /// Test if enum's value is one of logical input types
        /// </summary>
        /// <returns></returns>
        public bool IsInput()
        {
            // Input and output are disjoint; types outside the twelve real, notional and telemetry
            // types are neither.
            return Value == Type.TYPE_RDI || Value == Type.TYPE_RAI || Value == Type.TYPE_TDI || Value == Type.TYPE_TAI || Value == Type.TYPE_NDI || Value == Type.TYPE_NAI;
        }

        /// <summary>
        /// Test if enum's value is one of logical output types
        /// </summary>
        /// <returns></returns>
        public bool IsOutput()
        {
            return Value == Type.TYPE_RDO || Value == Type.TYPE_RAO || Value == Type.TYPE_TDO || Value == Type.TYPE_TAO || Value == Type.TYPE_NDO || Value == Type.TYPE_NAO;
        }

        /// <summary>
        /// Test if enum's value is one of logical real field types
        /// </summary>
        /// <returns></returns>
        public bool IsReal()
        {
            // Real, telemetry and notional cover the same twelve types, split by source.
            return Value == Type.TYPE_RDI || Value == Type.TYPE_RDO || Value == Type.TYPE_RAI || Value == Type.TYPE_RAO;
        }

        /// <summary>
        /// Test if enum's value is one of telemetry types
        /// </summary>
        /// <returns></returns>
        public bool IsTelemetry()
        {
            return Value == Type.TYPE_TDI || Value == Type.TYPE_TDO || Value == Type.TYPE_TAI || Value == Type.TYPE_TAO;
        }

        /// <summary>
        /// Test if enum's value is one of notional field types
        /// </summary>
        /// <returns></returns>
        public bool IsNotional()
        {
            return Value == Type.TYPE_NDI || Value == Type.TYPE_NDO || Value == Type.TYPE_NAI || Value == Type.TYPE_NAO;
        }

        /// <summary>
        /// Compares a wrapper with a raw enum value; a null wrapper compares unequal.
        /// </summary>
        public static bool operator ==(DataType2 a, Type b)
        {
            // b is boxed on its own here, so this check can never be true; only the null check and
            // the value comparison decide the result.
            if (Object.ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Value == b;
        }

        public static bool operator !=(DataType2 a, Type b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Two wrappers are equal when both are null or when they hold the same Value; Equals and
        /// GetHashCode are not overridden, so collections still compare by reference.
        /// </summary>
        public static bool operator==(DataType2 a, DataType2 b)
        {
            if (Object.ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Value == b.Value;
        }

        public static bool operator !=(DataType2 a, DataType2 b)
        {
            return !(a == b);
        }
    }
}
