/*
 * Lets the user pay a bill. It loads the source accounts into a picker and takes the bill and
 * payment identifiers, typed in or read from a scanned barcode, then checks them. A valid entry is
 * stored in GHesab, GGhabz and GDescription and shown on a ConfirmData modal with two buttons
 * built here. That modal's confirm button sends the payment request from the stored values and, on
 * success, opens a Sign page with the returned SignID; its back button closes the modal.
 */
using LormeTor.Content_Pages;
using LormeTor.Controls;
using LormeTor.Models;
using System;
using System.Collections.Generic;
using System.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GhabzPayment : ContentPage
    {
        public Hesab GHesab { get; private set; }
        public Ghabz GGhabz { get; private set; }
        public string GDescription { get; set; }
        public GhabzPayment()
        {
            InitializeComponent();
            // LoadHesab is not awaited, so the page appears while the accounts load; btnOK stays
            // disabled until loading ends.
            LoadHesab();
        }
        public async Task LoadHesab()
        {
            btnOK.IsEnabled = false;
            FG.IsVisible = true;
            TT.IsVisible = false;
            HesabFrom.IsEnabled = false;
            List<Hesab> resultdata = await App_Code.Functions.UpdateHesabListAsync();
            HesabFrom.ItemsSource = (System.Collections.IList)resultdata;
            HesabFrom.IsEnabled = true;
            // Preselects the first account so a source account is chosen unless the user picks
            // another.
            HesabFrom.SelectedIndex = 0;

            FG.IsVisible = false;
            TT.IsVisible = true;
            btnOK.IsEnabled = true;
        }
        private async void btnScanner_Clicked(object sender, EventArgs e)
        {
            try
            {

                try
                {
                    // A failed permission request is swallowed so the scan is still attempted.
                    DependencyService.Get<IAppControl>().RequestCameraPermission();
                }
                catch { }
                var scanner = new MobileBarcodeScanner();
                scanner.AutoFocus();

                var result = await scanner.Scan(new MobileBarcodeScanningOptions());

                if (result != null)
                {
                    // The single-argument Ghabz constructor parses the scanned text; when IsOK is
                    // false its ErrorMesssage is shown and both fields keep their old values.
                    var g = new Ghabz(result.Text);
                    if (!g.IsOK)
                    {
                        await this.DisplayAlert("خطا", g.ErrorMesssage, "OK");
                        return;
                    }
                    shenase.Text = g.Shenase;
                    PayShenase.Text = g.PayShenase;
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("خطا", ex.Message, "OK");
            }
        }

        private void TyRpe_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";
            // Each identifier needs at least two characters, must pass isNumeric and must fit in a
            // long. For example, "7" fails the length check and a twenty-digit value fails
            // long.TryParse. Every early return restores the button's state and text.
            if ((shenase?.Text?.Length ?? 0) < 2 || !App_Code.General.isNumeric(shenase.Text) || !long.TryParse(shenase.Text, out _))
            {
                await this.DisplayAlert("خطا", "شناسه قبض وارد کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            if ((PayShenase?.Text?.Length ?? 0) < 2 || !App_Code.General.isNumeric(PayShenase.Text) || !long.TryParse(PayShenase.Text, out _))
            {
                await this.DisplayAlert("خطا", "شناسه پرداخت صحیح نیست", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            // These buttons belong to the confirm modal: back runs Button_Clicked to pop it, and
            // ok runs BtnOK_Clicked, not this handler.
            Button back = new Button() { BackgroundColor = Color.LightGoldenrodYellow, TextColor = Color.Red, Text = "بازگشت" };
            Button ok = new Button() { BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, Text = "تایید اطلاعات ", FontSize = 17, FontFamily = "BTitrBd.ttf#B Titr" };
            back.Clicked += Button_Clicked;
            ok.Clicked += BtnOK_Clicked;

            var dict = new Dictionary<string, string>();
            List<View> tuls = new List<View>();
            // Built from both fields; the kind name and price shown on the confirm page come from
            // this parse.
            var G = new Ghabz(shenase.Text, PayShenase.Text);
            if (!G.IsOK)
            {
                await this.DisplayAlert("خطا", G.ErrorMesssage, "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            GHesab = HesabFrom.SelectedItem as Hesab;
            if (GHesab == null)
            {
                await this.DisplayAlert("خطا", "حساب مبدا را انتخاب کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            // Kept in properties because BtnOK_Clicked runs later, from the modal, and reads them
            // there.
            GGhabz = G;
            GDescription = Description.Text;
            dict.Add("حساب مبدا", GHesab.HesabID.ToString());
            dict.Add("شناسه قبض", G.Shenase);
            dict.Add("شناسه پرداخت", G.PayShenase);
            dict.Add("نوع", G.KindName);
            // N0 gives group separators and no decimals, so 1250000 shows as 1,250,000 under a
            // culture that uses commas.
            dict.Add("مبلغ", G.Price.ToString("N0") + " ريال ");

            tuls.Add(ok);
            tuls.Add(back);

            ConfirmData cf = new ConfirmData("تایید اطلاعات پرداخت قبض", dict, Color.AliceBlue, Color.DarkBlue, tuls);

            // Once the modal is shown, this button is restored, so the form works again after the
            // user taps back.
            await this.Navigation.PushModalAsync(cf);

            (sender as Button).IsEnabled = true;
            (sender as Button).Text = "تایید اطلاعات";
        }
        private async void BtnOK_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";
            // A second tap on the modal button returns here, so only one payment request is sent
            // at a time; a failed one gives both buttons back for another try.
            if (!btnOK.IsEnabled) return;
            btnOK.IsEnabled = false;

            // Uses the values saved at confirm time, including the account's HesabType and the
            // parsed price.
            Response result = await App_Code.Functions.GhabzRequest(GGhabz.Shenase, GGhabz.PayShenase, GHesab.HesabID, GHesab.HesabType, GGhabz.Price, GDescription);
            // A null result and an error result both show an alert, but only a non-null result
            // supplies UserError.
            if (result == null || result.Error)
            {
                if (result != null)
                    await DisplayAlert("خطا", result.UserError, "OK");
                else
                    await DisplayAlert("خطا", "بروز خطا در انجام عملیات", "OK");
                btnOK.IsEnabled = true;
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات ";
            }
            else
            {
                // SignID is read from the response JSON and cast to long; the Sign page opens on
                // top of the confirm modal.
                await this.Navigation.PushModalAsync(new Sign("پرداخت قبض", (long)result.jsonObject["SignID"]));
            }

        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost modal, which is the confirm page pushed by btnOK_Clicked.
            await this.Navigation.PopModalAsync();
        }
    }
}
