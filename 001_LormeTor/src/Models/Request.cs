/*
 * Wraps a payload with device, user and session fields and turns it into a signed, encrypted
 * message. The constructor captures DeviceID, Version and the user; fillDataBody serializes the
 * payload into DataBody, so it belongs before ReadyForSend, whose Sign covers DataBody.
 * ReadyForSend stamps URS, reads the token, signs, runs EncrypObject twice and stores the
 * RSA-encrypted random key in OTK.
 */
using LormeTor.App_Code;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace LormeTor.Models
{
    public class Request<T>
    {
        public Request(T t)
        {
            if (t == null)
            {
                throw new ArgumentNullException("t", " T must have value");
            }
            _class = t;
            DeviceID = DependencyService.Get<IConstant>().DeviceID;
            Version = DependencyService.Get<IConstant>().Version;
            // If reading UserCode throws, the exception is swallowed and UserName stays null; a
            // null entry gives an empty string.
            try
            {
                UserName = Session.Storage["UserCode"]?.ToString() ?? "";
            }
            catch 
            {

            }
        }
        public void ReadyForSend()
        {
            var cryp = DependencyService.Get<ICryptography>();
            // DeviceID followed by whole UTC milliseconds since the Unix epoch, so "dev" at 1500
            // ms gives "dev1500".
            URS = DeviceID.ToString() + ((Int64)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            try
            {
            Token = Session.Storage["UID"]?.ToString()??"";
            }
            catch
            {
                Token = "";
            }
            // MD5 of DeviceID, "<>", DataBody, "A", Token and URS joined in that order, taken
            // before both EncrypObject calls.
            Sign = cryp.getMD5(DeviceID + "<>" + DataBody + "A" + Token + URS);
            cryp.EncrypObject(this, "ENCRYPTION_KEY_PLACEHOLDER");
            // A fresh 64-character key drives the second pass, and OTK carries that key
            // RSA-encrypted with the configured public key.
            string key = RandomString(); 
            cryp.EncrypObject(this, key);
            OTK = DependencyService.Get<ICryptography>().RSAEncrpyt(key, DependencyService.Get<IConstant>().PublicKey);
        }
        public string RandomString()
        {
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

            var stringChars = new char[64];
            var random = System.Security.Cryptography.RandomNumberGenerator.Create();
            var one = new byte[1];

            for (int i = 0; i < stringChars.Length; i++)
            {
                // Bytes past the last whole multiple of chars.Length are drawn again, so every
                // character is equally likely.
                do random.GetBytes(one); while (one[0] >= 256 - 256 % chars.Length);
                // With 62 characters, 256 % 62 = 8, so bytes 248..255 were redrawn and each
                // character maps from exactly four byte values.
                stringChars[i] = chars[one[0] % chars.Length];
            }
            return new String(stringChars);
        }

        public string getPackageForSend()
        {
            // Json.NET writes public properties only, so the payload reaches the output only
            // through DataBody.
            string Text = JsonConvert.SerializeObject(this);
            return DependencyService.Get<ICryptography>().RSAEncrpyt(Text, DependencyService.Get<IConstant>().PublicKey);
        }
        public void fillDataBody()
        {
            var serializer = JsonSerializer.CreateDefault();
            StringBuilder sb = new StringBuilder();
            JsonWriter json = new JsonTextWriter(new StringWriter(sb));
            serializer.Serialize(json, _class); // serialize your code to that json writer
            DataBody=sb.ToString();
        }
        public string DeviceID { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public string Sign { get; set; }
        public string Function { get; set; }
        public string DataBody { get; set; }
        public string Version { get; set; }
        public string OTK { get; set; }
        public string URS { get; set; }
        public string DI { get; set; }
        private T _class { get; set; }
    }
}
