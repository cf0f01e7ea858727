/*
 * Supplies a property-grid drop-down for editing a seven-character radio code, plus static helpers
 * that split such a code into channel, customer and site numbers and join them back. The editor
 * shows frmRadioCode in the drop-down and takes its Result. The helpers replace invalid parts with
 * the DEF_ constants, so every path yields a code in range.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;

namespace Workbench
{
    namespace HandlerBase
    {
        public class RadioCodeTypeConverter : TypeConverter
        {
            /// <summary>
            /// Hands the value back unconverted, whatever destinationType is asked for.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                return value;
            }
        }

        public class RadioCodeEditor : UITypeEditor
        {
            public const byte DEF_CHANNEL = 7;
            public const UInt16 DEF_CUSTID = 99;
            public const UInt16 DEF_SITEID = 999;

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }

            /// <summary>
            /// DropDownControl blocks until the drop-down closes, so fd.Result is read after the
            /// user finishes. Without the editor service the value comes back unchanged.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                IWindowsFormsEditorService wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (wfes != null)
                {
                    frmRadioCode fd = new frmRadioCode(wfes, value.ToString());

                    wfes.DropDownControl(fd);
                    value = fd.Result;
                }
                return value;
            }

            /// <summary>
            /// The layout is the channel digit at index 0, the customer at 1-2 and the site at 4-6.
            /// Index 3 is not read; RadioCodeFromComponents puts a dot there. Example: "312.045"
            /// gives channel 3, customer 12 and site 45. Any failure (a null code, a wrong length,
            /// a parse error, or a channel outside 1-7) resets all three outputs to the defaults,
            /// including parts that had already parsed.
            /// </summary>
            public static void RadioCodeToComponents(string RadioCode, ref byte ChannelNo, ref UInt16 CustId, ref UInt16 SiteId)
            {
                try
                {
                    // 7 Digits
                    if (RadioCode.Length != 7)
                        throw new Exception();

                    // Channel Number
                    ChannelNo = byte.Parse(RadioCode.Substring(0, 1));

                   
                    // Channel Number
                    if ((ChannelNo < 1) || (ChannelNo > 7))
                        throw new Exception();

                    // Customer  ID
                    CustId = UInt16.Parse(RadioCode.Substring(1, 2));
                    if (CustId > 99)
                        throw new Exception();



                    // Site  ID
                    SiteId = UInt16.Parse(RadioCode.Substring(4, 3));
                    if (SiteId > 999)
                        throw new Exception();
                }
                catch (Exception)
                {
                    ChannelNo = DEF_CHANNEL;
                    CustId = DEF_CUSTID;
                    SiteId = DEF_SITEID;
                }
            }

            /// <summary>
            /// A parse failure leaves that part and all later ones at 0, because the exception
            /// skips the remaining parses. Example: ("", "12", "45") gives 0, 0, 0, and the byte
            /// overload then turns the channel into 7, producing "700.000".
            /// </summary>
            public static string RadioCodeFromComponents(String ChannelNo, String CustId, String SiteId)
            {
                byte chNo = 0;
                UInt16 custId = 0;
                UInt16 siteId = 0;
                try
                {
                    chNo = byte.Parse(ChannelNo);
                    custId = UInt16.Parse(CustId);
                    siteId = UInt16.Parse(SiteId);
                }
                catch (Exception)
                {
                    // Catches the empty string
                }
                return RadioCodeFromComponents(chNo, custId, siteId);
            }

            /// <summary>
            /// Each part that is out of range is replaced by its own default, independently of the
            /// others. Example: (3, 12, 45) formats as "312.045", which RadioCodeToComponents reads
            /// back as the same three numbers.
            /// </summary>
            public static string RadioCodeFromComponents(byte ChannelNo, UInt16 CustId, UInt16 SiteId)
            {
                // Check all the IDs work
                if ((ChannelNo < 1) || (ChannelNo > 7))
                    ChannelNo = DEF_CHANNEL;
                if (CustId > 99)
                    CustId = DEF_CUSTID;
                if (SiteId > 999)
                    SiteId = DEF_SITEID;

                return string.Format("{0}{1:00}.{2:000}", ChannelNo, CustId, SiteId);
            }
        }
    }
}
