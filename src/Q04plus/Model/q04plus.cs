/*
 * Q04Plus is a thin subclass of Rtu. Its constructor passes settings and schema straight to the
 * base, it reports the fixed description "Q04Plus", and its validation is the same as Rtu's
 * address and port checks.
 */
using System.Collections.Generic;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Settings;

namespace Workbench.Q04plus.Model
{
    public class Q04Plus : Rtu
    {
        public Q04Plus(Settings.Settings settings, Schema.Schema schema) 
            : base(settings, schema)
        {
        }

        /// <summary>
        /// GetDescription
        /// </summary>
        /// <returns></returns>
        public override string GetDescription()
        {
            return "Q04Plus";
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns></returns>
        public override bool Validate(ref List<ValidationError> errors)
        {
            return base.Validate(ref errors);
        }


    }
}
