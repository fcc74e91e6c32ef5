using System.IO;
using Xunit;

namespace Export_System_Information.Tests
{
    /// <summary>
    /// The jobs of Export_System_Information.exe (src/Program.cs).
    /// </summary>
    public class ProgramTests
    {
        const string Exe = "Export_System_Information.exe";

        [Fact]
        public void SlotScanWritesEachModuleNameToTheCache()
        {
            using (Device device = new Device())
            {
                device.Run(Exe, "8015W:15,8017:17,");

                string cache = device.ReadFile(@"\system_disk\slotmodule.ini");
                Assert.Contains("slot0=8015W", cache);
                Assert.Contains("slot1=8017", cache);
                Assert.Contains("slot2=", cache);
            }
        }

        [Theory]
        [InlineData(",8017:17", "")]         // empty slot
        [InlineData("8017:17", "")]          // module outside the known list
        [InlineData("87017:255", "")]        // name unknown to the backplane
        [InlineData("8112:112", "MSA.Dll")]  // known module
        public void StaleDriverEntryOfSlotIsEmptied(string slots, string dll)
        {
            using (Device device = new Device())
            {
                device.SetReg(@"HKLM\Drivers\BuiltOut\MSA1\Dll", "MSA.Dll");

                device.Run(Exe, slots);

                Assert.Equal(dll, device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Dll"));
            }
        }

        [Fact]
        public void ComDriverEntriesAreWrittenFor015And018Modules()
        {
            using (Device device = new Device())
            {
                device.Run(Exe, "8015W:15,8018:18");

                Assert.Equal("COM", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Prefix"));
                Assert.Equal("VPCom16550.Dll", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Dll"));
                Assert.Equal("30", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Index"));
                Assert.Equal("4160", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\IoBase"));
                Assert.Equal("VPCom16550.Dll", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\Dll"));
                Assert.Equal("31", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\Index"));
                Assert.Equal("8256", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\IoBase"));
                Assert.Equal("COM", device.Reg(@"HKLM\Drivers\BuiltOut\MSA2\Prefix"));
                Assert.Null(device.Reg(@"HKLM\Drivers\BuiltOut\MSA2\Dll"));
            }
        }

        [Theory]
        [InlineData(33, "33")]   // a numeric Index is kept
        [InlineData("x", "30")]  // any other is replaced
        public void ComDriverRewriteKeepsOnlyANumericIndex(object index, string expected)
        {
            using (Device device = new Device())
            {
                device.SetReg(@"HKLM\Drivers\BuiltOut\MSA1\Index", index);

                device.Run(Exe, "8015W:15");

                Assert.Equal(expected, device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Index"));
            }
        }

        [Fact]
        public void ComDriverEntriesAreLeftWhenTheDriverIsSet()
        {
            using (Device device = new Device())
            {
                device.SetReg(@"HKLM\Drivers\BuiltOut\MSA1\Dll", "VPCom16550.Dll");

                device.Run(Exe, "8015W:15");

                Assert.False(Directory.Exists(device.KeyFolder(@"HKLM\Drivers\BuiltOut\MSA2")));
            }
        }

        [Fact]
        public void DriverToolIsStartedFromTheProgramsFolder()
        {
            using (Device device = new Device())
            {
                Assert.Contains("AutoInit_multi_port_driver: started.", device.Run(Exe, "8017:17"));
            }
        }

        [Fact]
        public void LannotraSlotsHoldModuleNameAndComPort()
        {
            using (Device device = new Device())
            {
                device.SetReg(@"HKLM\LANNOTRA\Slot1\ComPortNumber", 7);

                device.Run(Exe, "8015W:15,8017:17");

                Assert.Equal("8015W", device.Reg(@"HKLM\LANNOTRA\Slot0\ModuleNane"));
                Assert.Equal("30", device.Reg(@"HKLM\LANNOTRA\Slot0\ComPortNumber"));
                Assert.Equal("8017", device.Reg(@"HKLM\LANNOTRA\Slot1\ModuleNane"));
                Assert.Equal("0", device.Reg(@"HKLM\LANNOTRA\Slot1\ComPortNumber"));
            }
        }

        [Theory]
        [InlineData(0, "1", "wtdocfile6", null)]
        [InlineData(9, "1", "wtdocfile6", "-1")]
        [InlineData(5, null, null, null)]
        public void RotarySwitchSetsTelnetArpAndFileTypes(int rotary, string telnet, string doc, string flushPeriod)
        {
            using (Device device = new Device())
            {
                device.Run(Exe, "8017:17", rotary);

                Assert.Equal(telnet, device.Reg(@"HKLM\Comm\TELNETD\UseAuthentication"));
                Assert.Equal(telnet == null ? null : "5", device.Reg(@"HKLM\Comm\Tcpip\Parms\ArpCacheLife"));
                Assert.Equal(doc, device.Reg(@"HKCR\.doc\Default"));
                Assert.Equal(doc == null ? null : "ActiveSync11111111", device.Reg(@"HKCR\.asy\Default"));
                Assert.Equal(flushPeriod, device.Reg(@"HKLM\System\ObjectStore\RegFlush\FlushPeriod"));
                Assert.Null(device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
            }
        }

        [Fact]
        public void FileTypesAreLeftWhenTheArpCacheIsSet()
        {
            using (Device device = new Device())
            {
                device.SetReg(@"HKLM\Comm\Tcpip\Parms\ArpCacheLife", 5);

                device.Run(Exe, "8017:17", 0);

                Assert.Equal("1", device.Reg(@"HKLM\Comm\TELNETD\UseAuthentication"));
                Assert.Null(device.Reg(@"HKCR\.doc\Default"));
            }
        }

        [Fact]
        public void BackupIsRestoredOnceThenTheDeviceReboots()
        {
            using (Device device = new Device())
            {
                device.WriteFile(@"Micro_SD\SysSetting.ini", Device.Backup);

                string output = device.Run(Exe, "8015W:15", 0);

                Assert.Contains("Start restore.", output);
                Assert.Equal("3", device.Reg(@"HKLM\System\GDI\Drivers\resolution"));
                Assert.Equal("0", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\EnableDHCP"));
                Assert.Equal("192.0.2.10", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\IpAddress"));
                Assert.Null(device.Reg(@"HKLM\Comm\LAN2\Parms\TcpIp\EnableDHCP"));
                Assert.Equal("1", device.Reg(@"HKLM\Comm\FTPD\IsEnabled"));
                Assert.Equal(@"\System_Disk\App.exe", device.Reg(@"HKLM\init\Launch80"));
                Assert.NotNull(device.Reg(@"HKLM\init\Depend81"));
                Assert.Null(device.Reg(@"HKLM\init\Launch81"));
                Assert.Equal("1", device.Reg(@"HKLM\Explorer\ListStyle"));
                Assert.Equal("200", device.Reg(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\CmdBands\SHBand2\Width"));
                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
                Assert.Contains("Reboot device\nPACNET stand-in: the device reboots now.", output);

                Directory.Delete(device.KeyFolder(@"HKLM\Comm\LAN1"), true);
                output = device.Run(Exe, "8015W:15", 0);

                Assert.DoesNotContain("Start restore.", output);
                Assert.False(Directory.Exists(device.KeyFolder(@"HKLM\Comm\LAN1")));
            }
        }

        [Fact]
        public void EditedBackupRestoresWhatWasReadBeforeTheFault()
        {
            using (Device device = new Device())
            {
                device.WriteFile(@"Micro_SD\SysSetting.ini", Device.Backup.Replace("ListStyle=1", "ListStyle=list"));

                string output = device.Run(Exe, "8015W:15", 0);

                Assert.Contains(@"Micro_SD\SysSetting.ini has been edited by the user.", output);
                Assert.Equal("192.0.2.10", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\IpAddress"));
                Assert.Equal("0", device.Reg(@"HKLM\Explorer\ListStyle"));
                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
            }
        }
    }
}
