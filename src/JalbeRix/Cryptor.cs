/*
 * Decrypts a byte array with DES in CBC mode with PKCS7 padding and returns the plaintext. The key
 * and the IV are both built from the same fixed eight-byte UTF-8 string.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace JalbeRix
{
    class Cryptor
    {
        public byte[] Decrypt(byte[] src)
        {
            var desCsp = new DESCryptoServiceProvider();
            byte[] Key = Encoding.UTF8.GetBytes("luckyprg");
            byte[] IV = Encoding.UTF8.GetBytes("luckyprg");
            desCsp.Padding = PaddingMode.PKCS7;
            desCsp.Mode = CipherMode.CBC;
            MemoryStream sourceMS = new MemoryStream(src);
            MemoryStream targetMS = new MemoryStream();
            CryptoStream decryptStream = new CryptoStream(sourceMS, desCsp.CreateDecryptor(Key, IV), CryptoStreamMode.Read);
            byte[] buff = new byte[100];
            int readBytes = 0;
            // Reads at most 100 bytes at a time until the stream is exhausted; invalid padding
            // makes the final Read throw CryptographicException, and then no array is returned.
            while ((readBytes = decryptStream.Read(buff, 0, 100)) > 0)
            {
                targetMS.Write(buff, 0, readBytes);
            }

            byte[] decrypted = targetMS.ToArray();
            sourceMS.Close();
            targetMS.Close();
            decryptStream.Close();
            return decrypted;
        }
    }
}
