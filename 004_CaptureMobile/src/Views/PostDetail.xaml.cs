using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using Capture.Mobile.Common;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PostDetail : CaptureBasePage<PostDetailModel>
	{
		public PostDetail()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			var vm = this.GetPageModel();
			if (vm.Post == null)
			{
				// Post is not loaded yet, so the toolbar is decided once the model reports ready.
				vm.ModelReady += UpdateToolbar;
			}
			else
			{
				UpdateToolbar(this, true);
			}
			base.OnAppearing();
		}

		// Only enable Edit when the post belongs to logged inn user or logged in user has permission to manage posts
		void UpdateToolbar(object sender, bool e)
		{
			var vm = this.GetPageModel();
			// A null Post compares its null id against the user id, so a missing post falls
			// through to the role check instead of showing Edit.
			if (vm.Post?.CreatedByUserId != vm.LoggedInUserId)
			{
				var item = App.State.Employees.GetItem(x => x.UserId == vm.LoggedInUserId);
				if (item == null || !item.Roles.Any(r => r == OrganisationRole.IntranetAdmin || r == OrganisationRole.CompanyAdmin))
					return;
			}
			var toolBarItem = new ToolbarItem(AppResources.Edit, null, OnEditClicked, ToolbarItemOrder.Primary);
			// Matched by text so repeated appearances or a late ModelReady never add a second Edit
			// button.
			if (ToolbarItems.All(x => x.Text != toolBarItem.Text))
			{
				Device.BeginInvokeOnMainThread(() => ToolbarItems.Add(toolBarItem));
			}
		}

		protected override void OnDisappearing()
		{
			var vm = this.GetPageModel();
			// Unsubscribed here so a reused page does not stack handlers across appearances.
			vm.ModelReady -= UpdateToolbar;
			var toolBarItem = ToolbarItems.FirstOrDefault(x => x.Text == AppResources.Edit);
			if (toolBarItem != null)
				ToolbarItems.Remove(toolBarItem);
			base.OnDisappearing();
		}

		void OnEditClicked()
		{
			var vm = this.GetPageModel();
			vm.EditPostCommand.Execute(vm.Post);
		}
	}
}
