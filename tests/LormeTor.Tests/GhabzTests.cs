/*
 * Checks that Ghabz builds a bill from its two ids or from one barcode. When a bill is rejected,
 * its error message must name the first broken rule.
 */
using LormeTor.Models;
using Xunit;

namespace LormeTor.Tests
{
    public class GhabzTests
    {
        [Fact]
        public void ValidBillGivesKindAndPrice()
        {
            var bill = new Ghabz("1234567890125", "125001229");
            Assert.True(bill.IsOK);
            Assert.Equal("برق", bill.KindName);
            Assert.Equal(1_250_000, bill.Price);
            // A nine-digit payment id is zero-padded on the left to 13 digits.
            Assert.Equal("0000125001229", bill.PayShenase);
        }

        [Fact]
        public void BarcodeHoldsBothIds()
        {
            // The 26-digit barcode is the 13-digit bill id followed by the 13-digit payment id.
            var bill = new Ghabz("12345678901330000125001221");
            Assert.True(bill.IsOK);
            Assert.Equal("گاز", bill.KindName);
        }

        [Theory]
        [InlineData("12345678901a5", "0000125001229", "شناسه دارای کاراکتر نامعتبر است")]
        [InlineData("1234567890125", "00001250012a9", "شناسه پرداخت دارای کاراکتر نامعتبر است")]
        [InlineData("1234567890126", "0000125001229", "شناسه قبض صحیح نیست")]
        [InlineData("1234567890125", "0000125001239", "شناسه پرداخت صحیح نیست")]
        [InlineData("1234567890125", "0000125001228", "اطلاعات قبض صحیح نیست")]
        [InlineData("1234567890192", "0000125001228", "قبض نا شناخته")]
        public void BrokenBillSaysWhy(string shenase, string payShenase, string message)
        {
            var bill = new Ghabz(shenase, payShenase);
            Assert.False(bill.IsOK);
            Assert.Equal(message, bill.ErrorMesssage);
        }
    }
}
