using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BankServer;
using System.Threading;
using LormeTor.Droid;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LormeTor.Tests
{
    /// <summary>Drives the app on the stand-in phone with the commands a person types.</summary>
    public class PhoneDriver
    {
        public Handset Handset { get; }

        public PhoneDriver()
        {
            Handset = Handset.Start();
            Handset.Out = TextWriter.Null;
            MainActivity.OnCreate();
        }

        public string Screen => Handset.Screen;

        public string WaitFor(string text, int seconds = 20) => WaitUntil(s => s.Contains(text), text, seconds);

        public string WaitUntil(Func<string, bool> seen, string what, int seconds = 20)
        {
            string screen = "";
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
                if (seen(screen = Screen))
                    return screen;
            throw new Xunit.Sdk.XunitException("never saw " + what + " on the screen:\n" + screen + "\n" + Handset.LastCrash);
        }

        /// <summary>The number of the first item (after skip) whose line holds the text.</summary>
        public int Number(string text, int skip = 0)
        {
            var line = WaitFor(text).Split('\n').Where(l => l.Contains(text)).Skip(skip).First();
            return int.Parse(line.Substring(0, line.IndexOf('.')));
        }

        public void Do(string command) => Handset.Do(command);

        public void Tap(string text, int skip = 0) => Do("tap " + Number(text, skip));

        public void Type(string placeholder, string text) => Do("type " + Number("[entry: " + placeholder + "]") + " " + text);

        public void LogIn(string user = "1001", string password = "1234")
        {
            Type("نام کاربری", user);
            Type("کلمه عبور", password);
            Tap("[button: تایید و ورود]");
            WaitFor("== MainMenu");
        }

        /// <summary>Waits for the Sign page's details, lets the bank's SMS fill the code in, and confirms.</summary>
        public void SignWithSms(Bank bank)
        {
            WaitUntil(s => s.Contains("== Sign") && (s.Contains(" از حساب ") || s.Contains("درخواست رمز")), "the Sign page's details");
            var sms = bank.Outbox.Last().Text;
            Do("sms " + bank.SenderNumber + " " + sms);
            WaitFor("[entry: کد امضا] " + sms.Substring(sms.IndexOf(": ") + 2));
            Tap("[button: تایید اطلاعات]");
        }

        /// <summary>Accepts the confirm page, signs, and waits for the successful receipt.</summary>
        public void ConfirmAndSign(Bank bank)
        {
            Tap("[button: تایید اطلاعات ]");
            SignWithSms(bank);
            WaitFor("با موفقیت انجام شد");
        }
    }

    /// <summary>The stand-in bank on a free loopback port, with fresh seed data for each test.</summary>
    public static class TestBank
    {
        static Server server;
        static string address;

        static string FreeAddress()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string free = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            return free;
        }

        public static Bank Fresh()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            if (server == null)
            {
                address = FreeAddress();
                server = new Server(null, address, Path.Combine(here, "bank-key.xml"));
                server.Start();
            }
            Online();
            return server.Bank = new Bank(Path.Combine(here, "bank.json")) { Out = TextWriter.Null };
        }

        /// <summary>Points the app at a port where nothing listens, as a phone out of reach of the bank.</summary>
        public static void Offline() => Environment.SetEnvironmentVariable("LORMETOR_SERVER", FreeAddress());

        public static void Online() => Environment.SetEnvironmentVariable("LORMETOR_SERVER", address);
    }
}
