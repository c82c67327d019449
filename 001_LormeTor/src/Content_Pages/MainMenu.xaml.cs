/*
 * Main menu page whose tap handlers each dim the tapped image, open a modal page and restore the
 * image's opacity once the push completes. Each handler casts sender to Image, so it must be
 * attached to a gesture recognizer on an Image. Two handlers first read flags from
 * App_Code.Session.Storage and show an alert instead of navigating when the flag is "TRUE". The
 * exit handler asks for confirmation and then closes the app through a platform service obtained
 * from DependencyService.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentPage
    {
        public MainMenu()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            // Opacity 0.40 serves as pressed feedback and is set back to 1 after the await, so the
            // image stays dim only while the push is running.
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new HesabList());
            s.Opacity = 1;
        }
        private async void Tap_CartsList(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new CardList());
            s.Opacity = 1;
        }

        private async void Tap_TransferMoney(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new TransferMenu());
            s.Opacity = 1;
        }
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new History());
            s.Opacity = 1;
        }

        private async void Tap_Exit(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            if (await DisplayAlert("خروج", "برای خروج از همراه صندوق مطمئن هستید?", "بله", "خیر"))
            {
                // Reached only when the user picks the first button of the alert, and runs the
                // platform implementation of IAppControl to close the app.
                DependencyService.Get<LormeTor.Models.IAppControl>().CloseApplication();
            }
            s.Opacity = 1;

        }

        private async void Tap_Ghabz(object sender, EventArgs e)
        {
            // The flag is checked before the image is dimmed, so a disabled option leaves the
            // image unchanged. A missing key or a null value counts as enabled.
            if (App_Code.Session.Storage.ContainsKey("NO_GHABZ"))
                if (App_Code.Session.Storage["NO_GHABZ"]?.ToString() == "TRUE")
                {
                    await DisplayAlert("غیرفعال", "این امکان در دسترس نمی باشد", "OK");
                    return;
                }


            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new GhabzPayment());
            s.Opacity = 1;
        }



        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new VamList());
            s.Opacity = 1;
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            // Reads NO_CARD without ContainsKey, so the key must already be in the session
            // storage. Any value other than "TRUE" opens the transfer page.
            if (App_Code.Session.Storage["NO_CARD"].ToString() == "TRUE")
            {
                await DisplayAlert("غیرفعال", "این امکان در دسترس نمی باشد", "OK");
            }
            else
            {
                Image s = (Image)sender;
                s.Opacity = 0.40;
                await this.Navigation.PushModalAsync(new TransferMoney());
                s.Opacity = 1;
            }
        }


        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            Image s = (Image)sender;
            s.Opacity = 0.40;
            await this.Navigation.PushModalAsync(new TransferVam());
            s.Opacity = 1;
        }
    }
}
