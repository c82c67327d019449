using System;
using System.Security.Cryptography;
using System.Text;

namespace LormeTor.Droid.Security
{
    public class RSACrypt
    {
        /// <summary>
        /// رمز نگاری رشته با کلید عمومی آر اس ای 
        /// شما با رمز رمز نگاری اطلاعات خود را به صوت رشته ای که حاصل می شود به وب سرویس یا بانک کننده ارائه نمایید
        /// </summary>
        /// <param name="StringDataToEncrypt">رشته ای که شما تمایل به رمز نگاری آن هستید</param>
        /// <param name="RSAKeyInfo">کلید عمومی ارائه شده توسط بانک یا وب سرویسی که از شما رمز نگاری طلب کرده است</param>
        /// <param name="DoOAEPPadding">این مورد را روی مقدار پیچش قورار دهید</param>
        /// <returns>رشته رمز نگاری شده</returns>
        public static string RSAEncrypt(string StringDataToEncrypt, string RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                var encoder = new UTF8Encoding();
                // The size limit counts these UTF-8 bytes, not characters.
                byte[] DataToEncrypt = encoder.GetBytes(StringDataToEncrypt);

                byte[] encryptedData;
                using (var rsaCrypto = new RSACryptoServiceProvider())
                {
                    rsaCrypto.FromXmlString(RSAKeyInfo);
                    // True selects OAEP with SHA-1, false PKCS#1 v1.5. Data longer than the key
                    // allows (over 214 bytes for a 2048-bit key with OAEP) throws, giving null.
                    encryptedData = rsaCrypto.Encrypt(DataToEncrypt, DoOAEPPadding);
                }

                return Convert.ToBase64String(encryptedData);
            }
            catch (CryptographicException)
            {
                // Only cryptographic failures become null; a null input string still throws.
                return null;
            }
        }
    }
}
