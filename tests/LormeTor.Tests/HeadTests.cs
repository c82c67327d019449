/*
 * Tests the Droid Cryptography helpers with a symmetric round trip, an RSA seal opened by the
 * platform provider, a known MD5 digest and in-place object encryption. It then drives the login
 * page through PhoneDriver.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LormeTor.Droid;
using Xunit;

namespace LormeTor.Tests
{
    public class CryptographyTests
    {
        readonly Cryptography crypto = new Cryptography();

        /// <summary>
        /// Gives object encryption a null string, a long and a get-only property alongside the one
        /// string that is set.
        /// </summary>
        class Form
        {
            public string Name { get; set; }
            public string Note { get; set; }
            public long Amount { get; set; }
            public string ReadOnly => "fixed";
        }

        [Fact]
        public void EncryptRoundTripsAndAWrongKeyFails()
        {
            string hidden = crypto.Encrypt("حواله 1200", "key one");
            // The same text and key must give a different output on each call.
            Assert.NotEqual(hidden, crypto.Encrypt("حواله 1200", "key one"));
            Assert.Equal("حواله 1200", crypto.Decrypt(hidden, "key one"));
            Assert.ThrowsAny<Exception>(() => crypto.Decrypt(hidden, "key two"));
        }

        [Fact]
        public void RsaOutputOpensWithTheMatchingPrivateKey()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                string sealedKey = crypto.RSAEncrpyt("one time key", rsa.ToXmlString(false));
                // The true flag makes Decrypt use OAEP padding, so RSAEncrpyt must seal with OAEP
                // and return Base64 text.
                Assert.Equal("one time key", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(sealedKey), true)));
            }
        }

        [Fact]
        public void Md5IsUpperCaseHex()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", crypto.getMD5("abc"));
        }

        [Fact]
        public void ObjectStringsAreChangedInPlaceAndNullsLeft()
        {
            var form = new Form { Name = "Ali", Amount = 5 };
            Assert.True(crypto.EncrypObject(form, "k"));
            Assert.NotEqual("Ali", form.Name);
            Assert.Null(form.Note);
            Assert.True(crypto.DecryptObject(form, "k"));
            Assert.Equal("Ali", form.Name);
            Assert.Null(form.Note);
            Assert.Equal(5, form.Amount);
        }
    }

    public class LoginScreenTests
    {
        readonly PhoneDriver phone = new PhoneDriver();

        [Fact]
        public void EmptyPasswordOrANonNumericUserShowsTheAlertAndTheButtonComesBack()
        {
            phone.Type("نام کاربری", "1001");
            phone.Tap("[button: تایید و ورود]");
            phone.WaitFor("== alert: اطلاعات ورودی");
            phone.Tap("[answer: OK]");
            // After the alert the login button must come back enabled, labelled with the shorter
            // text, before the next try.
            phone.WaitUntil(s => s.Contains("== Login") && s.Contains("[button: ورود]") && !s.Contains("(disabled)"), "the enabled login button");
            // A user name holding a letter is refused with the same alert as an empty password.
            phone.Type("نام کاربری", "1001a");
            phone.Type("کلمه عبور", "1234");
            phone.Tap("[button: ورود]");
            phone.WaitFor("== alert: اطلاعات ورودی");
        }

        [Fact]
        public void BackOnLoginAsksAndExits()
        {
            phone.Do("back");
            phone.WaitFor("== alert: خروج");
            phone.Tap("[answer: بله]");
            // The condition ignores the screen text and polls the handset's closed flag.
            phone.WaitUntil(s => phone.Handset.Closed, "the app closed");
        }
    }
}
