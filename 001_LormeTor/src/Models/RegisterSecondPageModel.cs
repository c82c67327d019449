/*
 * Keeps the latest string sent under the message name "OtpReceived" by a RegisterSecondPageModel
 * sender; each instance subscribes in its constructor.
 */
using LormeTor.App_Code;
using LormeTor.Popup_Pages;
using Xamarin.Forms;

namespace LormeTor.Models
{
    public class RegisterSecondPageModel
    {
        public RegisterSecondPageModel()
        {
            SubscribeToOtpReceiving();
        }

        public string ActivationCode { get; private set; }
        void SubscribeToOtpReceiving()
        {
            MessagingCenter.Subscribe<RegisterSecondPageModel, string>(this, "OtpReceived", (sender, code) =>
            {
                ActivationCode = code;
            });
        }
    }
}
