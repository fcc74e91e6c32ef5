using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Export_System_Information.Tests
{
    /// <summary>
    /// A device folder: the current folder of a program's start, with its own registry (HKLM and
    /// HKCR under registry/, HKCU under the folder as HOME) and files under their device names.
    /// </summary>
    class Device : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("device").FullName;

        private static readonly string Bin = FindBin();

        /// <summary>
        /// A full settings backup, as the device's backup tool writes it.
        /// </summary>
        public const string Backup = @"[OS]
Platform=WinCE
[SystemSetting]
DisplayResdution=3
TaskBarHide=OFF
TaskBarOnTop=ON
[EthernetSettingLAN1]
LAN1DHCP=OFF
LAN1Ip=192.0.2.10
LAN1mask=255.255.255.0
LAN1Gateway=192.0.2.1
LAN1DNS=192.0.2.1
[EthernetSettingLAN2]
LAN2DHCP=ON
[FTPSetting]
FTPservice=ON
FTPAllowAnonymous=OFF
FTPAllowAnonymousUpload=OFF
FTPDownloadDirectory=\Temp
HTTPDocumentRootDirectory=\Temp\www
[AutinExecution]
program1=\System_Disk\App.exe
program2=
program3=
program4=
program5=
program6=
program7=
program8=
program9=
program10=
[SDRAM]
MemDivision=2
[FolderView]
ListStyle=1
ShowStatusBar=1
AddressBarWidth=200
AddressBarBreak=0
[TheModuleOnSlot]
SlotCount=1
Slot0=8015W
TotalComPort=0
";

        private static string FindBin()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Makefile")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return Path.Combine(dir, "bin");
        }

        /// <summary>
        /// Starts the program as a user does and returns what it printed.
        /// </summary>
        public string Run(string program, string slots, int rotary = 5, string uart = "")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Bin, program));
            start.WorkingDirectory = Folder;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.Environment["MONO_REGISTRY_PATH"] = Path.Combine(Folder, "registry");
            start.Environment["HOME"] = Folder;
            start.Environment["PAC_SLOTS"] = slots;
            start.Environment["PAC_ROTARY"] = rotary.ToString();
            start.Environment["PAC_UART"] = uart;
            using (Process process = Process.Start(start))
            {
                var errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output + errors.Result);
                return output;
            }
        }

        public string ReadFile(string name)
        {
            return File.ReadAllText(Path.Combine(Folder, name));
        }

        public void WriteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(Folder, name), text);
        }

        // Mono keeps each key as a folder, its name lower-cased, with its values in values.xml.
        public string KeyFolder(string key)
        {
            string[] parts = key.ToLower().Split('\\');
            string root = parts[0] == "hkcu" ? ".mono/registry/CurrentUser" : parts[0] == "hkcr" ? "registry/ClassesRoot" : "registry/LocalMachine";
            return Path.Combine(Folder, root, string.Join("/", parts.Skip(1)));
        }

        private XElement Values(string key)
        {
            string file = Path.Combine(KeyFolder(key), "values.xml");
            return File.Exists(file) ? XElement.Load(file) : new XElement("values");
        }

        /// <summary>
        /// The value "HKLM\key\path\Name" as Mono wrote it (a DWORD as a signed int), null when missing.
        /// </summary>
        public string Reg(string name)
        {
            int n = name.LastIndexOf('\\');
            XElement value = Values(name.Substring(0, n)).Elements().FirstOrDefault(v => (string)v.Attribute("name") == name.Substring(n + 1));
            return value == null ? null : value.Value;
        }

        public void SetReg(string name, object data)
        {
            int n = name.LastIndexOf('\\');
            string key = name.Substring(0, n), valueName = name.Substring(n + 1);
            XElement values = Values(key);
            values.Elements().Where(v => (string)v.Attribute("name") == valueName).Remove();
            values.Add(new XElement("value", new XAttribute("name", valueName), new XAttribute("type", data is int ? "int" : "string"), data));
            Directory.CreateDirectory(KeyFolder(key));
            File.WriteAllText(Path.Combine(KeyFolder(key), "values.xml"), values.ToString());
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
