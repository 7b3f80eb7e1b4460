/*
 * Turns a string into bytes, one per char, by casting each char and keeping its low 8 bits: 'A'
 * (65) gives 65, while U+0100 gives 0.
 */
namespace Garderio.Emulators.NetworkPrinterEmulators
{
    internal static class StringManipulation
    {
        public static byte[] StringToByteArray(string theString)
        {
            byte[] bytes;
            char[] chars = theString.ToCharArray();
            bytes = new byte[chars.Length];

            for (int ix = 0; ix < chars.Length; ix++)
            {
                bytes[ix] = (byte)chars[ix];
            }

            return bytes;
        }
    }
}
