/*
 * Logs in through PhoneDriver against a bank from TestBank: a good login reaches the menu, a wrong
 * password brings the bank's alert and then the login page, and a session ended on the bank leads
 * back to login.
 */
using BankServer;
using Xunit;

namespace LormeTor.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own bank and
        /// PhoneDriver.
        /// </summary>
        readonly Bank bank = TestBank.Fresh();
        readonly PhoneDriver phone = new PhoneDriver();

        [Fact]
        public void LogInShowsTheMenu()
        {
            phone.LogIn();
            Assert.Contains("[image: hesab.png]", phone.Screen);
        }

        [Fact]
        public void WrongPasswordShowsTheBanksMessageAndLoginStays()
        {
            phone.Type("نام کاربری", "1001");
            phone.Type("کلمه عبور", "9999");
            phone.Tap("[button: تایید و ورود]");
            phone.WaitFor("نام کاربری یا کلمه عبور اشتباه است");
            phone.Tap("[answer: OK]");
            phone.WaitFor("== Login");
        }

        [Fact]
        public void ExpiredSessionGoesBackToLoginWithTheMessage()
        {
            phone.LogIn();
            bank.ExpireSessions();
            phone.Tap("[image: hesab.png]");
            phone.WaitFor("زمان نشست شما به پایان رسیده است");
            phone.Tap("[answer: OK]");
            phone.WaitFor("== Login");
        }
    }
}
