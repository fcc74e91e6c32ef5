/*
 * Checks the jobs that only Export_System_Information.2.exe does: building the slot cache from the
 * backplane, the old cache and the UART, and the file types set at rotary 0.
 */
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

                // Slot 2 is empty and slot 3 has type 255, so Sys.GetModuleName leaves slot 3's
                // name as it was, and 87017 can come only from the UART's answer to "$00M".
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

                // With UART set to off, UART.Open fails, and type 255 keeps 87099 from being used
                // as a name, so 87017 must come from the cache. TIniFile matches the differently
                // cased keys.
                device.Run(Exe, "8015W:15,,,87099:255", 5, "off");

                // SLOT3 keeps its line, and slot0 appears last, where TIniFile.WriteString adds a
                // key it does not find.
                Assert.Equal("[SLOT]\nSLOT3=87017\nslot0=8015W\n", device.ReadFile(Cache));
                Assert.Equal("87017", device.Reg(@"HKLM\LANNOTRA\Slot3\ModuleNane"));
            }
        }

        [Theory]
        [InlineData(0, "wtdocfile6")]
        [InlineData(9, null)]
        public void RotaryZeroSetsFileTypes(int rotary, string doc)
        {
            using (Device device = new Device())
            {
                // Rotary 9 sets neither file type.
                device.Run(Exe, "8017:17", rotary);

                Assert.Equal(doc, device.Reg(@"HKCR\.doc\Default"));
                Assert.Equal(doc == null ? null : "bmpfile", device.Reg(@"HKCR\.bmp\Default"));
            }
        }
    }
}
