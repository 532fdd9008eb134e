/*
 * Maps a string to a 64-bit value by hashing its UTF-16 bytes with SHA-256 and folding part of the
 * digest together with XOR; the public method only forwards to the internal one.
 */
using System;
using System.Text;
using System.Security.Cryptography;


namespace PST_RestorerLogic
{
    class Global_Utils
    {
        public Int64 StringToUniqueInt64(string str)
        {
            return GetInt64UniqueHashCode(str);
        }

        internal Int64 GetInt64UniqueHashCode(string strText)
        {
            lock (this)
            {
                Int64 hashCode = 0;
                // Null and empty input skips hashing and yields 0.
                if (!string.IsNullOrEmpty(strText))
                {
                    //Unicode Encode Covering all characterset
                    byte[] byteContents = Encoding.Unicode.GetBytes(strText);
                    using SHA256 hash = new SHA256CryptoServiceProvider();
                    byte[] hashText = hash.ComputeHash(byteContents);

                   //32Byte hashText separate
                   //hashCodeStart = 0~7  8Byte
                   //hashCodeMedium = 8~15  8Byte
                   //hashCodeEnd = 24~31  8Byte
                    //and Fold
                    Int64 hashCodeStart = BitConverter.ToInt64(hashText, 0);
                    Int64 hashCodeMedium = BitConverter.ToInt64(hashText, 8);
                    Int64 hashCodeEnd = BitConverter.ToInt64(hashText, 24);
                    // Bytes 16 to 23 of the digest are not used, and each slice is read in the
                    // machine's byte order, so results depend on endianness.
                    hashCode = hashCodeStart ^ hashCodeMedium ^ hashCodeEnd;
                }
                return (hashCode);
            }
        }
    }
}
