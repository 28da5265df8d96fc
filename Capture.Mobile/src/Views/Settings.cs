/*
 * Backs a settings screen with a back command, a command that forces a full timeline reload, two
 * device flags kept in DeviceSettings.Instance, and bindable Loading and Progress values. Init
 * attaches handlers to the static SyncChangesService progress events and OnNavigateAway detaches
 * them, so Loading and Progress follow a sync only while the page is active.
 */
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using Capture.Mobile.Resx;
using Xamarin.Essentials;
using Xamvvm;

namespace Capture.Mobile.Views
{

	public class Settings : Common.CaptureBasePageModel
	{
		private System.Windows.Input.ICommand _BackCommand;
		public System.Windows.Input.ICommand BackCommand
		{
			get
			{
				return _BackCommand;
			}
			private set
			{
				if (object.Equals(_BackCommand, value))
					return;
				else
					_BackCommand = value;
				OnPropertyChanged();
			}
		}

		private System.Windows.Input.ICommand _ClearCache;
		public System.Windows.Input.ICommand ClearCache
		{
			get
			{
				return _ClearCache;
			}
			private set
			{
				if (object.Equals(_ClearCache, value))
					return;
				else
					_ClearCache = value;
				OnPropertyChanged();
			}
		}
		private bool loading;
		public bool Loading
		{
			get => loading;
			set
			{
				if (loading == value)
					return;
				loading = value;
				OnPropertyChanged();
			}
		}

		private int progress = 0;
		public int Progress
		{
			get => progress;
			set
			{
				if (progress == value)
					return;
				progress = value;
				OnPropertyChanged();
			}
		}

		public bool ExperimentalFeatures
		{
			// A flag that was never set (null) reads as false, and the setter writes back to
			// DeviceSettings, so the value outlives this page model.
			get => DeviceSettings.Instance.EnableExperimentalFeatures.HasValue ? DeviceSettings.Instance.EnableExperimentalFeatures.Value : false;
			set
			{
				if (ExperimentalFeatures == value)
					return;
				DeviceSettings.Instance.EnableExperimentalFeatures = value;
				OnPropertyChanged();
			}
		}

		public bool DiagnosticFeatures
		{
			get => DeviceSettings.Instance.EnableDiagnosticFeatures.HasValue ? DeviceSettings.Instance.EnableDiagnosticFeatures.Value : false;
			set
			{
				if (DiagnosticFeatures == value)
					return;
				DeviceSettings.Instance.EnableDiagnosticFeatures = value;
				OnPropertyChanged();
			}
		}
		public Settings()
		{
			// Once the user confirms, LastChangeId is cleared before SyncChanges runs, so the sync
			// starts with no stored change marker, which is why the prompt warns that it may be
			// slow.
			ClearCache = new BaseCommand(async param =>
			   {
				   var m = "Are you sure you wish to proceed? Timeline will take a while to load, especially on slow connections.";
				   if (await DisplayAlert("Settings", m, AppResources.OkButton, AppResources.CancelButton))
				   {
					   (await SyncStore.Instance).LastChangeId = null;
					   await SyncChangesService.SyncChanges(((App)App.Current).AppSyncService);
				   }
			   });

			BackCommand = new BaseCommand(
				(obj) =>
				{
					// The cached Settings page model is dropped first so the next visit builds a
					// new one, and then the current page is asked to handle a back press.
					this.RemovePageTypeFromCache<Settings>();
					((Xamarin.Forms.Page)this.GetCurrentPage<Settings>()).SendBackButtonPressed();
				});
		}
		internal override System.Threading.Tasks.Task Init()
		{
			SyncChangesService.SyncProgressUpdated += RestService_SyncProgressUpdated;
			SyncChangesService.SyncProgressStarted += RestService_SyncProgressStarted;
			return base.Init();
		}

		internal override void OnNavigateAway()
		{
			// These events are static, so without removal they would keep this page model
			// referenced and keep updating it after it leaves.
			SyncChangesService.SyncProgressUpdated -= RestService_SyncProgressUpdated;
			SyncChangesService.SyncProgressStarted -= RestService_SyncProgressStarted;
			base.OnNavigateAway();
		}

		private void RestService_SyncProgressStarted(object sender, System.EventArgs e)
		{
			Loading = true;
		}

		private void RestService_SyncProgressUpdated(object sender, double e)
		{
			// The event reports a fraction, so 0.456 becomes Math.Round(45.6) = 46, and only a
			// value that reaches 1.0 (giving 100) ends Loading.
			Progress = (int)System.Math.Round(e * 100);
			if (Progress >= 100)
				Loading = false;
		}
	}
}
