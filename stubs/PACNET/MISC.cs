// Stand-in for the device library PACNET, class MISC: strings to and from the byte arrays that
// the UART sends and receives, as ASCII ended by 0.
using System;
using System.Text;

namespace PACNET
{
    public static class MISC
    {
        public static byte[] AnsiString(string str)
        {
            return Encoding.ASCII.GetBytes(str + "\0");
        }

        public static string WideString(byte[] CharStr)
        {
            int n = Array.IndexOf(CharStr, (byte)0);
            return Encoding.ASCII.GetString(CharStr, 0, n < 0 ? CharStr.Length : n);
        }
    }
}
