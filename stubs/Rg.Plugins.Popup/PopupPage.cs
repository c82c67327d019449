// Stand-in for the Rg.Plugins.Popup package (not served here): the popup page type that the
// app's popups derive from. Only the members the app uses.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();
    }
}
