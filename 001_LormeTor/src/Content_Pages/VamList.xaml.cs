/*
 * Loads the current customer's Vam records from a web service, shows them in a pull-to-refresh
 * list and stores the same list in session storage under "VamList". A load starts from the
 * constructor and again on each pull-to-refresh. Tapping an item card shows or hides a nested
 * details panel, and the item's button opens TransferVam as a modal page.
 */
using LormeTor.App_Code;
using LormeTor.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VamList : ContentPage
    {
        public VamList()
        {
           
            InitializeComponent();
            tlist.Refreshing += Tlist_Refreshing;
            // Not awaited, so the constructor returns while the first load is still running.
            LoadVamListAsync();
        }

        private async void Tlist_Refreshing(object sender, EventArgs e)
        {
            await LoadVamListAsync();
        }

        public async Task LoadVamListAsync()
        {
            tlist.IsRefreshing = true;
            var waitingVamListModel = new VamListRequest();
            var requestWaitingVamList = new Request<VamListRequest>(waitingVamListModel);

            // CustomerCode must already be in session storage; Convert.ToInt64 turns a null value
            // into 0.
            waitingVamListModel.CustomerCode=Convert.ToInt64(Session.Storage["CustomerCode"]);
            requestWaitingVamList.Function = "VamListRequest";
            requestWaitingVamList.fillDataBody();

            var responseWaitingVamList = await WSHandler.SendMessageAsync(requestWaitingVamList);
            List<Vam> LstWaitingVam = responseWaitingVamList.GetBodyClass<List<Vam>>(typeof(List<Vam>));

            tlist.ItemsSource = LstWaitingVam;
            Session.Storage["VamList"] = LstWaitingVam;
            // Stops the refresh indicator that was switched on at the start of the load.
            tlist.EndRefresh();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Toggles the sixth child of the card's StackLayout; if the card has another layout,
            // the cast fails and the empty catch leaves the card unchanged.
            try
            {
                (((sender as Frame).Content as StackLayout).Children[5] as StackLayout).IsVisible = !((((sender as Frame).Content as StackLayout).Children[5] as StackLayout).IsVisible);
            }
            catch
            {

            }
        }

        private async void btnGardesh_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter carries the item's Vam, whose VamID and GhestPrice are
            // passed to TransferVam.
            var B = (sender as Button).CommandParameter as Vam;
            await Navigation.PushModalAsync(new TransferVam(B.VamID,B.GhestPrice));
        }



    }
}
