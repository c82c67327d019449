/*
 * Popup that lists title strings and, on a tap, writes the matching favourite's HesabID, with "IR"
 * removed, into the caller's Entry, then closes every open popup. The titles and the FavModel list
 * arrive separately, so a tapped title is resolved by a Title lookup in flist.
 */
using LormeTor.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LormeTor.Popup_Pages
{
    public partial class PopupFavHesabList : PopupPage
    {
        public Xamarin.Forms.Entry entry { get; set; }
        public List<FavModel> flist { get; set; }
        public PopupFavHesabList(Xamarin.Forms.Entry _entry, List<string> list, List<FavModel> _flist)
        {
            InitializeComponent();
            entry = _entry;
            flist = _flist;
            favList.ItemsSource = list;
        }
        private async void OnClose(object sender, EventArgs e)
        {
            try
            {
                // Close Parent Page , in Turn close All Popped Pages
                await PopupNavigation.PopAllAsync(true);
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }

        private void ViewCell_Tapped(object sender, EventArgs e)
        {
            try
            {
                string title = (sender as Xamarin.Forms.TextCell).Text;
                // The first FavModel with an equal Title wins; with no match, FirstOrDefault gives
                // null, the dereference throws, and the catch shows the message.
                entry.Text = flist.Where(a => a.Title == title).FirstOrDefault().HesabID.ToString().Replace("IR", "");
                OnClose(sender, e);
            }
            catch (Exception ex)
            {
                Xamarin.Forms.DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }

        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // The modal push is not awaited, so OnClose starts while the new page is still
            // opening.
            Navigation.PushModalAsync(new LormeTor.Content_Pages.FavHesabList());
            OnClose(sender, e);
        }
    }
}
