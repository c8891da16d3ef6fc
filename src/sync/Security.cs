/*
 * Encrypts and decrypts strings with DES, using the first eight characters of the stored key text
 * as the key and a fixed IV shared by both directions. encryptString returns the ciphertext as
 * Base64 and decryptString reverses it, so a value round-trips only through this class's key.
 */
namespace sync
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public class Security
    {
        protected string key;

        public Security()
        {
            // Every instance gets the same key text, so any instance can decrypt another's output.
            this.key = "ENCRYPTION_KEY_PLACEHOLDER";
        }

        public string encryptString(string strtext)
        {
            return this.Encrypt(strtext, this.key);
        }

        private string Encrypt(string strText, string strEncrKey)
        {
            byte[] rgbKey = new byte[0];
            byte[] rgbIV = new byte[] { 0x12, 0x34, 0x56, 120, 0x90, 0xab, 0xcd, 0xef };
            try
            {
                // DES needs an eight-byte key; fewer than eight characters, or any non-ASCII
                // character taking more than one UTF-8 byte, gives a length the provider rejects,
                // which ends in the catch.
                rgbKey = Encoding.UTF8.GetBytes(Strings.Left(strEncrKey, 8));
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                byte[] bytes = Encoding.UTF8.GetBytes(strText);
                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, provider.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                stream2.Write(bytes, 0, bytes.Length);
                // Writes the padded final block; a 5-byte input becomes one 8-byte block and 12
                // Base64 characters.
                stream2.FlushFinalBlock();
                return Convert.ToBase64String(stream.ToArray());
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
                // On failure the exception message is returned in place of Base64 text.
                return exception.Message;
            }
        }

        public string decryptString(string strtext)
        {
            return this.Decrypt(strtext, this.key);
        }

        private string Decrypt(string strText, string sDecrKey)
        {
            byte[] rgbKey = new byte[0];
            byte[] rgbIV = new byte[] { 0x12, 0x34, 0x56, 120, 0x90, 0xab, 0xcd, 0xef };
            byte[] buffer2 = new byte[checked(strText.Length + 1)];
            try
            {
                rgbKey = Encoding.UTF8.GetBytes(Strings.Left(sDecrKey, 8));
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                buffer2 = Convert.FromBase64String(strText);
                MemoryStream stream = new MemoryStream();
                CryptoStream stream2 = new CryptoStream(stream, provider.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                stream2.Write(buffer2, 0, buffer2.Length);
                // Removes padding; a wrong key or damaged data can throw here.
                stream2.FlushFinalBlock();
                Encoding encoding = Encoding.UTF8;
                return encoding.GetString(stream.ToArray());
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
                // Decryption errors, including non-Base64 input, reach the caller after the Visual
                // Basic error state is cleared.
                throw;
            }
        }
    }
}
