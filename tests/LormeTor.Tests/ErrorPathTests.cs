/*
 * Checks the app's error paths through PhoneDriver: the forms' own checks on amounts and
 * destination numbers, the bank's refusals, a request that fails while TestBank is offline and
 * goes through when tried again, lists and forms loaded without the bank, and services one user
 * may not use. Most tests open a form by tapping menu images in order and use Refused to send it,
 * wait for the expected message and get the form back.
 */
using System.Globalization;
using BankServer;
using LormeTor.Popup_Pages;
using Rg.Plugins.Popup.Services;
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
            // A selection starting with 100 and nothing disabled means the accounts have arrived,
            // so typing never starts on a form still loading.
            phone.WaitUntil(s => s.Contains("[picker: شماره حساب مبدا] 100") && !s.Contains("(disabled)"), "the source accounts");
        }

        void Refused(string message)
        {
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor(message);
            // The message may come as an alert, answered with OK, or on a page, left by the named
            // button; the screen is read as it is at that moment.
            phone.Tap(phone.Screen.Contains("[answer: OK]") ? "[answer: OK]" : "[button: بازگشت]");
            // Waiting for the form's button with nothing disabled keeps the next Type off a
            // disabled entry, which the phone's type command refuses.
            phone.WaitUntil(s => s.Contains("[button: تایید اطلاعات]") && !s.Contains("(disabled)"), "the form again");
        }

        [Fact]
        public void CardFormRefusesABadAmountAShortCardAndAnUnknownCard()
        {
            OpenForm("1001", "cartToCart.png");
            // The amount is still empty here, and the test expects the amount message both for
            // that and for the fraction 2000.5 that follows.
            phone.Type("شماره کارت", "6219861012345678");
            Refused("مبلغ را صحیح وارد کنید");
            phone.Type("مبلغ", "2000.5");
            Refused("مبلغ را صحیح وارد کنید");
            phone.Type("مبلغ", "2000000");
            // Eight digits gets the destination message; 6219861099999999 has 16 digits, like the
            // card the theory accepts, and is expected to get a different message.
            phone.Type("شماره کارت", "62198610");
            Refused("شماره حساب مقصد صحیح نیست");
            phone.Type("شماره کارت", "6219861099999999");
            Refused("شماره کارت معتبر نیست");
        }

        [Fact]
        public void ShabaFormRefusesAShortNumberAndTheBankAnUnknownOne()
        {
            OpenForm("1001", "transfer.png", "shaba.png");
            phone.Type("مبلغ", "3000.5");
            Refused("مبلغ را صحیح وارد کنید");
            phone.Type("مبلغ", "3000000");
            phone.Type("شرح", "شهریه");
            // 23 digits gets the destination message; the next number has 24 digits, as the
            // accepted one in the theory does, and gets a different message.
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
            phone.Type("مبلغ", "1000.5");
            Refused("مبلغ را صحیح وارد کنید");
            phone.Type("مبلغ", "1000000");
            Refused("شماره حساب معتبر نیست");
            phone.Type("شماره حساب مقصد", "100201");
            phone.Type("مبلغ", "90000000");
            Refused("موجودی جهت انجام حواله کافی نیست");
        }

        [Fact]
        public void LoanFormRefusesABadAmountAndAnEmptyLoanWhateverTheCulture()
        {
            OpenForm("1001", "ghest.png");
            phone.Type("مبلغ", "2500.5");
            Refused("مبلغ را صحیح وارد کنید");
            // German culture groups digits with a dot, yet the wait below expects 2,500,000, so
            // this checks that the entry's grouping does not follow the UI thread's culture;
            // finally restores the invariant culture even if Type throws.
            phone.Handset.Send(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
            try { phone.Type("مبلغ", "2500000"); }
            finally { phone.Handset.Send(() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture); }
            phone.WaitFor("[entry: مبلغ] 2,500,000");
            Refused("شما حساب مقصد صحیح نیست");
        }

        /// <summary>
        /// Each row gives the destination entry, a number the bank accepts, a whole amount and the
        /// menu images that lead to the form; params lets a row give one image or two.
        /// </summary>
        [Theory]
        [InlineData("شماره حساب مقصد", "100201", "1000000", "transfer.png", "local.png")]
        [InlineData("شماره کارت", "6219861012345678", "2000000", "cartToCart.png")]
        [InlineData("شماره شبا", "550170000000101234567001", "3000000", "transfer.png", "shaba.png")]
        [InlineData("شماره وام مقصد", "7001", "2500000", "ghest.png")]
        public void AFailedRequestFromTheConfirmPageCanBeTriedAgain(string destination, string number, string amount, params string[] images)
        {
            OpenForm("1001", images);
            phone.Type(destination, number);
            phone.Type("مبلغ", amount);
            phone.Type("شرح", "اجاره");
            phone.Tap("[button: تایید اطلاعات]");
            // The trailing space tells the next page's button from the form's, so this wait ends
            // only once that page shows.
            phone.WaitFor("[button: تایید اطلاعات ]");
            // Going offline only now lets the form's checks and the move to this page succeed, so
            // just the final request fails; Online returns before ConfirmAndSign tries again.
            TestBank.Offline();
            phone.Tap("[button: تایید اطلاعات ]");
            phone.WaitFor("بروز خطا در انجام عملیات");
            phone.Tap("[answer: OK]");
            TestBank.Online();
            phone.ConfirmAndSign(bank);
        }

        /// <summary>Opens a form while the bank is out of reach, so that its account list stays empty.</summary>
        void OpenWithoutAccounts(string image, string page)
        {
            // Offline before the tap so the account list fails to load; Online again once the page
            // is at rest, so the test's later requests reach the bank.
            TestBank.Offline();
            phone.Tap("[image: " + image + "]");
            phone.WaitUntil(s => s.Contains("== " + page) && !s.Contains("(disabled)"), "the form without accounts");
            TestBank.Online();
        }

        [Fact]
        public void FormsWithoutTheAccountListAskForTheSource()
        {
            phone.LogIn();
            OpenWithoutAccounts("ghabz.png", "GhabzPayment");
            phone.Type("شناسه قبض", "1234567890125");
            phone.Type("شناسه پرداخت", "125001229");
            Refused("حساب مبدا را انتخاب کنید");
            phone.Do("back");
            OpenWithoutAccounts("ghest.png", "TransferVam");
            phone.Type("شماره وام مقصد", "7001");
            phone.Type("مبلغ", "2500000");
            Refused("حساب مبدا را انتخاب کنید");
        }

        [Fact]
        public void ListsWithoutTheBankStopTheirSpinners()
        {
            phone.LogIn();
            phone.Tap("[image: hesab.png]");
            phone.Tap("[button: گردش حساب]");
            phone.WaitFor("موجودی اولیه");
            TestBank.Offline();
            // The refresh command needs the list's item number, which Number takes from the line
            // starting with [list.
            phone.Do("refresh " + phone.Number("[list"));
            phone.WaitUntil(s => !s.Contains("(refreshing)") && !s.Contains("موجودی اولیه"), "the statement emptied");
            phone.Do("back");
            phone.Do("back");
            phone.Tap("[image: hesab.png]");
            phone.WaitFor("بروز خطا در انجام عملیات");
            phone.Tap("[answer: OK]");
            phone.WaitUntil(s => s.Contains("== HesabList") && !s.Contains("(refreshing)"), "the accounts list at rest");
            phone.Do("back");
            phone.Tap("[image: cart.png]");
            phone.WaitFor("هیچ کارت فعالی برای شما ثبت نشده است");
            phone.Tap("[answer: OK]");
            phone.WaitUntil(s => s.Contains("== CardList") && !s.Contains("(refreshing)"), "the cards list at rest");
            phone.Do("back");
            phone.Tap("[image: history.png]");
            phone.WaitUntil(s => s.Contains("== History") && !s.Contains("(refreshing)"), "the history at rest");
        }

        [Fact]
        public void PopupMenuWithoutAnEntryTakesItsThirdButton()
        {
            // Pushed through Send so the popup list changes on the UI thread that renders it.
            phone.Handset.Send(() => PopupNavigation.PushAsync(new PopupMenu()));
            phone.Tap("[button: 3]");
            phone.WaitFor("== popup PopupMenu");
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
                // While an alert shows, the screen lists only its answers, so the next image can
                // be tapped only after it is gone.
                phone.WaitUntil(s => !s.Contains("== alert"), "the alert gone");
            }
        }
    }
}
