/*
 * Serves ICryptography to shared code through DependencyService. Encrypt and Decrypt form a round
 * trip, and EncrypObject and DecryptObject apply them in place to an object's string properties.
 * RSAEncrpyt passes its work to RSACrypt, and getMD5 gives a hex digest.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LormeTor.Droid.Security;
using LormeTor.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(LormeTor.Droid.Cryptography))]
namespace LormeTor.Droid
{
    /// <summary>
    /// AES keyed by the SHA-256 of the pass phrase, a fresh IV in front of the cipher text,
    /// Base64 out; a wrong key fails on the padding or on the UTF-8 check.
    /// </summary>
    public class Cryptography : ICryptography
    {
        /// <summary>
        /// Because throwOnInvalidBytes is true, GetString raises an exception on bad bytes instead
        /// of inserting replacement characters.
        /// </summary>
        static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        public string Encrypt(string plain, string passPhrase)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key(passPhrase);
                // Each call gets a new random IV, so encrypting the same text twice gives
                // different output. Decrypt reads that IV back from the first 16 bytes.
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public string Decrypt(string hashed, string passPhrase)
        {
            // The decoded data must hold at least the 16 IV bytes. With fewer, setting the IV or
            // the negative length throws.
            byte[] data = Convert.FromBase64String(hashed);
            using (var aes = Aes.Create())
            {
                aes.Key = Key(passPhrase);
                aes.IV = data.Take(16).ToArray();
                return StrictUtf8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        /// <summary>
        /// SHA-256 always gives 32 bytes, so the AES key is 256 bits whatever the phrase length.
        /// </summary>
        static byte[] Key(string passPhrase)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
        }

        public string RSAEncrpyt(string hashed, string xmlPublicKey) => RSACrypt.RSAEncrypt(hashed, xmlPublicKey, true);

        /// <summary>
        /// BitConverter gives upper-case pairs with dashes, e.g. bytes 0xAB, 0x0C give "AB-0C", and
        /// removing the dashes leaves "AB0C".
        /// </summary>
        public string getMD5(string plain)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(plain))).Replace("-", "");
        }

        public bool EncrypObject(object obj, string key) => ChangeStrings(obj, value => Encrypt(value, key));

        public bool DecryptObject(object obj, string key) => ChangeStrings(obj, value => Decrypt(value, key));

        /// <summary>
        /// Only string properties with both a public getter and a public setter are changed, and
        /// null values are left as they are. The result is true whenever no exception escapes.
        /// </summary>
        static bool ChangeStrings(object obj, Func<string, string> change)
        {
            foreach (var property in obj.GetType().GetProperties())
            {
                if (property.PropertyType != typeof(string) || property.GetGetMethod() == null || property.GetSetMethod() == null)
                    continue;
                var value = (string)property.GetValue(obj);
                if (value != null)
                    property.SetValue(obj, change(value));
            }
            return true;
        }
    }
}
