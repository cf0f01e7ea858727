/*
 * Modbus module saved under "modbus slave" that keeps a list of Action entries on top of the comms
 * module fields. ToObject writes the base fields and then the actions as an array under "actions".
 * FromObject reads the base fields, clears the list, rebuilds it from the JSON array and then
 * calls UpdateIO. CountIO totals action quantities for one IO type, and the private helpers add to
 * or zero the module's DI, DO, AI and AO counters.
 */
using System;
using System.Collections.Generic;
using Workbench.Q04plus.Model.Settings;
using Workbench.Q04plus.Model.Schema;
using Workbench.Q04plus.Model.Modbus;
using Newtonsoft.Json.Linq;
using Action = Workbench.Q04plus.Model.Modbus.Action;

namespace Workbench.Q04plus.Model
{
    public class ModbusModule: CommsIOModule
    {
        public const string CKeySelf = "modbus slave";
        public const string CKeyActions = "actions";

        private List<Action> m_actions = new List<Action>();

        /// <summary>
        /// The public constructor fixes the type string to "Modbus". The protected one lets
        /// subclasses such as ModbusTcpModule pass their own type.
        /// </summary>
        public ModbusModule(Settings.Settings settings, Schema.Schema schema, Model owner) : base(settings, schema, owner, true, "Modbus")
        {
        }
        protected ModbusModule(Settings.Settings settings, Schema.Schema schema, Model owner, string commsType) : base(settings, schema, owner, true, commsType)
        {
        }
        public override string GetKeyString()
        {
            return CKeySelf;
        }
        /// <summary>
        /// The setter replaces the list reference itself, so an earlier reference held by a caller
        /// is no longer the live list.
        /// </summary>
        public List<Action> Actions{get{return m_actions;} set {m_actions = value;}}

        public override bool Validate()
        {
            return true;
        }


        public override Dictionary<string, object> ToObject(float version)
        {
            var h = base.ToObject(version);

            var actionsArray = new List<object>();
            foreach (var act in m_actions)
            {
                var d = act.Description;

                actionsArray.Add(act.ToObject(version));
            }

            h[CKeyActions] = actionsArray;
            return h;
        }

        public override bool FromObject(object obj, float version)
        {
            bool b = base.FromObject(obj, version);
            // Cleared after the base read and before the actions, so loading twice does not
            // duplicate actions.
            m_actions.Clear();

            JObject jobj = obj as JObject;
            if (jobj[CKeyActions] != null)
            {
                b &= DeserializeActions(jobj[CKeyActions], version);
            }
            // UpdateIO is overridable, and in this class its body is empty.
            UpdateIO();
            return b;
        }

        private bool DeserializeActions(object obj, float version)
        {
            if (obj == null) return true;
            bool b = true;
            var arrObj = obj as JContainer;
            foreach(JToken t in arrObj)
            {
                var x = t as JObject;
                // Each array element is cast to JObject before being handed to DeserializeAction.
                b &= DeserializeAction(x, version);
            }

            return true;
        }

        private bool DeserializeAction(object obj, float version)
        {
            var a = new Action(Settings, Schema);
            bool b = a.FromObject(obj, version);
            // The action is appended even when its FromObject returned false.
            m_actions.Add(a);
            return b;
        }

        void AddActionIO(Action action)
        {
            // Adds the action's quantity to the matching counter: a "DI" action with Quantity 8
            // raises DI by 8. "none" and any unknown type change nothing.
            switch (action.IOType)
            {
                case "DI": DI += action.Quantity; break;
                case "DO": DO += action.Quantity; break;
                case "AI": AI += action.Quantity; break;
                case "AO":AO += action.Quantity; break;
                case "none":
                default:
                    break;
            }
        }

        public override void UpdateIO()
        {
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on IOType. Two "DI" actions of 8 and 4 give 12, and
        /// a type with no actions gives 0.
        /// </summary>
        public int CountIO(string ioType)
        {
            var count = 0;
            foreach (var act in Actions)
            {
                if (act.IOType == ioType)
                {
                    count += act.Quantity;
                }
            }

            return count;
        }

        private void ResetIO()
        {
            DI = 0;
            DO = 0;
            AI = 0;
            AO = 0;

        }
    }
}
