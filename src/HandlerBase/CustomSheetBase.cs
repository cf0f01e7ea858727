/*
 * Shared base for the workbench's sheet panels: a user control that draws its own silver border
 * and offers empty virtual hooks for initialising, selecting, deselecting and losing the
 * connection, for derived sheets to override. It also holds static helpers that parse integers
 * with a fallback, read enum [Description] text, scale raw 16-bit analog readings to percentages
 * or metered units, clamp values, map old port-function names to current ones, test single bits in
 * byte arrays and check that a named printer is available.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Timers;
using System.Reflection;
using System.Windows.Forms;

using Comms.XL4;
using Workbench.XL4;


namespace Workbench.HandlerBase
{
    public partial class CustomSheetBase : UserControl
    {
        public CustomSheetBase()
        {
            // The designer setup runs first, and then the border painter is attached to the
            // control's own Paint event.
            InitializeComponent();
            this.Paint += new PaintEventHandler(CustomSheetBase_Paint);
        }

        private void CustomSheetBase_Paint(object sender, PaintEventArgs e)
        {
            Pen border = new Pen(Color.Silver);
            // One is taken off the width and height because DrawRectangle covers one pixel more
            // than its size, so the border stays on the last visible row and column.
            e.Graphics.DrawRectangle(border, 0, 0, this.Width - 1, this.Height - 1);
        }

        /// <summary>
        /// The lifecycle hooks below do nothing here, so a derived sheet overrides only the ones it
        /// needs.
        /// </summary>
        public virtual void Initialise()
        {
        }

        public virtual void SheetSelected()
        {
        }

        public virtual void SheetSelected(object data)
        {
        }

        public virtual void SheetDeselected()
        {
        }


        public virtual void ConnectionTerminated()
        {
        }


        #region Property Delegates

        protected virtual void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Helper Methods

        public static int StringToInt(String Val, int defaultVal)
        {
            int retVal = 0;

            // TryParse gives false on null, empty or out-of-range text, so all of these return
            // defaultVal; for example "12x" with default 5 gives 5.
            if (!int.TryParse(Val, out retVal))
            {
                retVal = defaultVal; // Default
            }

            return retVal;
        }

        public static String EnumDescription(System.Enum value)
        {
            // Uses the enum member's [Description] text when one is present, otherwise its name. A
            // value with no named member, such as a combination of flags, finds no field and
            // gives its ToString text.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return value.ToString();

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();

        }

        public static double AnalogRawToPercentage(int anlRaw)
        {
            Double anlVal = anlRaw;

            // Dividing by 655.35 (65535 / 100) maps the 16-bit raw range to 0–100, so 32768 gives
            // about 50.0. The value is not clamped.
            anlVal = anlVal / 655.35;

            return anlVal;
        }

        /// <summary>
        /// Converts an int32 to the correct analog range
        /// </summary>
        /// <param name="range"></param>
        /// <param name="anlRaw"></param>
        /// <returns></returns>
        public static double AnalogRawToMetered(XL4PacketHandler.AnalogRange range, int anlRaw)
        {
            Double retVal = anlRaw;

            switch (range)
            {
                case XL4PacketHandler.AnalogRange.Range0to5V:
                    // The full-scale raw value 65535 maps to the range's top, so in the 0–10 V
                    // case 32768 / 6553.5 gives about 5.0 V.
                    retVal = retVal / (65535 / 5.0);
                    break;
                case XL4PacketHandler.AnalogRange.Range0to10V:
                    retVal = retVal / (65535 / 10.0);
                    break;
                case XL4PacketHandler.AnalogRange.Range4to20mA:
                    // For current, each 4096 counts is 1 mA above the 4 mA floor, so 65535 gives
                    // about 20.0 mA and 0 gives 4 mA.
                    retVal = (retVal / 4096.0) + 4;
                    break;
                default:
                    // Any range not listed above is scaled to 0–20.
                    retVal = retVal / (65535 / 20.0);
                    break;
            }

            return retVal;
        }

        public static double InBounds(double value, double lbound, double ubound)
        {
            if (value < lbound)
                value = lbound;
            // The upper bound is checked last, so if lbound is above ubound the result is ubound;
            // for example 5 with bounds 10 and 0 gives 0.
            if (value > ubound)
                value = ubound;

            return value;
        }

        public static string ConvertLegacyPortFunctionNames(guiXL4 parent, string name)
        {
            // Only these four exact, case-sensitive strings are turned into the parent's current
            // names for their device types, and any other name comes back as it was.
            switch (name)
            {
                case "DNP3 Slave" :
                    return parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.DNP3);
                case "Serial Base Coms":
                    return parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.BASECOMS);
                case "Tait Data Radio":
                    return parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.TAIT_FFSK_DATA);
                case "DF1 -  PLC Module":
                    return parent.PortFunctionNameFromId(XL4PacketHandler.PortDeviceType.PLCMOD);
            }
            return name;
        }

        protected bool BitFromByteArray(byte[] byteArr, int index)
        {
            bool retVal = false;

            // Bit 0 is the least significant bit of byte 0. For example, index 10 tests byte 1
            // with mask 0x04.
            int byteNum = index / 8;

            // A null array or an index past the last byte reads as an unset bit, not an error.
            if (byteArr == null || byteNum >= byteArr.GetLength(0))
                return false;

            //More intuitive bit ordering

            int testByte = 0x01 << (index % 8);

            if ((byteArr[byteNum] & testByte) != 0)
                retVal = true;

            return retVal;
        }

        /// <summary>
        /// Basic methods that checks for connected printers
        /// </summary>
        protected virtual bool CheckForPrinter(ref PrintDocument pd)
        {
            try
            {
                // The printer name is written into the caller's document settings before the
                // check, so it stays set even when this method returns false.
                pd.PrinterSettings.PrinterName = "Brother PT-2430PC";

                if (pd.PrinterSettings.IsValid)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // Any failure while setting or checking the printer is reported as no printer.
                return false;
            }
        }

        #endregion
    }
}
