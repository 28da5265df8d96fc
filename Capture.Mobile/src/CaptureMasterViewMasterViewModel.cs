/*
 * Builds the side menu of a master-detail shell and exposes the signed-in user's avatar, initials,
 * name and organisation for binding. Init fills the profile fields, reads the stored "Config", and
 * assembles the menu items in display order, gating some items by enabled feature and by the Admin
 * role. Each item wraps an async lambda in a Command. Most of these lambdas go through
 * FullNavigate, which resets the detail stack and closes the menu, while Messaging and Logout
 * replace the app root instead. Every property setter raises PropertyChanged only when the new
 * value differs from the stored one.
 */
using System;
using System.Threading.Tasks;
using Capture.Common;
using Capture.Common.Models;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Capture.Mobile.Common;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.LoggedOutViewModels;
using Capture.Mobile.Views;
using Capture.Mobile.Views.PhotoBook;
using Capture.Mobile.Views.SmsEmail;
using Capture.Mobile.Views.Payments;
using WELVOTO.Mobile.Core.State;
using Xamvvm;
using Capture.Mobile.Extensions;
using Version.Plugin;
using Plugin.Connectivity;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.State;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Sync;
using Plugin.DeviceInfo;
using Capture.Mobile.Shared.ReadModels;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Capture.Mobile.Shared;

namespace Capture.Mobile
{
    public class CaptureMasterViewMasterViewModel : CaptureBasePageModel
    {
		/// <summary>
		/// Raised with the localized no-internet text when an online-only item is tapped without
		/// connectivity; subscribers get the message as the string argument.
		/// </summary>
		public event EventHandler<string> DisplayAlertRequest;
		ObservableCollection<CaptureMasterViewMenuItem> captureMasterViewMenuItems;
		public ObservableCollection<CaptureMasterViewMenuItem> CaptureMasterViewMenuItems
		{
			get => captureMasterViewMenuItems;
			private set
			{
				// object.Equals on a collection compares references, so assigning the same
				// instance again raises nothing, and changes inside the collection are not
				// reported here.
				if (object.Equals(captureMasterViewMenuItems, value))
					return;
				captureMasterViewMenuItems = value;
				OnPropertyChanged(nameof(CaptureMasterViewMenuItems));
			}
		}

		ImageSource hamburgerIcon;
		Guid userId;
		string avatarBackground;
		string userDisplayName;
		ImageSource backgroundImage;
		ImageSource editIcon;
		string organisationName;
		ICommand editAccount;
		Avatar profileAvatar;
		string initials;

		public CaptureMasterViewMasterViewModel()
		{
			// Gives the avatar a default background from the "Primary" style colour, so it has a
			// value before Init runs or when no employee record is found.
			this.AvatarBackground = ((Color)new Styles()["Primary"]).GetHexString();
		}

		/// <summary>
		/// Wraps the action in a Xamarin.Forms Command; the async lambdas passed in run as async
		/// void, so the command does not wait for them to finish.
		/// </summary>
		private CaptureMasterViewMenuItem newMenuItem(string title, ImageSource icon, Action lambda)
		{
			return new CaptureMasterViewMenuItem
			{
				Title = title,
				Icon = icon,
				Command = new Command(lambda)
			};
		}

