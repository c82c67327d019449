/*
 * Login page: it checks a numeric user code and a password, hashes the password, and sends a
 * "Login" request through WSHandler. On success it stores the returned user and flag values in
 * Session.Storage, then replaces the application's main page with MainMenu. While the request
 * runs, the click handler disables the button and changes its caption, and it restores both on
 * each failure path. The optional constructor message appears as an alert, and the back button
 * asks for confirmation before closing the app.
 */
using LormeTor.App_Code;
using LormeTor.Controls;
using LormeTor.Models;
using System;
using System.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A constructor cannot await, so the alert is queued on the main thread and appears after
        /// construction finishes.
        /// </summary>
        public Login(string message)
        {
            InitializeComponent();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("هشدار", message, "OK");
            });

        }
        async void BtnOK_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            ((Button)sender).Text = "در حال پردازش";

            // The user code needs at least one character and the password at least two. The user
            // code, after its digits are converted to English, must also parse as a long: for
            // example "۱۲۳" becomes "123" and passes. A null field fails through the
            // null-conditional chain.
            if (txtUserCode?.Text?.Length >= 1
                  && txtPass?.Text?.Length >= 2
                  && long.TryParse(LormeTor.App_Code.General.changeNumbersToEnglish(txtUserCode.Text), out _))
            {
                LoginRequest LoginRequest = new LoginRequest();
                Models.Request<LoginRequest> request = new Models.Request<LoginRequest>(LoginRequest);
                ((KEntry)this.FindByName("txtUserCode")).Text = LormeTor.App_Code.General.changeNumbersToEnglish(((KEntry)this.FindByName("txtUserCode")).Text);
                ((KEntry)this.FindByName("txtPass")).Text = LormeTor.App_Code.General.changeNumbersToEnglish(((KEntry)this.FindByName("txtPass")).Text);
                request.DeviceID = DependencyService.Get<IConstant>().DeviceID;
                request.Function = "Login";
                request.Sign = "SBV";
                // Going through Int64 removes leading zeros, so "00123" is sent as "123". This
                // same normalized value also salts the password hash below.
                request.UserName = Convert.ToInt64(((KEntry)this.FindByName("txtUserCode")).Text).ToString();
                LoginRequest.UserName = Convert.ToInt64(((KEntry)this.FindByName("txtUserCode")).Text).ToString();
                // The password is hashed twice. The first pass is MD5 of the plain text. The next
                // line takes MD5 of that hash, lower-cased, followed by the user name.
                LoginRequest.PassWord = Xamarin.Forms.DependencyService.Get<LormeTor.Models.ICryptography>().getMD5(((KEntry)this.FindByName("txtPass")).Text);
                LoginRequest.PassWord = Xamarin.Forms.DependencyService.Get<LormeTor.Models.ICryptography>().getMD5(LoginRequest.PassWord.ToLower() + LoginRequest.UserName);
                // UR is a new random value on each attempt. After a successful login it is put in
                // front of the server's UID to form the stored session UID, so the two stay
                // paired.
                LoginRequest.UR = Xamarin.Forms.DependencyService.Get<LormeTor.Models.ICryptography>().getMD5(Guid.NewGuid().ToString("N"));
                // This runs only after every LoginRequest field is set, so the body carries the
                // final values.
                request.fillDataBody();
                Response response;
                try
                {
                    LormeTor.Models.Response _resp = null;

                    _resp = await App_Code.WSHandler.SendMessageAsync(request);
                    response = _resp as LormeTor.Models.Response;
                    if (!string.IsNullOrEmpty(response.SystemError))
                    {
                        // A system error containing "_NEWVER" has a download address after "##",
                        // and that text is opened if the user agrees. Either way, processing
                        // continues to the error check below.
                        if (response.SystemError.Contains("_NEWVER"))
                        {
                            if (await DisplayAlert("نسخه جدید", "دریافت و نصب نسخه جدید نرم افزار", "دانلود", "بعدا"))
                            {
                                Device.OpenUri(new Uri(response.SystemError.Substring(response.SystemError.IndexOf("##") + 2)));
                            }
                        }
                    }
                    // On a reported error the button is re-enabled and the handler stops before
                    // any session value is written.
                    if (response.Error)
                    {
                        await DisplayAlert("خطا", response.UserError, "OK");
                        ((Button)sender).IsEnabled = true;
                        ((Button)sender).Text = "ورود";
                        return;
                    }
                    LormeTor.App_Code.Session.Storage["UserCode"] = response.jsonObject["UserCode"];
                    // The quotes are removed because JsonValue.ToString keeps the JSON string
                    // quotes. UserCode, in contrast, is stored as the raw JsonValue.
                    LormeTor.App_Code.Session.Storage["CustomerCode"] = response.jsonObject["CustomerCode"].ToString().Replace("\"", "");
                    LormeTor.App_Code.Session.Storage["UID"] = LoginRequest.UR + response.jsonObject["UID"].ToString().Replace("\"", "");
                    // When the optional keys are absent, PIN_NO_KARMOZD defaults to an empty
                    // string and the NO_* flags default to "FALSE".
                    if (response.jsonObject.ContainsKey("PIN_NO_KARMOZD"))
                    {
                        LormeTor.App_Code.Session.Storage["PIN_NO_KARMOZD"] = response.jsonObject["PIN_NO_KARMOZD"].ToString().Replace("\"", "");
                    }
                    else LormeTor.App_Code.Session.Storage["PIN_NO_KARMOZD"] = "";

                    if (response.jsonObject.ContainsKey("NO_CARD"))
                    {
                        LormeTor.App_Code.Session.Storage["NO_CARD"] = response.jsonObject["NO_CARD"].ToString().Replace("\"", "");
                    }
                    else LormeTor.App_Code.Session.Storage["NO_CARD"] = "FALSE";
                    if (response.jsonObject.ContainsKey("NO_GHABZ"))
                    {
                        LormeTor.App_Code.Session.Storage["NO_GHABZ"] = response.jsonObject["NO_GHABZ"].ToString().Replace("\"", "");
                    }
                    else LormeTor.App_Code.Session.Storage["NO_GHABZ"] = "FALSE";
                    if (response.jsonObject.ContainsKey("NO_SHABA"))
                    {
                        LormeTor.App_Code.Session.Storage["NO_SHABA"] = response.jsonObject["NO_SHABA"].ToString().Replace("\"", "");
                    }
                    else LormeTor.App_Code.Session.Storage["NO_SHABA"] = "FALSE";

                    // Replacing MainPage, rather than pushing a page, leaves Login out of the
                    // navigation stack.
                    Application.Current.MainPage = new MainMenu();


                    response = null;

                }
                catch (Exception ex1)
                {
                    // Any exception ends up here with the same connection message, including a
                    // null response or a missing UserCode, CustomerCode or UID key.
                    await DisplayAlert("خطا", "خطا در برقراری ارتباط", "OK");
                    ((Button)sender).IsEnabled = true;
                    ((Button)sender).Text = "ورود";

                    return;
                }

            }
            else
            {
                await DisplayAlert("اطلاعات ورودی", "نام کاربری و کلمه عبور را کامل وارد کنید", "OK");
                ((Button)sender).IsEnabled = true;
                ((Button)sender).Text = "ورود";
            }
        }
        /// <summary>
        /// Returning true always blocks the default back navigation. The app closes only through
        /// IAppControl, after the user confirms.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("خروج", "برای خروج از همراه صندوق مطمئن هستید?", "بله", "خیر"))
                {
                    DependencyService.Get<IAppControl>().CloseApplication();
                }
            });

            return true;
        }

        private void btnOK_Clicked_1(object sender, EventArgs e)
        {
            // This hands off to the platform IAppControl service. Its result is not used here.
            DependencyService.Get<IAppControl>().finger();
        }
    }
}
