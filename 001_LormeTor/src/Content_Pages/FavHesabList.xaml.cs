/*
 * Shows a page where the user picks one of three favourite-account kinds, loads the saved entries
 * for that kind into a list, and lets each entry's button delete it. The picker handler turns the
 * selected index into a kind code in GTYPE, which both the loader and the delete handler read.
 */
using LormeTor.App_Code;
using LormeTor.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeTor.Content_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavHesabList : ContentPage
    {
        /// <summary>
        /// Holds "LOCAL", "CARD" or "SHABA" once a kind is picked, and stays null before that.
        /// </summary>
        public string GTYPE { get; set; }

        public FavHesabList()
        {
            InitializeComponent();
            FillTypePicker();
            // A pull-to-refresh reuses the picker handler, so it reloads whatever type is
            // currently selected; with nothing picked it only ends the refresh.
            tlist.Refreshing += Type_SelectedIndexChanged;
        }

        public void FillTypePicker()
        {
            // Item order matters, because the switch in the picker handler maps index 0, 1 and 2
            // to LOCAL, CARD and SHABA.
            Type.Items.Add("حساب داخلی");
            Type.Items.Add("شماره کارت");
            Type.Items.Add("شماره شبا");
            Type.SelectedIndexChanged += Type_SelectedIndexChanged;
        }

        public async void LoadList(string type)
        {
            tlist.IsRefreshing = true;
            var list = await Functions.getFavList(type);
            // When nothing comes back, a warning is shown and the list is cleared.
            if(list == null || list.Count<1)
            {
                await DisplayAlert("اخطار", "هیچ حساب برگزیده ای یافت نشد", "OK");
                tlist.ItemsSource = null;
            }
            else
            {
                tlist.ItemsSource = list;
            }
            tlist.EndRefresh();
            
        }

        private void Type_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Type.SelectedIndex < 0)
            {
                tlist.EndRefresh();
                return;
            }
            switch (Type.SelectedIndex)
            {
                case 0:{ GTYPE = "LOCAL";break;}
                case 1:{ GTYPE = "CARD";break;}
                case 2:{ GTYPE = "SHABA";break;}
            }
            LoadList(this.GTYPE);
        }

        private async void btnView_Clicked(object sender, EventArgs e)
        {
            var s = (sender as Button);
            s.Text = "در حال پردازش";
            s.IsEnabled = false;
            FavModel vf = s.CommandParameter as FavModel;
            vf.Type = GTYPE;
            var resp = await Functions.DeleteFavHesab(vf.Type,vf.HesabID);
            // This is true when resp is null or Error is true, so a missing response counts as a
            // failure.
            if (resp?.Error != false)
            {
                await DisplayAlert("خطا", "خطا در انجام عملیات", "OK");
            }
            // Reloads whatever the outcome, so the list shows the current favourites.
            LoadList(GTYPE);
        }
    }
}
