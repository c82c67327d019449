/*
 * Loads a list of Gardesh items for one HesabID and HesabType and shows them in tlist, reloading
 * whenever the user pulls to refresh. The constructor stores both values, hooks the refresh event
 * and starts the first load. Each load wraps a GardeshListRequest in a Request, sends it through
 * WSHandler, trims the text fields of the returned items and binds them to the list.
 */
namespace LormeTor.Content_Pages {
	
	[Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class GardeshList : global::Xamarin.Forms.ContentPage {
		
		public long HesabID;
		
		public int HesabType;
		
		/// <summary>
		/// The first load is started but not awaited, so the page appears before its data arrives.
		/// </summary>
		public GardeshList(long hesabid, int htype) {
			InitializeComponent();
			HesabID = hesabid;
			HesabType = htype;
			tlist.Refreshing += Tlist_Refreshing;
			LoadGardeshHesab();
		}

		private async void Tlist_Refreshing(object sender, global::System.EventArgs e) {
			await LoadGardeshHesab();
			// EndRefresh runs only after the awaited load finishes, so the refresh indicator stays
			// visible until the list has been replaced.
			tlist.EndRefresh();
		}

		public async global::System.Threading.Tasks.Task LoadGardeshHesab() {
			global::LormeTor.Models.GardeshListRequest listRequest = new global::LormeTor.Models.GardeshListRequest();
			global::LormeTor.Models.Request<global::LormeTor.Models.GardeshListRequest> request = new global::LormeTor.Models.Request<global::LormeTor.Models.GardeshListRequest>(listRequest);
			request.Function = "GardeshListRequest";
			listRequest.HesabID = HesabID;
			listRequest.HesabType = HesabType;
			// The ID and type are assigned before fillDataBody is called.
			request.fillDataBody();
			var response = await global::LormeTor.App_Code.WSHandler.SendMessageAsync<global::LormeTor.Models.GardeshListRequest>(request);
			// A failed request leaves the list empty.
			global::System.Collections.Generic.List<global::LormeTor.Models.Gardesh> items = response?.GetBodyClass<global::System.Collections.Generic.List<global::LormeTor.Models.Gardesh>>(typeof(global::System.Collections.Generic.List<global::LormeTor.Models.Gardesh>)) ?? new global::System.Collections.Generic.List<global::LormeTor.Models.Gardesh>();
			foreach (global::LormeTor.Models.Gardesh item in items) {
				// A missing string stays null.
				item.Date = item.Date?.Trim();
				item.Time = item.Time?.Trim();
				item.OperationTypeName = item.OperationTypeName?.Trim();
				item.Description = item.Description?.Trim();
			}
			// Each load replaces the whole ItemsSource.
			tlist.ItemsSource = items;
		}
	}
}
