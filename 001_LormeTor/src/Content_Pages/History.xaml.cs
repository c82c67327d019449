/*
 * Loads the transaction history into the list, reloads it on pull-to-refresh, and opens a modal
 * detail page for the row whose button is clicked.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using LormeTor.App_Code;
using LormeTor.Models;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class History : ContentPage
    {
        public History()
        {
            InitializeComponent();            
            // Not awaited, so the constructor returns before the list is filled.
            SetData();
        }
        private async void Tlist_Refreshing(object sender, EventArgs e)
        {
            await SetData();
        }
        public async Task SetData()
        {
            // Shows the refresh spinner during the fetch; EndRefresh clears it after the rows are
            // bound.
            tlist.IsRefreshing = true;
            var R = await Functions.GetTransHistory();
            tlist.ItemsSource = R;
            tlist.EndRefresh();
        }

        private async void btnView_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter carries its own row, which supplies the ID and Type
            // passed on.
            TransHistory Row = (sender as Button).CommandParameter as TransHistory;
            await Navigation.PushModalAsync(new ConfirmData(Row.ID,Row.Type));            
        }
    }
}
