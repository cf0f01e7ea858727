/*
 * Plain holders that Schema fills: EnumOption holds the allowed values and the default, both as an
 * object and as a raw JToken, and RangeOption holds the minimum, maximum, step and default.
 */
using System;
using System.Collections.Generic;

using Workbench.Q04plus.Model.Schema;


namespace Workbench.Q04plus.Model.Schema
{
    public class Option
    {
        public Option()
        {
        }
    }

    public class EnumOption: Option
    {
        public List<object> Enum;
        public object Default;
        public Newtonsoft.Json.Linq.JToken JDefault;
    }

    public class RangeOption : Option
    {
        public object Min;
        public object Max;
        public object MultipleOf;
        public object Default;
    }
}
