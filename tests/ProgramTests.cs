/*
 * Checks the jobs that only Export_System_Information.exe does: the slot cache under \system_disk,
 * emptying a slot's leftover driver Dll, what each rotary position sets, and reading a
 * five-character hardware ID.
 */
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
                // The trailing comma adds a third, empty slot, so the cache must hold slot2 with
                // an empty value.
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
                // Afterwards the Dll reads "", which means it was emptied rather than removed,
                // except for the known module, which keeps it.
                device.SetReg(@"HKLM\Drivers\BuiltOut\MSA1\Dll", "MSA.Dll");

                device.Run(Exe, slots);

                Assert.Equal(dll, device.Reg(@"HKLM\Drivers\BuiltOut\MSA1\Dll"));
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
                // Rotary 0 and 9 both set Telnet authentication, the ARP cache and the file types,
                // and only 9 sets FlushPeriod, which Reg shows as a signed int. Without a backup
                // file, RegistryExitFlag stays unset.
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
                // A preset ArpCacheLife stops the file types from being written at rotary 0, while
                // Telnet authentication is still set.
                device.SetReg(@"HKLM\Comm\Tcpip\Parms\ArpCacheLife", 5);

                device.Run(Exe, "8017:17", 0);

                Assert.Equal("1", device.Reg(@"HKLM\Comm\TELNETD\UseAuthentication"));
                Assert.Null(device.Reg(@"HKCR\.doc\Default"));
            }
        }

        [Fact]
        public void FiveCharacterHardwareIdIsReadWhole()
        {
            using (Device device = new Device())
            {
                // RegGetString copies at most one character less than its buffer holds, so reading
                // WP800 whole needs room for six characters.
                device.SetReg(@"HKLM\HARDWARE\MODULETYPE\HWID", "WP800");
                device.WriteFile(@"Micro_SD\SysSetting.ini", Device.Backup);

                device.Run(Exe, "8017:17", 0);

                Assert.Equal("1", device.Reg(@"HKLM\LANNOTRA\RegistryExitFlag"));
            }
        }
    }
}
