/*
 * Each of the two programs is run in a fresh Device folder, and the registry files and printed
 * output are checked for the jobs they share: COM driver entries, starting the driver tool, the
 * LANNOTRA slot keys, and restoring a settings backup followed by a reboot. Each theory takes the
 * program's file name, so one body covers both programs. The backplane comes from the PAC_SLOTS
 * string passed to Run, one NAME:TYPE entry per slot. Tests that run twice change the registry
 * between runs to see whether the second run writes again.
 */
using System.IO;
using Xunit;

namespace Export_System_Information.Tests
{
    /// <summary>
    /// The jobs that both programs do, each tested in each program.
    /// </summary>
    public class BothProgramsTests
    {
        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void ComDriverEntriesAreWrittenOnlyWhenTheDriverIsMissing(string exe)
        {
            using (Device device = new Device())
            {
                // Slot 0 holds 8015W of type 15 and slot 1 holds 8018 of type 18. Run leaves the
                // rotary switch at its default of 5.
                device.Run(exe, "8015W:15,8018:18");

                // Reg returns values as Mono stored them, so the DWORDs Index and IoBase compare
                // as decimal text.
                Assert.Equal("COM", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Prefix"));
                Assert.Equal("VPCom16550.Dll", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Dll"));
                Assert.Equal("30", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Index"));
                Assert.Equal("4160", device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\IoBase"));
                Assert.Equal("VPCom16550.Dll", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\Dll"));
                Assert.Equal("31", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\Index"));
                Assert.Equal("8256", device.Reg(@"HKLM\Drivers\BuiltOut\MSA5\IoBase"));
                // MSA2 gets a Prefix but, unlike MSA1 and MSA5, no Dll value.
                Assert.Equal("COM", device.Reg(@"HKLM\Drivers\BuiltOut\MSA2\Prefix"));
                Assert.Null(device.Reg(@"HKLM\Drivers\BuiltOut\MSA2\Dll"));

                // Only MSA2 is removed, so the other entries from the first run stay in place. If
                // the second run wrote entries even when they already existed, the MSA2 folder
                // would come back.
                Directory.Delete(device.KeyFolder(@"HKLM\Drivers\BuiltOut\MSA2"), true);
                device.Run(exe, "8015W:15,8018:18");

                Assert.False(Directory.Exists(device.KeyFolder(@"HKLM\Drivers\BuiltOut\MSA2")));
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe", 33, "33")]   // a numeric Index is kept
        [InlineData("Export_System_Information.exe", "x", "30")]  // any other is replaced
        [InlineData("Export_System_Information.2.exe", 33, "33")]
        [InlineData("Export_System_Information.2.exe", "x", "30")]
        public void ComDriverRewriteKeepsOnlyANumericIndex(string exe, object index, string expected)
        {
            using (Device device = new Device())
            {
                // SetReg stores 33 with type int and "x" with type string, so MSA1 holds a DWORD
                // Index in one case and a text Index in the other before the run.
                device.SetReg(@"HKLM\Drivers\BuiltOut\MSA1\Index", index);

                device.Run(exe, "8015W:15");

                Assert.Equal(expected, device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Index"));
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void DriverToolIsStartedFromTheProgramsFolder(string exe)
        {
            using (Device device = new Device())
            {
                // The line is printed by the Main of AutoInit_multi_port_driver, so finding it in
                // the output shows that the program started that tool.
                Assert.Contains("AutoInit_multi_port_driver: started.", device.Run(exe, "8017:17"));
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void LannotraSlotsHoldModuleNameAndComPort(string exe)
        {
            using (Device device = new Device())
            {
                // The 7 set before the run must read 0 afterwards, so a ComPortNumber left over
                // for the 8017 slot does not survive.
                device.SetReg(@"HKLM\LANNOTRA\Slot1\ComPortNumber", 7);

                device.Run(exe, "8015W:15,8017:17");

                Assert.Equal("8015W", device.Reg(@"HKLM\LANNOTRA\Slot0\ModuleNane"));
                Assert.Equal("30", device.Reg(@"HKLM\LANNOTRA\Slot0\ComPortNumber"));
                Assert.Equal("8017", device.Reg(@"HKLM\LANNOTRA\Slot1\ModuleNane"));
                Assert.Equal("0", device.Reg(@"HKLM\LANNOTRA\Slot1\ComPortNumber"));
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void BackupIsRestoredOnceThenTheDeviceReboots(string exe)
        {
            using (Device device = new Device())
            {
                // The backup is written under its device name, relative to the device folder that
                // is the run's current folder. The run passes rotary 0 instead of the default 5.
                device.WriteFile(@"Micro_SD\SysSetting.ini", Device.Backup);

                string output = device.Run(exe, "8015W:15", 0);

                Assert.Contains("Start restore.", output);
                // Each assertion pairs a backup key with the registry value it lands in, for
                // example DisplayResdution=3 gives resolution 3, TaskBarOnTop=ON gives 1 and
                // LAN1DHCP=OFF gives 0.
                Assert.Equal("3", device.Reg(@"HKLM\System\GDI\Drivers\resolution"));
                Assert.Equal("1", device.Reg(@"HKLM\SOFTWARE\Microsoft\Shell\OnTop\Default"));
                Assert.Equal("0", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\EnableDHCP"));
                Assert.Equal("192.0.2.10", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\IpAddress"));
                Assert.Equal("192.0.2.1", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\DefaultGateway"));
                // LAN2DHCP=ON in the backup still leaves LAN2's EnableDHCP unset.
                Assert.Null(device.Reg(@"HKLM\Comm\LAN2\Parms\TcpIp\EnableDHCP"));
                Assert.Equal("1", device.Reg(@"HKLM\Comm\FTPD\IsEnabled"));
                // Only program1 has a path, so Launch80 and Depend80 are set while Launch81 is
                // not.
                Assert.Equal(@"\System_Disk\App.exe", device.Reg(@"HKLM\init\Launch80"));
                Assert.NotNull(device.Reg(@"HKLM\init\Depend80"));
                Assert.Null(device.Reg(@"HKLM\init\Launch81"));
                Assert.Equal("1", device.Reg(@"HKLM\Explorer\ListStyle"));
                // AddressBarWidth lands under HKCU, which Run places in the device folder through
                // HOME.
                Assert.Equal("200", device.Reg(@"HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\CmdBands\SHBand2\Width"));
                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
                // Sys.Reboot prints its line directly after the program's "Reboot device", so the
                // reboot follows the restore.
                Assert.Contains("Reboot device\nPACNET stand-in: the device reboots now.", output);

                // The second run starts from the registry the first run left, with
                // RegistryExitFlag at 1. A second restore would recreate LAN1, so its missing
                // folder shows that the backup was not applied again.
                Directory.Delete(device.KeyFolder(@"HKLM\Comm\LAN1"), true);
                output = device.Run(exe, "8015W:15", 0);

                Assert.DoesNotContain("Start restore.", output);
                Assert.False(Directory.Exists(device.KeyFolder(@"HKLM\Comm\LAN1")));
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void BackupWithKeysLeftOutIsRestored(string exe)
        {
            using (Device device = new Device())
            {
                // Only the AutinExecution section is present, and every other section's keys are
                // missing.
                device.WriteFile(@"Micro_SD\SysSetting.ini", "[AutinExecution]\nprogram1=\\System_Disk\\App.exe\n");

                string output = device.Run(exe, "8015W:15", 0);

                // A key missing from the backup leaves its registry value unset and does not fail
                // the run, whose exit code Run checks.
                Assert.Null(device.Reg(@"HKLM\System\GDI\Drivers\resolution"));
                Assert.Equal(@"\System_Disk\App.exe", device.Reg(@"HKLM\init\Launch80"));
                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
                Assert.Contains("Reboot device", output);
            }
        }

        [Theory]
        [InlineData("Export_System_Information.exe")]
        [InlineData("Export_System_Information.2.exe")]
        public void EditedBackupRestoresWhatWasReadBeforeTheFault(string exe)
        {
            using (Device device = new Device())
            {
                // ListStyle=list is the one value that is not a number; every other key is as in
                // Backup.
                device.WriteFile(@"Micro_SD\SysSetting.ini", Device.Backup.Replace("ListStyle=1", "ListStyle=list"));

                string output = device.Run(exe, "8015W:15", 0);

                // The edit is reported, yet LAN1's address from an earlier section is still
                // restored, ListStyle reads 0 and the flag is set.
                Assert.Contains(@"Micro_SD\SysSetting.ini has been edited by the user.", output);
                Assert.Equal("192.0.2.10", device.Reg(@"HKLM\Comm\LAN1\Parms\TcpIp\IpAddress"));
                Assert.Equal("0", device.Reg(@"HKLM\Explorer\ListStyle"));
                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
            }
        }
    }
}
