using System;
using System.Text;
using Phone;

namespace LormeTor.Droid
{
    public class MainActivity
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Console.InputEncoding = new UTF8Encoding(false);
            OnCreate().Run(Console.In);
        }

        /// <summary>Sets the phone up, registers the SMS receiver and loads the app.</summary>
        public static Handset OnCreate()
        {
            var phone = Handset.Start();
            phone.SmsReceiver = SmsReceiver.OnReceive;
            phone.Load(() => new App());
            return phone;
        }
    }
}