		internal override async Task Init()
		{
			// This id drives the employee lookup, the fallback avatar lookup and the Create
			// Observation page.
			this.UserId = DeviceSettings.Instance.UserId;

			// Get their avatar from employee state for the backgroudn colour
			if (App.Current != null &&  App.State?.Employees != null)
			{
				// emp is null when no employee matches, and the next line then falls back to the
				// "Primary" colour.
				var emp = App.State?.Employees.GetItem(x => x.UserId == this.UserId);
				this.AvatarBackground = emp?.AvatarBackgroundColor ?? ((Color)new Styles()["Primary"]).GetHexString();

				if (emp != null)
				{
					Avatar profileAvatar = null;
					string initials = null;
					// Fills the avatar and the initials through out parameters; either may come
					// back null.
					Capture.Common.Common.Utils.GetInitialsAvatarDisplayNameToProfile(emp.Avatar, emp.DisplayName, out profileAvatar, out initials);
					this.ProfileAvatar = profileAvatar;
					this.Initials = initials;
				}
			}

			// The remote lookup runs only when neither value was set, for example when the
			// employee state is absent or has no matching user.
			if (this.ProfileAvatar == null && this.Initials == null)
			{
				var initialObject = await new UserAvatarInitial().GetUserAvatarInitialsFromUserId(this.UserId);
				this.ProfileAvatar = initialObject.Avatar;
				this.Initials = initialObject.Initials;
			}

			this.HamburgerIcon = ResourceImage.Hamburger;
			// String concatenation treats null as empty, so a first name "Ann" with a null last
			// name gives "Ann ".
			this.UserDisplayName = CaptureSettings.Instance.LoggedInUser.FirstName + " " + CaptureSettings.Instance.LoggedInUser.LastName;
			this.BackgroundImage = ResourceImage.BackgroundImage;
			this.EditIcon = ResourceImage.EditIcon;
			this.OrganisationName = CaptureSettings.Instance.Organisation?.OrganisationName;

			// config may be null, so every feature check below tests it first; without config only
			// the ungated items and the admin-only items appear.
			var config =  await LocalStorage.GetSingleValueByKeyAsync<Config>("Config");

			this.EditAccount = new Xamvvm.BaseCommand(async (param) =>
			{
				await FullNavigate<EditAccount, EditAccountPageModel>(new EditAccountPageModel(), true);
			});

			// Read once here and captured by the Nursery Management and Device Registration
			// lambdas; below 5 those items show an unsupported-feature alert instead of
			// navigating.
			int majorVersion = CrossDeviceInfo.Current.VersionNumber.Major; 

			// List order is display order: these three first, then the gated items, then About,
			// Help, Settings, Documents and Logout last.
			var menuItems = new List<CaptureMasterViewMenuItem>
			{
				newMenuItem(AppResources.CreateObservation, ResourceImage.AddObservationIcon, async () =>
				{
					await FullNavigate<CreateObservation, CreateObservationPageModel>(new CreateObservationPageModel(Guid.Empty, this.UserId, null), avoidUi: false);
				}),
				newMenuItem(AppResources.Notifications, ResourceImage.NotificationIcon, async () =>
				{
					await FullNavigate<NotificationsPage, NotificationsPageModel>(new NotificationsPageModel(), avoidUi: false);
				}),
				newMenuItem(AppResources.Reports, ResourceImage.ReportsIcon, async () =>
				{
					// Connectivity is checked when the item is tapped, not when the menu is built.
					if (CrossConnectivity.Current.IsConnected)
						await FullNavigate<Reports, ReportsPageModel>(new ReportsPageModel("#compilereports", false));
					else
						DisplayAlertRequest?.Invoke(this, AppResources.NoInternet);
				}),
			};
			// Payments needs both the feature flag and the Admin role; Messaging and PhotoBooks
			// below follow the same rule, while Sms and Email need only the feature.
			if(config != null && config.Features.Contains(Feature.Payments) && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
			{
				menuItems.Add(newMenuItem(AppResources.Payments, ResourceImage.PaymentsIcon, async () =>
				{
					await FullNavigate<PaymentsMenu, PaymentsMenuModel>(new PaymentsMenuModel());
				}));
			}
			if (config != null && config.Features.Contains(Feature.Sms))
			{
				menuItems.Add(newMenuItem(AppResources.Sms, ResourceImage.SmsIcon, async () =>
				{
					await FullNavigate<Sms, SmsPageModel>(new SmsPageModel());
				}));
			}
			if (config != null && config.Features.Contains(Feature.Email))
				menuItems.Add(newMenuItem(AppResources.Email, ResourceImage.EmailIcon, async () => await FullNavigate<Email, EmailModel>(new EmailModel())));

			// My Key Children and Attendance are added for every user, whatever the config or
			// roles.
			menuItems.Add(newMenuItem("My Key Children", ResourceImage.AddObservationIcon, async () =>
			{
				await FullNavigate<MyKeyChildren, MyKeyChildrenModel>(new MyKeyChildrenModel());
			}));
			menuItems.Add(newMenuItem("Attendance", ResourceImage.AttendanceIcon, async () =>
			{
				await FullNavigate<Views.Attendance.SelectRoom, Views.Attendance.SelectRoomModel>(new Views.Attendance.SelectRoomModel());
			}));

			if (config != null && config.Features.Contains(Feature.Messaging) && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
			{
				menuItems.Add(newMenuItem(AppResources.Messaging, ResourceImage.MessagesMenu, async () =>
				{
					// Messaging swaps the whole app root rather than pushing a page into the
					// detail stack.
					await this.SetNewRoot<Capture.Mobile.ViewModels.MessagingAppModel>(true);
				}));
			}

			if (config != null && config.Features.Contains(Feature.PhotoBook) && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
			{
				menuItems.Add(newMenuItem(AppResources.PhotoBooks, ResourceImage.PhotoBookMenuIcon, async () =>
				{
					await FullNavigate<PhotoBookMenu, PhotoBookMenuModel>(new PhotoBookMenuModel());
				}));
			}

			// Adds three admin items; the first two open the reports web view at different routes,
			// and the third opens the Admin page.
			if (CaptureSettings.Instance.Roles != null && CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin))
			{
				menuItems.Add(newMenuItem(AppResources.NurseryManagement, ResourceImage.ManageIcon, async () =>
				{
					// Both conditions are needed: a major version of 5 or more, then a live
					// connection; otherwise the user sees an alert.
					if(majorVersion >= 5)
					{
						if (CrossConnectivity.Current.IsConnected)
							await FullNavigate<Reports, ReportsPageModel>(new ReportsPageModel("#home", true));
						else
							DisplayAlertRequest?.Invoke(this, AppResources.NoInternet);
					}
					else
						await new Page().DisplayAlert(AppResources.Oops, AppResources.FeatureNotSupportedError, AppResources.OkButton);
				}));

				menuItems.Add(newMenuItem(AppResources.DeviceRegistration, ResourceImage.RegisterDeviceIcon, async () =>
				{
					if(majorVersion >= 5)
					{
						if (CrossConnectivity.Current.IsConnected)
							await FullNavigate<Reports, ReportsPageModel>(new ReportsPageModel("#account/3", true));
						else
							DisplayAlertRequest?.Invoke(this, AppResources.NoInternet);
					}
					else
						await new Page().DisplayAlert(AppResources.Oops, AppResources.FeatureNotSupportedError, AppResources.OkButton);
				}));

				menuItems.Add(newMenuItem("Admin", ResourceImage.ManageIcon, async () => await FullNavigate<Admin, AdminPageModel>(new AdminPageModel())));
			}

			menuItems.Add(newMenuItem(AppResources.About, ResourceImage.InfoIcon, async () =>
			{
				await FullNavigate<Info, InfoPageModel>(new InfoPageModel());
			}));
			menuItems.Add(newMenuItem(AppResources.Help, ResourceImage.HelpIcon, async () =>
			{
				await FullNavigate<Help, HelpPageModel>(new HelpPageModel());
			}));
			menuItems.Add(newMenuItem("Settings", ResourceImage.ManageIcon, async () =>
			{
				await FullNavigate<SettingsView, Settings>(new Settings(), true);
			}));
			menuItems.Add(newMenuItem("Documents", ResourceImage.DocumentsIcon, async () =>
			{
				await FullNavigate<DocumentsView, Documents>(new Documents(), avoidUi: false);
			}));
			menuItems.Add(newMenuItem(AppResources.Logout, ResourceImage.LogoutIcon, async () =>
			{
				// The stored user id is cleared before the logged-out root is set, so the new root
				// starts with no signed-in user.
				DeviceSettings.Instance.UserId = Guid.Empty;
				await this.SetNewRoot<Capture.Mobile.ViewModels.LoggedOutViewModels.LoggedOutNavigationModel>(true);
			}));

			// Assigning one new collection raises a single PropertyChanged for the whole menu
			// rather than one notification per item.
			this.CaptureMasterViewMenuItems = new ObservableCollection<CaptureMasterViewMenuItem>(menuItems);

			// Runs the base initialisation only after the menu and profile fields are filled.
			await base.Init();
		}

		/// <summary>
		/// Shows page type T in the detail area and then hides the menu. Example: with stack [Home,
		/// Reports], tapping Notifications pops to Home without animation and then pushes
		/// Notifications. The same-page check uses only the type, so tapping Nursery Management
		/// while a Reports page is on top just closes the menu, even though the route differs.
		/// </summary>
		async Task FullNavigate<T, T2>(T2 vm, bool avoidUi = false)
			where T : CaptureBasePage<T2>
			where T2 : CaptureBasePageModel
		{
			// The current page's parent is taken as the MasterDetailPage whose Detail stack is
			// reset below.
			var masterDetail = ((Page)this.GetCurrentPage()).Parent as MasterDetailPage;
			var stack = ((MasterDetailPage)masterDetail).Detail.Navigation.NavigationStack;

			// Don't navigate to the same page
			if (stack.LastOrDefault() is T)
			{
				((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = false;
				return;
			}

			if (stack.Count > 1)
				await masterDetail.Detail.Navigation.PopToRootAsync(false);

			// avoidUi is passed on as avoidUiThread; Edit Account and Settings pass true, and the
			// other callers pass false.
			await this.Navigate<T2>(vm, avoidUiThread: avoidUi);

			((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = false;
		}

		/// <summary>
		/// Like the other properties below, this setter returns early on equal values, so
		/// re-running Init does not re-notify bindings.
		/// </summary>
		public ImageSource HamburgerIcon
		{
			get => hamburgerIcon;
			set
			{
				if (object.Equals(hamburgerIcon, value))
					return;
				hamburgerIcon = value;
				OnPropertyChanged(nameof(HamburgerIcon));
			}
		}

		public Guid UserId
		{
			get => userId;
			private set
			{
				// Guid compares by value, so setting the same id again raises nothing.
				if (userId == value)
					return;
				userId = value;
				OnPropertyChanged(nameof(UserId));

			}
		}

		public string AvatarBackground
		{
			get => avatarBackground;
			set
			{
				// Ordinal comparison means "#ABC" and "#abc" count as different and do raise a
				// change.
				if (string.Equals(avatarBackground, value, StringComparison.Ordinal))
					return;
				avatarBackground = value;

				OnPropertyChanged(nameof(AvatarBackground));
			}
		}

		public string UserDisplayName
		{
			get => userDisplayName;
			private set
			{
				if (string.Equals(userDisplayName, value, StringComparison.Ordinal))
					return;
				userDisplayName = value;
				OnPropertyChanged(nameof(UserDisplayName));
			}
		}

		/// <summary>
		/// Private setter: only Init assigns the background image.
		/// </summary>
		public ImageSource BackgroundImage {
			get => backgroundImage;
			private set
			{
				if (object.Equals(backgroundImage, value))
					return;
				backgroundImage = value;
				OnPropertyChanged(nameof(BackgroundImage));
			}
		}


		public ImageSource EditIcon
		{
			get => editIcon;
			set
			{
				if (object.Equals(editIcon, value))
					return;
				editIcon = value;
				OnPropertyChanged(nameof(EditIcon));
			}
		}

		public string OrganisationName
		{
			get => organisationName;
			private set
			{
				if (string.Equals(organisationName, value, StringComparison.Ordinal))
					return;
				organisationName = value;
				OnPropertyChanged(nameof(OrganisationName));
			}
		}

		/// <summary>
		/// Set once in Init to a command that opens Edit Account with avoidUi true.
		/// </summary>
		public ICommand EditAccount {
			get => editAccount;
			set
			{
				if (object.Equals(editAccount, value))
					return;
				editAccount = value;
				OnPropertyChanged(nameof(EditAccount));
			}
		}

		/// <summary>
		/// Filled from the employee record or the remote lookup in Init; it may remain null when
		/// only initials are available.
		/// </summary>
		public Avatar ProfileAvatar
		{
			get => profileAvatar;
			set
			{
				if (object.Equals(profileAvatar, value))
					return;
				profileAvatar = value;
				OnPropertyChanged(nameof(ProfileAvatar));
			}
		}

		/// <summary>
		/// Initials sit next to ProfileAvatar, and Init fetches both remotely only when both are
		/// still null.
		/// </summary>
		public string Initials
		{
			get => initials;
			set
			{
				if (string.Equals(initials, value, StringComparison.Ordinal))
					return;
				initials = value;
				OnPropertyChanged(nameof(Initials));
			}
		}
	}
}
