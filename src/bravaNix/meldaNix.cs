/*
 * Converts between bytes and kilobytes and formats byte counts in binary units, where a kilobyte
 * is 1024 bytes, a megabyte 1024 kilobytes and a gigabyte 1024 megabytes.
 */
using System;

namespace obriLix.bravaNix
{
    public class meldaNix
    {
        public static Int64 gigabyte = (Int64)Math.Pow(2, 30);
        public static Int64 megabyte = (Int64)Math.Pow(2, 20);
        public static Int64 kilobyte = (Int64)Math.Pow(2, 10);

        /// <summary>
        /// Integer division truncates, so 1536 bytes give 1 kilobyte.
        /// </summary>
        public static Int64 BytesToKilobytes(Int64 bytes)
        {
            return bytes / meldaNix.kilobyte;
        }

        public static Int64 KilobytesToBytes(Int64 kilobytes)
        {
            return kilobytes * meldaNix.kilobyte;
        }

        public static string KilobytesToString(Int64 kilobytes)
        {
            return BytesToString(KilobytesToBytes(kilobytes)); 
        }

        /// <summary>
        /// Uses the largest unit the value reaches, with up to two decimals: 1536 bytes give "1.5
        /// kB" and 3670016 bytes give "3.5 MB". Zero or negative input gives "0 KB".
        /// </summary>
        public static string BytesToString(Int64 bytes)
        {
            string answ = "0 KB";
            if (bytes >= meldaNix.gigabyte)
            {
                answ = string.Format("{0:##.##} GB", ((Double)bytes / meldaNix.gigabyte));
            }
            else if (bytes >= meldaNix.megabyte)
            {
                answ = string.Format("{0:##.##} MB", ((Double)bytes / meldaNix.megabyte));
            }
            else if (bytes >= meldaNix.kilobyte)
            {
                answ = string.Format("{0:##.##} kB", ((Double)bytes / meldaNix.kilobyte));
            }
            else if (bytes > 0 && bytes < meldaNix.kilobyte)
            {
                answ = string.Format("{0:##.##} bytes", bytes);
            }
            return answ;
        }
    }
}
