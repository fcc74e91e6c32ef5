// Stand-in for the device library PACNET, class UART: the serial line to the modules on the
// backplane. PAC_UART=off makes Open fail; "$00M" is answered by the module in the slot chosen
// last with Sys.ChangeSlot, with "!00" and its name.
using System;

namespace PACNET
{
    public static class UART
    {
        public static IntPtr Open(string ConnectionString)
        {
            if (Environment.GetEnvironmentVariable("PAC_UART") == "off")
            {
                return (IntPtr)(-1);
            }
            return (IntPtr)1;
        }

        public static void Close(IntPtr hPort)
        {
        }

        public static void SendCmd(IntPtr hPort, byte[] cmd, byte[] result)
        {
            string entry = Sys.Entry(Sys.CurrentSlot);
            if (MISC.WideString(cmd) != "$00M" || entry.IndexOf(':') < 0)
            {
                return;
            }
            byte[] answer = MISC.AnsiString("!00" + entry.Substring(0, entry.LastIndexOf(':')));
            Array.Copy(answer, result, Math.Min(answer.Length, result.Length));
        }
    }
}
