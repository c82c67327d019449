namespace LormeTor.Content_Pages;

using LormeTor.App_Code;
using System;
using System.Resources;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransferMenu : global::Xamarin.Forms.ContentPage
{
	public TransferMenu()
	{
		InitializeComponent();
	}

	// Local transfer
	async void Tap_Local(object sender, EventArgs e)
	{
		((Xamarin.Forms.Image)sender).Opacity = 0.4;

		// Go to local transferring page
		await Navigation.PushModalAsync(new TransferLocal());
		((Xamarin.Forms.Image)sender).Opacity = 1;
	}

	// Card to card transfer
	async void Tap_Card(object sender, EventArgs e)
	{
		// If this user has no card registered, can't perform transaction
		if (App_Code.Session.Storage["NO_CARD"].ToString() == "TRUE")
        {
			// Show "not possible" message
			await this.DisplayAlert("غیرفعال", "این امکان در دسترس نمی باشد", "OK");
			// Return
			return;
		}

		((Xamarin.Forms.Image)sender).Opacity = 0.4;

		// Go to cart to cart transferring page
		await Navigation.PushModalAsync(new TransferMoney());
		((Xamarin.Forms.Image)sender).Opacity = 1;
	}

	/// <summary>
	/// Only the exact, case-sensitive string "TRUE" blocks the IBAN transfer; any other stored
	/// value proceeds. The check runs before dimming, so the alert path leaves the opacity
	/// untouched.
	/// </summary>
	async void Tap_shaba(object sender, EventArgs e)
	{

		// If this user has no shaba, can't perform transaction
		if (App_Code.Session.Storage["NO_SHABA"].ToString() == "TRUE")
		{
			// Show "not possible" message
			await this.DisplayAlert("غیرفعال", "این امکان در دسترس نمی باشد", "OK");
			// Return
			return;
		}

		((Xamarin.Forms.Image)sender).Opacity = 0.4;

		// Go to shaba transferring page
		await Navigation.PushModalAsync(new TransferShaba());
		((Xamarin.Forms.Image)sender).Opacity = 1;
	}

	/// <summary>
	/// This replaces the whole root page instead of pushing, which discards this page and its modal
	/// stack. The opacity reset then applies to a page no longer shown.
	/// </summary>
	private void Tap_MainPage(object sender, EventArgs e)
	{
		((Xamarin.Forms.Image)sender).Opacity = 0.4;

		// Open the main page
		App.Current.MainPage = new MainMenu();
		((Xamarin.Forms.Image)sender).Opacity = 1;
	}
}
