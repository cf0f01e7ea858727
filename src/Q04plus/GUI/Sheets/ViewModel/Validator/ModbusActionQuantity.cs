/*
 * Validates the quantity of a Modbus action shown in a property grid. Check accepts null, and
 * otherwise tests the value against a minimum of 1 and a maximum picked from the action's Command
 * string. When asked to modify, it writes the violated bound back into the grid property. It sets
 * Message to a range error or to an empty string.
 */
using System;
using VisualHint.SmartPropertyGrid;
using Workbench.Q04plus.Model.Modbus;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel.Validator
{
    public class ModbusActionQuantity : PropertyValidatorBase
    {
        private const int C_ModbusAddressSpace = 65535;

        /// <summary>
        /// These are the per-command quantity limits; the lower bound of 1 applies to every
        /// command.
        /// </summary>
        private const int C_Modbus_AnyAction_Quantity_Min           = 1;
        private const int C_Modbus_ReadCoils_Quantity               = 2000;
        private const int C_Modbus_ReadDiscreteInputs_Quantity      = 2000;
        private const int C_Modbus_ReadHoldingRegisters_Quantity    = 125;
        private const int C_Modbus_ReadInputRegisters_Quantity      = 125;
        private const int C_Modbus_WriteMultipleCoils_Quantity      = 1968;
        private const int C_Modbus_WriteMultipleRegisters_Quantity  = 123;

        /// <summary>
        /// The action whose Command string chooses the upper limit; it is read each time Check
        /// runs, not at construction.
        /// </summary>
        private Model.Modbus.Action m_action;

        public ModbusActionQuantity(Model.Modbus.Action action)
        {
            m_action = action;
        }

        /// <summary>
        /// When modify is true, an out-of-range value is clamped in the grid but false is still
        /// returned, so the caller sees the rejection. The value must be a boxed int, because the
        /// cast below throws for any other type.
        /// </summary>
        public override bool Check(object value, bool modify)
        {
            if (value == null)
            {
                return true;
            }

            // Enumerator points to the grid property that the clamped value is written into; it is
            // needed even when modify is false.
            if (Enumerator == null)
            {
                throw new NullReferenceException("The constructor of the validator should have been passed an enumerator on the corresponding property.");
            }

            // initially the value is valid
            bool res = true;

            int qtyValue = (int)value;
            // For example, READ_HOLDING_REGS with 200 gives a limit of 125, so with modify set the
            // property becomes 125 and Message reads "200 must be within the range 1 and 125."
            int qtyMax = GetActionMaxQuantity(m_action);

            if (qtyValue < C_Modbus_AnyAction_Quantity_Min)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(C_Modbus_AnyAction_Quantity_Min);
                }

                res = false;
            }
            else if (qtyValue > qtyMax)
            {
                if (modify)
                {
                    Enumerator.Property.Value.SetValue(qtyMax);
                }

                res = false;
            }

            if (res == false)
            {
                Message = string.Format("{0} must be within the range {1} and {2}.", qtyValue, C_Modbus_AnyAction_Quantity_Min, qtyMax);
                return false;
            }
            else
            {
                Message = "";
                return true;
            }
        }

        private int GetActionMaxQuantity(Model.Modbus.Action action)
        {
            switch (action.Command)
            {
                case "READ_COILS"          : return C_Modbus_ReadCoils_Quantity;
                case "READ_DISCRETES"      : return C_Modbus_ReadDiscreteInputs_Quantity;
                case "READ_INPUT_REGS"     : return C_Modbus_ReadInputRegisters_Quantity;
                case "READ_HOLDING_REGS"   : return C_Modbus_ReadHoldingRegisters_Quantity;
                case "WRITE_COILS"         : return C_Modbus_WriteMultipleCoils_Quantity;
                case "WRITE_HOLDING_REGS"  : return C_Modbus_WriteMultipleRegisters_Quantity;
                // Any command string not listed here, including null, gets this fallback limit.
                default: return 8;
            }
        }
    }
}
