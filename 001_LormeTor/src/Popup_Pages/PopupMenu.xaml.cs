/*
 * Popup page whose close image is set tilted, shrunk and transparent in OnAppearing. Once the
 * popup's own appearing animation ends, the image fades, scales and rotates back to normal in
 * parallel over 250 ms.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeTor.Popup_Pages
{
    public partial class PopupMenu : PopupPage
    {
        public Entry entry { get; set; }
        public PopupMenu(Entry tt=null)
        {
            InitializeComponent();
            entry = tt;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // -1 clears any fixed height request, so the frame sizes to its content.
            FrameContainer.HeightRequest = -1;

            CloseImage.Rotation = 30;
            CloseImage.Scale = 0.3;
            CloseImage.Opacity = 0;
        }

        protected override async void OnAppearingAnimationEnd()
        {
            await Task.WhenAll(
               CloseImage.FadeTo(1, 250),
               CloseImage.ScaleTo(1, 250, Easing.SpringOut),
               CloseImage.RotateTo(0, 250));
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync(true);
        }

        private void btn3_Clicked(object sender, EventArgs e)
        {
            // Without an Entry passed to the constructor, this button does nothing.
            if (entry != null)
                entry.Text = "123";
        }
    }
}
