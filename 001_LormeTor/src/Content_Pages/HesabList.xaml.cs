/*
 * Shows a pull-to-refresh list of Hesab records fetched from a web service for the customer code
 * held in session storage. The constructor wires the refresh event and starts the first load, and
 * each load fills the list and writes the result back to session storage. Row buttons open a
 * GardeshList page or a popup menu.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LormeTor.App_Code;
using LormeTor.Models;
using LormeTor.Popup_Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HesabList : ContentPage
	{
		public HesabList()
		{
			InitializeComponent();

		    tlist.Refreshing += Tlist_Refreshing;
			// The returned task isn't awaited, so the constructor returns first and the list fills
			// in later.
			LoadHesabListAsync();
		}

	    private async void Tlist_Refreshing(object sender, EventArgs e)
	    {
	        await LoadHesabListAsync();
	    }

	    public async Task LoadHesabListAsync()
	    {
	        tlist.IsRefreshing = true;
            var r = new HesabListRequest();
	        var req = new Request<HesabListRequest>(r);
	        r.CustomerCode = Convert.ToInt64(Session.Storage["CustomerCode"]);
            req.Function = "HesabListRequest";
	        req.fillDataBody();

	        var Response = await WSHandler.SendMessageAsync<HesabListRequest>(req);

	        // A null response and an unreadable body both give null, which raises the alert; the
	        // list and session entry are then still set to null.
	        var Alist = Response?.GetBodyClass<List<Hesab>>(typeof(List<Hesab>));
	        if (Alist == null)
	            await DisplayAlert("خطا", Response?.UserError ?? "بروز خطا در انجام عملیات", "OK");

            tlist.ItemsSource = Alist;
	        Session.Storage["HesabList"] = Alist;

            tlist.EndRefresh();
        }

        private async void btnGardesh_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // The row's Hesab arrives through CommandParameter; its ID and type pick the
            // GardeshList shown.
            var dt = btn.CommandParameter as Hesab;
            await Navigation.PushModalAsync(new GardeshList(dt.HesabID, dt.HesabType));
        }

        private async void btnTrnasfer_Clicked(object sender, EventArgs e)
        {
           await Navigation.PushPopupAsync(new PopupMenu(null));
        }

        private void tlist_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void ViewCell_Tapped(object sender, EventArgs e)
        {
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        { 
            try
            {
                // Each tap flips the visibility of the sixth child of the frame's StackLayout; a
                // failed cast or index is silently ignored.
                if (((sender as Frame).Content as StackLayout).Children[5].IsVisible == true)
                    ((sender as Frame).Content as StackLayout).Children[5].IsVisible = false;
                else ((sender as Frame).Content as StackLayout).Children[5].IsVisible = true;
            }
            catch
            {
            }
        }

    }
}
