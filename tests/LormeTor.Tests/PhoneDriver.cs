using System;
using System.IO;
using System.Linq;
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
    }
}
