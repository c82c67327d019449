using BankServer;
using Xunit;

namespace LormeTor.Tests
{
    public class ErrorPathTests
    {
        readonly Bank bank = TestBank.Fresh();
        readonly PhoneDriver phone = new PhoneDriver();

        void OpenForm(string user, params string[] images)
        {
            phone.LogIn(user, user == "1001" ? "1234" : "5678");
            foreach (var image in images)
                phone.Tap("[image: " + image + "]");
            phone.WaitUntil(s => s.Contains("[picker: شماره حساب مبدا] 100") && !s.Contains("(disabled)"), "the source accounts");
        }

        void Refused(string message)
        {
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor(message);
            phone.Tap(phone.Screen.Contains("[answer: OK]") ? "[answer: OK]" : "[button: بازگشت]");
            phone.WaitUntil(s => s.Contains("[button: تایید اطلاعات]") && !s.Contains("(disabled)"), "the form again");
        }

        [Fact]
        public void CardFormRefusesABadAmountAShortCardAndAnUnknownCard()
        {
            OpenForm("1001", "cartToCart.png");
            phone.Type("شماره کارت", "6219861012345678");
            Refused("مبلغ را صحیح وارد کنید");
            phone.Type("مبلغ", "2000000");
            phone.Type("شماره کارت", "62198610");
            Refused("شماره حساب مقصد صحیح نیست");
            phone.Type("شماره کارت", "6219861099999999");
            Refused("شماره کارت معتبر نیست");
        }

        [Fact]
        public void ShabaFormRefusesAShortNumberAndTheBankAnUnknownOne()
        {
            OpenForm("1001", "transfer.png", "shaba.png");
            phone.Type("مبلغ", "3000000");
            phone.Type("شرح", "شهریه");
            phone.Type("شماره شبا", "55017000000010123456700");
            Refused("شماره حساب مقصد صحیح نیست");
            phone.Type("شماره شبا", "560170000000101234567001");
            Refused("شماره شبا یافت نشد");
        }

        [Fact]
        public void LocalTransferShowsAnUnknownAccountAndAShortBalance()
        {
            OpenForm("1001", "transfer.png", "local.png");
            phone.Type("شماره حساب مقصد", "999999");
            phone.Type("مبلغ", "1000000");
            Refused("شماره حساب معتبر نیست");
            phone.Type("شماره حساب مقصد", "100201");
            phone.Type("مبلغ", "90000000");
            Refused("موجودی جهت انجام حواله کافی نیست");
        }

        [Fact]
        public void ClosedServicesDoNotOpenTheirPages()
        {
            phone.LogIn("1002", "5678");
            foreach (var image in new[] { "cartToCart.png", "ghabz.png", "transfer.png" })
            {
                phone.Tap("[image: " + image + "]");
                if (image == "transfer.png")
                    phone.Tap("[image: shaba.png]");
                phone.WaitFor("این امکان در دسترس نمی باشد");
                phone.Tap("[answer: OK]");
                phone.WaitUntil(s => !s.Contains("== alert"), "the alert gone");
            }
        }
    }
}
