/*
 * Shows a decrypted one-time password with its characters spaced apart, counts a timer label down
 * once per second, lets the user copy the password without the spaces, and sends the back button
 * to the main menu.
 */
using LormeTor.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Clipboard;
using System.Linq;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPView : ContentPage
    {
        int timeout;
        public OTPView(string pass, int tout)
        {
            timeout = 60;
            InitializeComponent();
            try
            {
                timeout = tout;
                lblPass.Text = DependencyService.Get<ICryptography>().Decrypt(pass, "OTP_PIN_KEY_PLACEHOLDER");
                // Puts a space between every character, so "1234" shows as "1 2 3 4"; the copy
                // handler strips these spaces again.
                lblPass.Text = string.Join(" ", lblPass.Text.ToArray());

                // The label changes only after the first tick: with tout 3 it shows 2, 1, 0, then
                // stops.
                Device.StartTimer(new System.TimeSpan(0, 0, 1), () =>
                {
                    if (timeout > 0)
                    {
                        timeout--;
                        lblTimer.Text = timeout.ToString();
                    }
                    // The timer fires each second until the count reaches zero.
                    return timeout > 0;
                });
            }
            catch
            {
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("خطا", "بروز خطا در انجام عملیات", "OK"));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Replaces the root page instead of popping, and returning true blocks the default
            // back handling.
            App.Current.MainPage = new MainMenu();
            return true;

        }

        private void BtnCopy_Clicked(object sender, System.EventArgs e)
        {
            CrossClipboard.Current.SetText(lblPass.Text.Replace(" ", ""));
            DependencyService.Get<IMessage>().ShortAlert("با موفقیت کپی شد");
        }
    }
}
