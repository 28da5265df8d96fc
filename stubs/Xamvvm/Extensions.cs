// Stand-in for Xamvvm (not served here): the extension methods that page models, pages and the application call,
// written from the app's callers. They hand on to XamvvmCore.CurrentFactory.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamvvm
{
    /// <summary>
    /// Extension methods through which page models, pages and the application reach
    /// XamvvmCore.CurrentFactory. All of them forward to that factory except GetPageModel, which
    /// reads the page's BindingContext itself. The push and pop helpers first find the caller's
    /// page with GetCurrentPage and then pass that page to the factory.
    /// </summary>
    public static class PageModelExtensions
    {
        /// <summary>
        /// The cached page for TPageModel, built when there is none; a given model becomes its BindingContext.
        /// </summary>
        public static IBasePage<TPageModel> GetPageFromCache<TPageModel>(this IBasePageModel currentPageModel, TPageModel setPageModel = null) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.GetPageFromCache(setPageModel);
        }

        public static IBasePage<TPageModel> GetPageFromCache<TPageModel>(this Application application, TPageModel setPageModel = null) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.GetPageFromCache(setPageModel);
        }

        public static IBasePage<TPageModel> GetPageAsNewInstance<TPageModel>(this IBasePageModel currentPageModel, TPageModel setPageModel = null) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.GetPageAsNewInstance(setPageModel);
        }

        /// <summary>
        /// The page whose BindingContext is this model.
        /// </summary>
        public static IBasePage<TPageModel> GetCurrentPage<TPageModel>(this TPageModel pageModel) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.GetCurrentPage(pageModel);
        }

        public static bool RemovePageTypeFromCache<TPageModel>(this TPageModel pageModel) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.RemovePageTypeFromCache<TPageModel>();
        }

        public static Task<bool> PushPageAsync<TCurrentPageModel, TPageModel>(this TCurrentPageModel currentPageModel, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.PushPageAsync(currentPageModel.GetCurrentPage(), pageToPush, animate);
        }

        public static Task<bool> PushModalPageAsync<TCurrentPageModel, TPageModel>(this TCurrentPageModel currentPageModel, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.PushModalPageAsync(currentPageModel.GetCurrentPage(), pageToPush, animate);
        }

        public static Task<bool> PopPageAsync<TPageModel>(this TPageModel pageModel, bool animate = true) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.PopPageAsync(pageModel.GetCurrentPage(), animate);
        }
    }

    public static class PageExtensions
    {
        /// <summary>
        /// The page's BindingContext as its page model, or null.
        /// </summary>
        public static TPageModel GetPageModel<TPageModel>(this IBasePage<TPageModel> page) where TPageModel : class, IBasePageModel
        {
            return (page as BindableObject)?.BindingContext as TPageModel;
        }

        public static bool RemovePageTypeFromCache<TPageModel>(this IBasePage<TPageModel> page) where TPageModel : class, IBasePageModel
        {
            return XamvvmCore.CurrentFactory.RemovePageTypeFromCache<TPageModel>();
        }
    }
}
