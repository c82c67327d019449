using System.Linq;
using LormeTor.App_Code;
using LormeTor.Models;
using Xamarin.Forms;

namespace LormeTor.Droid
{
    /// <summary>
    /// An SMS from the bank's number carries the sign code; its digits go to the Sign page.
    /// </summary>
    public static class SmsReceiver
    {
        public static void OnReceive(string from, string text)
        {
            if (from != DependencyService.Get<IConstant>().SenderNumber)
                return;
            string code = new string(General.changeNumbersToEnglish(text).Where(c => c >= '0' && c <= '9').ToArray());
            if (code.Length > 0)
                MessagingCenter.Send(new RegisterSecondPageModel(), "OtpReceived", code);
        }
    }
}
