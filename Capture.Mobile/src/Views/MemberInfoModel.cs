/*
 * Page model for one member's info screen. Init derives the display text for age and date of birth
 * from the MemberSummary passed to the constructor, and sets the diary access flags from the
 * logged-in user's roles. It also builds the commands and the six diary-entry shortcuts that
 * navigate to other page models. Each property setter raises a change notification only when the
 * value actually differs. The commands and DiaryNavigationItems stay null until Init has run.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using Capture.Mobile.Resx;
	using Capture.Mobile.Shared.Enums;
	using Capture.Mobile.Shared.ReadModels;
	using Capture.Mobile.ViewModels;
	using Capture.Mobile.Views.DailyDiary;
	using WELVOTO.Mobile.Core.Utils;

	public class MemberInfoModel : CaptureBasePageModel
	{
		public MemberInfoModel(MemberSummary member)
		{
			this.Member = member;
		}

		private string _ageInMonths;

		/// <summary>
		/// The setters below all follow the same pattern: equal values return early, so bindings
		/// are not refreshed for an unchanged value.
		/// </summary>
		public string AgeInMonths
		{
			get => _ageInMonths;
			private set
			{
				if (string.Equals(_ageInMonths, value))
					return;

				_ageInMonths = value;
				OnPropertyChanged();
			}
		}

		private string _dateOfBirth;

		public string DateOfBirth
		{
			get => _dateOfBirth;
			private set
			{
				if (string.Equals(_dateOfBirth, value))
					return;

				_dateOfBirth = value;
				OnPropertyChanged();
			}
		}

		private bool _isDiaryCreatable;

		public bool IsDiaryCreatable
		{
			get => _isDiaryCreatable;
			private set
			{
				if (_isDiaryCreatable == value)
				{
					return;
				}

				_isDiaryCreatable = value;
				OnPropertyChanged();
			}
		}

		private string _restrictedDiaryMessage;

		public string RestrictedDiaryMessage
		{
			get => _restrictedDiaryMessage;
			private set
			{
				if (string.Equals(_restrictedDiaryMessage, value))
				{
					return;
				}

				_restrictedDiaryMessage = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// This is 0 when the restricted-access message is empty and 10 when it is shown, so the
		/// view can collapse or reveal that row.
		/// </summary>
		private int _restrictedDiaryRowHeight;

		public int RestrictedDiaryRowHeight
		{
			get => _restrictedDiaryRowHeight;
			private set
			{
				if (_restrictedDiaryRowHeight == value)
				{
					return;
				}

				_restrictedDiaryRowHeight = value;
				OnPropertyChanged();
			}
		}

		private ICommand _viewObservationsCommand;

		public ICommand ViewObservationsCommand
		{
			get => _viewObservationsCommand;
			private set
			{
				if (Equals(_viewObservationsCommand, value))
				{
					return;
				}

				_viewObservationsCommand = value;
				OnPropertyChanged();
			}
		}

		private ICommand _viewDiaryCommand;

		public ICommand ViewDiaryCommand
		{
			get => _viewDiaryCommand;
			private set
			{
				if (Equals(_viewDiaryCommand, value))
				{
					return;
				}

				_viewDiaryCommand = value;
				OnPropertyChanged();
			}
		}

		private ObservableCollection<NavigationItem> _diaryNavigationItems;
		public ObservableCollection<NavigationItem> DiaryNavigationItems
		{
			get => _diaryNavigationItems;
			private set
			{
				if (Equals(_diaryNavigationItems, value))
				{
					return;
				}

				_diaryNavigationItems = value;
				OnPropertyChanged();
			}
		}

		internal override Task Init()
		{
			// With a null Member, the access flags and text keep their defaults (false, null, 0),
			// but the commands and navigation items are still built.
			if (Member != null)
			{
				var roles = CaptureSettings.Instance.LoggedInUser.Roles;
				// Holding any one of these three roles is enough to allow diary creation.
				if (roles.Contains(OrganisationRole.Admin) 
				    || roles.Contains(OrganisationRole.CarerManagement) 
				    || roles.Contains(OrganisationRole.PracticeNurses))
				{
					this.IsDiaryCreatable = true;
					this.RestrictedDiaryMessage = string.Empty;
					this.RestrictedDiaryRowHeight = 0;
				}
				else
				{
					this.IsDiaryCreatable = false;
					this.RestrictedDiaryMessage = "Restricted access";
					this.RestrictedDiaryRowHeight = 10;
				}

				// The age and date of birth are only shown for a birth date earlier than now; a
				// missing or future date clears both to empty strings.
				if (Member.DateOfBirth.HasValue
				    && Member.DateOfBirth.Value < DateTime.UtcNow)
				{
					// The month count uses month and year only, ignoring the day. For a birth date
					// of 15 March 2020 and a current date of 10 January 2022, this gives 1 - 3 +
					// 12 * 2 = 22 months. For 31 January to 1 February, it already counts 1.
					var months = Math.Abs(DateTime.UtcNow.Month - Member.DateOfBirth.Value.Month + 12 *
					                         (DateTime.UtcNow.Year - Member.DateOfBirth.Value.Year));
					AgeInMonths = $"{months} Months";

					var dateDayPrefix = Member.DateOfBirth.Value.ToDateDaySuffix();
					// The day number, its suffix and the month/year pattern form the displayed
					// date, as in 15 + suffix + March 2020.
					DateOfBirth = $"{Member.DateOfBirth.Value.Day}{dateDayPrefix} {Member.DateOfBirth.Value:MMMM yyyy}";
				}
				else
				{
					AgeInMonths = string.Empty;
					DateOfBirth = string.Empty;
				}
			}

			// Both commands navigate for the MemberSummary passed as the command parameter, not
			// for Member. Any other parameter type does nothing.
			ViewObservationsCommand = new Command(async param =>
			{
				if (param is MemberSummary item)
				{
					var vm = new TimelineViewModel(item.Id);
					vm.PageTitle = $"{item.FullName}'s Posts";
					await NavigateWithNewInstance(vm);
				}
			});

			ViewDiaryCommand = new Command(async param =>
			{
				if (param is MemberSummary item)
				{
					var vm = new DiaryModel(item);
					await SafeNavigate(vm);
				}
			});

			// Each shortcut ignores its command parameter and opens an entry of one fixed type.
			// The labels do not always match the type: Changed maps to Nappy and Update maps to
			// General.
			DiaryNavigationItems = new ObservableCollection<NavigationItem>
			{
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.ArrivedIcon, 
					 Label = AppResources.Arrived, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.Arrival);
					 }), 
				 },
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.ChangedIcon, 
					 Label = AppResources.Changed, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.Nappy);
					 }), 
				 },
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.UpdateIcon, 
					 Label = AppResources.Update, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.General);
					 }), 
				 },
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.FoodIcon, 
					 Label = AppResources.Food, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.Food);
					 }), 
				 },
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.SleepIcon, 
					 Label = AppResources.Sleep, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.Sleep);
					 }), 
				 },
				 new NavigationItem
				 {
					 BackgroundColour = "#ffffff00", 
					 Icon = ResourceImage.DepartedIcon, 
					 Label = AppResources.Departed, 
					 NavigationCommand = new Command(async param =>
					 {
						 await RedirectToEntryComponent(DiaryEntryType.Departure);
					 }), 
				 },
			};

			return base.Init();
		}

		private async Task RedirectToEntryComponent(DiaryEntryType entryType)
		{
			// Always uses this page's Member and the current UTC time, so the entry is stamped at
			// the moment of the tap.
			var vm = new DiaryEntryModel(Member, entryType, DateTime.UtcNow, null);
			await SafeNavigate(vm);
		}

		/// <summary>
		/// Member is set only by the constructor and never replaced, so Init and every shortcut
		/// read the same member.
		/// </summary>
		public MemberSummary Member { get; }
	}
}
