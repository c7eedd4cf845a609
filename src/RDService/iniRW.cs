/*
 * Wraps the Win32 private-profile calls to read and write key/value pairs in INI files beside the
 * executable. Settings.ini is used for both reads and writes; csvSettings.ini is used for reads
 * only.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RDService
{
    class IniRW
    {
        private static string ini_file = "";
        /// <summary>
        /// CharSet.Unicode binds these imports to the wide-character versions of the Win32 calls.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Unicode)]
        private static extern ulong WritePrivateProfileString(string lpAppName, string lpKeyName, string Val, string lpFileName);

        public static void WriteSettingFromINI(String section, String key, String data)
        {
            ini_file = AppDomain.CurrentDomain.BaseDirectory + "\\Settings.ini";
            // The return value is discarded, so a failed write goes unreported.
            WritePrivateProfileString(section, key, data, ini_file);
        }

        public static String ReadSettingFromINI(String section, String key)
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "\\Settings.ini";
            StringBuilder sb = new StringBuilder(500);
            // A missing file, section or key yields the empty default. Values longer than 499
            // characters are cut short to fit the 500-character buffer with its terminator.
            GetPrivateProfileString(section, key, "", sb, (uint)sb.Capacity, file);
            return sb.ToString();
        }

        public static String ReadSettingFromCSVINI(String section, String key)
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "\\csvSettings.ini";
            StringBuilder sb = new StringBuilder(500);
            GetPrivateProfileString(section, key, "", sb, (uint)sb.Capacity, file);

            return sb.ToString();
        }
    }
}
