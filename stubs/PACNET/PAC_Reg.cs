// Stand-in for the device library PACNET, class PAC_Reg: the device's registry calls, on this
// machine's registry through Microsoft.Win32.Registry (under Mono, files under
// MONO_REGISTRY_PATH and ~/.mono/registry). A name is "HKEY_LOCAL_MACHINE\key\path\ValueName";
// a name that ends in a backslash names the key alone.
using System;
using Microsoft.Win32;

namespace PACNET
{
    public static class PAC_Reg
    {
        private static RegistryKey Root(string KeyName)
        {
            int n = KeyName.IndexOf('\\');
            switch ((n < 0 ? KeyName : KeyName.Substring(0, n)).ToUpper())
            {
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
                case "HKEY_CURRENT_USER": return Registry.CurrentUser;
                case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
                case "HKEY_USERS": return Registry.Users;
            }
            throw new ArgumentException("Unknown root key: " + KeyName);
        }

        // Opens the key of the name (creates it when asked) and hands out the value's name.
        private static RegistryKey Open(string KeyName, bool create, out string ValueName)
        {
            int n = KeyName.IndexOf('\\');
            int n1 = KeyName.LastIndexOf('\\');
            string subKeyName = KeyName.Substring(n + 1, n1 - n - 1);
            ValueName = KeyName.Substring(n1 + 1);
            return create ? Root(KeyName).CreateSubKey(subKeyName) : Root(KeyName).OpenSubKey(subKeyName);
        }

        // The value of the name, null when the key or the value is missing.
        private static object Read(string KeyName)
        {
            string valueName;
            using (RegistryKey key = Open(KeyName, false, out valueName))
            {
                return key == null ? null : key.GetValue(valueName);
            }
        }

        public static bool RegKeyExist(string KeyName)
        {
            string valueName;
            using (RegistryKey key = Open(KeyName, false, out valueName))
            {
                return key != null && (valueName == "" || key.GetValue(valueName) != null);
            }
        }

        /// <summary>
        /// A missing value, or one that is not a DWORD, reads 0.
        /// </summary>
        public static uint RegGetDWORD(string KeyName)
        {
            object value = Read(KeyName);
            return value is int ? unchecked((uint)(int)value) : 0;
        }

        /// <summary>
        /// Writes the value, ended by '\0', into lpData in place, never past its length nor past
        /// dwLength bytes. A missing value leaves lpData as it was.
        /// </summary>
        public static unsafe void RegGetString(string KeyName, string lpData, uint dwLength)
        {
            object value = Read(KeyName);
            int size = (int)Math.Min(lpData.Length, dwLength / sizeof(char));
            if (value == null || size == 0)
            {
                return;
            }
            string text = value.ToString();
            int n = Math.Min(text.Length, size - 1);
            fixed (char* p = lpData)
            {
                for (int i = 0; i < n; i++)
                {
                    p[i] = text[i];
                }
                p[n] = '\0';
            }
        }

        public static void RegSetString(string KeyName, string assignStr, uint dwLength)
        {
            string valueName;
            using (RegistryKey key = Open(KeyName, true, out valueName))
            {
                key.SetValue(valueName, assignStr);
            }
        }

        public static void RegSetDWORD(string KeyName, uint assignVal)
        {
            string valueName;
            using (RegistryKey key = Open(KeyName, true, out valueName))
            {
                // Mono's SetValue refuses a uint above int.MaxValue as a DWord.
                key.SetValue(valueName, unchecked((int)assignVal), RegistryValueKind.DWord);
            }
        }

        public static void RegSave(string KeyName)
        {
            Root(KeyName).Flush();
        }
    }
}
