/*
 * Runs a page that pays a loan installment from one of the user's accounts. The account picker
 * fills in the background, and the first button validates the amount and the loan number. It then
 * asks the server for the loan holder's name and, at the same time, runs a transfer check, showing
 * either an error modal or a confirmation modal. The confirmation's accept button sends the
 * request using values stored during that check and opens the signing page with the returned
 * SignID, so it depends on btnOK_Clicked having run first.
 */
using LormeTor.App_Code;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferVam : ContentPage
    {
        public TransferVam()
        {
            InitializeComponent();
            // LoadHesab is not awaited, so the constructor returns while the list is still
            // loading; the confirm button stays disabled until loading finishes.
            LoadHesab();
        }
        /// <summary>
        /// Pre-fills the loan number and the amount, with the amount grouped by commas, for
        /// example 1500000 shown as "1,500,000".
        /// </summary>
        public TransferVam(long vamid, long price)
        {
            InitializeComponent();
            LoadHesab();
            // These fields are set while the account list may still be loading, since LoadHesab
            // runs unawaited above.
            hesabDest.Text = vamid.ToString();
            Price.Text = price.ToString("N0", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Set by btnOK_Clicked only after validation passes, and read later by BtnOK_Clicked, so
        /// the request sends the values that were checked rather than whatever the fields hold at
        /// that moment.
        /// </summary>
        public long GVamIDDest { get; private set; }
        public Models.Hesab GHesab { get; private set; }
        public long GPrice { get;private set; }
        public string GDescription { get; set; }
        public async Task LoadHesab()
        {
            // Blocks the confirm button and the picker and swaps FG for TT until the list arrives;
            // the last three lines below reverse each of these.
            this.btnOK.IsEnabled = false;
            this.FG.IsVisible = true;
            this.TT.IsVisible = false;
            this.HesabFrom.IsEnabled = false;
            var S = await App_Code.Functions.UpdateHesabListAsync();
            this.HesabFrom.ItemsSource = S;
            this.HesabFrom.IsEnabled = true;
            // If the list gives no item, SelectedItem stays null and btnOK_Clicked stops at its
            // source-account check.
            this.HesabFrom.SelectedIndex = 0;
            this.FG.IsVisible = false;
            this.TT.IsVisible = true;
            this.btnOK.IsEnabled = true;
        }
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
        async void btnOK_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            btn.IsEnabled = false; btn.Text = "..در حال پردازش..";
            // The amount must be non-empty, numeric with commas allowed, and fit in a long once
            // commas are removed; for example, "1,500,000" passes and parses to 1500000.
            if (Price.Text ==null || Price.Text.Length <1 || !App_Code.General.isNumeric(Price.Text, ',') || !long.TryParse(Price.Text.Replace(",", ""), out _))
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد کنید", "OK");
                btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
                return;
            }
            // The loan number must have at least two characters and be a number.
            if ((hesabDest.Text?.Length ?? 0) < 2 || !App_Code.General.isNumeric(hesabDest.Text) || !long.TryParse(hesabDest.Text, out _))
            {
                await DisplayAlert("خطا", "شما حساب مقصد صحیح نیست", "OK");
                btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
                return;
            }
            Button Cancel = new Button { BackgroundColor = Color.LightGoldenrodYellow, TextColor = Color.Red, Text = "بازگشت" };
            Button Yes = new Button { BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, Text = "تایید اطلاعات ", FontSize = 17, FontFamily = "BTitrBd.ttf#B Titr" };

            // Cancel closes the modal it is shown in, and Yes is wired to BtnOK_Clicked, the
            // submit handler, which is a different method from this one.
            Cancel.Clicked += Button_Clicked;
            Yes.Clicked += BtnOK_Clicked;




            var parameters = new Dictionary<string, string>();
            List<View> items = new List<View>();
            long VamIDDest = long.Parse(hesabDest.Text);
            long PriceValue = long.Parse(this.Price.Text.Replace(",", "")); 
            GVamIDDest = long.Parse(hesabDest.Text);
            GHesab = HesabFrom.SelectedItem as Models.Hesab;
            // Checked after the G values are partly assigned, so a rejected attempt leaves
            // GVamIDDest updated; the next successful pass overwrites it.
            if (GHesab == null)
            {
                await DisplayAlert("خطا", "حساب مبدا را انتخاب کنید", "OK");
                btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
                return;
            }
            GPrice = long.Parse(this.Price.Text.Replace(",", ""));
            GDescription = Description.Text;
            // Started without awaiting so that the transfer check runs alongside the name lookup
            // below.
            Task<Models.Response> Check = App_Code.Functions.VamHavalehCheck(GVamIDDest, GHesab.HesabID, GHesab.HesabType, GPrice);
            Models.Response Response = await App_Code.Functions.GetVamName(VamIDDest, PriceValue);
            // Reads "Name" as text; a missing response, or a missing, empty or single-character
            // name is treated like an error, so the check call still running is never awaited on
            // this path.
            if (Response?.Error != false || !Response.jsonObject.ContainsKey("Name") || ((((string)Response.jsonObject["Name"])?.Trim()?.Length ?? 0) <= 1))
            {
                items.Add(Cancel);
                parameters.Add("خطا ", Response?.UserError ?? "بروز خطا در انجام عملیات");
                await Navigation.PushModalAsync(new Content_Pages.ConfirmData(" تایید اطلاعات پرداخت قسط", parameters, Color.LightPink, Color.DarkRed, items, false));
                btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
                return;
            }
            else
            {
                // Awaited only once the name is valid, and a failed check shows its user error in
                // the same error modal.
                Models.Response Response2 =await Check;
                if (Response2?.Error != false)
                {
                    items.Add(Cancel);
                    parameters.Add("خطا ", Response2?.UserError ?? "بروز خطا در انجام عملیات");
                    await Navigation.PushModalAsync(new Content_Pages.ConfirmData(" تایید اطلاعات پرداخت قسط", parameters, Color.LightPink, Color.DarkRed, items, false));
                    btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
                    return;
                }
            }
            
            // Reads the name again from the same response that was validated above, so it is known
            // to have more than one character.
            var Name =(string) (Response.jsonObject as JsonValue)["Name"];
            parameters.Add("مبلغ", General.changeNumbersToPersian(this.Price.Text) + "  ريال");
            // Shows the HesabID of the account that was validated and stored in GHesab.
            parameters.Add(" حساب مبدا", (HesabFrom.SelectedItem as Models.Hesab).HesabID.ToString());
            parameters.Add(" وام مقصد", hesabDest.Text);
            parameters.Add(" به نام", Name);

            items.Add(Yes);
            items.Add(Cancel);
            // Yes comes before Cancel, so the accept button is listed first in the modal.
            await Navigation.PushModalAsync(new Content_Pages.ConfirmData("تایید اطلاعات پرداخت قسط", parameters, Color.AliceBlue, Color.DarkBlue, items, false, true));


            // Re-enables the original button, so the whole check can be run again after returning
            // from the confirmation.
            btn.IsEnabled = true; btn.Text = "تایید اطلاعات";
        }

        void TyRpe_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Grouping starts at four characters, for example "12345" becomes "12,345", whatever
            // the device's culture. Setting Text fires this handler again with the formatted
            // value, so commas are stripped before converting; text that is no whole number
            // stays as typed.
            if (e.NewTextValue.Length > 3 && long.TryParse(e.NewTextValue.Replace(",", ""), out long price))
            {
                (sender as Entry).Text = price.ToString("N0", CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Submits the transfer with the values stored by btnOK_Clicked; GHesab must already be
        /// set, which only happens after a successful check.
        /// </summary>
        async void BtnOK_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";

            // Edits made to the fields after the check are not sent, because only the G properties
            // are used here.
            var Response = await
            App_Code.Functions.SetVamHavalehRequest((GVamIDDest), GHesab.HesabID, GHesab.HesabType, GPrice, GDescription);

            // Reads "SignID" from the response and opens the signing step with it; a failed request
            // shows its error and the confirmation can be tried again.
            if (Response?.Error != false)
            {
                await DisplayAlert("خطا", Response?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات ";
                return;
            }
            // SignID is cast to long and passed on with a false flag to the signing page.
            await Navigation.PushModalAsync(new Sign("پرداخت قسط",(long) (Response.jsonObject as JsonValue)["SignID"], false));
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost modal, which is the confirmation or error page that showed this
            // Cancel button.
            await Navigation.PopModalAsync();
        }
    }
}
