/*
 * Shows a read-only page of label/value rows, either from data the caller supplies or from a
 * money-transfer result fetched by id. The first constructor fills the public properties and
 * builds the page at once. The second builds its home button, then calls getData, which awaits the
 * fetch, picks colors and rows from the result and only then builds the page. Either way,
 * InitlizePage reads Info, ViewList, Share and the two colors, so they must be set before it runs.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Clipboard;
using LormeTor.App_Code;
using LormeTor.Models;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmData : ContentPage
    {

        /// <summary>
        /// Background of every row frame and of the favourite frame; it is read when each frame is
        /// created, so changes after the page is built have no effect.
        /// </summary>
        public Color ColorBack { get; set; }
        public Color ColorText { get; set; }
        public string TitleLable { get; set; }
        public Dictionary<string, string> Info { get; set; }
        public List<View> ViewList { get; set; }
        /// <summary>
        /// When true, makeRow passes both the title and the value of each row through
        /// General.changeNumbersToPersian before display.
        /// </summary>
        public bool NumbersToPersian { get; set; }
        /// <summary>
        /// Controls whether InitlizePage appends a share button at the bottom.
        /// </summary>
        public bool Share { get; set; }
        public ConfirmData(string title, Dictionary<string, string> InfoList, Color _ColorBack, Color _ColorText, List<View> _ViewList, bool fav = false, bool _NumberToPersion = false, Switch _favSwitch = null,bool _Share = false)
        {

            InitializeComponent();

            TitleLable = title;
            ColorBack = _ColorBack;
            ColorText = _ColorText;
            ViewList = _ViewList;
            Info = InfoList;
            NumbersToPersian = _NumberToPersion;
            Share = _Share;
            // Info and ViewList are enumerated here, so callers must pass non-null collections.
            InitlizePage(fav, _favSwitch);
        }

        public ConfirmData(long hid,string type)
        {
            InitializeComponent();
            TitleLable = "رسید انتقال وجه";
            ColorBack = Color.AliceBlue;
            ColorText = Color.DarkBlue;
            ViewList = new List<View>();

            Button btnHome = new Button()
            {
                Text= "صفحه اصلی",                
                BackgroundColor=Color.LightGoldenrodYellow,
                TextColor=Color.PaleVioletRed
            };
            btnHome.Clicked += BtnHome_Clicked;

            ViewList.Add(btnHome);
            
            NumbersToPersian = true;
            // getData is async void, so this constructor returns before the rows exist; the page
            // fills in once the fetch completes.
            getData(type, hid);
        }
        


        public async void getData(string type,long hid)
        {
            Response response = await Functions.GetTransferInfo(hid, type);
            
            Dictionary<string, string> info = new Dictionary<string, string>();
            // On a null or error response, info stays empty and the page shows only the title and
            // the home button, with the default colors and no share button.
            if (response!=null && response.Error == false)
            {
                
                TransferInfoResponse data = response.GetBodyClass<TransferInfoResponse>(typeof(TransferInfoResponse));
                info.Add("حواله به شماره", data.HavalehID + "");
                info.Add("حساب مبدا ", data.FromHesab);
                info.Add("به ", data.ToHesab);
                // N0 groups thousands with no decimals, so a Price of 1500000 shows as 1,500,000
                // under a culture with comma grouping; the separator follows the current culture.
                info.Add("مبلغ", data.Price.ToString("N0") + " ريال ");
                // The fee row appears only when the fee is both marked as set and positive, so a
                // set fee of 0 is hidden.
                if (data.KarmozdSet && data.Karmozd > 0)
                {
                    info.Add("کارمزد", data.Karmozd.ToString("N0") + " ريال ");
                }
                // Dictionary.Add throws on a repeated key, so every key added in one pass must
                // differ; insertion order is the display order.
                if (data.OK)
                {
                    Share = true;
                    ColorText = Color.DarkOliveGreen;
                    ColorBack = Color.FromRgb(217, 252, 208);
                    info.Add("شماره پیگیری", data.SanadID + "");
                    info.Add(" زمان ", data.Date + " - " + data.Time);
                    info.Add("شرح", data.Description);
                    info.Add("نتیجه ", "با موفقیت انجام شد");
                }
                else
                {
                    ColorText = Color.DarkRed;
                    ColorBack = Color.LightPink;
                    info.Add("نتیجه", " نا موفق ");
                }
            }

            // Colors and Share are assigned above before this call, because InitlizePage and
            // makeRow read them while building each control.
            Info = info;
            InitlizePage(false, null);
            
        }

        private void BtnHome_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage discards this page and any navigation stack beneath it.
            App.Current.MainPage = new MainMenu();
        }

        /// <summary>
        /// Appends in a fixed order: one row per Info entry, then the favourite switch, then the
        /// caller's views, then the share button. It only adds children and never clears mainStack,
        /// so a second call would duplicate every row.
        /// </summary>
        public void InitlizePage(bool fav, Switch fs)
        {

            lblTitle.Text = TitleLable;
            foreach (KeyValuePair<string, string> kv in Info)
            {
                makeRow(kv.Key, kv.Value, mainStack);
            }
            if (fav)
            {
                addFavAdd(mainStack, fs);
            }
            foreach (View v in ViewList)
            {
                mainStack.Children.Add(v);
            }
            if (Share) {
                addShareBtn(mainStack);
            }

        }

        public void addShareBtn(StackLayout mainLayout)
        {
            Button btnShare = new Button();
            btnShare.BackgroundColor = Color.BlanchedAlmond;
            btnShare.TextColor = Color.Blue;
            btnShare.Text = "اشتراک گذاری تصویر";
            btnShare.Clicked += ImageButton_Clicked;
            mainLayout.Children.Add(btnShare);
        }

        /// <summary>
        /// The caller's Switch is placed inside the frame as is, so the caller keeps handling its
        /// toggles and reads its state.
        /// </summary>
        public void addFavAdd(StackLayout mainLayout, Switch fswitch)
        {
            StackLayout sl = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            Frame fr = new Frame()
            {
                CornerRadius = 7,
                BackgroundColor = ColorBack,
                Margin = new Thickness(5, 5, 5, 5),
                Padding = new Thickness(7, 7, 7, 7)
            };

            Label lblRek = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = "IRANSans.ttf#IRANSans",
                Text = "اضافه به حساب های برگزیده",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = ColorText
            };

            sl.Children.Add(fswitch);
            sl.Children.Add(lblRek);

            fr.Content = sl;
            mainLayout.Children.Add(fr);
        }

        public void makeRow(string title, string value, StackLayout mainLayout)
        {
            // Conversion applies to the keys too, so digits in a row title are converted as well.
            if (NumbersToPersian)
            {
                title = App_Code.General.changeNumbersToPersian(title);
                value = General.changeNumbersToPersian(value);
            }
            StackLayout sl = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            Frame fr = new Frame()
            {
                CornerRadius = 7,
                BackgroundColor = ColorBack,
                Margin = new Thickness(5, 5, 5, 5),
                Padding = new Thickness(7, 7, 7, 7)
            };

            Label lblName = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = "IRANSans.ttf#IRANSans",
                Text = title,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = ColorText
            };
            Label lblValue = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = "IRANSans.ttf#IRANSans",
                Text = value,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                TextColor = ColorText
            };
            Label lblDot = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = " : "
            };

            // In this horizontal stack the value is added first and the title second; with the
            // title set to EndAndExpand, the title sits at the right edge and the value at the
            // left.
            sl.Children.Add(lblValue);
            sl.Children.Add(lblName);

            fr.Content = sl;
            mainLayout.Children.Add(fr);
        }


        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so leaving this page depends on
            // the views the caller supplied, such as the home button.
            return true;
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The share target comes from the platform implementation of IAppControl, which
                // receives null here. Any exception it throws turns into an error alert that is
                // not awaited.
                DependencyService.Get<IAppControl>().Share(null);
            }
            catch (Exception)
            {
                DisplayAlert("خطا", "بروز خطا", "ok");
            }
        }


    }

}
