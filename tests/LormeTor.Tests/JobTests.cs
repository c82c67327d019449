/*
 * Runs whole journeys through the app: version prompt, accounts, statement, card one-time
 * passwords, disabling a card, history, receipt sharing, favourites, SMS signing and exits. xUnit
 * builds a new instance for each test, so the field initialisers give every test a bank reloaded
 * from seed data and its own PhoneDriver. Most tests start with LogIn. Every Tap and Type first
 * waits for its labelled item to appear, so steps need no explicit waits in between.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BankServer;
using Xunit;

namespace LormeTor.Tests
{
    public class JobTests
    {
        readonly Bank bank = TestBank.Fresh();
        readonly PhoneDriver phone = new PhoneDriver();

        [Fact]
        public void NewVersionPromptOpensTheDownloadAddress()
        {
            // Setting the bank's version to 2.0.0 is what makes login stop on the new-version
            // alert.
            bank.Version = "2.0.0";
            phone.Type("نام کاربری", "1001");
            phone.Type("کلمه عبور", "1234");
            phone.Tap("[button: تایید و ورود]");
            phone.WaitFor("== alert: نسخه جدید");
            phone.Tap("[answer: دانلود]");
            // Choosing download opens the bank's download page and still carries on to the main
            // menu.
            phone.WaitFor("== MainMenu");
            Assert.Equal("http://127.0.0.1:8642/download/LormeTor.apk", phone.Handset.LastOpenedUri.ToString());
        }

        [Fact]
        public void AccountsListShowsDetailsOnTapAndRefreshes()
        {
            phone.LogIn();
            phone.Tap("[image: hesab.png]");
            // The balance row is shown without the card number until the row is tapped.
            Assert.DoesNotContain("6037991112223334", phone.WaitFor("85,000,000 ریال"));
            phone.Tap("[tap]");
            phone.WaitFor("6037991112223334");
            // Refresh takes the number of the first line holding "[list". The reloaded list must
            // show 12,000,000 with the details closed again.
            phone.Do("refresh " + phone.Number("[list"));
            phone.WaitUntil(s => s.Contains("12,000,000 ریال") && !s.Contains("6037991112223334"), "the reloaded list");
        }

        [Fact]
        public void StatementListsTheAccountsRows()
        {
            phone.LogIn();
            phone.Tap("[image: hesab.png]");
            phone.Tap("[button: گردش حساب]");
            phone.WaitFor("== GardeshList");
            phone.WaitFor("موجودی اولیه");
        }

        [Fact]
        public void CardOneTimePasswordCountsDownAndCopies()
        {
            phone.LogIn();
            phone.Tap("[image: cart.png]");
            phone.Tap("[button: دریافت رمز یکبارمصرف]");
            phone.SignWithSms(bank);
            var screen = phone.WaitFor("== OTPView");
            // The code is shown as six digits separated by spaces on one numbered line. The spaces
            // are removed so it can be compared with the clipboard.
            string password = Regex.Match(screen, @"\d+\. ((\d ){5}\d)\n").Groups[1].Value.Replace(" ", "");
            Assert.Equal(6, password.Length);
            // Matches a line holding only a number from 100 to 119, a counter already below the
            // 120 seconds it starts from.
            phone.WaitUntil(s => Regex.IsMatch(s, @"\n\d+\. 1[01]\d\n"), "the count down from the bank's 120 seconds");
            phone.Tap("[button: کپی]");
            phone.WaitUntil(s => phone.Handset.Toasts.Contains("با موفقیت کپی شد"), "the toast");
            Assert.Equal(password, TextCopy.ClipboardService.GetText());
        }

        [Fact]
        public void DisabledCardLeavesTheList()
        {
            phone.LogIn();
            phone.Tap("[image: cart.png]");
            phone.Tap("[button: غیر فعال کردن]");
            // Picks item 1 of the reason picker, which the confirm page must then show as card
            // loss.
            phone.Do("pick " + phone.Number("[picker: علت غیرفعال کردن]") + " 1");
            phone.Tap("[button: تایید و غیرفعال سازی کارت]");
            phone.WaitFor("مفقود شدن کارت");
            phone.Tap("[button: تایید و غیر فعال کردن کارت]");
            phone.WaitFor("غیرفعال سازی کارت با موفقیت انجام شد");
            // The button label has two spaces after the colon and is matched exactly.
            phone.Tap("[button:  بازگشت]");
            phone.Tap("[image: cart.png]");
            phone.WaitFor("هیچ کارت فعالی برای شما ثبت نشده است");
        }

        [Fact]
        public void HistoryListsTheTransferAndOpensItsReceipt()
        {
            Transfers.Local(phone, bank);
            phone.Tap("[button: صفحه اصلی]");
            phone.Tap("[image: history.png]");
            phone.WaitFor("حواله داخلی");
            // Screen is read without waiting because the history row has already been awaited.
            Assert.Contains("1,000,000 ریال", phone.Screen);
            phone.Tap("[button: مشاهده]");
            phone.WaitFor("رسید انتقال وجه");
            phone.WaitFor("مریم احمدی");
        }

        [Fact]
        public void SharingTheReceiptLeavesItsCapture()
        {
            Transfers.Local(phone, bank);
            phone.Tap("[button: اشتراک گذاری تصویر]");
            phone.WaitUntil(s => phone.Handset.LastShared != null, "the share sheet");
            // LastShared is used as a file path, and the captured receipt's text must hold the
            // receipt title.
            Assert.Contains("رسید انتقال وجه", File.ReadAllText(phone.Handset.LastShared));
        }

        [Fact]
        public void FavouriteSavedOnConfirmFillsTheFormAndIsDeletedFromItsPage()
        {
            Transfers.Local(phone, bank, favourite: true);
            phone.Tap("[button: صفحه اصلی]");
            phone.Tap("[image: transfer.png]");
            phone.Tap("[image: local.png]");
            phone.WaitUntil(s => s.Contains("100101") && !s.Contains("(disabled)"), "the source accounts");
            // skip: 1 picks the second carddd.png, the one beside the destination entry.
            phone.Tap("[image: carddd.png]", skip: 1);
            phone.Tap("[row 1] مریم احمدی - 100201");
            phone.WaitFor("[entry: شماره حساب مقصد] 100201");
            phone.Tap("[image: carddd.png]", skip: 1);
            phone.Tap("[button: ...]");
            // Item 0 of the type picker is chosen before delete, after which the page must report
            // that no favourites remain.
            phone.Do("pick " + phone.Number("[picker: نوع]") + " 0");
            phone.Tap("[button: حذف]");
            phone.WaitFor("هیچ حساب برگزیده ای یافت نشد");
        }

        [Fact]
        public void OnlyTheBanksSmsFillsTheSignCodeAndAWrongCodeOrNoReplyCanBeTriedAgain()
        {
            phone.LogIn();
            phone.Tap("[image: cart.png]");
            phone.Tap("[button: دریافت رمز یکبارمصرف]");
            phone.WaitFor("درخواست رمز");
            // The SMS from another sender must be ignored, so the entry ends up holding the bank
            // sender's code and never 55555.
            phone.Do("sms 09350000000 کد 55555");
            phone.Do("sms " + bank.SenderNumber + " کد 00000");
            Assert.DoesNotContain("55555", phone.WaitFor("[entry: کد امضا] 00000"));
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("کد امضا صحیح نیست");
            phone.Tap("[answer: OK]");
            // Offline points the app at a port with no listener, so confirming gives the general
            // error. Online restores the bank address before the real signing.
            TestBank.Offline();
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("بروز خطا در انجام عملیات");
            phone.Tap("[answer: OK]");
            TestBank.Online();
            phone.SignWithSms(bank);
            phone.WaitFor("== OTPView");
        }

        [Fact]
        public void ExitFromTheMenuEndsTheApp()
        {
            phone.LogIn();
            phone.Tap("[image: exit.png]");
            phone.Tap("[answer: بله]");
            phone.WaitUntil(s => phone.Handset.Closed, "the app closed");
        }

        [Fact]
        public void TransferMenuLeadsHome()
        {
            phone.LogIn();
            phone.Tap("[image: transfer.png]");
            phone.Tap("[image: mainPage.png]");
            phone.WaitFor("== MainMenu");
        }
    }
}
