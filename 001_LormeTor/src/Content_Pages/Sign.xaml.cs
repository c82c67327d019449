/*
 * Shows a signing request, loads its description and sign type from the server by id, and submits
 * the code the user enters. The code can also arrive through an "OtpReceived" message, which fills
 * the field. On success a modal page opens, chosen by the sign type. The page is left only through
 * Cancel or a successful submit, since the back button is blocked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sign : ContentPage
    {
        public long SignID { set; get; }
        public string SignDetail { set; get; }
        public string SignType { set; get; }

        public Sign(string detail, long id, bool noedit=false)
        {
            try
            {
                // Any failure in the permission request is swallowed, so the page is still built.
                DependencyService.Get<Models.IAppControl>().RequestSMSPermission();
            }
            catch { }
            InitializeComponent();
            SubscribeToOtpReceiving();

            lblDetail.Text = detail;
            SignID = id;
            SignDetail = detail;
            if (noedit)
                txtSignCode.IsEnabled = false;
            // Getdata is not awaited, so the constructor returns before SignType is set. A quick
            // OK press meanwhile sees a null SignType and takes the ConfirmData branch.
            Getdata(id);
        }

        private void SubscribeToOtpReceiving()
        {
            // Only string messages sent by RegisterSecondPageModel reach this handler, and the
            // code replaces whatever was typed.
            MessagingCenter.Subscribe<Models.RegisterSecondPageModel, string>(this, "OtpReceived", (sender, code) =>
            {
                txtSignCode.Text = code;
            });
        }

        public async void Getdata(long id)
        {
            var resp=await App_Code.Functions.GetSignInfo(id);
            // A null response sets the label to null, replacing the detail passed to the
            // constructor.
            lblDetail.Text = resp?.jsonObject["Description"];
            SignType = resp?.jsonObject["SignType"];
        }

        private async void btnOK_Clicked(object sender, EventArgs e)
        {
            if(string.IsNullOrWhiteSpace(txtSignCode.Text))
            {
                await DisplayAlert("خطا", "لطفا قبل از تایید کد امضا را ثبت کنید", "OK");
                return;
            }
            (sender as Button).IsEnabled = false;
            (sender as Button).Text = "... در حال پردازش ...";
            var resp = await App_Code.Functions.SetSign(SignID, txtSignCode.Text);
            // Any response whose Error is not exactly false goes to the error branch, and the code
            // can be entered again.
            if (resp?.Error != false) {
                await DisplayAlert("خطا", resp?.UserError ?? "بروز خطا در انجام عملیات", "OK");
                (sender as Button).IsEnabled = true;
                (sender as Button).Text = "تایید اطلاعات";
                return;
            }
            else {
                if (SignType == "OTP_PASS_2") {
                    int to = 60;
                    try {
                        // A missing or empty TOUT gives 60, "90" gives 90, and a non-numeric value
                        // throws into the catch, which keeps 60.
                        to = resp.jsonObject["TOUT"] != null && (string)resp.jsonObject["TOUT"] != "" ? Convert.ToInt32((string)resp.jsonObject["TOUT"]) : 60;
                    }
                    catch { }
                    OTPView page1 = new OTPView((string)resp.jsonObject["OTP"], to);
                    await Navigation.PushModalAsync(page1);
                }
                else {
                    ConfirmData conf = new ConfirmData((long)resp.jsonObject["HavalehID"], (string)resp.jsonObject["Type"]);
                    await Navigation.PushModalAsync(conf);
                }
            }
            (sender as Button).IsVisible = false;
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage drops this page and its stack instead of popping it.
            Application.Current.MainPage = new MainMenu();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press.
            return true;
        }
    }
}
