/*
 * A Xamarin.Forms page for a bank transfer to a destination entered as a 24-digit number, sent
 * with an "IR" prefix. It loads the user's source accounts, checks the amount, destination and
 * description, and looks up the destination owner's name and bank. It then asks the server for a
 * fee check and shows a ConfirmData modal page. That page's confirm button sends the transfer
 * request and opens a Sign page with the returned SignID. The G-prefixed properties carry the
 * checked values from the first click handler to the confirm handler, so the confirm handler
 * depends on the first handler having run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Json;
using System.Net.Http;
using System.Threading.Tasks;
using LormeTor.App_Code;
using LormeTor.Controls;
using LormeTor.Models;
using LormeTor.Popup_Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferShaba : ContentPage
    {
        /// <summary>
        /// Set in btnOK_Clicked after validation and read later by BtnOK_Clicked when the transfer
        /// is sent.
        /// </summary>
        public String GShaba { get; private set; }
        public String GFirstName { get; private set; }
        public String GLastName { get; private set; }
        public Hesab GHesab { get; private set; }
        public long GPrice { get; private set; }
        public String GDescription { get; set; }
        /// <summary>
        /// Created only when the fee check succeeds and handed to ConfirmData. Otherwise it keeps
        /// its previous value or stays null, and null counts as not toggled.
        /// </summary>
        public Switch GADFav { get; set; }

        /// <summary>
        /// Fee returned by the check request. It is read from the response as a long.
        /// </summary>
        public long GKarmozd { get; set; }
        public TransferShaba()
        {
            InitializeComponent();
            // LoadHesab is not awaited, so the constructor returns while the list loads. The OK
            // button stays disabled until loading finishes.
            LoadHesab();
        }



        /// <summary>
        /// Shows the FG indicator and locks the picker and OK button while the account list is
        /// fetched, then fills the picker and selects its first entry.
        /// </summary>
        public async Task LoadHesab()
        {
            btnOK.IsEnabled = false;
            FG.IsVisible = true;
            TT.IsVisible = false;
            HesabFrom.IsEnabled = false;

            List<Hesab> L = await Functions.UpdateHesabListAsync();

            HesabFrom.ItemsSource = L;
            HesabFrom.IsEnabled = true;
            HesabFrom.SelectedIndex =  0;
            FG.IsVisible = false;
            TT.IsVisible = true;
            btnOK.IsEnabled = true;

        }


        /// <summary>
        /// Shows the FG2 indicator, fetches saved favorites of kind "SHABA" and opens a popup that
        /// lists their titles and is given the destination entry.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            FG2.IsVisible = true;
            cpl.IsVisible =  false;

            try
            {

                List<FavModel> L = await  Functions.getFavList( "SHABA");

                List<string> FavList = new List<string>();

                for (int i = 0; i < L.Count; i++)
                {
                    FavList.Add(L[i].Title);
                }

                // The popup gets the titles for display and the full models alongside, so each
                // title lines up with the model at the same index.
                await Navigation.PushPopupAsync(new PopupFavHesabList(HesabDest, FavList , L  ));

            }
            catch { await DisplayAlert("خطا", "بروز خطا در انجام عملیات", "OK"); }

            // Runs after both success and a caught failure, so the indicator is always hidden
            // again.
            FG2.IsVisible = false;
            cpl.IsVisible = true;

        }

        /// <summary>
        /// Validates the form, fills the G properties, fetches the owner name and fee, and shows a
        /// confirmation or error page. The sender button is disabled while this runs and restored
        /// on every return path.
        /// </summary>
        private async void btnOK_Clicked(object sender, EventArgs e)
        {


            (sender as Button).IsEnabled = false;

            (sender as Button).Text = "..در حال پردازش..";

            // The amount must be non-empty, numeric apart from commas, and fit in a long once
            // commas are removed. For example, "1,250,000" becomes 1250000.
            if ((this.Price?.Text?.Length ?? 0) < 1 || !General.isNumeric(this.Price.Text, ',') || !long.TryParse(this.Price.Text.Replace(",", ""), out _))
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";

                return;
            }





            // The destination must be exactly 24 numeric characters. A null Text gives a null
            // length, which is not 24, so it is refused.
            if (HesabDest.Text?.Length != 24 || !General.isNumeric(HesabDest.Text))
            {
                await DisplayAlert("خطا", "شماره حساب مقصد صحیح نیست", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }

            if ((Description.Text?.Length ?? 0) < 2)
            {
                await DisplayAlert("خطا", "لطفا شرح را وارد کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";

                return;
            }

            // These buttons belong to the confirmation page. The local btnOK is wired to
            // BtnOK_Clicked, which is a different handler from this one.
            Button btnBack = new Button{ BackgroundColor = Color.LightGoldenrodYellow , TextColor = Color.Red ,Text = "بازگشت"  };
            Button btnOK = new Button { BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, Text = "تایید اطلاعات ", FontSize = 17, FontFamily = "BTitrBd.ttf#B Titr" };

            btnBack.Clicked += Button_Clicked;
            btnOK.Clicked += BtnOK_Clicked;

            Dictionary<String, String> L = new Dictionary<string, string>();
            List<View> bt = new List<View>();


            // A 24-digit entry becomes a 26-character value with the prefix.
            String Shaba = "IR" + HesabDest.Text;

            long Price = long.Parse(this.Price.Text.Replace(",", ""));

            GShaba = Shaba;
            GFirstName = "";
            GLastName = "";
            GHesab = (HesabFrom.SelectedItem as Hesab);
            if (GHesab == null)
            {
                await DisplayAlert("خطا", "حساب مبدا را انتخاب کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            GPrice = Price;
            GDescription = Description.Text ?? "";

            // Descriptions longer than 50 characters are cut to their first 50.
            if (GDescription.Length > 50)
            {
                GDescription = GDescription.Substring(0, 50);
            }


            ConfirmData w = null;

            // Looks up the destination owner before anything else. FirstName, LastName and
            // BankName are read from this response.
            Response R = await Functions.GetCardName(GShaba, GPrice, GHesab.HesabID, GHesab.HesabType);

            // True when the response is null or its Error is not false, so a missing response is
            // treated as an error.
            if (R?.Error != false)
            {
                await this.DisplayAlert("خطا", R?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";

                return;
            }



            GFirstName = (String) R.jsonObject["FirstName"];
            GLastName = (String)R.jsonObject["LastName"];

            String fullnmae = String.Format(" {0} {1} - {2}" , GFirstName  , GLastName ,  R.jsonObject["BankName"] );

            // The fee check is started here and awaited only inside the checkShaba branch.
            Task <Response> tsk = Functions.ShabaHavalehCheck(Shaba, GFirstName, GLastName, GHesab.HesabID, GHesab.HesabType, GPrice);



            // When the local check fails, only an error row and a back button are shown.
            if (General.checkShaba(Shaba))
            {
               Response R2 = await tsk;

                if (R2?.Error != false)
                {
                    bt.Add(btnBack);
                    L.Add("خطا ", R2?.UserError ?? "بروز خطا در انجام عملیات");

                    w = new ConfirmData("تایید اطلاعات حواله به سایر بانکها", L, Color.LightPink, Color.DarkRed, bt , false , false , null , false);
                } else
                {
                    // On success, the rows show the amount, fee, source account, destination and
                    // owner name.
                    GKarmozd = (long) R2.jsonObject["Karmozd"];

                    L.Add("مبلغ", General.changeNumbersToPersian(this.Price.Text) + "  ريال");
                    L.Add("کارمزد", General.changeNumbersToPersian(GKarmozd.ToString("N0")) + "  ريال");
                    L.Add(" حساب مبدا", (HesabFrom.SelectedItem as Hesab).HesabID.ToString());
                    L.Add(" حساب مقصد", Shaba);
                    L.Add(" به نام", fullnmae);

                    


                    bt.Add(btnOK);
                    bt.Add(btnBack);

                    // A fresh switch for each confirmation lets the user choose whether to save
                    // this destination as a favorite.
                    GADFav = new Switch();

                    w = new ConfirmData("تایید اطلاعات حواله به سایر بانکها", L, Color.AliceBlue, Color.DarkBlue, bt, true, true,  GADFav , false);
                }


            }
            else
            {
                bt.Add(btnBack);
                L.Add("خطا ", "شماره حساب معتبر نیست");

                w = new ConfirmData("تایید اطلاعات حواله به سایر بانکها", L, Color.LightPink, Color.DarkRed, bt, false, false, null , false);

            }

            // The sender button is restored once the modal has been pushed, not when the modal is
            // closed.
            await Navigation.PushModalAsync(w);


            (sender as Button).IsEnabled = true;


            (sender as Button).Text = "تایید اطلاعات";


        }

        /// <summary>
        /// Sends the transfer using the G properties saved by btnOK_Clicked.
        /// </summary>
        private async void BtnOK_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;

            (sender as Button).Text = "..در حال پردازش..";

            var AddFav = GADFav?.IsToggled ?? false;

            Task<Response> task = null;
            // Saving the favorite runs at the same time as the transfer request and uses the name
            // in last-then-first order.
            if (AddFav) task = Functions.AddFavHesab("SHABA", GShaba, GLastName + " " + GFirstName  );

            Response R = await Functions.SetShabaHavalehRequest(GShaba, GFirstName, GLastName, GHesab.HesabID, GHesab.HesabType, GPrice, GDescription);
            // The favorite task is awaited, but its Response is not checked.
            if (AddFav) await task;

            if (R?.Error != false)
            {
                await DisplayAlert("خطا", R?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات ";
                return;
            }
            // SignID from the transfer response is passed to the Sign page, which is pushed as a
            // modal.
            await Navigation.PushModalAsync(new Sign("حواله به سایر بانکها", (long)R.jsonObject["SignID"] , false ));



        }


        /// <summary>
        /// Closes the top modal page, which is the confirmation or error page.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }


        private void TyRpe_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Once the amount has more than three characters it is rewritten with group
            // separators, e.g. "12345" becomes "12,345". Setting Text raises this event again, but
            // the rewritten value formats to itself, so it stops there. Text that is no whole
            // number stays as typed, for the amount check to refuse.
            if (e.NewTextValue.Length > 3 && long.TryParse(e.NewTextValue.Replace(",", ""), out long price))
            {
                (sender as Entry).Text = price.ToString("N0", CultureInfo.InvariantCulture);
            }
           
        }
    }
}
