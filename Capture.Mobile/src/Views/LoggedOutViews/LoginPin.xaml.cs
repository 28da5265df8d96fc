/*
 * Code-behind for the PIN login page, which shows a navigation bar and hands its work to the bound
 * page model: it initialises the model when bound and runs the model's PIN login command on
 * completion.
 */
using FFImageLoading.Forms;
using System;
using Capture.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPin : Common.CaptureBasePage<LoginPinModel>
    {
        public LoginPin()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            InitializeComponent();
        }
        void LoginPin_Completed(object sender, EventArgs e)
        {
            this.GetPageModel<LoginPinModel>().LoginUsingPINCommand.Execute(e);
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs on every binding-context change, so each newly bound model gets initialised,
            // not only the first.
            this.GetPageModel<LoginPinModel>().Init();
        }
    }
}
