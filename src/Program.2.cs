/*
 * Runs at startup to detect the module in each of the eight slots, keep the serial driver registry
 * in step with them, and optionally restore saved settings. Main first fills a name array through
 * ReadSlot, which queries Sys.GetModuleName, falls back to a "$00M" request over UART or to the
 * cached \windows\slotmodule.ini, and rewrites that cache. For slots whose name has "015" or "018"
 * at the second character, Main checks the Drivers\BuiltOut Dll value and calls RegComPortInfo if
 * any lacks "16550". It then launches AutoInit_multi_port_driver.exe and records the name and port
 * number of each slot under LANNOTRA. When the rotary ID is 0 it registers file associations. If
 * RegistryExitFlag is 0 and Micro_SD\SysSetting.ini exists, MoreBackupDataInformation_Load fills
 * the static fields, Main writes them to the registry, sets the flag and reboots.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using PACNET;

using System.Threading;
using Microsoft.Win32;


namespace Export_System_Information
{
    class Program
    {
        /// <summary>
        /// Mode codes for RegComPortInfo's iType. 0 and 2 write MSA to MSD prefixes, and 1 writes
        /// COM keys. 3, or any other value, takes the COM path's sequential branch.
        /// </summary>
        private const int ciType_MSxn_slot = 0;
        private const int ciType_COMx_slot = 1;

        private const int ciType_MSxn_seq = 2;
        private const int ciType_COMx_seq = 3;



        #region Imports

        /// <summary>
        /// coredll.dll is the Windows CE system library. GetModuleFileName fills lpFileName with at
        /// most nSize characters and returns the count written, or 0 on failure.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetModuleFileName")]
        private static extern uint GetModuleFileName(IntPtr hModule, StringBuilder lpFileName, int nSize);

        #endregion




        /// <summary>
        /// The static settings below are filled by MoreBackupDataInformation_Load and written back
        /// by Main's restore step. A key absent from the INI leaves the initial value in place, so
        /// the DHCP fields stay "ON" and most strings stay empty.
        /// </summary>
        static string Platform = "";

        static string DisplayResdution;
        static string TaskBarHide = "";
        static string TaskBarOnTop = "";
        static string LAN1DHCP = "ON";
        static string LAN1Ip = "";
        static string LAN1mask = "";
        static string LAN1Gateway = "";
        static string LAN1DNS = "";
        static string LAN2DHCP = "ON";
        static string LAN2Ip = "";
        static string LAN2mask = "";
        static string LAN2Gateway = "";
        static string LAN2DNS = "";
        static string HTTPDocumentRootDirectory = "";
        static string FTPservice = "";
        static string FTPAllowAnonymous = "";
        static string FTPAllowAnonymousUpload = "";
        static string FTPDownloadDirectory = "";

        /// <summary>
        /// Holds the AutinExecution entries program1 to program10 at indexes 0 to 9. Unread entries
        /// stay null, which Main's restore loop skips.
        /// </summary>
        static string[] program = new string[10];

        /// <summary>
        /// SlotCount is kept as text and parsed in each loop that uses it. Each SlotModule entry is
        /// stored as "SlotN=name".
        /// </summary>
        static string SlotCount;
        static string[] SlotModule = new string[8];

        static string AllocatedStorageMemory;
        static string AllocatedProgramMemory;
        static int ListStyle = 0;
        static int ShowStatusBar = 0;
        static int AddressBarWidth = 0;
        static int AddressBarBreak = 0;
        static int TotalComPort = 0;
        /// <summary>
        /// Per-slot COM port numbers from the INI. An entry that fails to parse becomes 0.
        /// </summary>
        static int[] SlotComPortNumber = new int[8];
        static string SlotComPorName = "";

        /// <summary>
        /// Result buffer for moduletype. It holds the raw hardware ID unless a WP8000 or WP9000
        /// prefix turns it into a model string.
        /// </summary>
        private string msg1;

        /// <summary>
        /// Reads slot.
        /// </summary>
        public void ReadSlot(string[] ModuleNames)
        {
            // Cache of slot module names, one key "slotN" per slot in section "Slot". It is used
            // when a slot cannot be queried directly.
            string modulename_ini = "\\windows\\slotmodule.ini";
            TIniFile modulename = new TIniFile(modulename_ini);

            IntPtr hCom;

            // The handle decides how a slot is handled when GetModuleName reports 0xff for it.
            // With -1, the cached INI name is used. Otherwise the slot is asked over the port.
            hCom = UART.Open("");

            // In this branch the INI is only updated key by key, so cached names of slots not
            // re-read survive.
            if (hCom == (IntPtr)(-1))
            {
                for (int i = 0; i < 8; i++)
                {
                    // Each entry starts as a single space, so callers can run IndexOf on all eight
                    // entries. A slot whose status is 0 or below keeps this value.
                    ModuleNames[i] = " ";
                    string str = new string(' ', 30);
                    int sts = Sys.GetModuleName(Convert.ToByte(i), ref str);
                    // 0xff marks a slot GetModuleName could not name. Here its name comes from the
                    // cache, with "" when the key is missing.
                    if (sts == 0xff)
                    {
                        ModuleNames[i] = modulename.ReadString("Slot", "slot" + i.ToString(), "");
                    }
                    else
                    {
                        if (sts > 0)
                        {
                            ModuleNames[i] = str;
                            // The old key is deleted before the fresh name is written, so the
                            // cache reflects this boot's detection.
                            modulename.DeleteKey("Slot", "slot" + i.ToString());
                            modulename.WriteString("Slot", "slot" + i.ToString(), ModuleNames[i]);

                            str = " ";
                        }
                    }
                }


                UART.Close(hCom);
            }
            else
            {
                // With the port available, the whole Slot section is cleared first. The cache is
                // then rebuilt from scratch for slots that report a name, and stale entries for
                // empty slots disappear.
                if (File.Exists(modulename_ini) == true)
                {
                    modulename.WriteString("Slot", "", "");     //Delete section 
                    modulename.EraseSection("Slot");            //Make sure Section is space
                }

                for (int i = 0; i < 8; i++)
                {
                    ModuleNames[i] = " ";
                    string str = new string(' ', 30);
                    int sts = Sys.GetModuleName(Convert.ToByte(i), ref str);
                    if (sts == 0xff)
                    {
                        byte[] byteArray = new byte[32];
                        // ChangeSlot selects slot i before the command, so the reply comes from
                        // that slot's module. The 32-byte buffer bounds the reply.
                        Sys.ChangeSlot(Convert.ToByte(i));
                        UART.SendCmd(hCom, MISC.AnsiString("$00M"), byteArray);
                        string ModuleName = MISC.WideString(byteArray);
                        // The first three characters of the reply are dropped before the name is
                        // stored and cached. The reply must therefore have at least three
                        // characters, or Substring throws.
                        ModuleNames[i] = ModuleName.Substring(3);
                        modulename.WriteString("Slot", "slot" + i.ToString(), ModuleName.Substring(3) );

                        for (int j = 0; j < 32; j++)
                        {
                            byteArray[j] = 0;
                        }
                    }
                    else
                    {
                        if (sts > 0)
                        {
                            // A positive status means str already holds the name, so it is used
                            // and cached without a serial query.
                            ModuleNames[i] = str;
                            modulename.WriteString("Slot", "slot" + i.ToString(), ModuleNames[i]);

                            str = " ";
                        }
                    }
                }

                UART.Close(hCom);
            }


            // Closing once after both branches keeps a single INI object for all eight slots.
            modulename.Close();
        }

        /// <summary>
        /// Hardwares id.
        /// </summary>
        /// <returns> HardwareID </returns>
        public static string HardwareID()
        {
            // A throwaway instance is needed because GetReg(string, int) is an instance method
            // while this method is static.
            Program FormMain = new Program();

            // Without the MODULETYPE key the fixed fallback ID below is returned.
            if (true == FindReg(@"HKEY_LOCAL_MACHINE\HARDWARE\MODULETYPE\"))
            {
                // GetReg is called with 64, so 256 bytes are requested. The value is read again
                // for each use, and an ID longer than four characters is cut to its first six.
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\HARDWARE\MODULETYPE\HWID", 64).Length > 4)
                {
                    return FormMain.GetReg(@"HKEY_LOCAL_MACHINE\HARDWARE\MODULETYPE\HWID", 64).Substring(0, 6);
                }
                else
                { 
                    return FormMain.GetReg(@"HKEY_LOCAL_MACHINE\HARDWARE\MODULETYPE\HWID", 64);
                }
            }
            else
            {
                return "C270W";
            }
        }

        /// <summary>
        /// Finds the reg.
        /// </summary>
        /// <param name="KeyName">Name of the key.</param>
        /// <returns> true or false </returns>
        public static bool FindReg(string KeyName)
        {
            // True when the given registry key path exists, as reported by PAC_Reg.
            return PAC_Reg.RegKeyExist(KeyName);
        }

        /// <summary>
        /// Gets the reg.
        /// </summary>
        /// <param name="KeyName">Name of the key.</param>
        /// <returns></returns>
        private uint GetReg(string KeyName)
        {
            // Reads a DWORD value addressed by a full path whose last segment is the value name.
            // Main uses it for RegistryExitFlag and the BuiltOut Index values.
            return PAC_Reg.RegGetDWORD(KeyName);
        }

        /// <summary>
        /// Gets the reg.
        /// </summary>
        /// <param name="KeyName">Name of the key.</param>
        /// <param name="Length">The length.</param>
        /// <returns></returns>
        public string GetReg(string KeyName, int Length)
        {
            // The buffer is 256 spaces, and Length << 2 (Length * 4) is passed as the size in
            // bytes. Length 64 gives 256. The buffer string itself is returned, so callers compare
            // prefixes or use IndexOf rather than equality.
            string assignStr = new string(' ', (256));
            PAC_Reg.RegGetString(KeyName, assignStr, (UInt32)(Length << 2));
            return assignStr;
        }

        /// <summary>
        /// Sets the reg.
        /// </summary>
        /// <param name="KeyName">Name of the key.</param>
        /// <param name="assignStr">The assign STR.</param>
        /// <param name="Length">The length.</param>
        private void SetReg(string KeyName, string assignStr, int Length)
        {
            // The size passed is the character count times four. For example, "LOC_DOC" (7
            // characters) is written with size 28. Callers pass the string's own Length.
            PAC_Reg.RegSetString(KeyName, assignStr, (UInt32)(Length << 2));
        }

        /// <summary>
        /// Sets the reg.
        /// </summary>
        /// <param name="KeyName">Name of the key.</param>
        /// <param name="Val">The val.</param>
        private void SetReg(string KeyName, uint Val)
        {
            // Writes a DWORD value; the last path segment is the value name.
            PAC_Reg.RegSetDWORD(KeyName, Val);
        }

        /// <summary>
        /// Moduletypes this instance.
        /// </summary>
        /// <returns></returns>
        public string moduletype()
        {
            // The slot count is read before the ID so it can be built into the model string.
            int slotcount = Sys.GetSlotCount();

            string hwid = HardwareID();
            msg1 = hwid;

            if (hwid.Length >= 6)
            {

                // IndexOf(value, 0, 6) == 0 tests that the first six characters are exactly that
                // prefix. The Length >= 6 guard above keeps the count in range.
                if (hwid.IndexOf("WP8000", 0, 6) == 0 || hwid.IndexOf("WP9000", 0, 6) == 0)
                {
                    if (hwid.IndexOf("WP8000", 0, 6) == 0)
                    {
                        // For example, hwid "WP8000..." with 4 slots gives "WP-842x".
                        msg1 = "WP-8" + slotcount + "2x";
                    }
                    else if (hwid.IndexOf("WP9000", 0, 6) == 0)
                    {
                        msg1 = "WP-9" + slotcount + "2x";
                    }

                }
            }

            // Any other ID, including the "C270W" fallback, is returned unchanged.
            return msg1;
        }

        public bool AudioExit()
        {
            int i;
            RegistryKey Hkml = Registry.LocalMachine;
            // The subkey names are collected first and the parent closed; each child is then
            // opened by its full path.
            RegistryKey keyAct = Hkml.OpenSubKey(@"Drivers\Active", true);
            String[] keys = keyAct.GetSubKeyNames();
            keyAct.Close();

            // The scan runs from the last subkey down to the first. It returns true as soon as a
            // Name value contains "WAV1", and false when none does.
            for (i = keys.Length; i > 0; i--)
            {
                RegistryKey subKey = Hkml.OpenSubKey(@"Drivers\Active\" + keys[i - 1]);
                String keyName = (String)subKey.GetValue(@"Name");
                subKey.Close();

                if (keyName != null)
                {
                    if (keyName.IndexOf("WAV1") != -1)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        //============================================// 
        public static string CutStringEnd(string TempString)
        {
            // Trims surrounding whitespace, then drops the final character; " COM3: " becomes
            // "COM3". An empty or all-space input makes Substring throw.
            TempString = TempString.Trim();
            TempString = TempString.Substring(0, TempString.Length - 1);
            return TempString;
        }

        public static void MoreBackupDataInformation_Load(string FilePath)
        {
            TIniFile Ini = null;
            string getIni = null;

            // Each read uses "false" as its default and treats that text as "not present". A key
            // whose value is literally "false" is ignored too, and the field keeps its previous
            // value.
            Ini = new TIniFile(FilePath);

            //ScreenSetting
            if ((getIni = Ini.ReadString("SystemSetting", "DisplayResdution", "false")) != "false") { DisplayResdution = getIni; }
            if ((getIni = Ini.ReadString("OS", "Platform", "false")) != "false") { Platform = getIni; }
            if ((getIni = Ini.ReadString("SystemSetting", "TaskBarHide", "false")) != "false") { TaskBarHide = getIni; }
            if ((getIni = Ini.ReadString("SystemSetting", "TaskBarOnTop", "false")) != "false") { TaskBarOnTop = getIni; }

            //FTPSetting
            if ((getIni = Ini.ReadString("FTPSetting", "HTTPDocumentRootDirectory", "false")) != "false") { HTTPDocumentRootDirectory = getIni; }//Default wwwroot

            //Ethernet
            if ((getIni = Ini.ReadString("EthernetSettingLAN1", "LAN1DHCP", "false")) != "false") { LAN1DHCP = getIni; }
            // Address fields are read only when DHCP is exactly "OFF". Main's restore tests with
            // IndexOf, so a value such as "OFF " writes the empty defaults instead.
            if ("OFF" == LAN1DHCP)
            {
                if ((getIni = Ini.ReadString("EthernetSettingLAN1", "LAN1Ip", "false")) != "false") { LAN1Ip = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN1", "LAN1mask", "false")) != "false") { LAN1mask = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN1", "LAN1Gateway", "false")) != "false") { LAN1Gateway = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN1", "LAN1DNS", "false")) != "false") { LAN1DNS = getIni; }
            }

            if ((getIni = Ini.ReadString("EthernetSettingLAN2", "LAN2DHCP", "false")) != "false") { LAN2DHCP = getIni; }
            if ("OFF" == LAN2DHCP)
            {
                if ((getIni = Ini.ReadString("EthernetSettingLAN2", "LAN2Ip", "false")) != "false") { LAN2Ip = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN2", "LAN2mask", "false")) != "false") { LAN2mask = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN2", "LAN2Gateway", "false")) != "false") { LAN2Gateway = getIni; }
                if ((getIni = Ini.ReadString("EthernetSettingLAN2", "LAN2DNS", "false")) != "false") { LAN2DNS = getIni; }
            }


            //FTPSetting
            if ((getIni = Ini.ReadString("FTPSetting", "FTPservice", "false")) != "false") { FTPservice = getIni; }
            if ((getIni = Ini.ReadString("FTPSetting", "FTPAllowAnonymous", "false")) != "false") { FTPAllowAnonymous = getIni; }
            if ((getIni = Ini.ReadString("FTPSetting", "FTPAllowAnonymousUpload", "false")) != "false") { FTPAllowAnonymousUpload = getIni; }
            if ((getIni = Ini.ReadString("FTPSetting", "FTPDownloadDirectory", "false")) != "false") { FTPDownloadDirectory = getIni; }//Default DownloadDirectory

            //AotuStart
            for (int i = 1; i < 11; i++)
            {
                // Keys program1..program10 map to program[0]..program[9]. For example, program3
                // lands in program[2].
                if ((getIni = Ini.ReadString("AutinExecution", "program" + i.ToString(), "false")) != "false") { program[i - 1] = getIni; }
            }

            // Memory Division(2M)
            if ((getIni = Ini.ReadString("SDRAM", "MemDivision", "false")) != "false") { AllocatedProgramMemory = getIni; }

            //Windwos Explorer - folder option - view
            if ((getIni = Ini.ReadString("FolderView", "ListStyle", "false")) != "false") { ListStyle = Convert.ToInt16(getIni); }
            // Convert.ToInt16 throws on non-numeric text, as the line above does. The exception
            // ends the load at that point and leaves later fields untouched; Main catches it.
            if ((getIni = Ini.ReadString("FolderView", "ShowStatusBar", "false")) != "false") { ShowStatusBar = Convert.ToInt16(getIni); }
            if ((getIni = Ini.ReadString("FolderView", "AddressBarWidth", "false")) != "false") { AddressBarWidth = Convert.ToInt16(getIni); }
            if ((getIni = Ini.ReadString("FolderView", "AddressBarBreak", "false")) != "false") { AddressBarBreak = Convert.ToInt16(getIni); }

            //Slot Number
            if ((getIni = Ini.ReadString("TheModuleOnSlot", "SlotCount", "false")) != "false") { SlotCount = getIni; }
            // A SlotCount never read is null, and Convert.ToInt32 of a null string is 0, so the
            // loop is skipped. A count above 8 overruns SlotModule.
            for (int i = 0; i < (Convert.ToInt32(SlotCount)); i++)
            {
                if ((getIni = Ini.ReadString("TheModuleOnSlot", "Slot" + i.ToString(), "false")) != "false") { SlotModule[i] = "Slot" + i.ToString() + "=" + getIni; }
            }

            //COM Port Number
            if ((getIni = Ini.ReadString("TheModuleOnSlot", "TotalComPort", "false")) != "false") { TotalComPort = Convert.ToInt16(getIni); }
            // Per-slot port numbers are read only when the INI reports at least one COM port.
            if (0 != TotalComPort)
            {
                if ((getIni = Ini.ReadString("TheModuleOnSlot", "SlotComPorName", "false")) != "false") { SlotComPorName = getIni; }
                for (int i = 0; i < (Convert.ToInt32(SlotCount)); i++)
                {
                    // A bad port number is caught here and set to 0, so it alone does not abort
                    // the load.
                    if ((getIni = Ini.ReadString("TheModuleOnSlot", "Slot" + i.ToString() + "_ComPorNumber", "false")) != "false") { try { SlotComPortNumber[i] = Convert.ToInt32(getIni); } catch (Exception) { SlotComPortNumber[i] = 0; } }
                }
            }
        }

        public string getCurrDir()
        {
            string path="";
            StringBuilder sb = new StringBuilder(256);
            // IntPtr.Zero asks for the running executable's own path. The 256-character buffer
            // bounds the result, and a zero return leads to "".
            if (GetModuleFileName(IntPtr.Zero, sb, sb.Capacity) > 0)
            {
                path=sb.ToString();
                
            }
            else
            {
                return "";
            }

            // Only the directory part is returned. Main appends "\AutoInit_multi_port_driver.exe"
            // to it, so a failed lookup yields a root-relative path.
            return Path.GetDirectoryName(path);
        }

        public void RegComPortInfo(int iType, int iStartIndex)
        {
            // One I/O base per slot, indexed by slot number, used for the COM IoBase calculation
            // below.
            uint[] dwBases = new uint[] { 0x1000, 0x2000, 0x3000, 0x4000, 0x5000, 0x6000, 0x7000, 0x8000 };
            string[] strPrefix = new string[] { "MSA", "MSB", "MSC", "MSD" };
            string strPath = @"Drivers\BuiltOut";
            // CreateSubKey opens Drivers\BuiltOut, creating it if needed. The loops then create or
            // update 32 child keys, MSA1 to MSD8.
            RegistryKey subkey1 = Registry.LocalMachine.CreateSubKey(strPath);
            RegistryKey subkey = null;

            // The limits come from the starting index. With 30 from Main, MS1_natural is 46,
            // MS1_turbo is 50 and MS1_max is 61. index keeps the start value, while iStartIndex
            // and MS1_max move as ports are assigned.
            int MS1_max = iStartIndex + 31, MS1_natural = iStartIndex + 16, MS1_turbo = iStartIndex + 20, index = iStartIndex;

            for (int i = 0; i < strPrefix.Length; i++)
            {
                for (int j = 1; j <= 8; j++)
                {
                    // Keys 1 to 4 of a prefix belong to one slot and keys 5 to 8 to the next. MSA1
                    // is slot 0, MSA5 slot 1, MSB1 slot 2, up to MSD5 slot 7.
                    subkey = subkey1.CreateSubKey(strPrefix[i] + j.ToString());
                    // Fixed mapping: every key gets its own prefix, matching Dll and Index j. For
                    // example, MSC6 gets Prefix MSC, Dll MSC.Dll, Index 6.
                    if (ciType_MSxn_slot == iType)
                    {
                        subkey.SetValue("Prefix", strPrefix[i]);
                        subkey.SetValue("Dll", strPrefix[i] + ".Dll");
                        subkey.SetValue("Index", j, RegistryValueKind.DWord);
                    }
                    else if (ciType_MSxn_seq == iType)
                    {
                        string str = "";

                        // As in the COM modes, the slot number is i * 2 + (j - 1) / 4, so j 1..4 gives
                        // i * 2 and j 5..8 gives i * 2 + 1.
                        int mod_num = PACNET.Sys.GetModuleName(  (Byte)(i * 2 + (j - 1) / 4), ref str);

                        // subNo is the channel within the slot, 1 to 4; j = 7 gives 3.
                        int subNo = (j > 4) ? (j - 4 ) : j;

                        // The prefix and port for the next first channel come from the running
                        // start. Start 9 gives strPrefix[1] = "MSB" and port 2. strPrefix has four
                        // entries, so the start must stay below 32.
                        int slot = (iStartIndex /8) ;
                        int port = (iStartIndex % 8) + 1;
                        int max_slot =(MS1_max /8) ;
                        int max_port = (MS1_max % 8) + 1; ;

                        switch (mod_num)
                        {
                            case 15:
                            case 18:
                                if (subNo <= 1)
                                {
                                    // Only modules reporting 15 or 18 are mapped. Their first
                                    // channel takes the next ascending position, and iStartIndex
                                    // moves on by one.
                                    subkey.SetValue("Prefix", strPrefix[slot]);
                                    subkey.SetValue("Dll", strPrefix[slot] + ".Dll");
                                    subkey.SetValue("Index", port, RegistryValueKind.DWord);
                                    iStartIndex++;
                                }
                                else if (subNo > 1)
                                {
                                    // Channels 2 to 4 are allocated downward from the top. With
                                    // start 0, MS1_max 31 gives MSD port 8, then 30 gives MSD port
                                    // 7.
                                    subkey.SetValue("Prefix", strPrefix[max_slot]);
                                    subkey.SetValue("Dll", strPrefix[max_slot] + ".Dll");
                                    subkey.SetValue("Index", max_port, RegistryValueKind.DWord);
                                    MS1_max--;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Every key in the COM modes gets Prefix "COM" and an IoBase, whatever
                        // module is fitted. Dll and Index are touched only for the first channel
                        // of a 15 or 18 module.
                        subkey.SetValue("Prefix", "COM");

                        string str = "";
                        byte slotNo = (Byte)(i * 2 + (j - 1) / 4);
                        int mod_num = PACNET.Sys.GetModuleName(slotNo, ref str);
                        int subNo = (j > 4) ? (j - 4) : j;

                        // Each slot's base address is followed by four 16-byte channels starting
                        // at offset 32, and the sum is doubled. Slot 0, subNo 1 gives 0x1000 + 32 * 2
                        // = 0x1040. Slot 0, subNo 4 gives 0x1000 + 80 * 2 = 0x10A0.
                        subkey.SetValue("IoBase", dwBases[slotNo % 8] + (32 + (subNo - 1) * 16) * 2, RegistryValueKind.DWord);

                        switch (mod_num)
                        {
                            case 15:
                            case 18:
                                if (subNo <= 1)
                                {
                                    if (ciType_COMx_slot == iType)
                                    {
                                        // This branch compares the fixed start value index, not
                                        // the advancing iStartIndex. With start 30, index is below
                                        // 46, so VPCom16550.Dll is chosen. A slot 2 module with no
                                        // valid Index gets 30 + 2 = 32.
                                        if (index < MS1_turbo)
                                        {
                                            if (index < MS1_natural)
                                            { subkey.SetValue("Dll", "VPCom16550.Dll"); }
                                            else
                                            { subkey.SetValue("Dll", "VPCom165502.Dll"); }

                                            // An Index that already holds only digits is kept, so
                                            // port numbers stay the same across boots. A missing
                                            // or non-numeric Index is replaced with index + slotNo.
                                            if( subkey.GetValue("Index" , "error" ) == "error" || (System.Text.RegularExpressions.Regex.IsMatch( subkey.GetValue("Index" , "" ).ToString()  , "^[0-9]+$" ) != true ) )
                                            { subkey.SetValue("Index", index + slotNo , RegistryValueKind.DWord); }
                                        }
                                        else
                                        {
                                            // Past the turbo limit the port is disabled by
                                            // blanking Index and Dll.
                                            subkey.SetValue("Index", "");
                                            subkey.SetValue("Dll", "");
                                        }

                                       iStartIndex++;

                                    }
                                    else
                                    {
                                        // Sequential mode uses the advancing iStartIndex. Unlike
                                        // the slot mode, it keeps any existing Index value,
                                        // whatever its type.
                                        if (iStartIndex < MS1_turbo)
                                        {
                                            System.Console.WriteLine("222222");

                                            // Only a missing Index consumes a number. With start
                                            // 30, the first such module gets 30 and the start
                                            // becomes 31 before the Dll choice below.
                                            if (subkey.GetValue("Index") == null)
                                            {
                                                System.Console.WriteLine("3333");
                                                subkey.SetValue("Index", iStartIndex++, RegistryValueKind.DWord);
                                            }

                                            // The driver choice uses the start value after any
                                            // increment above, so the switch to VPCom165502.Dll
                                            // happens once 46 is reached.
                                            if (iStartIndex < MS1_natural)
                                            { subkey.SetValue("Dll", "VPCom16550.Dll"); }
                                            else
                                            { subkey.SetValue("Dll", "VPCom165502.Dll"); }
                                        }
                                        else
                                        {
                                            subkey.SetValue("Index", "");
                                            subkey.SetValue("Dll", "");
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // Each child key is closed within its iteration so the 32 handles are not held
                    // together.
                    subkey.Close();
                }
            }

            subkey1.Close();
        }

        static void Main(string[] args)
        {
            // The instance serves the non-static registry helpers and the slot reader.
            Program FormMain = new Program();

            int cnt = 0;
            UInt32 dwIndex = 0;

            // ReadSlot fills all eight entries, so the per-slot checks below can index 0 to 7 even
            // when fewer slots exist.
            string[] SlotS = new string[8];
            int flag = 0;

            // Get slot 's count
            cnt = Sys.GetSlotCount();

            // Read slot 's MODULE NAME
            FormMain.ReadSlot(SlotS);

            //Adjust 16550 Driver's registry
            if (SlotS[0].IndexOf("015") == 1 || SlotS[0].IndexOf("018") == 1)
            {
                // A match means "015" or "018" first occurs at the second character of the slot
                // name. For slot 0 the first channel key is MSA1, and a Dll lacking "16550" counts
                // as out of date.
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA1\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[1].IndexOf("015") == 1 || SlotS[1].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA5\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[2].IndexOf("015") == 1 || SlotS[2].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB1\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[3].IndexOf("015") == 1 || SlotS[3].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB5\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[4].IndexOf("015") == 1 || SlotS[4].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC1\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[5].IndexOf("015") == 1 || SlotS[5].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC5\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[6].IndexOf("015") == 1 || SlotS[6].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD1\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            if (SlotS[7].IndexOf("015") == 1 || SlotS[7].IndexOf("018") == 1)
            {
                if (FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD5\Dll", 128).IndexOf("16550") < 0)
                {
                    flag++;
                }
            }
            // Any outdated slot causes all 32 BuiltOut keys to be rewritten in slot mode, starting
            // at 30. See RegComPortInfo for the numbers this gives.
            if (flag > 0)
                FormMain.RegComPortInfo(ciType_COMx_slot, 30);

            System.Threading.Thread.Sleep(10);
            // The multi-port driver helper is started only after any registry update above. Main
            // does not wait for it to finish.
            Process.Start(FormMain.getCurrDir() + @"\AutoInit_multi_port_driver.exe", "");


            // Only the first cnt slots get LANNOTRA entries. Every port number is reset to 0 here
            // and is then overwritten below for 015 or 018 slots.
            for (int i = 0; i < cnt; i++)
            {
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot" + i.ToString() + @"\ModuleNane", SlotS[i], 128);
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot" + i.ToString() + @"\ComPortNumber", 0);
            }


            //Checking
            if (SlotS[0].IndexOf("015") == 1 || SlotS[0].IndexOf("018") == 1)
            {
                // The checks below copy the first channel's Index DWORD into that slot's
                // ComPortNumber. They run for all eight slots, independent of cnt.
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA1\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot0\ComPortNumber", dwIndex);
            }
            if (SlotS[1].IndexOf("015") == 1 || SlotS[1].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSA5\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot1\ComPortNumber", dwIndex);
            }
            if (SlotS[2].IndexOf("015") == 1 || SlotS[2].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB1\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot2\ComPortNumber", dwIndex);
            }
            if (SlotS[3].IndexOf("015") == 1 || SlotS[3].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSB5\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot3\ComPortNumber", dwIndex);
            }
            if (SlotS[4].IndexOf("015") == 1 || SlotS[4].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC1\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot4\ComPortNumber", dwIndex);
            }
            if (SlotS[5].IndexOf("015") == 1 || SlotS[5].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSC5\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot5\ComPortNumber", dwIndex);
            }
            if (SlotS[6].IndexOf("015") == 1 || SlotS[6].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD1\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot6\ComPortNumber", dwIndex);
            }
            if (SlotS[7].IndexOf("015") == 1 || SlotS[7].IndexOf("018") == 1)
            {
                dwIndex = FormMain.GetReg(@"HKEY_LOCAL_MACHINE\Drivers\BuiltOut\MSD5\Index");
                FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\Slot7\ComPortNumber", dwIndex);
            }

            // Add Doc file
            if (PACNET.Sys.GetRotaryID() == 0x0)
            {
                // This block runs only when the rotary switch reads 0. .doc, .docx and .rtf are
                // associated with the wtdocfile6 class, each with its content type.
                string wtdocfile6 = "wtdocfile6";
                string application = "application/doc";
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.doc\" + @"Default", wtdocfile6, (wtdocfile6.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.doc\" + @"Content Type", application, (application.Length));

                application = "application/docx";
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.docx\" + @"Default", wtdocfile6, (wtdocfile6.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.docx\" + @"Content Type", application, (application.Length));

                application = "application/rtf";
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.rtf\" + @"Default", wtdocfile6, (wtdocfile6.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.rtf\" + @"Content Type", application, (application.Length));

                string LOC_DOC = "LOC_DOC";
                string DefaultIcon = "\\System_Disk\\Tools\\DocFileViewer\\wt6doc.dfr,-101";
                string Command = "\\System_Disk\\Tools\\DocFileViewer\\wt6explr.exe /d wt6doc*.dfr %1";
                // The wtdocfile6 class gets its display name, its icon and its open command, which
                // passes the file as %1.
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\wtdocfile6\" + @"Default", LOC_DOC, LOC_DOC.Length);
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\wtdocfile6\" + @"DefaultIcon\" + @"Default", DefaultIcon, DefaultIcon.Length);
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\wtdocfile6\" + @"Shell\" + @"Open\" + @"Command\" + @"Default", Command, Command.Length);

                // .bmp files open with iesample.exe and take icon resource -108 from it.
                string bmpfile = "bmpfile";
                string iesampleexe = "iesample.exe,-108";
                string iesampleexe1 = "iesample.exe %1";
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.bmp\" + @"Default", bmpfile, (bmpfile.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\bmpfile\" + @"DefaultIcon\" + @"Default", iesampleexe, (iesampleexe.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\bmpfile\" + @"Shell\" + @"Open\" + @"Command\" + @"Default", iesampleexe1, (iesampleexe1.Length));

                // .asy is tied to the ActiveSync11111111 class name, and the same text is set as
                // the ActiveSync open command.
                string ActiveSync11111111 = "ActiveSync11111111";
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\.asy\" + @"Default", ActiveSync11111111, (ActiveSync11111111.Length));
                FormMain.SetReg(@"HKEY_CLASSES_ROOT\ActiveSync\" + @"Shell\" + @"Open\" + @"Command\" + @"Default", ActiveSync11111111, (ActiveSync11111111.Length));

                // The restore runs only while RegistryExitFlag is 0 and the backup INI exists at
                // the relative path Micro_SD\SysSetting.ini. The flag is set to 1 at the end, so a
                // later boot skips it.
                if (FormMain.GetReg("HKEY_LOCAL_MACHINE\\LANNOTRA\\RegistryExitFlag") == 0 && File.Exists("Micro_SD\\SysSetting.ini") == true)
                {
                    System.Console.WriteLine("System setting lose.\n Start restore.");

                    // A load failure is reported but not fatal. The restore continues with the
                    // fields that loaded before the exception plus their initial values.
                    try
                    {
                        MoreBackupDataInformation_Load("Micro_SD\\SysSetting.ini");
                    }
                    catch (Exception)
                    { 
                        System.Console.WriteLine("Micro_SD\\SysSetting.ini has been edited by the user.");
                    }


                    //Restore 
                    //ScreenSetting
                    System.Console.WriteLine(DisplayResdution);
                    HardwareID();
                    // A missing DisplayResdution is not written. UInt32.Parse throws if it is not numeric.
                    if (DisplayResdution != null)
                    { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\System\GDI\Drivers\resolution", UInt32.Parse(DisplayResdution)); }

                    System.Console.WriteLine(TaskBarHide);
                    // Any value containing "ON" enables the setting, and anything else, including
                    // an empty string, writes 0.
                    if (TaskBarHide.IndexOf("ON") != -1)
                    { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shell\AutoHide\Default", 0x1); }
                    else
                    { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shell\AutoHide\Default", 0x0); }

                    System.Console.WriteLine(TaskBarOnTop);
                    if (TaskBarOnTop.IndexOf("ON") != -1)
                    { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shell\OnTop\Default", 0x1); }
                    else
                    { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Shell\OnTop\Default", 0x0); }

                    //Ethernet
                    System.Console.WriteLine(LAN1DHCP);
                    System.Console.WriteLine(LAN1Ip);
                    System.Console.WriteLine(LAN1mask);
                    System.Console.WriteLine(LAN1Gateway);
                    System.Console.WriteLine(LAN1DNS);
                    // Static addressing is written only when DHCP contains "OFF". Otherwise
                    // nothing under TcpIp is changed, and EnableDHCP keeps its current value.
                    if (LAN1DHCP.IndexOf("OFF") != -1)
                    {
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN1\Parms\TcpIp" + @"\" + @"EnableDHCP", 0x0);
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN1\Parms\TcpIp" + @"\" + @"IpAddress", LAN1Ip, (LAN1Ip.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN1\Parms\TcpIp" + @"\" + @"Subnetmask", LAN1mask, (LAN1mask.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN1\Parms\TcpIp" + @"\" + @"DefaultGateway", LAN1Gateway, (LAN1Gateway.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN1\Parms\TcpIp" + @"\" + @"DNS", LAN1DNS, (LAN1DNS.Length));
                    }

                    System.Console.WriteLine(LAN2DHCP);
                    System.Console.WriteLine(LAN2Ip);
                    System.Console.WriteLine(LAN2mask);
                    System.Console.WriteLine(LAN2Gateway);
                    System.Console.WriteLine(LAN2DNS);
                    if (LAN2DHCP.IndexOf("OFF") != -1)
                    {
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN2\Parms\TcpIp" + @"\" + @"EnableDHCP", 0x0);
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN2\Parms\TcpIp" + @"\" + @"IpAddress", LAN2Ip, (LAN2Ip.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN2\Parms\TcpIp" + @"\" + @"Subnetmask", LAN2mask, (LAN2mask.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN2\Parms\TcpIp" + @"\" + @"DefaultGateway", LAN2Gateway, (LAN2Gateway.Length));
                        FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\LAN2\Parms\TcpIp" + @"\" + @"DNS", LAN2DNS, (LAN2DNS.Length));
                    }


                    System.Console.WriteLine(FTPservice);
                    // The three FTP flags each become 1 when the text contains "ON", else 0.
                    if (FTPservice.IndexOf("ON") != -1) { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"IsEnabled", 0x1); }//Default OFF
                    else { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"IsEnabled", 0x0); }

                    System.Console.WriteLine(FTPAllowAnonymous);
                    if (FTPAllowAnonymous.IndexOf("ON") != -1) { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"AllowAnonymous", 0x1); }//Default OFF
                    else { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"AllowAnonymous", 0x0); }

                    System.Console.WriteLine(FTPAllowAnonymousUpload);
                    if (FTPAllowAnonymousUpload.IndexOf("ON") != -1) { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"AllowAnonymousUpload", 0x1); }//Default OFF
                    else { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"AllowAnonymousUpload", 0x0); }

                    System.Console.WriteLine(FTPDownloadDirectory);
                    // An empty download directory leaves DefaultDir unchanged.
                    if (FTPDownloadDirectory.Length > 0) { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\FTPD" + @"\" + @"DefaultDir", FTPDownloadDirectory, (FTPDownloadDirectory.Length)); }//Default DownloadDirectory

                    //AotuStart
                    for (int i = 0; i < 10; i++)
                    {
                        System.Console.WriteLine(program[i]);
                        // Missing entries and those of four characters or fewer are skipped.
                        // Program n + 1 is written as Launch(80 + n) and gets a Depend(80 + n) value.
                        if (program[i] != null && program[i].Length > 4)
                        {
                            FormMain.SetReg(@"HKEY_LOCAL_MACHINE\init\Launch" + (80 + i).ToString(), program[i], 64);

                            // HKLM\init is opened writable for each entry and closed right after
                            // its Depend value is set.
                            Microsoft.Win32.RegistryKey HKey1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"init", true);
                            HKey1.SetValue(@"Depend" + (80 + i).ToString(), new Byte[] { 0x46, 0x00 }, Microsoft.Win32.RegistryValueKind.Binary);
                            HKey1.Close();
                        }
                    }

                    //FTPSetting
                    System.Console.WriteLine(HTTPDocumentRootDirectory);
                    // The document root is written to the "/" virtual root only when non-empty.
                    if (HTTPDocumentRootDirectory.Length > 0) { FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Comm\HTTPD" + @"\" + @"VROOTS\/" + @"\" + @"Default", HTTPDocumentRootDirectory, HTTPDocumentRootDirectory.Length); }//Default wwwroot

                    // Memory Division(2M)
                    System.Console.WriteLine(AllocatedProgramMemory);

                    //Windwos Explorer - folder option - view
                    System.Console.WriteLine(ListStyle);
                    System.Console.WriteLine(ShowStatusBar);
                    System.Console.WriteLine(AddressBarWidth);
                    System.Console.WriteLine(AddressBarBreak);

                    // The folder view values are always written as DWORDs, so keys missing from
                    // the INI write 0.
                    FormMain.SetReg(@"HKEY_LOCAL_MACHINE\Explorer" + @"\" + @"ListStyle", (UInt32) ListStyle);
                    FormMain.SetReg(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer" + @"\" + @"StatusBar" + @"\" + @"ShowStatusBar", (UInt32)ShowStatusBar);
                    FormMain.SetReg(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer" + @"\" + @"CmdBands" + @"\" + @"SHBand2" + @"\" + @"Width", (UInt32)AddressBarWidth);
                    FormMain.SetReg(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer" + @"\" + @"CmdBands" + @"\" + @"SHBand2" + @"\" + @"Break", (UInt32)AddressBarBreak);


                    System.Console.WriteLine("System settings restore completed.");

                    // Setting the flag before the reboot means this restore runs only once per
                    // cleared flag.
                    FormMain.SetReg(@"HKEY_LOCAL_MACHINE\LANNOTRA\RegistryExitFlag", 0x01);

                    System.Threading.Thread.Sleep(500);
                    
                    System.Console.WriteLine("Complete......");
                    System.Console.WriteLine("Reboot device");
                    System.Threading.Thread.Sleep(500);
                    // The reboot is reached only through the restore branch. Normal boots end
                    // after the registry updates above.
                    PACNET.Sys.Reboot();
                }
            }
        }
    }
}
