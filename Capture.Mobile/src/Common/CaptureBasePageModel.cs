/*
 * Base class for the app's page models: it builds navigation commands and pushes pages through the
 * Xamvvm factory while guarding against overlapping pushes. Two flags do the guarding. _navigating
 * disables every command built here while a push is in progress. Active makes NavigationCanPush
 * answer true once and false after that, until OnNavigateAway or a failed push clears it. When a
 * push throws InvalidOperationException, the model resets Active and replaces the navigation root
 * with a fallback page model. Alert helpers show dialogs on the current main page.
 */
using System;
using System.Windows.Input;
using Capture.Mobile.Extensions;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CaptureBasePageModel : BasePageModel, INavigationCanPush
    {
        /// <summary>
        /// One shared, already-completed task, returned wherever an async-shaped method has no work
        /// to wait on.
        /// </summary>
        protected static readonly System.Threading.Tasks.Task _completedTask = System.Threading.Tasks.Task.FromResult(true);
        protected bool Active = false;
        private bool _navigating;
        internal virtual System.Threading.Tasks.Task Init()
        {
            return _completedTask;
        }
        internal virtual void OnNavigateAway()
        {
            Active = false;
        }

        public override bool NavigationCanPush()
        {
            // The first call claims the page and returns true; any later call returns false until
            // Active is cleared again, which blocks a second push.
            if (Active) return false;
            Active = true;
            return true;
        }

        /// <summary>
        /// Every variant sets CanExecute to !_navigating, so a button bound to one of these
        /// commands is disabled while a push from this model is under way.
        /// </summary>
        protected ICommand GetNavigationCommand<T>() where T : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                await SafeNavigate<T>();
            }, () => !_navigating);
        }
        /// <summary>
        /// The factory receives the command parameter, for example a tapped list item, and builds
        /// the target page model from it.
        /// </summary>
        protected ICommand GetNavigationCommand<T>(Func<object, T> model) where T : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                await SafeNavigate(model(param));
            }, () => !_navigating);
        }

        protected ICommand GetNavigationCommand<T, TFallBackModel>() where T : class, IBasePageModel where TFallBackModel : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                await SafeNavigate<T, TFallBackModel>();
            }, () => !_navigating);
        }
        protected ICommand GetNavigationCommand<T, TFallBackModel>(Func<object, T> model) where T : class, IBasePageModel where TFallBackModel : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                await SafeNavigate<T, TFallBackModel>(model(param));
            }, () => !_navigating);
        }

        /// <summary>
        /// additionalTask runs synchronously before navigation starts, so its side effects are
        /// visible to the page being pushed.
        /// </summary>
        protected ICommand GetNavigationCommand<T>(Action additionalTask) where T : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                additionalTask();
                await SafeNavigate<T>();
            }, () => !_navigating);
        }

        protected ICommand GetNavigationCommand<T>(Func<object, T> model, Action additionalTask) where T : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                additionalTask();
                await SafeNavigate(model(param));
            }, () => !_navigating);
        }

        /// <summary>
        /// Same as the factory overload, but uses NavigateWithNewInstance, which builds a fresh
        /// page instead of reusing a cached one.
        /// </summary>
        protected ICommand GetNavigationCommandWithNewInstance<T>(Func<object, T> model) where T : class, IBasePageModel
        {
            return new BaseCommand(async (param) =>
            {
                await NavigateWithNewInstance(model(param));
            }, () => !_navigating);
        }

        public event EventHandler NavigationStarted;

        /// <summary>
        /// Raises NavigationStarted, then pushes a cached page for the model (or for T when model
        /// is null) on top of the current page.
        /// </summary>
        protected async System.Threading.Tasks.Task SafeNavigate<T>(T model = null)
            where T : class, IBasePageModel
        {
            try
            {
                NavigationStarted?.Invoke(this, null);
                _navigating = true;
                var page = this.GetPageFromCache(model);
                var currentPage = this.GetCurrentPage<CaptureBasePageModel>();
                await XamvvmCore.CurrentFactory.PushPageAsync(currentPage, page);
                _navigating = false;
            }
            catch (InvalidOperationException e)
            {
                // Clears Active so NavigationCanPush can succeed again, then rebuilds the
                // navigation stack rooted at LoggedInAppModel.
                Active = false;
                await this.SetNewRoot<LoggedInAppModel>();
            }
        }

        protected async System.Threading.Tasks.Task SetRootWithPage<T>(IBasePage<T> page) where T : class, IBasePageModel
        {
            Active = false;
            await this.SetNewRootWithPage(page);
        }

        /// <summary>
        /// Identical flow to SafeNavigate, except the page comes from GetPageAsNewInstance rather
        /// than the page cache.
        /// </summary>
        protected async System.Threading.Tasks.Task NavigateWithNewInstance<T>(T model = null)
            where T : class, IBasePageModel
        {
            try
            {
                NavigationStarted?.Invoke(this, null);
                _navigating = true;
                var page = this.GetPageAsNewInstance<T>(model);
                var currentPage = this.GetCurrentPage<CaptureBasePageModel>();
                await XamvvmCore.CurrentFactory.PushPageAsync(currentPage, page);
                _navigating = false;
            }
            catch (InvalidOperationException e)
            {
                Active = false;
                await this.SetNewRoot<LoggedInAppModel>();
            }
        }

        /// <summary>
        /// Like SafeNavigate, but a failed push falls back to a new root of the caller's
        /// TFallbackModel. Other exceptions are caught as well, so the call returns normally.
        /// </summary>
        protected async System.Threading.Tasks.Task SafeNavigate<T,TFallbackModel>(T model = null)
            where T : class, IBasePageModel where TFallbackModel : class, IBasePageModel
        {
            try
            {
                NavigationStarted?.Invoke(this, null);
                _navigating = true;
                var page = this.GetPageFromCache(model);
                var currentPage = this.GetCurrentPage<CaptureBasePageModel>();
                await XamvvmCore.CurrentFactory.PushPageAsync(currentPage, page);
                _navigating = false;
            }
            catch(InvalidOperationException e)
            {
                Active = false;
                await this.SetNewRoot<TFallbackModel>();
            }
            catch (Exception e)
            {
            }
        }

        protected async System.Threading.Tasks.Task DisplayAlert(string message)
        {
            await DisplayAlert(AppResources.Attention, message, AppResources.OkButton);
        }

        protected async System.Threading.Tasks.Task DisplayAlert(string titleText, string message, string cancel)
        {
            // The dialog is queued on the UI thread and not awaited, so this method returns before
            // the user dismisses the alert.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(titleText, message, cancel);
            });

            await _completedTask;
        }

        /// <summary>
        /// Runs on the calling thread and waits for the user's choice: true for the accept button,
        /// false for cancel.
        /// </summary>
        protected async System.Threading.Tasks.Task<bool> DisplayAlert(string titleText, string message, string accept, string cancel)
        {
            return await Application.Current.MainPage.DisplayAlert(titleText, message, accept, cancel);
        }
    }
}
