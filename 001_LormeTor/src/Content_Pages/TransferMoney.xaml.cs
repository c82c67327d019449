/*
 * Runs a two-step card-to-card transfer page. On load it fills the source-account picker from
 * Functions.UpdateHesabListAsync, and the amount and destination-card entries reformat themselves
 * as the user types. btnOK_Clicked validates the input, then runs the transfer check and the
 * card-holder name lookup together. It stores the results in the G-prefixed properties and opens a
 * ConfirmData modal. That modal's accept button runs BtnOK_Clicked, which reads those properties,
 * sends the transfer request, optionally saves the card as a favourite and opens the Sign page.
 */
using LormeTor.App_Code;
using LormeTor.Controls;
using LormeTor.Models;
using LormeTor.Popup_Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferMoney : ContentPage
    {
        /// <summary>
        /// Set to the same card-holder name as GName.
        /// </summary>
        public string Test { get; set; }
        /// <summary>
        /// The G properties carry the validated inputs from btnOK_Clicked to BtnOK_Clicked, so they
        /// must be filled before the confirmation modal's accept button is pressed.
        /// </summary>
        public Hesab GHesab { get; set; }
        public long GPrice { get; set; }
        public long GKarmozd { get; set; }
        /// <summary>
        /// Net amount; here it always equals GPrice and is the figure shown as the amount in the
        /// confirmation.
        /// </summary>
        public long GKhales { get; set; }
        public string GCardNumber { get; set; }
        public string GDescription { get; set; }
        /// <summary>
        /// Created fresh for each confirmation and handed to ConfirmData; BtnOK_Clicked reads its
        /// IsToggled to decide whether to save the card as a favourite.
        /// </summary>
        public Switch GADFav { get; set; }

        public string GName { get; set; }

        public TransferMoney()
        {
            InitializeComponent();
            // Called without await, so the constructor returns while the account list is still
            // loading; the steps in LoadHesab keep the OK button disabled until then.
            LoadHesab();
        }

      

        /// <summary>
        /// Shows the FG indicator in place of TT, loads the accounts, then selects the first one so
        /// GHesab has a value by default. The button and picker are re-enabled only after the list
        /// arrives.
        /// </summary>
        public async Task LoadHesab()
        {
            btnOK.IsEnabled = false;
            FG.IsVisible = true;
            TT.IsVisible = false;
            HesabFrom.IsEnabled = false;
            var l2 = await Functions.UpdateHesabListAsync();
            HesabFrom.ItemsSource = l2;
            HesabFrom.IsEnabled = true;
            HesabFrom.SelectedIndex = 0;
            FG.IsVisible = false;
            TT.IsVisible = true;
            btnOK.IsEnabled = true;
        }

        

        /// <summary>
        /// Bound to the amount entry; btnOK_Clicked later strips the commas this adds before
        /// parsing.
        /// </summary>
        private void TyRpe_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only values longer than three characters are regrouped. Setting Text raises this
            // handler again with the formatted value, for example "12345" becoming "12,345".
            // Commas are stripped before parsing so the new text stays numeric; any other
            // non-digit leaves the text as typed, for the amount check to refuse.
            if (e.NewTextValue.Length > 3 && long.TryParse(e.NewTextValue.Replace(",", ""), out long price))
            {
                (sender as Entry).Text = price.ToString("N0", CultureInfo.InvariantCulture);
            }

        }


        /// <summary>
        /// Keeps the destination card as four-digit groups split by hyphens, at most 19 characters
        /// (16 digits plus 3 hyphens).
        /// </summary>
        private void hesabDest_TextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                // Skips edits that are a hyphen just typed (including the one this handler
                // inserts, which raises the event again) and pastes that add more than one
                // character at once. When the field is emptied, indexing the last character
                // throws, and the empty catch absorbs it.
                if ((e?.NewTextValue[e.NewTextValue.Length - 1] == 45 && e.NewTextValue.Length > e?.OldTextValue?.Length) ||
                    (e.NewTextValue.Length - e?.OldTextValue?.Length) > 1)
                {
                    return;
                }

                // Past 19 characters the edit is undone and the surrounding AdvancedFrame is
                // tinted.
                if (e.NewTextValue.Length > 19)
                {
                    (sender as Entry).Text = e.OldTextValue;
                    ((sender as Entry).Parent.Parent as AdvancedFrame).InnerBackground = Color.LightGreen;
                }
                else if (
                    e.NewTextValue.Length > e.OldTextValue?.Length
                    && e.NewTextValue.Length != 19
                    && e.NewTextValue.Replace("-", "").Length % 4 == 0
                    && e.NewTextValue[e.NewTextValue.Length - 1] != '-'
                    )
                {
                    (sender as Entry).Text = e.NewTextValue + "-";
                }
                else if (
                    e.NewTextValue.Length > e.OldTextValue?.Length
                    && e.NewTextValue.Length != 19
                    && e.OldTextValue.Replace("-", "").Length % 4 == 0
                    && e.OldTextValue[e.OldTextValue.Length - 1] != '-'
                    )
                {
                    (sender as Entry).Text = e.OldTextValue + "-" + e.NewTextValue[e.NewTextValue.Length - 1].ToString();
                }
                else if (
                     e.NewTextValue.Length < e.OldTextValue?.Length
                     && e.NewTextValue.Length > 0
                     && e.NewTextValue[e.NewTextValue.Length - 1] == '-'
                    )
                {
                    (sender as Entry).Text = e.NewTextValue.Substring(0, e.NewTextValue.Length - 1);
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Disables itself while working and restores its label on every early return and at the
        /// end, so it can be pressed again after an error.
        /// </summary>
        async private void btnOK_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";



            // Accepts only digits and commas that also parse as a long once commas are removed, so
            // an overflowing amount is refused here.
            if ((Price?.Text?.Length ?? 0) < 1 || !General.isNumeric(Price.Text, ',') || !long.TryParse(Price.Text.Replace(",", ""), out _))
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }

            // The check asks for at least 16 digits, hyphens aside. This matches a 16-digit card
            // typed with or without separators.
            if ((hesabDest?.Text?.Replace("-", "").Length ?? 0) < 16 || !General.isNumeric(hesabDest.Text, '-'))
            {
                await DisplayAlert("خطا", "شماره حساب مقصد صحیح نیست", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }

            // btnBack only closes the modal; btnAccept submits the transfer through BtnOK_Clicked.
            Button btnBack = new Button() { BackgroundColor = Color.LightGoldenrodYellow, TextColor = Color.Red, Text = "بازگشت" };
            Button btnAccept = new Button() { BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, Text = "تایید اطلاعات ", FontSize = 17, FontFamily = "BTitrBd.ttf#B Titr" };

            btnBack.Clicked += Button_Clicked;
            btnAccept.Clicked += BtnOK_Clicked;

            Dictionary<string, string> DicContent = new Dictionary<string, string>();
            List<View> Btns = new List<View>();

            GCardNumber = hesabDest.Text.Replace("-", "");
            GHesab = HesabFrom.SelectedItem as Hesab;
            if (GHesab == null)
            {
                await DisplayAlert("خطا", "حساب مبدا را انتخاب کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            // Safe to parse here because the same text passed TryParse above.
            GPrice = long.Parse(Price.Text.Replace(",", ""));
            GKhales = GPrice;
            // A card starting with this stored prefix gets a zero fee, but on the success path
            // below the fee is replaced by the Karmozd value from the check response.
            string PinKM = Session.Storage["PIN_NO_KARMOZD"]?.ToString() ?? "";
            GDescription = Description.Text;
            if (!string.IsNullOrWhiteSpace(PinKM))
            {
                if (GCardNumber.StartsWith(PinKM))
                    GKarmozd = 0;
            }

            // Started without await so the check runs while GetCardName is awaited; its result is
            // awaited only when the card name is valid.
            var AddHavelehR = Functions.CardHavalehCheck(GCardNumber,GHesab.HesabID,GHesab.HesabType, GPrice);
            var res = await Functions.GetCardName(hesabDest.Text.Replace("-", ""), long.Parse(Price.Text.Replace(",", "")), GHesab.HesabID, GHesab.HesabType);

            // A card name of one character or less, a missing name or a missing response counts
            // as an invalid card.
            if (res?.jsonObject.ContainsKey("CardName") == true && ((string)res.jsonObject["CardName"])?.Length > 1)
            {

                var AddHavelehRes = await AddHavelehR;
                // A missing response or an Error that is true or missing is treated as failure and
                // shown in a red ConfirmData with only the back button.
                if(AddHavelehRes?.Error != false)
                {
                    Btns.Add(btnBack);
                    DicContent.Add("خطا ", AddHavelehRes?.UserError ?? "بروز خطا در انجام عملیات");
                    await Navigation.PushModalAsync(new ConfirmData("تایید اطلاعات کارت به کارت", DicContent, Color.LightPink, Color.DarkRed, Btns));
                    (sender as Button).IsEnabled = true;
                    (sender as Button).Text = "تایید اطلاعات";
                    return;
                }

                GKarmozd = (long)AddHavelehRes.jsonObject["Karmozd"];

                var Cardname = (string)res.jsonObject["CardName"];
                Test = Cardname;
                GName = Cardname;
                // For example, an amount of 1500000 is shown as 1,500,000 rial in Persian digits.
                DicContent.Add("مبلغ ", General.changeNumbersToPersian(GKhales.ToString("N0")) + "  ريال");
                DicContent.Add("کارمزد ", General.changeNumbersToPersian(GKarmozd.ToString("N0")) + "  ريال");
                DicContent.Add("حساب مبدا", (HesabFrom.SelectedItem as Hesab).HesabID.ToString());
                DicContent.Add("کارت مقصد", hesabDest.Text);
                DicContent.Add("به نام", Cardname);


                Btns.Add(btnAccept);
                Btns.Add(btnBack);

                GADFav = new Switch();

                // Only this blue confirmation receives GADFav and the accept button.
                await Navigation.PushModalAsync(
                  new ConfirmData("تایید اطلاعات کارت به کارت", DicContent, Color.AliceBlue, Color.DarkBlue, Btns, true, true, GADFav, false));

               
                
            }
            else
            {
                Btns.Add(btnBack);
                DicContent.Add("خطا ", "شماره کارت معتبر نیست");
                await Navigation.PushModalAsync(new ConfirmData("تایید اطلاعات کارت به کارت", DicContent, Color.LightPink, Color.DarkRed, Btns));

            }
           
            (sender as Button).IsEnabled = true;
            (sender as Button).Text = "تایید اطلاعات";

        }

        private async void Button_Clicked(object sender, EventArgs e)
        {

            await Navigation.PopModalAsync();
        }



        /// <summary>
        /// Uses the G properties stored by btnOK_Clicked. On success the button stays disabled
        /// because the Sign page takes over.
        /// </summary>
        private async void BtnOK_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";

            bool ADfav = GADFav?.IsToggled ?? false;
            Task<Response> trFavAdd = null;
            if (ADfav)
            {
                // Started before the transfer request so both run together; its response is
                // awaited but not checked.
                trFavAdd = Functions.AddFavHesab("CARD", GCardNumber, GName);
            }

            var Signres = await Functions.CardHavalehRequest(GCardNumber, GHesab.HesabID, GHesab.HesabType, GPrice,GDescription);

            if (ADfav)
            {
                await trFavAdd;
            }

            // The signing page needs the SignID value from the request response; a failed request
            // shows its error and the confirmation can be tried again.
            if (Signres?.Error != false)
            {
                await DisplayAlert("خطا", Signres?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات ";
                return;
            }
            // Example: a response whose SignID is 42 opens Sign with 42 for this transfer.
            await Navigation.PushModalAsync(new Sign($"حواله کارت به کارت", (long)Signres.jsonObject["SignID"]));
        }

        /// <summary>
        /// The loading image replaces the card icon while favourites load. An error is shown and
        /// the icon is always restored.
        /// </summary>
        async private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            FG2.IsVisible = true;
            cpl.IsVisible = false;

            try
            {
                // Any failure in loading or opening the popup falls to the catch below, so the
                // icon is still restored afterwards.
                var ff = await Functions.getFavList("CARD");

                var ffl = new List<string>();

                // Titles are collected in the same order as ff so that the popup's list and the
                // full records line up by index.
                for (int i = 0; i < ff.Count; i++)
                    ffl.Add(ff[i].Title);

                // The destination entry is passed along with both lists.
                await PopupNavigation.PushAsync(new PopupFavHesabList(hesabDest, ffl, ff)
                , true);
            }
            catch
            {
                await DisplayAlert("خطا", "بروز خطا در انجام عملیات", "OK");
            }

            FG2.IsVisible = false;
            cpl.IsVisible = true;
        }
    }
}
