using System.Globalization;
using Microsoft.Win32;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// The program's settings under HKEY_CURRENT_USER\Software, one subkey per section. Whole
    /// numbers are stored as DWORDs and flags as the text "True" or "False".
    /// </summary>
    public static class ConfigurationRegistry
    {
        /// <summary>
        /// The program's key, named like its folder under My Documents.
        /// </summary>
        private static readonly string _programKey = "Software\\" + FilePathName.recordDirectory.Split('\\')[1];

        /// <summary>
        /// The value, or null when it was never stored.
        /// </summary>
        public static object GetData(string section, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_programKey + "\\" + section))
            {
                return key == null ? null : key.GetValue(valueName);
            }
        }

        public static void SetData(string section, string valueName, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_programKey + "\\" + section))
            {
                key.SetValue(valueName, value is bool ? value.ToString() : value);
            }
        }

        /// <summary>
        /// The culture stored under keyPath, or null when none is stored.
        /// </summary>
        public static CultureInfo GetLocaleRegistry(string keyPath)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                string name = key == null ? null : (string)key.GetValue("Locale");
                return name == null ? null : new CultureInfo(name);
            }
        }

        public static void SetLocateRegistry(string keyPath, CultureInfo cultureInfo)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue("Locale", cultureInfo.Name);
            }
        }
    }
}
