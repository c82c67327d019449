/*
 * Shows the customer's cards from a web service in a pull-to-refresh list, and gives each row two
 * actions: disabling the card and requesting a one-time PIN. Disabling takes several steps. A row
 * button reveals a reason panel, the confirm button opens a confirmation modal, and that modal's
 * OK button calls the disable service and shows the result in another modal. The fields CardDis
 * and Status are set when the confirmation modal is built and read by OkButton_Clicked, so that
 * step must always run first. The request button shows a busy popup, asks for a PIN, and then
 * opens a signing page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Json;
using System.Threading.Tasks;
using LormeTor.App_Code;
using LormeTor.Models;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardList : ContentPage
    {
        public string CardDis { get; set; }
        public String DisDesc { get; set; }
        public int Status { get; set; }

        public CardList()
        {
            InitializeComponent();
            this.tlist.Refreshing += Tlist_Refreshing;
            // The call is not awaited, so the constructor returns while loading continues and the
            // refresh indicator set inside shows progress.
            LoadHesabListAsync();
        }
        private async void Tlist_Refreshing(object sender, EventArgs e)
        {
            await LoadHesabListAsync();
        }
        public async Task LoadHesabListAsync()
        {
            this.tlist.IsRefreshing = true;
            var hreq = new HesabListRequest();
            var req = new Request<HesabListRequest>(hreq);
            // Session.Storage must already hold CustomerCode before this page is built.
            hreq.CustomerCode = Convert.ToInt64(Session.Storage["CustomerCode"]);
            req.Function = "CardListRequest";
            req.fillDataBody();
            Response resp = await WSHandler.SendMessageAsync(req);
            // A null response leaves hlist null, which lands in the alert branch just like an
            // empty list.
            var hlist = resp?.GetBodyClass<List<Hesab>>(typeof(List<Hesab>));
            // Only cards with a positive CardNumber are shown; from three accounts where one has
            // CardNumber 0, two rows appear.
            var hlist1 = hlist?.Where(a => a.CardNumber > 0).ToList();
            if (hlist1 != null && hlist1.Count > 0)
            {
                this.tlist.ItemsSource = hlist1;
                // The session keeps the unfiltered list, including entries without a card number.
                Session.Storage["HesabList"] = hlist;
            }
            else
            {
                await DisplayAlert("اطلاع", "هیچ کارت فعالی برای شما ثبت نشده است", "OK");
            }
            // Runs in both branches, after the alert is dismissed, so the spinner stops in every
            // case.
            this.tlist.EndRefresh();
        }

        /// <summary>
        /// Depends on the row template: the button's parent StackLayout must have the hidden reason
        /// panel as its eighth child (index 7).
        /// </summary>
        void btnDisable_Clicked(System.Object sender, System.EventArgs e)
        {
            ((((sender as Button).Parent as StackLayout).Children[7])as StackLayout).IsVisible = true;
        }
        private async void btnDisableConfirm_Clicked(System.Object sender, System.EventArgs e)
        {
            // Here the reason Picker must be the second child (index 1) of the confirm button's
            // parent layout.
            if(((((sender as Button).Parent as StackLayout).Children[1]) as Picker).SelectedItem == null)
            {
                await DisplayAlert("اخطار", "علت را انتخاب کنید", "OK");
                return;
            }
            Hesab h = (sender as Button).CommandParameter as Hesab;
            CardDis = ((sender as Button).CommandParameter as Hesab).CardNumber.ToString();
            var vlist = new List<View>();
            var dictionary = new Dictionary<String, String>();
            DisDesc = ((((sender as Button).Parent as StackLayout).Children[1]) as Picker).SelectedItem.ToString();
            // Status is the picker index plus one, so the first three reasons give 1, 2 and 3. The
            // fourth gives 4, which the next check replaces with -1.
            Status = (((sender as Button).Parent as StackLayout).Children[1] as Picker).SelectedIndex + 1;
            if(Status == 4)
            {
                Status = -1;
            }
            dictionary.Add("شماره کارت", CardDis);
            dictionary.Add("علت", DisDesc);
            var b = new Button() { Text = "تایید و غیر فعال کردن کارت" , BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, FontSize = 17 , FontFamily = "BTitrBd.ttf#B Titr" };
            var bc = new Button() { BackgroundColor=Color.LightGoldenrodYellow, TextColor = Color.Red , Text = "انصراف و بازگشت" };
            bc.Clicked += Cancelbutton_Clicked;
            b.Clicked += OkButton_Clicked;
            vlist.Add(b);
            vlist.Add(bc);
            // The OK button leads to OkButton_Clicked, which reuses the CardDis and Status stored
            // above.
            var cp = new ConfirmData("تایید اطلاعات", dictionary, Color.AliceBlue, Color.DarkBlue, vlist, false);
            await Navigation.PushModalAsync(cp);
        }
        private async void OkButton_Clicked(object sender, EventArgs e)
        {
            var vlist = new List<View>();
            var dictionary = new Dictionary<String, String>();
            Color bc = Color.White, fg = Color.White;
            var b = new Button() { BackgroundColor = Color.LightGoldenrodYellow, TextColor = Color.Red, Text = " بازگشت" };
            b.Clicked += Endbutton_Clicked;
            vlist.Add(b);
            Response res = await Functions.DisableCard(CardDis, Status);
            // True when the response is null or reports an error; a null response falls back to
            // the generic message.
            if (res?.Error != false)
            {
                dictionary.Add("مشکل در انجام عملیات", "");
                dictionary.Add("خطا ", res?.UserError ?? "بروز خطا در انجام عملیات");
                bc = Color.LightPink;
                fg = Color.DarkRed;
            }
            else if (res.DataBody == "OK")
            {
                // If there is no error but DataBody is not "OK", neither branch adds rows, and the
                // modal shows an empty list in white.
                dictionary.Add("غیرفعال سازی کارت با موفقیت انجام شد", "");
                dictionary.Add("شماره کارت", CardDis);
                bc = Color.LightGreen;
                fg = Color.DarkSeaGreen;
            }
            var cp = new ConfirmData("غیر فعال سازی کارت", dictionary, bc, fg, vlist, false);
            await Navigation.PushModalAsync(cp);
        }

        /// <summary>
        /// Replaces the whole main page with a new MainMenu rather than popping the modals, so the
        /// current navigation stack is dropped.
        /// </summary>
        private void Endbutton_Clicked(object sender, EventArgs e)
    {
        App.Current.MainPage = new MainMenu();
    }

    private void Cancelbutton_Clicked(object sender, EventArgs e)
    {
        App.Current.MainPage = new MainMenu();
    }
        async void btngetPass_Clicked(System.Object sender, System.EventArgs e)
        {
            // The busy popup is removed in both branches before any alert or navigation happens.
            await Navigation.PushPopupAsync(new Popup_Pages.BusyPopUp());
            Hesab h = (sender as Button).CommandParameter as Hesab;
            CardDis = ((sender as Button).CommandParameter as Hesab).CardNumber.ToString();
            Response res = await Functions.OTPPin2Request(CardDis, h.HesabID , h.HesabType);
            if (res?.Error != false)
            {
                await Navigation.PopAllPopupAsync();
                await DisplayAlert("خطا", res?.UserError ?? "بروز خطا در انجام عملیات", "OK");
            }
            else
            {
                await Navigation.PopAllPopupAsync();
                // SignID is read from the response JSON as a long and passed on to the Sign page.
                await Navigation.PushModalAsync(new Sign("درخواست یکبار رمز" ,(long)(res.jsonObject as JsonValue)["SignID"], false));
            }
        }
    }
}
