using Xamarin.Forms;
using Xamvvm;
using Capture.Mobile.Resx;
using Capture.Mobile.Common;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddQuestion : CaptureBasePage<AddQuestionModel>
	{
		public AddQuestion()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Handlers are attached on every appearance and detached in OnDisappearing, so each
		/// visible period holds exactly one subscription; attaching elsewhere would show duplicate
		/// alerts.
		/// </summary>
		protected override void OnAppearing()
		{
			var vm = this.GetPageModel<AddQuestionModel>();
			this.GetPageModel<AddQuestionModel>().DisplayAlertRequest += DisplayAlertRequest;
			vm.ModelReady += ModelReady;

			base.OnAppearing();
		}

		/// <summary>
		/// async void because it is an event handler; the alert uses the page title and the message
		/// as body.
		/// </summary>
		async void DisplayAlertRequest(object sender, string e)
		{
			await DisplayAlert(Title, e, AppResources.OkButton);
		}

		protected override void OnDisappearing()
		{
			var vm = this.GetPageModel<AddQuestionModel>();
			this.GetPageModel<AddQuestionModel>().DisplayAlertRequest -= DisplayAlertRequest;
			vm.ModelReady -= ModelReady;

			base.OnDisappearing();
		}

		protected void ModelReady(object sender, bool e)
		{
		}
	}
}
