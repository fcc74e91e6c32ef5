using System.IO;
using Xunit;

namespace Export_System_Information.Tests
{
    /// <summary>
    /// The jobs of Export_System_Information.2.exe (src/Program.2.cs).
    /// </summary>
    public class Program2Tests
    {
        const string Exe = "Export_System_Information.2.exe";
        const string Cache = @"\windows\slotmodule.ini";

        [Fact]
        public void SlotScanAsksTheUartForAnUnknownModuleAndRebuildsTheCache()
        {
            using (Device device = new Device())
            {
                device.WriteFile(Cache, "[Slot]\nslot2=8033\n");

                device.Run(Exe, "8015W:15,8017:17,,87017:255");

                Assert.Equal("[Slot]\nslot0=8015W\nslot1=8017\nslot3=87017\n", device.ReadFile(Cache));
                Assert.Equal("87017", device.Reg(@"HKLM\LANNOTRA\Slot3\ModuleNane"));
            }
        }

        [Fact]
        public void SlotScanTakesTheNameFromTheCacheWithoutTheUart()
        {
            using (Device device = new Device())
            {
                device.WriteFile(Cache, "[SLOT]\nSlot0=8017\nSLOT3=87017\n");

                device.Run(Exe, "8015W:15,,,87099:255", 5, "off");

                Assert.Equal("[SLOT]\nSLOT3=87017\nslot0=8015W\n", device.ReadFile(Cache));
                Assert.Equal("87017", device.Reg(@"HKLM\LANNOTRA\Slot3\ModuleNane"));
            }
        }

        [Fact]
        public void ComDriverEntriesAreWrittenOnlyWhenTheDriverIsMissing()
        {
            using (Device device = new Device())
            {
                device.Run(Exe, "8015W:15");

                Assert.Equal("COM", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Prefix"));
                Assert.Equal("VPCom16550.Dll", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Dll"));
                Assert.Equal("30", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Index"));
                Assert.Equal("4160", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\IoBase"));

                Directory.Delete(device.KeyFolder(@"HKLM\Drivers\BuiltOut\MSA2"), true);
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
        [InlineData(0, "wtdocfile6")]
        [InlineData(9, null)]
        public void RotaryZeroSetsFileTypes(int rotary, string doc)
        {
            using (Device device = new Device())
            {
                device.Run(Exe, "8017:17", rotary);

                Assert.Equal(doc, device.Reg(@"HKCR\.doc\Default"));
                Assert.Equal(doc == null ? null : "bmpfile", device.Reg(@"HKCR\.bmp\Default"));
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
                Assert.Equal("192.0.2.1", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\DefaultGateway"));
                Assert.Equal("1", device.Reg(@"HKLM\Comm\FTPD\IsEnabled"));
                Assert.Equal(@"\System_Disk\App.exe", device.Reg(@"HKLM\init\Launch80"));
                Assert.Equal("1", device.Reg(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\StatusBar\ShowStatusBar"));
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
