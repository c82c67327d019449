// Stand-in for the Rg.Plugins.Popup package (not served here): a real stack of open popups.
// The phone shows the top one; a popup's own Navigation reaches the app's modal stack.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Keeps open popups in one static list and completes every call at once, ignoring animate,
    /// where the package plays its animations before its tasks finish.
    /// </summary>
    public static class PopupNavigation
    {
        static readonly List<PopupPage> stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => stack;

        public static event EventHandler StackChanged;

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page.Navigation is NavigationProxy proxy && Application.Current?.MainPage != null)
                proxy.Inner = Application.Current.MainPage.Navigation;
            stack.Add(page);
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            StackChanged?.Invoke(null, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public static Task PopAsync(bool animate = true)
        {
            if (stack.Count > 0)
                Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        public static Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        static void Remove(PopupPage page)
        {
            stack.Remove(page);
            page.SendDisappearing();
            StackChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
