using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Decrypts files encrypted with AES-256 (CBC, PKCS7 padding) under the SHA-256 of a key text.
    /// An encrypted file holds the 16-byte IV followed by the ciphertext.
    /// </summary>
    public class SecurityMI
    {
        public void DecryptFile256(string key, string encryptedFile, string decryptedFile)
        {
            byte[] encrypted = File.ReadAllBytes(encryptedFile);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] decrypted = aes.DecryptCbc(encrypted.AsSpan(16), encrypted.AsSpan(0, 16), PaddingMode.PKCS7);
                File.WriteAllBytes(decryptedFile, decrypted);
            }
        }
    }
}
