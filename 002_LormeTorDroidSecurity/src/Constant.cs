/*
 * Supplies shared code, through DependencyService, with fixed facts about the app and the bank:
 * server address, device id, app version, the RSA public key as XML, and the number that
 * SmsReceiver accepts sign codes from.
 */
using System;
using LormeTor.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(LormeTor.Droid.Constant))]
namespace LormeTor.Droid
{
    public class Constant : IConstant
    {
        /// <summary>The bank's web service: the setting LORMETOR_SERVER, else this machine.</summary>
        public string ServerAddress => Environment.GetEnvironmentVariable("LORMETOR_SERVER") ?? "http://127.0.0.1:8642/";

        /// <summary>
        /// It depends only on the machine name, so it stays the same across runs on one machine.
        /// </summary>
        public string DeviceID => "PHONE-" + Environment.MachineName;

        public string Version => typeof(App).Assembly.GetName().Version.ToString(3);

        public string PublicKey => "<RSAKeyValue><Modulus>p4PhKV8mspP1O718IENedSMd0MTeKbn2I7Ruw0j2wkfwa5RwYpZQLxug3F7MvP0F11Qa4j664DYJLahTp3HbtpmMGHUM7uQ8KXO152kltXAwS19+nKTbv79bOxdY4rjQrPv2yljGF7L7TpHtb3oz5hQsl+0Y0s9rQjYkCV3gdl/hL5HQkYX2b3vWNfaWffiUbcIzyg/j7dUnYcnSv2y6+lDa/W76+KIqlud7spXwzhXh7VB7B2iXfywvlLNO4Ms4vRsXrYxF9Ft0VWXvIXlsgUiD39vbr8z6V3rGvCVN22GnFkANOTfBOnXZ2cYrZHRyp+Eluf9Whkf6RneL20JzKw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public string SenderNumber => "98100020";

        public string Info => "stand-in phone; " + Xamarin.Forms.Device.RuntimePlatform + "; " + Environment.OSVersion;
    }
}
