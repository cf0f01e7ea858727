/*
 * Reads and writes values in an INI file through the Win32 profile-string functions, passing the
 * path given at construction to every call. Writes store text; an enum is written as its
 * Description attribute text when it has one, and otherwise as the member name. Each typed reader
 * asks for the key with the sentinel "_DEFAULT" as the fallback. If that sentinel comes back, it
 * returns the caller's default; otherwise it parses the text. A stored value that literally equals
 * the sentinel therefore also yields the default.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Reflection;

namespace VellaZa.Controls
{
    /// <summary>
    /// Create a New INI file to store or load data
    /// </summary>
    public class IniFile
    {
        private const string INI_DEFAULT = "_DEFAULT";
        /// <summary>
        /// Read buffer capacity in characters; GetPrivateProfileString truncates longer values to
        /// fit.
        /// </summary>
        private const int MAX_SIZE = 1024;

        #region WIN32 Functions

        /// <summary>
        /// Both write methods discard this return value, so callers get no indication of whether
        /// the write succeeded.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, StringBuilder retVal,
            int size, string filePath);
        #endregion

        #region Constructor
        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        /// <PARAM name="INIPath"></PARAM>
        public IniFile(string INIPath)
        {
            _path = INIPath;
        }
        #endregion

        #region Writes
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this._path);
        }

        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteEnum(string Section, string Key, Enum value)
        {
            // Looks up the member's field so its DescriptionAttribute can be read. For a value
            // that matches no single member, such as combined flags or an undefined number,
            // ToString gives no field name and fi is null.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = (fi != null) ? System.Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute : null;
            // Example: a member Fast marked [Description("fast-mode")] is written as fast-mode,
            // and a member without the attribute is written as Fast.
            String strNum = (attribute != null) ? attribute.Description : value.ToString();

            WritePrivateProfileString(Section, Key, strNum, this._path);
        }
        #endregion

        #region Reads
        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// <PARAM name="Key"></PARAM>
        /// <PARAM name="Def"></PARAM>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key, string Def)
        {
            StringBuilder temp = new StringBuilder(MAX_SIZE);
            // Windows copies Def into the buffer when the section or key is missing; the returned
            // character count is ignored and the buffer text is used.
            GetPrivateProfileString(Section, Key, Def, temp, MAX_SIZE, this._path);
            return temp.ToString();
        }

        public EnumType IniReadEnum<EnumType>(string Section, string Key, EnumType Def)
        {
            try
            {
                // Reading with the sentinel lets a missing key be told apart from any real stored
                // text, including an empty one.
                string temp = IniReadValue(Section, Key, INI_DEFAULT);

                if (temp.CompareTo(INI_DEFAULT) == 0)
                    return Def;
                else
                {
                    Type vType = typeof(EnumType);
                    // A field with a Description is matched by that text, and any other field by
                    // its name, so values written by IniWriteEnum read back as the same member.
                    foreach (FieldInfo fi in vType.GetFields())
                    {
                        DescriptionAttribute attribute =
                            System.Attribute.GetCustomAttribute(fi,
                            typeof(DescriptionAttribute)) as DescriptionAttribute;

                        if (attribute != null)
                        {
                            if (attribute.Description == temp)
                            {
                                return (EnumType)fi.GetValue(null);
                            }
                        }
                        else
                        {
                            if (fi.Name == temp)
                            {
                                return (EnumType)fi.GetValue(null);
                            }
                        }
                    }

                    // When no field matched, Enum.Parse tries member names and numeric text such
                    // as "2". Text it cannot parse throws, and the catch returns Def.
                    return (EnumType)Enum.Parse(typeof(EnumType), temp);
                }
            }
            catch (Exception)
            {
                return Def;
            }
        }

        public ulong IniReadULong(string Section, string Key, ulong Def)
        {
            string temp = IniReadValue(Section, Key, INI_DEFAULT);

            // Unlike IniReadEnum, parse errors are not caught: text such as "abc" or "-1" makes
            // ulong.Parse throw to the caller.
            if (temp.CompareTo(INI_DEFAULT) == 0)
                return Def;
            else
                return ulong.Parse(temp);
        }

        public bool IniReadBool(string Section, string Key, bool Def)
        {
            string temp = IniReadValue(Section, Key, INI_DEFAULT);

            if (temp.CompareTo(INI_DEFAULT) == 0)
                return Def;
            else
            {
                // The comparison ignores case. true, on, yes and enabled give true; any other
                // text, including an empty stored value, gives false rather than Def.
                switch (temp.ToLower())
                {
                    case "true":
                    case "on":
                    case "yes":
                    case "enabled":
                        return true;
                }

                return false;
            }
        }
        
        public double IniReadDouble(string Section, string Key, double Def)
        {
            string temp = IniReadValue(Section, Key, INI_DEFAULT);

            if (temp.CompareTo(INI_DEFAULT) == 0)
                return Def;
            else
                return double.Parse(temp);
        }

        public int IniReadInt(string Section, string Key, int Def)
        {
            string temp = IniReadValue(Section, Key, INI_DEFAULT);

            // Text outside the int range, such as 3000000000, makes int.Parse throw
            // OverflowException.
            if (temp.CompareTo(INI_DEFAULT) == 0)
                return Def;
            else
                return int.Parse(temp);
        }
        #endregion

        #region Variables
        /// <summary>
        /// Set once in the constructor and passed unchanged to every Win32 call.
        /// </summary>
        private string _path;
        #endregion
    }
}
