using System;
using System.Security.Cryptography;
using System.Text;

namespace BelnoVel.Classes
{
    /// <summary>
    /// The wire protocol's encoding of the fields the booking service exchanges: AES with the
    /// app's fixed key, carried as Base64 text. Null or empty text passes through unchanged, and
    /// so does text that is not ciphertext of this key.
    /// </summary>
    public class Encription
    {
        private static Encription instance;

        private static readonly byte[] Key = Encoding.UTF8.GetBytes("ZalraNorBelnoVel.WireKey.2016.AE");

        private static readonly byte[] IV = Encoding.UTF8.GetBytes("BelnoVel.WireIV.");

        private Encription()
        {
        }

        public static Encription Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Encription();
                }
                return instance;
            }
        }

        public string StringEncrypt(string PlainText)
        {
            if (string.IsNullOrEmpty(PlainText))
            {
                return PlainText;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] Plain = Encoding.UTF8.GetBytes(PlainText);
                return Convert.ToBase64String(aes.EncryptCbc(Plain, IV));
            }
        }

        public string StringDecrypt(string CipherText)
        {
            if (string.IsNullOrEmpty(CipherText))
            {
                return CipherText;
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(CipherText), IV));
                }
            }
            catch (FormatException)
            {
                return CipherText;
            }
            catch (CryptographicException)
            {
                return CipherText;
            }
        }
    }
}
