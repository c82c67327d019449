/*
 * Checks the static General helpers against fixed inputs and expected outputs. The helpers cover
 * digit grouping, Persian/Latin digit swaps, numeric and shaba checks, padding, the local transfer
 * rule check and the fee lookup.
 */
using LormeTor.App_Code;
using LormeTor.Models;
using Xunit;

namespace LormeTor.Tests
{
    public class GeneralTests
    {
        [Theory]
        [InlineData("1234567", "1,234,567")]
        [InlineData("123456", "123,456")]
        [InlineData("1,2345", "12,345")]
        [InlineData("12", "12")]
        public void SpliterGroupsFromTheRight(string input, string grouped)
        {
            Assert.Equal(grouped, General.spliter(input));
        }

        [Fact]
        public void DigitsConvertBothWays()
        {
            Assert.Equal("مبلغ ۱۲۰۰", General.changeNumbersToPersian("مبلغ 1200"));
            Assert.Equal("1200 ريال", General.changeNumbersToEnglish("۱۲۰۰ ريال"));
        }

        [Fact]
        public void NumericCheckAllowsOnlyTheNamedSeparator()
        {
            Assert.True(General.isNumeric("6037-9912"  , '-'));
            Assert.False(General.isNumeric("6037-9912"));
            // The second argument is the only separator accepted. With no argument none is
            // allowed, and a comma fails even when '-' is allowed.
            Assert.False(General.isNumeric("12,5", '-'));
        }

        [Theory]
        [InlineData("IR550170000000101234567001", true)]
        [InlineData("IR560170000000101234567001", false)]
        [InlineData("IR55017000000010123456700", false)]
        [InlineData("DE550170000000101234567001", false)]
        [InlineData("IR55017000000010123456700A", false)]
        public void ShabaNeedsLengthPrefixDigitsAndChecksum(string shaba, bool valid)
        {
            Assert.Equal(valid, General.checkShaba(shaba));
        }

        [Fact]
        public void FullWithCharPadsOrCuts()
        {
            Assert.Equal("00042", General.fullWithChar("42", 5, true, '0'));
            Assert.Equal("42---", General.fullWithChar("42", 5, false, '-'));
            // Input longer than the width is cut to its leftmost characters, keeping "123" of
            // "12345".
            Assert.Equal("123", General.fullWithChar("12345", 3, true, '0'));
        }

        [Theory]
        [InlineData("HAVALEH_LOCAL", 6_000_000, "موجودی جهت انجام حواله کافی نیست")]
        [InlineData("HAVALEH_LOCAL", 3_000_000, "مبلغ حواله بیشتر از سقف مجاز است")]
        [InlineData("HAVALEH_CARD", 50_000, "حداقل مبلغ حواله به کارت شتاب 100,000 ريال میباشد")]
        [InlineData("HAVALEH_LOCAL", 5_000, "حداقل مبلغ حواله 10,000 ريال می باشد")]
        [InlineData("HAVALEH_LOCAL", 50_000, "OK")]
        public void HavalehLocalCheckGivesTheFirstBrokenRule(string type, long price, string answer)
        {
            var from = new Hesab { Mojoodi = 5_000_000, MaxHavaleh = 2_000_000 };
            Assert.Equal(answer, General.HavalehLocalCheck(type, price, from));
        }

        [Theory]
        [InlineData(1_000_000, 5000)]
        [InlineData(10_000_000, 5000)]
        [InlineData(20_000_000, 7000)]
        [InlineData(25_000_000, 9000)]
        public void KarmozdGrowsByStartedBlocks(long price, long karmozd)
        {
            Assert.Equal(karmozd, General.getKarmozd(price));
        }
    }
}
