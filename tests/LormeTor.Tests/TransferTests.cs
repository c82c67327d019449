/*
 * Sends money through each transfer form and checks the balance the accounts list shows
 * afterwards, starting from the seeded 85,000,000. Transfers.Local is shared with JobTests.
 * OpenForm logs in and waits for enabled source accounts before any typing. Each form ends with
 * ConfirmAndSign, which confirms, signs with the bank's latest SMS and waits for the success text,
 * and BalanceIs then goes home to read the new balance.
 */
using BankServer;
using Xunit;

namespace LormeTor.Tests
{
    /// <summary>A local transfer of 1,000,000 from 100101 to 100201, ending on its receipt.</summary>
    public static class Transfers
    {
        public static void Local(PhoneDriver phone, Bank bank, bool favourite = false)
        {
            phone.LogIn();
            phone.Tap("[image: transfer.png]");
            phone.Tap("[image: local.png]");
            phone.WaitUntil(s => s.Contains("100101") && !s.Contains("(disabled)"), "the source accounts");
            phone.Type("شماره حساب مقصد", "100201");
            phone.Type("مبلغ", "1000000");
            // The typed amount must already show with grouping commas.
            Assert.Contains("1,000,000", phone.Screen);
            phone.Type("شرح", "اجاره");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("مریم احمدی");
            if (favourite)
                phone.Do("toggle " + phone.Number("[switch: off]"));
            phone.ConfirmAndSign(bank);
        }
    }

    public class TransferTests
    {
        readonly Bank bank = TestBank.Fresh();
        readonly PhoneDriver phone = new PhoneDriver();

        void OpenForm(string menuImage, string formImage = null)
        {
            phone.LogIn();
            phone.Tap("[image: " + menuImage + "]");
            if (formImage != null)
                phone.Tap("[image: " + formImage + "]");
            // Waits for account 100101 with nothing disabled, so later taps and typing act on a
            // loaded form.
            phone.WaitUntil(s => s.Contains("100101") && !s.Contains("(disabled)"), "the source accounts");
        }

        void BalanceIs(string balance)
        {
            phone.Tap("[button: صفحه اصلی]");
            phone.Tap("[image: hesab.png]");
            phone.WaitFor(balance + " ریال");
        }

        [Fact]
        public void LocalTransferSignsWithTheSmsAndMovesTheMoney()
        {
            Transfers.Local(phone, bank);
            // 85,000,000 less the 1,000,000 sent gives 84,000,000.
            BalanceIs("84,000,000");
            phone.Tap("[button: گردش حساب]");
            phone.WaitFor("حواله داخلی به 100201");
        }

        [Fact]
        public void CardToCardGroupsTheNumberShowsTheFeeAndTakesIt()
        {
            OpenForm("cartToCart.png");
            phone.Type("شماره کارت", "6219861012345678");
            phone.WaitFor("[entry: شماره کارت] 6219-8610-1234-5678");
            phone.Type("مبلغ", "2000000");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("رضا محمدی");
            // The fee must show in Persian digits with two spaces before the currency word: 5,000
            // for a 2,000,000 transfer.
            Assert.Contains("۵,۰۰۰  ريال", phone.Screen);
            phone.ConfirmAndSign(bank);
            Assert.Contains("کارمزد", phone.Screen);
            // 85,000,000 − 2,000,000 − 5,000 = 82,995,000.
            BalanceIs("82,995,000");
        }

        [Fact]
        public void ShabaTransferNamesTheOwnerAndTakesPriceAndFee()
        {
            OpenForm("transfer.png", "shaba.png");
            // The entry takes the 24 digits without the IR letters.
            phone.Type("شماره شبا", "550170000000101234567001");
            phone.Type("مبلغ", "3000000");
            phone.Type("شرح", "شهریه");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("حسین");
            phone.ConfirmAndSign(bank);
            // 85,000,000 − 3,000,000 − 5,000 = 81,995,000.
            BalanceIs("81,995,000");
        }

        [Fact]
        public void LoanInstallmentOpensPrefilledAndLowersTheLoan()
        {
            phone.LogIn();
            phone.Tap("[image: vam.png]");
            phone.Tap("[tap]");
            phone.WaitFor("قرض الحسنه ازدواج");
            phone.Tap("[button: پرداخت قسط]");
            // The installment form must open filled with loan 7001 and 2,500,000, and the wait
            // also requires that nothing is disabled.
            phone.WaitUntil(s => s.Contains("[entry: شماره وام مقصد] 7001") && s.Contains("[entry: مبلغ] 2,500,000") && !s.Contains("(disabled)"), "the prefilled installment");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("تایید اطلاعات پرداخت قسط");
            phone.ConfirmAndSign(bank);
            BalanceIs("82,500,000");
            phone.Do("back");
            phone.Tap("[image: vam.png]");
            // The loan's remaining amount must drop by the 2,500,000 paid to 69,500,000.
            phone.WaitFor("69,500,000 ریال");
        }

        [Fact]
        public void BillByTypedIdsIsPaid()
        {
            OpenForm("ghabz.png");
            phone.Type("شناسه قبض", "1234567890125");
            // The nine-digit payment id is padded to 13 digits, as GhabzTests checks.
            phone.Type("شناسه پرداخت", "125001229");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("برق");
            phone.ConfirmAndSign(bank);
            // 85,000,000 less the 1,250,000 bill gives 83,750,000.
            BalanceIs("83,750,000");
        }

        [Fact]
        public void BillBarcodeFillsBothIds()
        {
            OpenForm("ghabz.png");
            phone.Tap("[button: بارکد خوان]");
            phone.WaitFor("== camera");
            phone.Do("scan 12345678901330000125001221");
            // The scanned barcode fills both ids; only the padded payment id is checked here.
            phone.WaitFor("[entry: شناسه پرداخت] 0000125001221");
            phone.Tap("[button: تایید اطلاعات]");
            phone.WaitFor("گاز");
        }
    }
}
