/*
 * Code-behind for a payment-request page that switches which sections and toolbar items are shown,
 * driven by events from its page model and by its own controls. OnAppearing subscribes handlers to
 * four model events and sets the date picker formats. The handlers set StackLayout visibility
 * flags, mostly in complementary pairs. Amount changes, whether pushed by the model or typed by
 * the user, call GetTransactionFees on the model. OnDisappearing calls RemovePageTypeFromCache for
 * this page model type.
 */
using System.Globalization;
using System.Linq;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.Payments
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreatePaymentRequest : CaptureBasePage<CreatePaymentRequestModel>
	{
		readonly StackLayout _layout;
		public CreatePaymentRequest()
		{
			InitializeComponent();
			SListItems.ItemTemplate = CreateItemisedEntryTemplate();

			_layout = new StackLayout { Padding = 10, BackgroundColor = Color.White };
		}

		public void UpdateBillingItems()
		{
			SListItems.ForceLayout();
		}


		protected override void OnDisappearing()
		{
			this.RemovePageTypeFromCache<CreatePaymentRequestModel>();
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			var pageModel = this.GetPageModel<CreatePaymentRequestModel>();
			pageModel.HideAndDisplayPaymentsScreen += HideAndDisplayPayments;
			pageModel.HideAndDisplayItemisedScreen += HideAndDisplayItemisedBilling;
			pageModel.HideAndDisplayPaymentsRemainderNumberOfDays += HideAndDisplayRemainderNumberOfDays;
			pageModel.UpdateAmount += UpdateAmountText;

			// The format is read from the current culture on every appearance, so both pickers
			// follow the culture active when the page is shown.
			FirstDueDatePicker.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			DueDatePicker.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			base.OnAppearing();
		}

		public void HideAndDisplayPayments(object sender, bool displayPayments)
		{
			// The Done item calls this same handler with false, which returns from member
			// selection to the request form.
			var doneButtonToolBarItem = new ToolbarItem(Resx.AppResources.Done, null, () => HideAndDisplayPayments(null, false), ToolbarItemOrder.Primary, 0);
			var vm = this.GetPageModel<CreatePaymentRequestModel>();
			// Visibility and toolbar changes are dispatched to the main thread, whichever thread
			// raised the event.
			Device.BeginInvokeOnMainThread(() =>
			{
				SlSelectMembers.IsVisible = displayPayments;
				SlPaymentRequest.IsVisible = !displayPayments;
				if (displayPayments)
				{
					NavigationPage.SetHasBackButton(this, false);
					ToolbarItems.Clear();
					if (ToolbarItems.All(x => x.Text != doneButtonToolBarItem.Text))
					{
						ToolbarItems.Add(doneButtonToolBarItem);
					}
				}
				else
				{
					NavigationPage.SetHasBackButton(this, true);
					if (ToolbarItems.Any())
					{
						ToolbarItems.Clear();
					}
				}
				// Members text is refreshed in both branches, after the visibility switch.
				vm.UpdateMembersText();
			});
		}

		void UpdateAmountText(object sender, string amount)
		{
			AmountEntry.Text = amount;
			// The fees are recomputed each time the model pushes a new amount, as they are when
			// the entry loses focus.
			this.GetPageModel<CreatePaymentRequestModel>().GetTransactionFees();
		}

		/// <summary>
		/// Fired when the Itemised Billing screen needs to be displayed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="displayItemisedBilling"></param>
		void HideAndDisplayItemisedBilling(object sender, bool displayItemisedBilling)
		{
			//if true then display the edit the individual items/amounts screen
			//false display the create screen
			SlPaymentRequest.IsVisible = !displayItemisedBilling;
			// The request form and the itemised editor are always set to opposite visibility.
			SlItemisedBilling.IsVisible = displayItemisedBilling;
		}

		void HideAndDisplayRemainderNumberOfDays(object sender, bool display)
		{
			RemainderDaysLayout.IsVisible = display;
		}

		void RecurringPayment_OnToggled(object sender, ToggledEventArgs e)
		{
			var createPaymentRequestModel = this.GetPageModel<CreatePaymentRequestModel>();
			// Switching on shows the recurring layouts and hides the due and title layouts.
			// Switching off reverses this and always shows the remainder-days section.
			if (e.Value)
			{
				// Only when SelectedIndex is -1 is the remainder-days section hidden; otherwise
				// its visibility is left unchanged.
				if (createPaymentRequestModel.SelectedIndex == -1)
				{
					RemainderDaysLayout.IsVisible = false;
				}

				createPaymentRequestModel.Request.IsRecurringPayment = true;

				RecurringLayout.IsVisible = true;
				DueLayout.IsVisible = false;
				createPaymentRequestModel.IsBtnNotesVisible = true;
				createPaymentRequestModel.IsNotesVisible = false;
				TitleLayout.IsVisible = false;
				RecLayout.IsVisible = true;
				BtnNotes.IsVisible = true;
			}
			else
			{
				TitleLayout.IsVisible = true;
				RecLayout.IsVisible = false;
				createPaymentRequestModel.Request.IsRecurringPayment = false;

				RemainderDaysLayout.IsVisible = true;
				RecurringLayout.IsVisible = false;
				DueLayout.IsVisible = true;
				createPaymentRequestModel.IsNotesVisible = true;
			}
		}

		/// <summary>
		/// Fired when the control is unfocused.
		/// </summary>
		void OnAmountUnfocused(object sender, FocusEventArgs e)
		{
			// This covers amounts typed by hand, which do not go through UpdateAmountText.
			this.GetPageModel<CreatePaymentRequestModel>().GetTransactionFees();
		}
	}
}
