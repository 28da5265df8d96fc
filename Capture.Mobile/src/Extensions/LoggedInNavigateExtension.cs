/*
 * Navigation helpers on page models that queue page changes onto the UI thread through the current
 * Xamvvm factory. SetNewRoot and SetNewRootWithPage replace the root and reset navigation. Both
 * Navigate overloads push a page onto a chosen host page and fall back to SetNewRoot when locating
 * the pages fails. Because the work is queued with BeginInvokeOnMainThread, the returned tasks
 * finish before the navigation runs, and errors inside the queued work do not reach these catch
 * blocks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Extensions
{
    public static class LoggedInNavigateExtension
    {
        public static async Task SetNewRoot<T>(this CaptureBasePageModel pageModel, bool clearCache = true) where T : class, IBasePageModel
        {
            try
            {
                // The inner catch sees only failures to queue the call and queues it once more;
                // the outer empty catch swallows anything that second attempt throws.
                try
                {
                    Device.BeginInvokeOnMainThread(() => XamvvmCore.CurrentFactory.SetNewRootAndResetAsync<T>(clearCache));
                }
                catch (Exception e)
                {
                    Device.BeginInvokeOnMainThread(() => XamvvmCore.CurrentFactory.SetNewRootAndResetAsync<T>(clearCache));
                }
            }
            catch { }

            // Awaiting an already completed task only lets the method be async; it finishes
            // synchronously.
            await Task.FromResult(0);
        }

        /// <summary>
        /// Installs the given page instance as the new root instead of resolving one for T.
        /// </summary>
        public static async Task SetNewRootWithPage<T>(this CaptureBasePageModel pageModel, IBasePage<T> page, bool clearCache = true) where T : class, IBasePageModel
        {
            try
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() => XamvvmCore.CurrentFactory.SetNewRootAndResetAsync<T>(page, clearCache));
                }
                catch (Exception e)
                {
                    Device.BeginInvokeOnMainThread(() => XamvvmCore.CurrentFactory.SetNewRootAndResetAsync<T>(page, clearCache));
                }
            }
            catch { }

            await Task.FromResult(0);
        }

        public static async Task Navigate<T>(this CaptureBasePageModel pageModel, T model = null, bool avoidUiThread = false) where T : class, IBasePageModel
        {
            try
            {
                //to solve the Navigation issue when the item menu using the NavigationPage
                var pageToPush = pageModel.GetPageFromCache(model);
                // If GetCurrentPage yields null or a non-Page, dereferencing Parent throws, and
                // the catch below resets the root to LoggedInAppModel.
                var currentPageTmp = ((pageModel.GetCurrentPage() as Page).Parent as NavigationPage);
                Page actualCurrentPage = null;

                if (currentPageTmp != null)
                    actualCurrentPage = currentPageTmp.CurrentPage;

                // The cached timeline page hosts the push when the current page has no
                // NavigationPage parent, and is always the host for modal pushes.
                var currentPage = pageModel.GetPageFromCache<TimelineViewModel>();

                // Skips the push when the target is already on top of that stack, avoiding a
                // duplicate entry.
                if (actualCurrentPage?.Navigation.NavigationStack.Last() == pageToPush)
                {
                    return;
                }

                // avoidUiThread awaits a modal push on the caller's thread instead of queueing a
                // normal push on the main thread.
                if (avoidUiThread)
                {
                    await XamvvmCore.CurrentFactory.PushModalPageAsync(currentPage, pageToPush);
                }
                else
                {
                    if (actualCurrentPage != null)
                    {
                        Device.BeginInvokeOnMainThread(() => ((IBaseFactoryNavigation)XamvvmCore.CurrentFactory).PushPageAsync((IBasePage<IBasePageModel>)actualCurrentPage, pageToPush, true));
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => ((IBaseFactoryNavigation)XamvvmCore.CurrentFactory).PushPageAsync((IBasePage<IBasePageModel>)currentPage, pageToPush, true));
                    }
                }
            }
            catch (Exception e4)
            {
                // Any exception on the synchronous path above resets the app to the logged-in
                // root.
                await pageModel.SetNewRoot<LoggedInAppModel>(true);
            }
        }

        /// <summary>
        /// Pushes a new instance of the page onto the cached current page
        /// </summary>
        /// <param name="pageModel"></param>
        public static async Task Navigate<T, TCurrentPageModel, TFallbackAppModel>(this CaptureBasePageModel pageModel, T model = null)
                   where T : class, IBasePageModel
                   where TCurrentPageModel : class, IBasePageModel
                   where TFallbackAppModel : class, IBasePageModel
        {
            //First to handle gracefully if there is an InvalidOperationException because no current page is found.
            try
            {
                // Requests a new page instance rather than the cached page used by the other
                // overload.
                var pageToPush = pageModel.GetPageAsNewInstance(model);
                var currentPage = pageModel.GetPageFromCache<TCurrentPageModel>();

                Device.BeginInvokeOnMainThread(() => XamvvmCore.CurrentFactory.PushPageAsync(currentPage, pageToPush, true));
            }
            catch (InvalidOperationException e)
            {
                // Other exception types propagate out of this method.
                await pageModel.SetNewRoot<TFallbackAppModel>(true);
            }
        }
    }
}
