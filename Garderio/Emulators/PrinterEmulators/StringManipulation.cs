namespace Garderio.Emulators.PrinterEmulators
{
    /// <summary>
    ///  string manipulations.
    /// </summary>
    public static class StringManipulation
    {
        /// <summary>
        /// Converts the given string into a byte array.
        /// </summary>
        /// <param name="theString">A string to convert.</param>
        /// <returns>A byte array created from the given string.</returns>
        public static byte[] StringToByteArray(string theString)
        {
            byte[] buffer;
            char[] charArray = theString.ToCharArray();
            buffer = new byte[charArray.Length];

            for (int i = 0; i < charArray.Length; i++)
            {
                buffer[i] = (byte)charArray[i];
            }

            return buffer;
        }

        /// <summary>
        /// Converts the given byte array into a string.
        /// </summary>
        /// <param name="buffer">A byte array to convert.</param>
        /// <returns>A string created from the given byte array.</returns>
        public static string ByteArrayToString(byte[] buffer)
        {
            string theString = string.Empty;
            for (int i = 0; i < buffer.Length; i++)
            {
                // Two uppercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0AFF". This is not
                // the inverse of StringToByteArray.
                theString += buffer[i].ToString("X2");
            }

            return theString;
        }
    }
}
