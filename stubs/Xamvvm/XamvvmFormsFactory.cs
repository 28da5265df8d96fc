// Stand-in for Xamvvm (not served here): the page factory, written from the app's callers. It finds the page class
// of a page model (the class that implements IBasePage<ThatModel>), builds page and model, keeps one page per model
// type, and pushes, pops and sets roots through Xamarin.Forms navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamvvm
{
    public interface IBaseFactoryNavigation
    {
        Task<bool> PushPageAsync<TCurrentPageModel, TPageModel>(IBasePage<TCurrentPageModel> currentPage, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel;

        Task<bool> PushModalPageAsync<TCurrentPageModel, TPageModel>(IBasePage<TCurrentPageModel> currentPage, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel;

        Task<bool> PopPageAsync<TPageModel>(IBasePage<TPageModel> page, bool animate = true) where TPageModel : class, IBasePageModel;

        Task<bool> SetNewRootAndResetAsync<TPageModel>(bool clearCache = true) where TPageModel : class, IBasePageModel;

        Task<bool> SetNewRootAndResetAsync<TPageModel>(IBasePage<TPageModel> newRootPage, bool clearCache = true) where TPageModel : class, IBasePageModel;
    }

    public interface IBaseFactory : IBaseFactoryNavigation
    {
        IBasePage<TPageModel> GetPageFromCache<TPageModel>(TPageModel setPageModel = null) where TPageModel : class, IBasePageModel;

        IBasePage<TPageModel> GetPageAsNewInstance<TPageModel>(TPageModel setPageModel = null) where TPageModel : class, IBasePageModel;

        IBasePage<TPageModel> GetCurrentPage<TPageModel>(TPageModel pageModel) where TPageModel : class, IBasePageModel;

        bool RemovePageTypeFromCache<TPageModel>() where TPageModel : class, IBasePageModel;
    }

    public static class XamvvmCore
    {
        public static IBaseFactory CurrentFactory { get; private set; }

        public static void SetCurrentFactory(IBaseFactory factory)
        {
            CurrentFactory = factory;
        }
    }

    public class BaseMasterDetailPage<TPageModel> : MasterDetailPage, IBasePage<TPageModel> where TPageModel : class, IBasePageModel
    {
    }

    /// <summary>
    /// The navigation page for a registered navigation model that has no page class of its own.
    /// </summary>
    class BaseNavigationPage<TPageModel> : NavigationPage, IBasePage<TPageModel> where TPageModel : class, IBasePageModel
    {
        public BaseNavigationPage(Page root) : base(root)
        {
        }
    }

    public class XamvvmFormsFactory : IBaseFactory
    {
        /// <summary>
        /// Where page classes are looked for: the application's assembly and each page model's own.
        /// </summary>
        [Flags]
        public enum RegisteringProperties
        {
            AppAssembly = 1,
            PageModelAssembly = 2,
        }

        public static RegisteringProperties DefaultRegisteringProperties => RegisteringProperties.AppAssembly | RegisteringProperties.PageModelAssembly;

        readonly Application _app;
        readonly RegisteringProperties _registeringProperties;
        readonly Dictionary<Type, Type> _pageTypes = new Dictionary<Type, Type>();
        readonly Dictionary<Type, Func<object>> _pageModelCreators = new Dictionary<Type, Func<object>>();
        readonly Dictionary<Type, Func<Page>> _pageCreators = new Dictionary<Type, Func<Page>>();
        readonly Dictionary<Type, Page> _cache = new Dictionary<Type, Page>();
        readonly List<WeakReference<Page>> _builtPages = new List<WeakReference<Page>>();

        public XamvvmFormsFactory(Application app, RegisteringProperties registeringProperties)
        {
            _app = app;
            _registeringProperties = registeringProperties;
        }

        public void RegisterPage<TPageModel>(Func<TPageModel> createPageModel, Func<IBasePage<TPageModel>> createPage) where TPageModel : class, IBasePageModel
        {
            _pageModelCreators[typeof(TPageModel)] = createPageModel;
            _pageCreators[typeof(TPageModel)] = () => (Page)createPage();
        }

        /// <summary>
        /// The page for TNavigationPageModel is its page class (or a plain navigation page) built around the initial page.
        /// </summary>
        public void RegisterNavigationPage<TNavigationPageModel>(Func<IBasePage<IBasePageModel>> initialPage) where TNavigationPageModel : class, IBasePageModel
        {
            _pageCreators[typeof(TNavigationPageModel)] = () =>
                NewPage(FindPageType(typeof(TNavigationPageModel)) ?? typeof(BaseNavigationPage<TNavigationPageModel>), (Page)initialPage());
        }

        public void RegisterNavigationPage<TNavigationPageModel, TInitialPageModel>(bool initialPageFromCache)
            where TNavigationPageModel : class, IBasePageModel where TInitialPageModel : class, IBasePageModel
        {
            RegisterNavigationPage<TNavigationPageModel>(() => initialPageFromCache ? GetPageFromCache<TInitialPageModel>() : GetPageAsNewInstance<TInitialPageModel>());
        }

        public void RegisterMasterDetail<TMasterDetailPageModel, TMasterPageModel, TDetailPageModel>(bool masterFromCache, bool detailFromCache)
            where TMasterDetailPageModel : class, IBasePageModel where TMasterPageModel : class, IBasePageModel where TDetailPageModel : class, IBasePageModel
        {
            _pageCreators[typeof(TMasterDetailPageModel)] = () =>
            {
                var page = (MasterDetailPage)NewPage(FindPageType(typeof(TMasterDetailPageModel)) ?? typeof(BaseMasterDetailPage<TMasterDetailPageModel>));
                page.Master = (Page)(masterFromCache ? GetPageFromCache<TMasterPageModel>() : GetPageAsNewInstance<TMasterPageModel>());
                page.Detail = (Page)(detailFromCache ? GetPageFromCache<TDetailPageModel>() : GetPageAsNewInstance<TDetailPageModel>());
                return page;
            };
        }

        public IBasePage<TPageModel> GetPageFromCache<TPageModel>(TPageModel setPageModel = null) where TPageModel : class, IBasePageModel
        {
            var modelType = setPageModel?.GetType() ?? typeof(TPageModel);
            Page page;
            lock (_cache)
            {
                _cache.TryGetValue(modelType, out page);
            }

            if (page == null)
            {
                page = BuildPage(modelType, setPageModel);
                if (!page.GetType().IsDefined(typeof(DisableCacheAttribute), true))
                {
                    lock (_cache)
                    {
                        _cache[modelType] = page;
                    }
                }
            }
            else if (setPageModel != null)
            {
                page.BindingContext = setPageModel;
            }

            return (IBasePage<TPageModel>)page;
        }

        public IBasePage<TPageModel> GetPageAsNewInstance<TPageModel>(TPageModel setPageModel = null) where TPageModel : class, IBasePageModel
        {
            return (IBasePage<TPageModel>)BuildPage(setPageModel?.GetType() ?? typeof(TPageModel), setPageModel);
        }

        /// <summary>
        /// The page, of those this factory built, whose BindingContext is the model; null when there is none.
        /// </summary>
        public IBasePage<TPageModel> GetCurrentPage<TPageModel>(TPageModel pageModel) where TPageModel : class, IBasePageModel
        {
            lock (_builtPages)
            {
                _builtPages.RemoveAll(reference => !reference.TryGetTarget(out _));
                for (int i = _builtPages.Count - 1; i >= 0; i--)
                {
                    if (_builtPages[i].TryGetTarget(out Page page) && ReferenceEquals(page.BindingContext, pageModel))
                    {
                        return page as IBasePage<TPageModel>;
                    }
                }
            }

            return null;
        }

        public bool RemovePageTypeFromCache<TPageModel>() where TPageModel : class, IBasePageModel
        {
            lock (_cache)
            {
                return _cache.Remove(typeof(TPageModel));
            }
        }

        public Task<bool> PushPageAsync<TCurrentPageModel, TPageModel>(IBasePage<TCurrentPageModel> currentPage, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel
        {
            return PushAsync(currentPage, pageToPush, (navigation, page) => navigation.PushAsync(page, animate));
        }

        public Task<bool> PushModalPageAsync<TCurrentPageModel, TPageModel>(IBasePage<TCurrentPageModel> currentPage, IBasePage<TPageModel> pageToPush, bool animate = true)
            where TCurrentPageModel : class, IBasePageModel where TPageModel : class, IBasePageModel
        {
            return PushAsync(currentPage, pageToPush, (navigation, page) => navigation.PushModalAsync(page, animate));
        }

        /// <summary>
        /// Pops the page from the modal stack when it is on top there, else from its navigation stack.
        /// </summary>
        public async Task<bool> PopPageAsync<TPageModel>(IBasePage<TPageModel> page, bool animate = true) where TPageModel : class, IBasePageModel
        {
            var formsPage = page as Page;
            var navigation = formsPage?.Navigation;
            if (navigation == null)
            {
                return false;
            }

            var pageModel = formsPage.BindingContext as BasePageModel;
            if (pageModel != null && !pageModel.NavigationCanPop())
            {
                return false;
            }

            if (navigation.ModalStack.LastOrDefault() == formsPage)
            {
                await navigation.PopModalAsync(animate);
            }
            else
            {
                await navigation.PopAsync(animate);
            }

            pageModel?.NavigationPopped();
            return true;
        }

        public Task<bool> SetNewRootAndResetAsync<TPageModel>(bool clearCache = true) where TPageModel : class, IBasePageModel
        {
            if (clearCache)
            {
                ClearCache();
            }

            _app.MainPage = (Page)GetPageFromCache<TPageModel>();
            return Task.FromResult(true);
        }

        public Task<bool> SetNewRootAndResetAsync<TPageModel>(IBasePage<TPageModel> newRootPage, bool clearCache = true) where TPageModel : class, IBasePageModel
        {
            if (clearCache)
            {
                ClearCache();
            }

            _app.MainPage = (Page)newRootPage;
            return Task.FromResult(true);
        }

        void ClearCache()
        {
            lock (_cache)
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// Asks the pushed page's model first; a push that Xamarin.Forms refuses throws to the caller.
        /// </summary>
        static async Task<bool> PushAsync(object currentPage, object pageToPush, Func<INavigation, Page, Task> push)
        {
            var navigation = (currentPage as Page)?.Navigation;
            var page = (Page)pageToPush;
            if (navigation == null || (page.BindingContext is INavigationCanPush pageModel && !pageModel.NavigationCanPush()))
            {
                return false;
            }

            await push(navigation, page);
            return true;
        }

        Page BuildPage(Type modelType, object pageModel)
        {
            Func<Page> createPage;
            var page = _pageCreators.TryGetValue(modelType, out createPage)
                ? createPage()
                : NewPage(FindPageType(modelType) ?? throw new InvalidOperationException("No page class implements IBasePage<" + modelType.FullName + ">."));

            Func<object> createPageModel;
            page.BindingContext = pageModel
                ?? (_pageModelCreators.TryGetValue(modelType, out createPageModel) ? createPageModel() : Activator.CreateInstance(modelType));
            page.Appearing += (sender, e) => ((sender as Page)?.BindingContext as BasePageModel)?.OnAppearing();

            lock (_builtPages)
            {
                _builtPages.Add(new WeakReference<Page>(page));
            }

            return page;
        }

        static Page NewPage(Type pageType, params object[] arguments)
        {
            try
            {
                return (Page)Activator.CreateInstance(pageType, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The class that implements IBasePage&lt;modelType&gt; itself (not through covariance), or null.
        /// </summary>
        Type FindPageType(Type modelType)
        {
            lock (_pageTypes)
            {
                Type pageType;
                if (!_pageTypes.TryGetValue(modelType, out pageType))
                {
                    var pageInterface = typeof(IBasePage<>).MakeGenericType(modelType);
                    var assemblies = new List<Assembly>();
                    if (_registeringProperties.HasFlag(RegisteringProperties.PageModelAssembly))
                    {
                        assemblies.Add(modelType.Assembly);
                    }

                    if (_registeringProperties.HasFlag(RegisteringProperties.AppAssembly))
                    {
                        assemblies.Add(_app.GetType().Assembly);
                    }

                    pageType = assemblies.Distinct().SelectMany(assembly => assembly.GetTypes())
                        .FirstOrDefault(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.GetInterfaces().Contains(pageInterface));
                    _pageTypes[modelType] = pageType;
                }

                return pageType;
            }
        }
    }
}
