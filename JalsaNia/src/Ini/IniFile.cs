/*
 * Wraps the Windows private profile functions to read and write values in the INI file at path,
 * and to list its sections and the keys of a section.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace Ini
{
    public class IniFile
    {
        public string path;
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Passing 0 for the int key (or, in the next overload, the int section) marshals a null
        /// pointer, which makes the call return every key name (or section name).
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string Section, int Key, string Value, [MarshalAs(UnmanagedType.LPArray)] byte[] Result, int Size, string FileName);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(int Section, string Key, string Value, [MarshalAs(UnmanagedType.LPArray)] byte[] Result, int Size, string FileName);

        public IniFile(string INIPath)
        {
            this.path = INIPath;
        }

        public string[] GetSectionNames()
        {
            int nSize = 500;
            while (true)
            {
                byte[] Result = new byte[nSize];
                int nCount = GetPrivateProfileString(0, "", "", Result, nSize, this.path);
                // When the list does not fit, the call returns nSize - 2, so the buffer doubles
                // (500, 1000, 2000…) and the call repeats.
                if (nCount < nSize - 2)
                {
                    // Names are null-separated with an extra final null that nCount omits;
                    // dropping one more char keeps Split from adding an empty entry: "A\0B\0\0"
                    // gives nCount 4, keeps "A\0B", returns [A, B]. An empty file returns one
                    // empty string.
                    string st = Encoding.ASCII.GetString(Result, 0, nCount - (nCount > 0 ? 1 : 0));
                    return st.Split(new char[] { '\0' });
                }
                nSize *= 2;
            }
        }
        public string[] GetEntryNames(string section)
        {
            int nSize = 500;
            while (true)
            {
                byte[] Result = new byte[nSize];
                int nCount = GetPrivateProfileString(section, 0, "", Result, nSize, this.path);
                if (nCount < nSize - 2)
                {
                    string st = Encoding.ASCII.GetString(Result, 0, nCount - (nCount > 0 ? 1 : 0));
                    return st.Split(new char[] { '\0' });
                }
                nSize *= 2;
            }
        }



        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }


        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            // A missing key yields the empty default, and the 255-char buffer holds at most 254
            // characters of a value.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();

        }
    }
}
