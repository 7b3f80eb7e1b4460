/*
 * Converts a string to bytes one character per byte by keeping the low 8 bits of each UTF-16 char.
 */
namespace Garderio.Emulators.PrintServerEmulators
{
    static class StringManipulation
    {
        public static byte[] StringToByteArray(string theString)
        {
            byte[] arrByte;

            char[] arrC = theString.ToCharArray();
            arrByte = new byte[arrC.Length];

            for (int ndx = 0; ndx < arrC.Length; ndx++)
            {
                // Narrowing keeps the low byte only: 'A' (65) stays 65, while U+20AC becomes 0xAC.
                arrByte[ndx] = (byte)(arrC[ndx]);
            }

            return arrByte;
        }
    }
}
