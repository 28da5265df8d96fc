/*
 * Base page for Xamarin.Forms pages bound to a page model of type T. On appearing it starts the
 * model's Init on a background task, fills an empty Title from the organisation settings, logs the
 * page type through Utils.SendDataToAmplitude, then awaits Init. On disappearing it tells the
 * model through OnNavigateAway.
 */
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CaptureBasePage<T> : ContentPage, IBasePage<T> where T : CaptureBasePageModel, IBasePageModel
    {
        /// <summary>
        /// An already-finished task, so awaiting modelTask returns at once when the page has no
        /// model.
        /// </summary>
        protected static readonly Task _completedTask = Task.FromResult(true);

        public CaptureBasePage()
        {
        }

        protected override async void OnAppearing()
        {
            var model = this.GetPageModel();

            var modelTask = _completedTask;

            if (model != null)
            {
                // Init runs off the UI thread, so the title and base.OnAppearing do not wait for
                // it.
                modelTask = Task.Run(() => model.Init());
            }

            if (App.State != null)
            {
                // Only an empty Title is replaced, so a title the page already set is kept.
                if (CaptureSettings.Instance?.Organisation != null && string.IsNullOrEmpty(Title))
                {
                    Title = CaptureSettings.Instance.Organisation.OrganisationName;
                }
            }

            Utils.SendDataToAmplitude("Page appearing " + typeof(T).FullName);

            base.OnAppearing();

            await modelTask;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var pageModel = this.GetPageModel();

            // As in OnAppearing, a page without a model has nothing to notify on
            // disappearing.
            pageModel?.OnNavigateAway();
        }
    }
}
