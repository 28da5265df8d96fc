/*
 * Builds the payments menu's tiles and tells the page when the model is ready. The constructor
 * fills NavigationItems once: a create-request tile only when Roles contains SuperUser, then
 * Overdue and History for every user, each command navigating to a fresh page model through
 * SafeNavigate. Init fetches the organisation's payment provider info into PaymentsEnabled and
 * then queues OnModelReady on the main thread before awaiting the base Init. PaymentsEnabled is
 * null until that fetch returns, so the page should read it from the OnModelReady callback.
 */
namespace Capture.Mobile.Views.Payments
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Collections.ObjectModel;
	using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Common;
    using Shared.Enums;
    using Shared.ReadModels;
    using Services;
	using ViewModels;

	public class PaymentsMenuModel : CaptureBasePageModel
	{
		private readonly IOrganisationService _organisationService;

		/// <summary>
		/// Set by the page. When it is null no one is notified, and when it is set it receives this
		/// model as its parameter.
		/// </summary>
		public Command OnModelReady;

		public OrganisationPaymentProviderInfo PaymentsEnabled;

		private bool _loading;
		public bool Loading
		{
			get { return _loading; }
			set
			{
				if (_loading == value)
				{
					return;
				}

				_loading = value;
				OnPropertyChanged("Loading");
			}
		}

		private ObservableCollection<NavigationItem> _navigationItems;
		public ObservableCollection<NavigationItem> NavigationItems
		{
			get
			{
				return _navigationItems;
			}
			set
			{
				if (Equals(_navigationItems, value))
				{
					return;
				}

				_navigationItems = value;
				OnPropertyChanged("NavigationItems");
			}
		}

		public PaymentsMenuModel()
		{
			_organisationService = new OrganisationService();

			NavigationItems = new ObservableCollection<NavigationItem>();

			// A null Roles list hides the create tile instead of throwing.
			if (CaptureSettings.Instance.Roles != null && CaptureSettings.Instance.Roles.Contains(OrganisationRole.SuperUser))
			{
				NavigationItems.Add(new NavigationItem
				{
					BackgroundColour = "#0197FF",
					Icon = ResourceImage.AddPayment,
					Label = "Create Payment Request",
					NavigationCommand = new Command(async () => {
						await SafeNavigate(new CreatePaymentRequestModel());
					})
				});
			}

			NavigationItems.Add(new NavigationItem
			{
				BackgroundColour = "#0197FF",
				Icon = ResourceImage.PaymentOverdue,
				Label = "Overdue",
				NavigationCommand = new Command(async () => { await SafeNavigate(new PaymentsOverdueModel()); })
			});

			NavigationItems.Add(new NavigationItem
			{
				BackgroundColour = "#0197FF",
				Icon = ResourceImage.PyamentHistory,
				Label = "History",
				NavigationCommand = new Command(async () => { await SafeNavigate(new PaymentsHistoryModel()); })
			});
		}

		internal override async Task Init()
		{
			PaymentsEnabled = await _organisationService.GetOrganisationPaymentProviderInfo();

			// The callback is posted rather than run inline, so it runs on the UI thread whichever
			// thread the await resumed on.
			Device.BeginInvokeOnMainThread(() => {
				OnModelReady?.Execute(this);
			});
			await base.Init();
		}
	}
}
