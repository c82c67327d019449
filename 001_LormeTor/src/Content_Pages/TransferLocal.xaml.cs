/*
 * Runs a local transfer from one of the user's accounts to a destination account number. The
 * constructor loads the source accounts into HesabFrom. btnOK_Clicked validates the form, looks up
 * the destination name and checks the transfer, then shows a ConfirmData page whose buttons call
 * back into this page. Because the G properties are filled during validation and read by
 * BtnOK_Clicked, validation must run before confirmation. A confirmed request opens the Sign page
 * with the returned SignID; the tap handler fills a favourites popup for the destination field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransferLocal : ContentPage
    {
        public TransferLocal()
        {
            InitializeComponent();
            LoadHesab();
        }

        /// <summary>
        /// Disables the button and source picker and swaps the FG and TT views while the list
        /// loads, then restores them and preselects the first account.
        /// </summary>
        public async Task LoadHesab()
        {
            btnOK.IsEnabled = false;
            FG.IsVisible = true;
            TT.IsVisible = false;
            HesabFrom.IsEnabled = false;
            List<Models.Hesab>  list=    await App_Code.Functions.UpdateHesabListAsync();
            HesabFrom.ItemsSource = list;
            HesabFrom.IsEnabled = true;
            HesabFrom.SelectedIndex = 0;
            FG.IsVisible = false;
            TT.IsVisible = true;
            btnOK.IsEnabled = true;
        }

        /// <summary>
        /// The pressed button is disabled and relabelled for the whole check. Each exit path
        /// restores its label, except a pushed confirmation page, which leaves it enabled so the
        /// user can try again.
        /// </summary>
        private  async void btnOK_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";


            // Amounts may hold thousands separators: "1,250,000" has its commas stripped and
            // parses as 1250000; empty or non-long text is refused.
            if ((Price?.Text?.Length ?? 0) < 1 || !App_Code.General.isNumeric(Price.Text, ',') || !long.TryParse(Price.Text.Replace(",", ""), out _))
            {
                await DisplayAlert("خطا", "مبلغ را صحیح وارد کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            // The destination must be at least two digits and fit in a long, so "7" is refused.
            if ((hesabDest?.Text?.Length ?? 0) < 2 || !App_Code.General.isNumeric(hesabDest.Text) || !long.TryParse(hesabDest.Text, out _))
            {
                await DisplayAlert("خطا", "شما حساب مقصد صحیح نیست", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }



            // These buttons are placed on the confirmation page and are separate from the page's
            // own btnOK; back closes that modal, and OK runs BtnOK_Clicked.
            Button btnBack = new Button() { BackgroundColor = Color.LightGoldenrodYellow, TextColor = Color.Red, Text = "بازگشت" };
            Button btnOK = new Button() { BackgroundColor = Color.ForestGreen, TextColor = Color.FloralWhite, Text = "تایید اطلاعات ", FontSize = 17, FontFamily = "BTitrBd.ttf#B Titr" };
            btnBack.Clicked += Button_Clicked;
            btnOK.Clicked += BtnOK_Clicked;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            List<View> li = new List<View>();

            var GHesabDest = long.Parse(hesabDest.Text);
            // Parsing happens after the checks above, which refuse a value that is no long.
            var GPrice = long.Parse(Price.Text.Replace(",", ""));

            // The parsed values are stored in properties so that BtnOK_Clicked can send the same
            // data after the confirmation page is shown.
            this.GHesabDest = GHesabDest;
            GHesab = HesabFrom.SelectedItem as Models.Hesab;
            if (GHesab == null)
            {
                await DisplayAlert("خطا", "حساب مبدا را انتخاب کنید", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            this.GPrice = GPrice;
            GDescription = Description.Text;
            // The transfer check is started without awaiting, so it runs alongside the name
            // lookup; it is awaited only when a valid name comes back.
            var lc = App_Code.Functions.LocalHavalehCheck(this.GHesabDest, GHesab.HesabID, GHesab.HesabType, this.GPrice);
            var nameG = await App_Code.Functions.GetHesabName(GHesabDest, GPrice);
            var res = nameG;

            // A missing name, or one of one character or less, counts as not found, and the user
            // is told the account number is not valid.
            if (res?.Error == false && res.jsonObject.ContainsKey("Name") && (((string)res.jsonObject["Name"])?.Trim()?.Length ?? 0) > 1)
            {
              Models.Response res2 =  await lc;

                // Both an error flag and a null response count as failure, and the check's user
                // error, or a generic message, is shown on a red confirmation page.
                if (res2?.Error != false)
                {
                    li.Add(btnBack);
                    dic.Add("خطا ", res2?.UserError ?? "بروز خطا در انجام عملیات");
                    ConfirmData confirmData = new ConfirmData(" تایید اطلاعات حواله", dic, Color.LightPink, Color.DarkRed, li, false, false);

                    await Navigation.PushModalAsync(confirmData);
                    (sender as Button).IsEnabled = true;
                    (sender as Button).Text = "تایید اطلاعات";

                    return;
                }



                string name = res.jsonObject["Name"];
                this.GName = name;

                // The amount is shown as typed, commas included, after its digits are converted
                // with changeNumbersToPersian.
                dic.Add("مبلغ", App_Code.General.changeNumbersToPersian(Price.Text) + "  ريال");
                dic.Add(" حساب مبدا", (HesabFrom.SelectedItem as Models.Hesab).HesabID.ToString());
                dic.Add(" حساب مقصد", hesabDest.Text);
                dic.Add(" به نام", name);

                li.Add(btnOK);
                li.Add(btnBack);

                // A fresh switch is created for each confirmation; BtnOK_Clicked reads it later to
                // decide whether to save the destination as a favourite.
                this.GADFav = new Switch();
                var v = new ConfirmData("تایید اطلاعات حواله",dic, Color.AliceBlue, Color.DarkBlue,li, true,true,GADFav);

                await Navigation.PushModalAsync(v);
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }

            // Reached when the name lookup fails or returns too short a name; the transfer check
            // is then never awaited.
            li.Add(btnBack);
            dic.Add("خطا ", "شماره حساب معتبر نیست");
            ConfirmData confirmData1 = new ConfirmData(" تایید اطلاعات حواله", dic, Color.LightPink, Color.DarkRed, li, false, false);

            await Navigation.PushModalAsync(confirmData1);
            (sender as Button).IsEnabled = true;
            (sender as Button).Text = "تایید اطلاعات";

        }

        /// <summary>
        /// Set only by btnOK_Clicked, so they hold the values from the last validated form.
        /// </summary>
        public long GHesabDest { get; private set; }
        public Models.Hesab GHesab { get; private set; }
        public long GPrice { get; private set; }
        public string GDescription { get; set; }
        public string GName { get; set; }
        public Switch GADFav { get; set; }

        /// <summary>
        /// Runs from the confirmation page's OK button and relies on the properties set in
        /// btnOK_Clicked.
        /// </summary>
        async void BtnOK_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "..در حال پردازش..";
            // GADFav is null if no confirmation page with the switch has been built, so IsAddFav
            // is null and no favourite is saved.
            bool? IsAddFav = GADFav?.IsToggled;
            Task<Models.Response> tr = null;
            if (IsAddFav == true)
            {
                // The favourite is saved at the same time as the transfer request; it is awaited
                // only so it finishes, and its response is not checked.
                tr = App_Code.Functions.AddFavHesab("LOCAL", GHesabDest.ToString(), GName);
            }


             Models.Response res = await App_Code.Functions.SetLocalHavalehRequest(GHesabDest, GHesab.HesabID, GHesab.HesabType, GPrice, GDescription);


            if (IsAddFav == true)
            {
                await tr;
            }


            // Signing reads SignID from the transfer response; a failed request shows its error
            // and the confirmation can be tried again.
            if (res?.Error != false)
            {
                await DisplayAlert("خطا", res?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات ";
                return;
            }
            // On success the button stays disabled, and the Sign page opens on top of the
            // confirmation page.
            await Navigation.PushModalAsync(new Sign("حواله داخلی",res.jsonObject["SignID"], false));

        }

        /// <summary>
        /// Closes the top modal page, which is the confirmation page that holds this button.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();

        }

        void TyRpe_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Formatting starts only past three characters. For example, "12345" is shown as
            // "12,345". Setting Text fires this handler again with the formatted text, which
            // parses back to the same value. Text that is no whole number stays as typed.
            if (e.NewTextValue.Length > 3 && long.TryParse(e.NewTextValue.Replace(",", ""), out long price))
            {
                (sender as Entry).Text = price.ToString("N0", CultureInfo.InvariantCulture);
            }
        }


        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            FG2.IsVisible = true;
            cpl.IsVisible = false;
            // A failure while loading favourites is told to the user, and the loading icon is
            // always swapped back afterward.
            try
            {
                var GPopup = await App_Code.Functions.getFavList("LOCAL");
                // Only the titles are passed as display text; the full favourites list goes with
                // them so the popup can use the entries behind each title, and hesabDest is passed
                // too.
                List<string> KSD = new List<string>();
                for (int i = 0; i < GPopup.Count; i++)
                {
                    KSD.Add(GPopup[i].Title);
                }
                await Navigation.PushPopupAsync(new Popup_Pages.PopupFavHesabList(hesabDest, KSD, GPopup), true);
            }
            catch (Exception)
            {
                await DisplayAlert("خطا", "بروز خطا در انجام عملیات", "OK");
            }
            FG2.IsVisible = false;
            cpl.IsVisible = true;


        }






    }
}
