// Stand-in for the device library PACNET, class Sys: the backplane of the controller. The device
// it stands for is read from the environment: PAC_SLOTS holds one NAME:TYPE entry per slot,
// comma-separated (an empty entry is an empty slot), PAC_ROTARY the rotary switch (0 when unset).
using System;

namespace PACNET
{
    public static class Sys
    {
        // The slot that UART commands go to.
        internal static byte CurrentSlot = 0;

        // The NAME:TYPE entry of the slot, "" for an empty slot or a slot past the list.
        internal static string Entry(byte slot)
        {
            string[] slots = Slots();
            return slot < slots.Length ? slots[slot] : "";
        }

        private static string[] Slots()
        {
            string slots = Environment.GetEnvironmentVariable("PAC_SLOTS");
            return String.IsNullOrEmpty(slots) ? new string[0] : slots.Split(',');
        }

        public static int GetSlotCount()
        {
            return Slots().Length;
        }

        /// <summary>
        /// Returns the module type and sets its name; 0 and "" for an empty slot. Type 0xff is a
        /// module whose name the backplane does not know: the name is left as it was.
        /// </summary>
        public static int GetModuleName(byte slot, ref string name)
        {
            string entry = Entry(slot);
            int n = entry.LastIndexOf(':');
            if (n < 0)
            {
                name = "";
                return 0;
            }
            int type = Int32.Parse(entry.Substring(n + 1));
            if (type != 0xff)
            {
                name = entry.Substring(0, n);
            }
            return type;
        }

        public static void ChangeSlot(byte slot)
        {
            CurrentSlot = slot;
        }

        public static int GetRotaryID()
        {
            string rotary = Environment.GetEnvironmentVariable("PAC_ROTARY");
            return String.IsNullOrEmpty(rotary) ? 0 : Int32.Parse(rotary);
        }

        public static void Reboot()
        {
            Console.WriteLine("PACNET stand-in: the device reboots now.");
        }
    }
}
