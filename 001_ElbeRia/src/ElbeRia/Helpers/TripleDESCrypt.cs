using System;
using System.Security.Cryptography;
using System.Text;

namespace ElbeRia.Helpers
{
    /// <summary>
    /// Encrypts the CryptoSerializable store files. Key and IV are fixed, so a file written on one
    /// machine (an override file, say) reads on another. The text form is Base64.
    /// </summary>
    public static class TripleDESCrypt
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("ElbeRia.Store.Key.2013!#");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("ElbeRia!");

        public static string EncryptString(string plainText)
        {
            using (var des = TripleDES.Create())
            using (var encryptor = des.CreateEncryptor(Key, IV))
            {
                var bytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string DecryptString(string encryptedText)
        {
            using (var des = TripleDES.Create())
            using (var decryptor = des.CreateDecryptor(Key, IV))
            {
                var bytes = Convert.FromBase64String(encryptedText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
