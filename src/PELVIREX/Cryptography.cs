/*
 * Reversible encoding of the secret settings values (password, serial) so they are not stored as
 * plain text: AES with the app's fixed key, written as Base64, which is safe inside JSON.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PELVIREX
{
    public static class Cryptography
    {
        static readonly byte[] key = Encoding.UTF8.GetBytes("PELVIREX.Settings.StoredValueKey");
        static readonly byte[] iv = new byte[16];

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv));
            }
        }

        public static string Decrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), iv));
            }
        }
    }
}
