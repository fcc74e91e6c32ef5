/*
 * Runs at device start-up to match serial-port driver registry entries to the I/O modules found in
 * the slots, adjust a few system registry settings, and, on first run, restore saved system
 * settings from an INI file and reboot. Main reads each slot's module name through PACNET.Sys and
 * clears the BuiltOut driver Dll value of any slot without a listed module. It rebuilds the MSxn
 * entries through RegComPortInfo when a slot with a 015 or 018 code lacks a 16550 driver. Registry
 * access goes through the GetReg and SetReg overloads, which take a full path whose last segment
 * is the value name. MoreBackupDataInformation_Load fills the static fields that Main later writes
 * back into the registry, so it must run before those writes.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Text.RegularExpressions;

namespace Export_System_Information
{
    /// <summary>
    /// Restored settings live in static fields, while the registry helpers are instance methods, so
    /// static code creates throwaway instances to reach them.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Modes for RegComPortInfo. Mode 0 writes the MSx prefix, its Dll name and the sub number
        /// as Index into every one of the 32 keys. Mode 2 renumbers only keys whose slot holds
        /// module type 15 or 18.
        /// </summary>
        const int ciType_MSxn_slot = 0;
        /// <summary>
        /// Modes 1 and 3 both take the COM branch, which writes Prefix COM and IoBase. Mode 1
        /// derives Index from the start index plus the slot number. Mode 3 hands out increasing
        /// indices.
        /// </summary>
        const int ciType_COMx_slot = 1;
        const int ciType_MSxn_seq = 2;
        const int ciType_COMx_seq = 3;

        /// <summary>
        /// Values filled by MoreBackupDataInformation_Load. Each field keeps its initializer when
        /// its INI key is absent.
        /// </summary>
        private static string Platform = "";
        /// <summary>
        /// Starts as ON, so the static LAN1 address keys are read only when the INI holds exactly
        /// OFF for LAN1DHCP.
        /// </summary>
        private static string LAN1DHCP = "ON";
        private static string LAN1Ip = "";
        private static string LAN1mask = "";
        private static string LAN1Gateway = "";
        private static string LAN1DNS = "";
        /// <summary>
        /// The same rule as LAN1DHCP, applied to the LAN2 keys.
        /// </summary>
        private static string LAN2DHCP = "ON";
        private static string LAN2Ip = "";
        private static string LAN2mask = "";
        private static string LAN2Gateway = "";
        private static string LAN2DNS = "";
        /// <summary>
        /// Ten entries that match the INI keys program1 to program10 and the registry values
        /// Launch80 to Launch89. Entries the INI does not set stay null.
        /// </summary>
        private static string[] program = new string[10];
        /// <summary>
        /// Null until the INI supplies a value. Main writes the resolution DWORD only when this is
        /// non-null.
        /// </summary>
        private static string DisplayResdution;
        private static string TaskBarHide = "";
        private static string TaskBarOnTop = "";
        private static string HTTPDocumentRootDirectory = "";
        private static string FTPservice = "";
        private static string FTPAllowAnonymous = "";
        private static string FTPAllowAnonymousUpload = "";
        private static string FTPDownloadDirectory = "";

        /// <summary>
        /// Entries take the form SlotN=name for each slot the INI lists, up to eight.
        /// </summary>
        private static string[] SlotModule = new string[8];
        /// <summary>
        /// Kept as text. A null value converts to 0 through Convert.ToInt32, which skips both slot
        /// loops in the loader.
        /// </summary>
        private static string SlotCount;
        private static string AllocatedStorageMemory;
        private static string AllocatedProgramMemory;
        /// <summary>
        /// Folder view DWORDs. Main writes them even when the INI lacks them, so missing keys
        /// become 0.
        /// </summary>
        private static int ListStyle = 0;
        private static int ShowStatusBar = 0;
        private static int AddressBarWidth = 0;
        private static int AddressBarBreak = 0;


        //COM用
        private static int TotalComPort = 0;
        /// <summary>
        /// Per-slot COM port numbers. They are read only when TotalComPort is non-zero.
        /// </summary>
        private static int[] SlotComPortNumber = new int[8];
        private static string SlotComPorName = "";

        /// <summary>
        /// Strings written as file-association values by CheckAndSetTcpipParms. That method
        /// reassigns application, so its value depends on whether the method has already run.
        /// </summary>
        private static string wtdocfile6 = "wtdocfile6";
        private static string application = "application/doc";
        private static string LOC_DOC = "LOC_DOC";
        private static string DefaultIcon = "\\System_Disk\\Tools\\DocFileViewer\\wt6doc.dfr,-101";
        private static string Command = "\\System_Disk\\Tools\\DocFileViewer\\wt6explr.exe /d wt6doc*.dfr %1";
        private static string bmpfile = "bmpfile";
        private static string iesampleexe = "iesample.exe,-108";
        private static string iesampleexe1 = "iesample.exe %1";
        private static string ActiveSync11111111 = "ActiveSync11111111";
        /// <summary>
        /// Result buffer for moduletype. It starts as the hardware ID and is replaced when a known
        /// prefix matches.
        /// </summary>
        private string msg1;

        // 將被調用的函數聲明為外部函數。
        [DllImport("coredll.dll")]
        static extern uint GetModuleFileName(IntPtr hModule,
           System.Text.StringBuilder lpFileName, int nSize);

        /// <summary>
        /// Fills ModuleNames[0] to ModuleNames[7] with the name PACNET.Sys reports for each slot
        /// and mirrors every name into the Slot section of slotmodule.ini. The array must have at
        /// least eight entries.
        /// </summary>
        public void ReadSlot(string[] ModuleNames)
        {
            string modulename_ini = @"\system_disk\slotmodule.ini";
            TIniFile modulename = new TIniFile(modulename_ini);

            for (int mSlot = 0; mSlot < 8; mSlot++)
            {
                ModuleNames[mSlot] = " ";

                // Every slot's read starts from the same 30-space buffer passed by reference, not
                // from the previous slot's name.
                string qStr_modulename = new string(' ', 30);
                PACNET.Sys.GetModuleName((byte)mSlot, ref qStr_modulename);   //read Slot n
                ModuleNames[mSlot] = qStr_modulename;

                // Key names are lower-case slot plus the index, for example slot3 for the fourth
                // slot.
                modulename.WriteString("Slot", "slot" + mSlot.ToString(), ModuleNames[mSlot]);           //write to ini
                qStr_modulename = " ";//empty the cache

            }

        }

        /// <summary>
        /// PACNET.Sys.GetModuleName() is [Obsolete]
        /// use external HardwareID()
        /// </summary>
        public static string HardwareID()
        {
            // An instance is needed because the string GetReg is an instance method. When the
            // MODULETYPE key exists, HWID is cut to its first six characters, so a ten-character
            // ID yields characters 0 to 5. Shorter values are returned whole. An absent key yields
            // a fixed fallback string.
            Program self = new Program();
            if (FindReg("HKEY_LOCAL_MACHINE\\HARDWARE\\MODULETYPE\\"))
            {
                if (self.GetReg("HKEY_LOCAL_MACHINE\\HARDWARE\\MODULETYPE\\HWID", 64).Length > 5)
                {
                    return self.GetReg("HKEY_LOCAL_MACHINE\\HARDWARE\\MODULETYPE\\HWID", 64).Substring(0, 6);
                }
                else
                {
                    return self.GetReg("HKEY_LOCAL_MACHINE\\HARDWARE\\MODULETYPE\\HWID", 64);
                }
            }
            else
            {
                return "C270W";
            }
        }

        /// <summary>
        /// Lets callers test whether a key exists using the same full-path form as the other
        /// helpers.
        /// </summary>
        public static bool FindReg(string KeyName)
        {
            return PACNET.PAC_Reg.RegKeyExist(KeyName);
        }

        /// <summary>
        /// Reads a DWORD through PACNET. Main and the setup methods treat a result of 0 as the
        /// not-yet-configured state.
        /// </summary>
        private uint GetReg(string KeyName)
        {
            return PACNET.PAC_Reg.RegGetDWORD(KeyName);
        }

        /// <summary>
        /// Reads any registry value as text through Microsoft.Win32 rather than PACNET. It returns
        /// an empty string when the path cannot be split, the hive is unknown, the subkey or value
        /// is missing, or an exception is caught and printed.
        /// </summary>
        public string GetReg(string KeyName, int Length)
        {
            string PreReturnVal = "";
            try
            {
                // 解析鍵值名稱
                int n = KeyName.IndexOf('\\');
                // The first backslash ends the hive name and the last one starts the value name.
                // For HKEY_LOCAL_MACHINE\HARDWARE\MODULETYPE\HWID this gives hive
                // HKEY_LOCAL_MACHINE, subkey HARDWARE\MODULETYPE and value HWID.
                int n1 = KeyName.LastIndexOf('\\');
                // Both separators must exist and differ, so a hive followed directly by a value
                // name, with only one backslash, returns empty.
                if (n > 0 && n1 > n)
                {
                    string tagKey = KeyName.Substring(0, n);
                    string subKeyName = KeyName.Substring(n + 1, n1 - n - 1);
                    string tagName = KeyName.Substring(n1 + 1);

                    RegistryKey rKey = null;
                    // Matching ignores case. Any other hive name leaves rKey null, and the method
                    // returns empty.
                    switch (tagKey.ToUpper())
                    {
                        case "HKEY_LOCAL_MACHINE": rKey = Registry.LocalMachine; break;
                        case "HKEY_CURRENT_USER": rKey = Registry.CurrentUser; break;
                        case "HKEY_CLASSES_ROOT": rKey = Registry.ClassesRoot; break;
                        case "HKEY_USERS": rKey = Registry.Users; break;
                    }
                    if (rKey != null)
                    {
                        // The subkey is opened read-only and disposed in the finally block, even
                        // when GetValue throws.
                        RegistryKey subKey = rKey.OpenSubKey(subKeyName, false);
                        try
                        {
                            if (subKey != null)
                            {
                                object tempVal = subKey.GetValue(tagName);
                                if (tempVal != null)
                                {
                                    // Non-string values go through ToString, so a DWORD comes back
                                    // as its decimal text.
                                    PreReturnVal = tempVal.ToString();
                                }
                            }
                        }
                        finally
                        {
                            if (subKey != null)
                                subKey.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("\ngetreg error: " + ex.Message);
            }
            return PreReturnVal;
        }

        /// <summary>
        /// Writes a string value through PACNET and passes Length shifted left by two. A Length of
        /// 128 passes 512, and a Length of 9 passes 36.
        /// </summary>
        private void SetReg(string KeyName, string assignStr, int Length)
        {
            PACNET.PAC_Reg.RegSetString(KeyName, assignStr, (uint)(Length << 2));
        }

        /// <summary>
        /// Calls such as SetReg(key, 1) bind here, because a non-negative int constant converts
        /// implicitly to uint and the string overload needs three arguments.
        /// </summary>
        private void SetReg(string KeyName, uint Val)
        {
            PACNET.PAC_Reg.RegSetDWORD(KeyName, Val);
        }

        /// <summary>
        /// Builds a model label from the hardware ID and the slot count. When the first six
        /// characters match either known prefix, the label is a family prefix, then the slot count,
        /// then a 2x suffix, so a count of 4 puts 4 between prefix and suffix. Otherwise the raw
        /// hardware ID is returned.
        /// </summary>
        public string moduletype()
        {
            int slotcount = PACNET.Sys.GetSlotCount();
            string hwid = HardwareID();
            msg1 = hwid;
            // The length check keeps IndexOf(value, 0, 6) in range, since a count of 6 needs at
            // least six characters.
            if (hwid.Length >= 6)
            {
                if (hwid.IndexOf("WP8000", 0, 6) == 0 || hwid.IndexOf("WP9000", 0, 6) == 0)
                {
                    if (hwid.IndexOf("WP8000", 0, 6) == 0)
                    {
                        msg1 = "WP-8" + slotcount + "2x";
                    }
                    else if (hwid.IndexOf("WP9000", 0, 6) == 0)
                    {
                        msg1 = "WP-9" + slotcount + "2x";
                    }
                }
            }
            return msg1;
        }

        /// <summary>
        /// Returns true when any active driver entry has a Name containing WAV1, and false when
        /// none does.
        /// </summary>
        public bool AudioExit()
        {
            int i;
            RegistryKey LocalMachine = Registry.LocalMachine;

            RegistryKey Active = LocalMachine.OpenSubKey("Drivers\\Active", true);
            // Only the subkey names are kept, so the Active key can be closed before each device
            // key is opened by name.
            string[] ActiveKeys = Active.GetSubKeyNames();
            Active.Close();

            // 搜尋目前有作用中的所有設備
            for (i = ActiveKeys.Length; i > 0; i--)
            {
                // Walks the names from last to first and stops at the first match. A device key
                // without a Name value is passed over.
                RegistryKey DeviceKey = LocalMachine.OpenSubKey("Drivers\\Active\\" + ActiveKeys[i - 1]);

                string Name = (string)DeviceKey.GetValue("Name");
                DeviceKey.Close();

                if (Name != null && Name.IndexOf("WAV1") != -1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Trims surrounding whitespace and drops the last character, so "COM3: " becomes "COM3".
        /// The trimmed text must be at least one character long, because Substring with a length of
        /// -1 throws.
        /// </summary>
        public static string CutStringEnd(string TempString)
        {
            TempString = TempString.Trim();
            TempString = TempString.Substring(0, TempString.Length - 1);
            return TempString;
        }

        /// <summary>
        /// Copies values from the given INI file into the static fields, using the default text
        /// false to mean a key is absent, so a field keeps its previous value when the key is
        /// missing or literally false. The integer keys use Convert.ToInt16, so non-numeric text
        /// throws and ends the load at that point, leaving every later field unread. Main catches
        /// this and carries on with what was loaded.
        /// </summary>
        public static void MoreBackupDataInformation_Load(string FilePath)
        {
            TIniFile backup_ini = null;
            string sTemp = null;

            backup_ini = new TIniFile(FilePath);

            sTemp = backup_ini.ReadString("SystemSetting", "DisplayResdution", "false");
            if (sTemp != "false")
            {
                DisplayResdution = sTemp;
            }
            sTemp = backup_ini.ReadString("OS", "Platform", "false");
            if (sTemp != "false")
            {
                Platform = sTemp;
            }
            sTemp = backup_ini.ReadString("SystemSetting", "TaskBarHide", "false");
            if (sTemp != "false")
            {
                TaskBarHide = sTemp;
            }
            sTemp = backup_ini.ReadString("SystemSetting", "TaskBarOnTop", "false");
            if (sTemp != "false")
            {
                TaskBarOnTop = sTemp;
            }
            sTemp = backup_ini.ReadString("FTPSetting", "HTTPDocumentRootDirectory", "false");
            if (sTemp != "false")
            {
                HTTPDocumentRootDirectory = sTemp;
            }
            sTemp = backup_ini.ReadString("EthernetSettingLAN1", "LAN1DHCP", "false");
            if (sTemp != "false")
            {
                LAN1DHCP = sTemp;
            }
            // Static address keys are read only for an exact, case-sensitive OFF, while Main later
            // tests with a substring search.
            if (LAN1DHCP == "OFF")
            {
                sTemp = backup_ini.ReadString("EthernetSettingLAN1", "LAN1Ip", "false");
                if (sTemp != "false")
                {
                    LAN1Ip = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN1", "LAN1mask", "false");
                if (sTemp != "false")
                {
                    LAN1mask = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN1", "LAN1Gateway", "false");
                if (sTemp != "false")
                {
                    LAN1Gateway = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN1", "LAN1DNS", "false");
                if (sTemp != "false")
                {
                    LAN1DNS = sTemp;
                }
            }
            sTemp = backup_ini.ReadString("EthernetSettingLAN2", "LAN2DHCP", "false");
            if (sTemp != "false")
            {
                LAN2DHCP = sTemp;
            }
            if (LAN2DHCP == "OFF")
            {
                sTemp = backup_ini.ReadString("EthernetSettingLAN2", "LAN2Ip", "false");
                if (sTemp != "false")
                {
                    LAN2Ip = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN2", "LAN2mask", "false");
                if (sTemp != "false")
                {
                    LAN2mask = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN2", "LAN2Gateway", "false");
                if (sTemp != "false")
                {
                    LAN2Gateway = sTemp;
                }
                sTemp = backup_ini.ReadString("EthernetSettingLAN2", "LAN2DNS", "false");
                if (sTemp != "false")
                {
                    LAN2DNS = sTemp;
                }
            }

            sTemp = backup_ini.ReadString("FTPSetting", "FTPservice", "false");
            if (sTemp != "false")
            {
                FTPservice = sTemp;
            }
            sTemp = backup_ini.ReadString("FTPSetting", "FTPAllowAnonymous", "false");
            if (sTemp != "false")
            {
                FTPAllowAnonymous = sTemp;
            }
            sTemp = backup_ini.ReadString("FTPSetting", "FTPAllowAnonymousUpload", "false");
            if (sTemp != "false")
            {
                FTPAllowAnonymousUpload = sTemp;
            }
            sTemp = backup_ini.ReadString("FTPSetting", "FTPDownloadDirectory", "false");
            if (sTemp != "false")
            {
                FTPDownloadDirectory = sTemp;
            }
            // Keys program1 to program10 map to program[0] to program[9].
            for (int i = 1; i < 11; i++)
            {
                sTemp = backup_ini.ReadString("AutinExecution", "program" + i.ToString(), "false");
                if (sTemp != "false")
                {
                    program[i - 1] = sTemp;
                }
            }

            //for ce.Net
            sTemp = backup_ini.ReadString("SDRAM", "MemDivision", "false");
            // MemDivision is stored in AllocatedProgramMemory.
            if (sTemp != "false")
            {
                AllocatedProgramMemory = sTemp;
            }
            sTemp = backup_ini.ReadString("FolderView", "ListStyle", "false");
            if (sTemp != "false")
            {
                ListStyle = Convert.ToInt16(sTemp);
            }
            sTemp = backup_ini.ReadString("FolderView", "ShowStatusBar", "false");
            if (sTemp != "false")
            {
                ShowStatusBar = Convert.ToInt16(sTemp);
            }
            sTemp = backup_ini.ReadString("FolderView", "AddressBarWidth", "false");
            if (sTemp != "false")
            {
                AddressBarWidth = Convert.ToInt16(sTemp);
            }
            sTemp = backup_ini.ReadString("FolderView", "AddressBarBreak", "false");
            if (sTemp != "false")
            {
                AddressBarBreak = Convert.ToInt16(sTemp);
            }

            sTemp = backup_ini.ReadString("TheModuleOnSlot", "SlotCount", "false");
            if (sTemp != "false")
            {
                SlotCount = sTemp;
            }
            // Reads at most eight slots even when SlotCount is larger: a SlotCount of 10 reads
            // Slot0 to Slot7. A non-numeric SlotCount throws here.
            for (int i = 0; i < Convert.ToInt32(SlotCount) && i < SlotModule.Length; i++)
            {
                sTemp = backup_ini.ReadString("TheModuleOnSlot", "Slot" + i.ToString(), "false");
                if (sTemp != "false")
                {
                    SlotModule[i] = "Slot" + i.ToString() + "=" + sTemp;
                }
            }


            sTemp = backup_ini.ReadString("TheModuleOnSlot", "TotalComPort", "false");
            if (sTemp != "false")
            {
                TotalComPort = Convert.ToInt16(sTemp);
            }

            // The COM section is read only when TotalComPort is non-zero, so a zero or absent
            // count leaves SlotComPorName and the port numbers unchanged.
            if (TotalComPort != 0)
            {
                sTemp = backup_ini.ReadString("TheModuleOnSlot", "SlotComPorName", "false");
                if (sTemp != "false")
                {
                    SlotComPorName = sTemp;
                }
                for (int i = 0; i < Convert.ToInt32(SlotCount) && i < SlotComPortNumber.Length; i++)
                {
                    sTemp = backup_ini.ReadString("TheModuleOnSlot", "Slot" + i.ToString() + "_ComPorNumber", "false");
                    if (sTemp != "false")
                    {
                        try
                        {
                            // Unlike the Int16 fields above, a parse failure here affects only
                            // this slot, and the loop continues.
                            SlotComPortNumber[i] = Convert.ToInt32(sTemp);
                        }
                        catch (Exception)
                        {
                            SlotComPortNumber[i] = 0;//這部份為更改為指定為 0 因為有時參數讀取會失敗
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Returns the folder of the running executable by calling the platform GetModuleFileName
        /// with a null module handle, or an empty string when the call returns 0. Main appends a
        /// program name to the result, so an empty result gives a path that starts with a
        /// backslash.
        /// </summary>
        public string getCurrDir()
        {
            string exeName = null;
            // The 256-character buffer caps the path length, and its capacity is passed as the
            // size.
            System.Text.StringBuilder lpFilename = new System.Text.StringBuilder(256);
            if (0 < GetModuleFileName(IntPtr.Zero, lpFilename, lpFilename.Capacity))
                exeName = lpFilename.ToString();
            else
                return "";

            return System.IO.Path.GetDirectoryName(exeName);
        }

        /// <summary>
        /// Creates or updates the 32 keys MSA1 to MSD8 under HKLM\Drivers\BuiltOut, one per prefix
        /// and sub number, and writes values according to iType. Keys map to slots by slot = prefix
        /// index * 2 + (sub - 1) / 4, so MSA1 to MSA4 belong to slot 0, MSA5 to MSA8 to slot 1, and
        /// MSD5 to MSD8 to slot 7.
        /// </summary>
        public void RegComPortInfo(int iType, int iStartIndex)
        {
            // Per-slot base added to each COM port's IoBase. It is indexed by the slot number
            // computed from the key, so it needs one entry for each slot from 0 to 7.
            uint[] iIOconfiguration = {
                                        0x1000,
                                        0x2000,
                                        0x3000,
                                        0x4000,
                                        0x5000,
                                        0x6000,
                                        0x7000,
                                        0x8000
                                    };

            string[] sPrefix = { "MSA", "MSB", "MSC", "MSD" };

            string KeyName = "Drivers\\BuiltOut";
            RegistryKey RegAll = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyName);
            RegistryKey registry_1 = null;

            // Derived bounds: with Main's start index of 30, iMaxIndex is 61, iEnd is 46 and iNext
            // is 50.
            int iMaxIndex = iStartIndex + 31;
            int iEnd = iStartIndex + 16;
            int iNext = iStartIndex + 20;

            int iPrefixNo;
            int iModuleSubNo;
            int iSlotNo;
            string sModuleName = "";
            byte cSlotNo = 0;
            int SlotModuleType = 0;
            int iModuleSubNo_new;
            int iSerialPortNo;//串列序號, 每四個 COM port 為同一個 MSxn
            int iSerialSubNo;

            for (iPrefixNo = 0; iPrefixNo < sPrefix.Length; iPrefixNo++)
            {
                for (iModuleSubNo = 1; iModuleSubNo <= 8; iModuleSubNo++)
                {
                    // CreateSubKey opens the key if it already exists, so values not written in
                    // this pass keep what they held.
                    registry_1 = RegAll.CreateSubKey(sPrefix[iPrefixNo] + iModuleSubNo);

                    if (iType == ciType_MSxn_slot)
                    {
                        registry_1.SetValue("Prefix", sPrefix[iPrefixNo]);
                        registry_1.SetValue("Dll", sPrefix[iPrefixNo] + ".Dll");
                        registry_1.SetValue("Index", iModuleSubNo, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    else if (iType == ciType_MSxn_seq)
                    {
                        // 序號
                        iSlotNo = iPrefixNo * 2 + ((iModuleSubNo - 1) / 4);

                        // The module type decides whether this key is renumbered. Keys in slots of
                        // other types are created but their values are not written.
                        SlotModuleType = PACNET.Sys.GetModuleName((byte)iSlotNo, ref sModuleName);

                        // 子號
                        iModuleSubNo_new = (iModuleSubNo > 4 ? iModuleSubNo - 4 : iModuleSubNo);

                        // 算 MSxn, 由小排到大
                        iSerialPortNo = iStartIndex / 8;
                        // Ascending position: a start index of 0 gives MSA with Index 1, and a
                        // start index of 9 gives MSB with Index 2. The start index must stay below
                        // 32 so the quotient indexes one of the four prefixes.
                        iSerialSubNo = iStartIndex % 8 + 1;

                        // 算 MSxn, 由大排到小
                        int MSxn_Slot_ROL = iMaxIndex / 8;
                        // Descending position from the top: an iMaxIndex of 31 gives MSD with
                        // Index 8, and each use lowers it by one.
                        int MSxn_Sub_ROL = iMaxIndex % 8 + 1;

                        // Open only if the module is a multi-serial board
                        switch (SlotModuleType)
                        {
                            case 15:
                            case 18:
                                // The first sub-port of each four-port group takes the next
                                // ascending position. The other three take positions from the top,
                                // so the two sequences grow toward each other.
                                if (iModuleSubNo_new <= 1)
                                {
                                    registry_1.SetValue("Prefix", sPrefix[iSerialPortNo]);
                                    registry_1.SetValue("Dll", sPrefix[iSerialPortNo] + ".Dll");
                                    registry_1.SetValue("Index", iSerialSubNo, Microsoft.Win32.RegistryValueKind.DWord);
                                    iStartIndex++;
                                }
                                else
                                {
                                    registry_1.SetValue("Prefix", sPrefix[MSxn_Slot_ROL]);
                                    registry_1.SetValue("Dll", sPrefix[MSxn_Slot_ROL] + ".Dll");
                                    registry_1.SetValue("Index", MSxn_Sub_ROL, Microsoft.Win32.RegistryValueKind.DWord);
                                    iMaxIndex--;
                                }
                                break;
                        }
                    }
                    else
                    {  //ciType_COM1, ciType_COM2, ciType_COM3, ciType_COM4
                        // Every key in this branch gets the COM prefix and an IoBase, whatever the
                        // module type. Dll and Index are set only for the first sub-port of a slot
                        // with type 15 or 18.
                        registry_1.SetValue("Prefix", "COM");

                        cSlotNo = (byte)(iPrefixNo * 2 + (iModuleSubNo - 1) / 4);
                        SlotModuleType = PACNET.Sys.GetModuleName(cSlotNo, ref sModuleName);
                        int iTmpModuleSubNo = (iModuleSubNo > 4 ? iModuleSubNo - 4 : iModuleSubNo);
                        // IoBase = slot base + (32 + (sub - 1) * 16) * 2. For slot 0, sub-port 1
                        // gives 0x1000 + 64 = 0x1040, and sub-port 4 gives 0x1000 + 160 = 0x10A0.
                        registry_1.SetValue("IoBase", iIOconfiguration[cSlotNo] + (32 + (iTmpModuleSubNo - 1) * 16) * 2, Microsoft.Win32.RegistryValueKind.DWord);

                        switch (SlotModuleType)
                        {
                            case 15:
                            case 18:
                                if (iTmpModuleSubNo <= 1)
                                {
                                    #region "Method 1 => decide by order of B-1 ~ B-8"
                                    // In slot mode iStartIndex never changes inside the loop, so
                                    // every matching key gets the same Dll choice. With Main's 30,
                                    // which is below iEnd 46, VPCom16550.Dll is chosen.
                                    if (iType == ciType_COMx_slot)
                                    {
                                        // index number
                                        if (iStartIndex < iNext)
                                        {
                                            if (iStartIndex < iEnd)
                                                registry_1.SetValue("Dll", "VPCom16550.Dll");
                                            else
                                                registry_1.SetValue("Dll", "VPCom165502.Dll");

                                            // GetValue returns the given default object itself
                                            // when the value is missing, so the reference
                                            // comparison detects absence. An existing non-numeric
                                            // Index is also replaced. The new Index is the start
                                            // index plus the slot number, so slot 2 with start 30
                                            // gets 32.
                                            if (registry_1.GetValue("Index", "error") == (object)"error" || !Regex.IsMatch(registry_1.GetValue("Index", "").ToString(), "^[0-9]+$"))
                                                registry_1.SetValue("Index", iStartIndex + cSlotNo, Microsoft.Win32.RegistryValueKind.DWord);
                                        }
                                        else
                                        {
                                            // Once the start index reaches iNext, the driver is
                                            // disabled by blanking both values.
                                            registry_1.SetValue("Index", "");
                                            registry_1.SetValue("Dll", "");
                                        }
                                    }
                                    else
                                    {
                                        // index number
                                        if (iStartIndex < iNext)
                                        {
                                            // Sequential mode hands out indices in key order and
                                            // increments only when a key had no Index, so keys
                                            // that keep an old Index do not use up a number.
                                            Console.WriteLine("222222");
                                            if (registry_1.GetValue("Index") == null)
                                            {
                                                Console.WriteLine("3333");
                                                registry_1.SetValue("Index", iStartIndex++, Microsoft.Win32.RegistryValueKind.DWord);
                                            }

                                            // The Dll is picked after the increment, so the key
                                            // that takes index iEnd - 1 already gets the second
                                            // driver.
                                            if (iStartIndex < iEnd)
                                            {
                                                registry_1.SetValue("Dll", "VPCom16550.Dll");
                                            }
                                            else
                                            {
                                                registry_1.SetValue("Dll", "VPCom165502.Dll");
                                            }
                                        }
                                        else
                                        {
                                            registry_1.SetValue("Index", "");
                                            registry_1.SetValue("Dll", "");
                                        }
                                    }
                                    #endregion
                                }
                                break;
                        }
                    }
                    // Each key is closed in the same iteration. RegAll stays open across all 32
                    // keys and is closed after the loops.
                    registry_1.Close();
                }
            }
            RegAll.Close();
        }

        /// <summary>
        /// Makes sure four registry flush settings hold fixed values: RegistryFlags 2, SpawnThread
        /// 0, and FlushPeriod and ActivityThreshold 0xFFFFFFFF. If any one differs, all four are
        /// rewritten and the HKLM hive is saved, so a later run with matching values writes
        /// nothing.
        /// </summary>
        private static void SetStopRegAutoSave()
        {
            Program RegOP = new Program();
            bool iCheck = false;

            //CEDB權限
            if (RegOP.GetReg("HKEY_LOCAL_MACHINE\\init\\BootVars\\RegistryFlags") != 2 ||   //0x00000002
                RegOP.GetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\SpawnThread") != 0 ||  //在Registry被改變時會自動的儲存
                RegOP.GetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\FlushPeriod") != 0xFFFFFFFF ||
                RegOP.GetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\ActivityThreshold") != 0xFFFFFFFF)
            {
                iCheck = true;
            }
            if (iCheck == true)
            {
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\init\\BootVars\\RegistryFlags", 2);  //0x00000002
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\SpawnThread", 0); //在Registry被改變時會自動的儲存
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\FlushPeriod", 0xFFFFFFFF);
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\System\\ObjectStore\\RegFlush\\ActivityThreshold", 0xFFFFFFFF);
                // RegSave persists the changed values. Main calls this method only when the rotary
                // ID is 9.
                PACNET.PAC_Reg.RegSave("HKEY_LOCAL_MACHINE");
            }
        }

        /// <summary>
        /// Treats an ArpCacheLife of 0 as the sign that the defaults have not been applied. The
        /// block sets it to 5, so later runs skip the whole block. Besides the TCP/IP parameters,
        /// it writes file-type associations under HKEY_CLASSES_ROOT and then saves HKLM.
        /// </summary>
        private static void CheckAndSetTcpipParms()
        {
            Program RegOP = new Program();

            //Network權限
            if (RegOP.GetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\ArpCacheLife") == 0)
            {
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\EnableDeadGWDetect", 0);
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\DontAddDefaultGatewayDefault", 1);
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\ArpCacheMinReferencedLife", 0);
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\ArpCacheLife", 5);
                RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\Tcpip\\Parms\\ArpRetryCount", 1);
                // Each string write passes the string's own length, which SetReg multiplies by
                // four.
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.doc\\Default", wtdocfile6, wtdocfile6.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.doc\\Content Type", application, application.Length);

                // Reassigning the static field changes it for the rest of the process. The .doc
                // content type above uses the initial value, and after this block the field holds
                // the rtf type.
                application = "application/docx";
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.docx\\Default", wtdocfile6, wtdocfile6.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.docx\\Content Type", application, application.Length);

                application = "application/rtf";
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.rtf\\Default", wtdocfile6, wtdocfile6.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\.rtf\\Content Type", application, application.Length);

                RegOP.SetReg("HKEY_CLASSES_ROOT\\wtdocfile6\\Default", LOC_DOC, LOC_DOC.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\wtdocfile6\\DefaultIcon\\Default", DefaultIcon, DefaultIcon.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\wtdocfile6\\Shell\\Open\\Command\\Default", Command, Command.Length);

                RegOP.SetReg("HKEY_CLASSES_ROOT\\.bmp\\Default", bmpfile, bmpfile.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\bmpfile\\DefaultIcon\\Default", iesampleexe, iesampleexe.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\bmpfile\\Shell\\Open\\Command\\Default", iesampleexe1, iesampleexe1.Length);

                RegOP.SetReg("HKEY_CLASSES_ROOT\\.asy\\Default", ActiveSync11111111, ActiveSync11111111.Length);
                RegOP.SetReg("HKEY_CLASSES_ROOT\\ActiveSync\\Shell\\Open\\Command\\Default", ActiveSync11111111, ActiveSync11111111.Length);
                PACNET.PAC_Reg.RegSave("HKEY_LOCAL_MACHINE");
            }
        }


        /// <summary>
        /// Order matters here: slot names are read and drivers reset before the COM rebuild, and
        /// the helper program starts only after the BuiltOut keys are settled. The LANNOTRA mirror
        /// then reads the resulting Index values.
        /// </summary>
        static void Main(string[] args)
        {
            Program RegOP = new Program();
            int i;
            int iCOMDriverLoadCount = 0; // 計算需要重新 Load COM Driver 的個數
            // Holds eight entries regardless of the slot count, because ReadSlot always writes
            // eight names and the driver loop below visits all eight.
            string[] SlotBuf = { "", "", "", "", "", "", "", "" };
            bool[] slot_flag = new bool[8];

            // The loops that classify and mirror slots stop at slot_nums, while the BuiltOut loop
            // covers all eight, so slots beyond the count never get a flag.
            int slot_nums = PACNET.Sys.GetSlotCount();
            RegOP.ReadSlot(SlotBuf);

            for (i = 0; i < slot_nums; i++)
            {
                try
                {
                    if (SlotBuf[i] == "") //出廠時或者換掉模組時
                    {
                        slot_flag[i] = true;
                        continue;
                    }
                    // The first four characters must parse as an integer, so a name starting 8015
                    // matches the first case. Listed codes keep their driver. Any other code sets
                    // the flag, and so does a name shorter than four characters or one with
                    // non-digit text, through the catch.
                    switch (int.Parse(SlotBuf[i].Substring(0, 4)))
                    {
                        case 8015:
                        case 8018:
                        case 8033:
                        case 8112:
                        case 8114:
                        case 8142:
                        case 8144:
                        case 8211:
                        case 8212:
                        case 8213:
                        case 8720:
                        case 9720: break;
                        default: slot_flag[i] = true; break;
                    }
                }
                catch (Exception)//增加判斷為計數器的模組所自訂之模組類別碼
                {
                    slot_flag[i] = true;
                    continue;
                }
            }
            // Entry i is the first key of slot i's four-port group, matching the slot mapping in
            // RegComPortInfo: MSA1 for slot 0, MSA5 for slot 1, up to MSD5 for slot 7.
            string[] sBuiltOut = { @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA1\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA5\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB1\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB5\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC1\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC5\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD1\Dll",
                                    @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD5\Dll"
                                  };//sBuiltOut[], U can realize it by doing math.

            for (i = 0; i < 8; i++)
            {
                if (slot_flag[i])
                {
                    // Spaces and NUL characters are trimmed so that a padded empty value is not
                    // taken for a driver name. Only a non-empty Dll is rewritten.
                    string s = RegOP.GetReg(sBuiltOut[i], 128).Trim(new char[] { ' ', '\x0' });
                    if (s != string.Empty)
                    {
                        RegOP.SetReg(sBuiltOut[i], string.Empty, 128);  //initial Driver
                    }
                }

                string q = SlotBuf[i] ?? "";
                // IndexOf returning 1 means characters 1 to 3 are 015 or 018, as in a name
                // starting 8015 or 8018. Such a slot is counted when its Dll does not contain
                // 16550.
                if (q.IndexOf("015") == 1 || q.IndexOf("018") == 1)
                {//Save in Ram, not ROM
                    string str_dll_info_buf = RegOP.GetReg(sBuiltOut[i], 128);
                    if (str_dll_info_buf.IndexOf("16550") < 0)
                    {
                        iCOMDriverLoadCount++;
                    }
                }
            }


            // One call rebuilds all 32 keys in slot mode with start index 30, so new Index values
            // for type 15 or 18 slots come out as 30 plus the slot number.
            if (iCOMDriverLoadCount > 0)
            {
                //31-38
                RegOP.RegComPortInfo(ciType_COMx_slot, 30);
            }

            // The program is started from the executable's own folder after the registry update.
            // Process.Start returns without waiting for it to finish.
            Thread.Sleep(10);
            System.Diagnostics.Process.Start(RegOP.getCurrDir() + "\\AutoInit_multi_port_driver.exe", "");//为了避免编号变动所以先初始化驱动模块

            //check com port info
            string[] sRegInfo = {
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA1\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA5\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB1\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB5\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC1\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC5\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD1\Index",
                                   @"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD5\Index"
                                 };

            // Mirrors each slot's module name and port index under HKLM\LANNOTRA\SlotN, writing
            // only when the stored value differs.
            for (i = 0; i < slot_nums; i++)
            {
                string sKeyName = @"HKEY_LOCAL_MACHINE\LANNOTRA\Slot" + i.ToString() + "\\ModuleNane";
                string sKeyName2 = @"HKEY_LOCAL_MACHINE\LANNOTRA\Slot" + i.ToString() + "\\ComPortNumber";
                // ModuleNane is used as spelled in the path. Both sides are trimmed of spaces and
                // NULs before the comparison, but the untrimmed name is what gets written.
                string sTmp = RegOP.GetReg(sKeyName, 128).Trim(new char[] { ' ', '\x0' });
                string sTmp2 = (SlotBuf[i] ?? "").Trim(new char[] { ' ', '\x0' });
                if (sTmp != sTmp2)
                {
                    RegOP.SetReg(sKeyName, SlotBuf[i], 128);
                }
                uint iPortNumberValue = 0;
                // Slots without a 015 or 018 code store port number 0. For the others, the DWORD
                // Index of the slot's first BuiltOut key is copied, so slot 2 rebuilt from start
                // index 30 stores 32.
                if (sTmp2.IndexOf("015") == 1 || sTmp2.IndexOf("018") == 1)
                {
                    if (i < sRegInfo.Length)
                    {
                        iPortNumberValue = RegOP.GetReg(sRegInfo[i]);
                    }
                }
                uint iPortNumberValue1 = RegOP.GetReg(sKeyName2);
                if (iPortNumberValue1 != iPortNumberValue)
                {
                    RegOP.SetReg(sKeyName2, iPortNumberValue);
                }
            }

            // Everything below runs only for rotary IDs 0 and 9. GetRotaryID is called again for
            // each comparison.
            if (PACNET.Sys.GetRotaryID() == 0 || PACNET.Sys.GetRotaryID() == 9)
            {
                // Telnet authentication and the service are switched on only when authentication
                // reads 0. Existing non-zero settings are left alone.
                if (RegOP.GetReg("HKEY_LOCAL_MACHINE\\Comm\\TELNETD\\UseAuthentication") == 0)
                {
                    RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\TELNETD\\UseAuthentication", 1);
                    RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\TELNETD\\IsEnabled", 1);
                }
                //Network權限
                CheckAndSetTcpipParms();
                if (PACNET.Sys.GetRotaryID() == 9)
                {
                    SetStopRegAutoSave();
                }
                // A RegistryExitFlag of 0 means the restore has not completed. The flag is set to
                // 1 just before the reboot, so the restore runs once. If the INI file is missing,
                // the flag stays 0, and the five-second wait and file check repeat on every start.
                if (RegOP.GetReg("HKEY_LOCAL_MACHINE\\LANNOTRA\\RegistryExitFlag") == 0)
                {
                    //自行加入還原系統
                    Thread.Sleep(5000);
                    if (File.Exists(@"Micro_SD\SysSetting.ini"))
                    {
                        Console.WriteLine("System setting lose.\n Start restore.");
                        try
                        {
                            // A load failure leaves the fields filled up to the failing key, and
                            // the writes below still run with those values.
                            MoreBackupDataInformation_Load(@"Micro_SD\SysSetting.ini");
                        }
                        catch (Exception)
                        {
                            Console.WriteLine(@"Micro_SD\SysSetting.ini has been edited by the user.");
                        }
                        Console.WriteLine(DisplayResdution);
                        HardwareID();
                        // The resolution is written only when the INI supplied it, and it must
                        // then parse as an unsigned integer.
                        if (DisplayResdution != null)
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\System\\GDI\\Drivers\\resolution", UInt32.Parse(DisplayResdution));
                        Console.WriteLine(TaskBarHide);
                        // These switches use a substring test for ON, so a missing key, which
                        // leaves the field empty, writes 0 and turns the feature off.
                        if (TaskBarHide.IndexOf(@"ON") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Shell\\AutoHide\\Default", 1);
                        }
                        else
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Shell\\AutoHide\\Default", 0);
                        }
                        Console.WriteLine(TaskBarOnTop);
                        if (TaskBarOnTop.IndexOf(@"ON") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Shell\\OnTop\\Default", 1);
                        }
                        else
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Shell\\OnTop\\Default", 0);
                        }

                        Console.WriteLine(LAN1DHCP);
                        Console.WriteLine(LAN1Ip);
                        Console.WriteLine(LAN1mask);
                        Console.WriteLine(LAN1Gateway);
                        Console.WriteLine(LAN1DNS);
                        // Static addressing is applied only when the DHCP field contains OFF.
                        // Otherwise the LAN keys are left untouched, and DHCP is not written back
                        // to on.
                        if (LAN1DHCP.IndexOf("OFF") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN1\\Parms\\TcpIp\\EnableDHCP", 0);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN1\\Parms\\TcpIp\\IpAddress", LAN1Ip, LAN1Ip.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN1\\Parms\\TcpIp\\Subnetmask", LAN1mask, LAN1mask.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN1\\Parms\\TcpIp\\DefaultGateway", LAN1Gateway, LAN1Gateway.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN1\\Parms\\TcpIp\\DNS", LAN1DNS, LAN1DNS.Length);
                        }

                        Console.WriteLine(LAN2DHCP);
                        Console.WriteLine(LAN2Ip);
                        Console.WriteLine(LAN2mask);
                        Console.WriteLine(LAN2Gateway);
                        Console.WriteLine(LAN2DNS);
                        if (LAN2DHCP.IndexOf("OFF") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN2\\Parms\\TcpIp\\EnableDHCP", 0);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN2\\Parms\\TcpIp\\IpAddress", LAN2Ip, LAN2Ip.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN2\\Parms\\TcpIp\\Subnetmask", LAN2mask, LAN2mask.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN2\\Parms\\TcpIp\\DefaultGateway", LAN2Gateway, LAN2Gateway.Length);
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\LAN2\\Parms\\TcpIp\\DNS", LAN2DNS, LAN2DNS.Length);
                        }
                        Console.WriteLine(FTPservice);
                        if (FTPservice.IndexOf(@"ON") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\IsEnabled", 1);
                        }
                        else
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\IsEnabled", 0);
                        }
                        Console.WriteLine(FTPAllowAnonymous);
                        if (FTPAllowAnonymous.IndexOf(@"ON") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\AllowAnonymous", 1);
                        }
                        else
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\AllowAnonymous", 0);
                        }
                        Console.WriteLine(FTPAllowAnonymousUpload);
                        if (FTPAllowAnonymousUpload.IndexOf(@"ON") != -1)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\AllowAnonymousUpload", 1);
                        }
                        else
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\AllowAnonymousUpload", 0);
                        }
                        Console.WriteLine(FTPDownloadDirectory);
                        // An empty download folder leaves DefaultDir as it is.
                        if (FTPDownloadDirectory.Length > 0)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\FTPD\\DefaultDir", FTPDownloadDirectory, FTPDownloadDirectory.Length);
                        }
                        for (int i1 = 0; i1 < 10; i1++)
                        {
                            Console.WriteLine(program[i1]);
                            // Entries of five characters or more become Launch80 to Launch89, each
                            // paired with a binary Depend value of the same number. Shorter or
                            // null entries are skipped.
                            if (program[i1] != null && program[i1].Length > 4)
                            {
                                RegOP.SetReg("HKEY_LOCAL_MACHINE\\init\\Launch" + (80 + i1).ToString(), program[i1], 64);
                                // The Depend value is written through Microsoft.Win32 because it
                                // is binary, which neither SetReg overload writes.
                                RegistryKey regkey1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("init", true);
                                regkey1.SetValue("Depend" + (80 + i1).ToString(), new byte[2] { 0x46, 0x00 }, Microsoft.Win32.RegistryValueKind.Binary);   //82 => 0x46, 0x00
                                regkey1.Close();
                            }
                        }

                        Console.WriteLine(HTTPDocumentRootDirectory);
                        if (HTTPDocumentRootDirectory.Length > 0)
                        {
                            RegOP.SetReg("HKEY_LOCAL_MACHINE\\Comm\\HTTPD\\VROOTS\\/\\Default", HTTPDocumentRootDirectory, HTTPDocumentRootDirectory.Length);
                        }

                        Console.WriteLine(AllocatedProgramMemory);
                        Console.WriteLine(ListStyle);
                        Console.WriteLine(ShowStatusBar);
                        Console.WriteLine(AddressBarWidth);
                        Console.WriteLine(AddressBarBreak);

                        // These four values are written unconditionally, so INI keys that were
                        // missing reset them to 0.
                        RegOP.SetReg("HKEY_LOCAL_MACHINE\\Explorer\\ListStyle", (uint)ListStyle);
                        RegOP.SetReg("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StatusBar\\ShowStatusBar", (uint)ShowStatusBar);
                        RegOP.SetReg("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\CmdBands\\SHBand2\\Width", (uint)AddressBarWidth);
                        RegOP.SetReg("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\CmdBands\\SHBand2\\Break", (uint)AddressBarBreak);


                        Console.WriteLine("System settings restore completed.");
                        // The flag is set before the hive is saved, so the saved state already
                        // marks the restore as done.
                        RegOP.SetReg("HKEY_LOCAL_MACHINE\\LANNOTRA\\RegistryExitFlag", 1);
                        Thread.Sleep(500);
                        Console.WriteLine("Complete......");
                        Console.WriteLine("Reboot device");
                        PACNET.PAC_Reg.RegSave("HKEY_LOCAL_MACHINE");
                        Thread.Sleep(500);
                        PACNET.Sys.Reboot();
                    }
                }
            }
        }
    }
}
