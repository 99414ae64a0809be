// Stand-in for MvvmCross.Forms (not served by any registry here): the page presenter. It finds the
// page class of a view model, shows it on Application.Current as its presentation attribute says,
// removes it again, and keeps lifecycle calls in step with the screen: pages that become visible get
// Appearing, hidden ones Disappearing, and the view model of a page that left the screen gets
// ViewDestroy. There are no platform renderers: the screen is the Xamarin.Forms page tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public static class MvxFormsPagePresenter
    {
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        private static readonly Dictionary<Type, Type> PageTypes = new Dictionary<Type, Type>();
        private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();
        private static readonly ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>> Awaited =
            new ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>>();
        private static int _busy, _suspended;
        private static bool _updating, _dirty;
        private static Application _app;
        private static List<Page> _live = new List<Page>(), _visible = new List<Page>();

        /// <summary>Hook: the page the user sees (top modal, else the main page; through navigation
        /// pages, tabbed pages and the master/detail's detail, or its master while IsPresented).</summary>
        public static Page CurrentPage
        {
            get
            {
                var page = TopPage(Application.Current);
                while (true)
                {
                    var inner = page switch
                    {
                        NavigationPage n => n.CurrentPage,
                        MasterDetailPage m => m.IsPresented ? m.Master : m.Detail,
                        TabbedPage t => t.CurrentPage,
                        _ => null,
                    };
                    if (inner == null) return page;
                    page = inner;
                }
            }
        }

        /// <summary>Hook: true while a navigation, a close, a back or a view model's Initialize or
        /// MvxNotifyTask is still running.</summary>
        public static bool IsBusy => Volatile.Read(ref _busy) > 0 || MvxNotifyTask.RunningCount > 0;

        /// <summary>Hook: what Android's back button does. Pops the top modal's navigation stack or the
        /// modal itself, else closes an open master menu, else pops the current navigation page.
        /// False when there is nothing to go back to (Android would leave the app).</summary>
        public static Task<bool> Back() => Run(async () =>
        {
            var app = Application.Current;
            var root = app?.MainPage;
            if (root == null) return false;
            var modals = root.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                var modalNav = CurrentNavigation(modals[modals.Count - 1]);
                if (modalNav != null && modalNav.Navigation.NavigationStack.Count > 1) await modalNav.PopAsync();
                else await root.Navigation.PopModalAsync();
                return true;
            }
            var menu = Chain(root).OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented);
            if (menu != null)
            {
                menu.IsPresented = false;
                return true;
            }
            var nav = CurrentNavigation(root);
            if (nav == null || nav.Navigation.NavigationStack.Count < 2) return false;
            await nav.PopAsync();
            return true;
        });

        /// <summary>Builds the view model (IoC), lets prepare run on it, creates its page, sets the page's
        /// ViewModel, starts Initialize and presents the page. Returns the view model and its Initialize.</summary>
        internal static async Task<(IMvxViewModel ViewModel, Task Initialized)> Show(Type viewModelType, Action<IMvxViewModel> prepare)
        {
            Task initialize = null;
            var viewModel = await Run(async () =>
            {
                var vm = (IMvxViewModel)((MvxIoCProvider)Mvx.IoCProvider).Resolve(viewModelType);
                prepare?.Invoke(vm);
                var pageType = FindPageType(viewModelType);
                Page page;
                try { page = (Page)Activator.CreateInstance(pageType); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
                ((IMvxFormsPage)page).ViewModel = vm;
                initialize = Track(Initialize(vm));
                await Present(page, pageType.GetCustomAttribute<MvxBasePresentationAttribute>(true));
                return vm;
            });
            return (viewModel, initialize);
        }

        /// <summary>Removes the view model's page; beforeRemove runs first, in the same step.</summary>
        internal static Task<bool> Close(IMvxViewModel viewModel, Action beforeRemove) => Run(async () =>
        {
            beforeRemove?.Invoke();
            var app = Application.Current;
            if (app?.MainPage == null) return false;
            var page = AllPages(app).LastOrDefault(p => p is IMvxFormsPage mp && ReferenceEquals(mp.ViewModel, viewModel));
            if (page == null) return false;
            var nav = AllPages(app).OfType<NavigationPage>().FirstOrDefault(n => n.Navigation.NavigationStack.Contains(page));
            if (nav != null && nav.RootPage != page)
            {
                if (nav.CurrentPage == page) await nav.PopAsync();
                else nav.Navigation.RemovePage(page);
                return true;
            }
            var modals = app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0 && Tree(modals[modals.Count - 1]).Contains(page))
            {
                await app.MainPage.Navigation.PopModalAsync();
                return true;
            }
            MvxLog.Warn($"Close: the page of {viewModel.GetType().Name} is a root page and stays on screen");
            return false;
        });

        /// <summary>Completes tcs (as canceled) when the view model's page leaves the screen.</summary>
        internal static void CancelOnDestroy(IMvxViewModel viewModel, TaskCompletionSource<object> tcs)
            => Awaited.AddOrUpdate(viewModel, tcs);

        internal static async Task Track(Task task)
        {
            Interlocked.Increment(ref _busy);
            try { await task; }
            finally { Interlocked.Decrement(ref _busy); }
        }

        /// <summary>Runs one screen change at a time, on the main thread; lifecycle calls follow it.</summary>
        private static async Task<T> Run<T>(Func<Task<T>> change)
        {
            Interlocked.Increment(ref _busy);
            try
            {
                await Gate.WaitAsync().ConfigureAwait(false);
                try
                {
                    Func<Task<T>> onMain = async () =>
                    {
                        _suspended++;
                        try { return await change(); }
                        finally { _suspended--; Update(); }
                    };
                    return await Device.InvokeOnMainThreadAsync(onMain).ConfigureAwait(false);
                }
                finally { Gate.Release(); }
            }
            finally { Interlocked.Decrement(ref _busy); }
        }

        private static async Task Initialize(IMvxViewModel vm)
        {
            try { await vm.Initialize(); }
            catch (Exception e) { MvxLog.Error($"{vm.GetType().Name}.Initialize failed", e); }
        }

        private static async Task Present(Page page, MvxBasePresentationAttribute attribute)
        {
            var app = Application.Current ?? throw new InvalidOperationException(
                "MvvmCross.Forms: no Xamarin.Forms Application exists yet; create the Forms application before navigating.");
            bool wrap = attribute?.WrapInNavigationPage ?? true, noHistory = attribute?.NoHistory ?? false;
            var masterDetail = attribute as MvxMasterDetailPagePresentationAttribute;
            if (attribute is MvxModalPresentationAttribute)
            {
                await Host(app).Navigation.PushModalAsync(wrap ? Wrap(page) : page);
                return;
            }
            if (masterDetail?.Position == MasterDetailPosition.Root)
            {
                await SetRoot(app, wrap ? Wrap(page) : page);
                return;
            }
            var shown = app.MainPage == null ? null : Chain(app.MainPage).OfType<MasterDetailPage>().FirstOrDefault();
            if (masterDetail != null && shown != null)
            {
                // As MvvmCross does, the open modals close before a page that is not modal shows.
                while (app.MainPage.Navigation.ModalStack.Count > 0)
                    await app.MainPage.Navigation.PopModalAsync();
                if (masterDetail.Position == MasterDetailPosition.Master) shown.Master = page;
                else
                {
                    if (!noHistory && shown.Detail is NavigationPage detailNav) await detailNav.PushAsync(page);
                    else shown.Detail = wrap ? Wrap(page) : page;
                    shown.IsPresented = false;
                }
                return;
            }
            // A content page (or a master/detail page while none is shown).
            if (noHistory || app.MainPage == null)
            {
                await SetRoot(app, wrap ? Wrap(page) : page);
                return;
            }
            var top = TopPage(app);
            foreach (var menu in Chain(top).OfType<MasterDetailPage>()) menu.IsPresented = false;
            var nav = CurrentNavigation(top);
            if (nav != null)
                await nav.PushAsync(page);
            else if (Chain(top).OfType<MasterDetailPage>().LastOrDefault() is MasterDetailPage bare)
                bare.Detail = wrap ? Wrap(page) : page;
            else if (app.MainPage.Navigation.ModalStack.Count > 0)
                await app.MainPage.Navigation.PushModalAsync(wrap ? Wrap(page) : page);
            else
                await SetRoot(app, wrap ? Wrap(page) : page);
        }

        private static async Task SetRoot(Application app, Page root)
        {
            // Xamarin.Forms refuses a master/detail page without both parts: blank ones stand in
            // until Master/Detail navigations fill them (the app's MainPage does so when it appears).
            if (root is MasterDetailPage md)
            {
                if (md.Master == null) md.Master = new ContentPage { Title = string.IsNullOrEmpty(md.Title) ? "Menu" : md.Title };
                if (md.Detail == null) md.Detail = new ContentPage();
            }
            while (app.MainPage != null && app.MainPage.Navigation.ModalStack.Count > 0)
                await app.MainPage.Navigation.PopModalAsync();
            app.MainPage = root;
        }

        private static Page Wrap(Page page)
            => new MvxNavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource };

        private static Page Host(Application app) => app.MainPage ?? throw new InvalidOperationException(
            "MvvmCross.Forms: a modal page cannot be shown before the application has a main page.");

        private static Page TopPage(Application app)
        {
            var root = app?.MainPage;
            if (root == null) return null;
            var modals = root.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : root;
        }

        /// <summary>The pages on the way from page to what is shown in it (details, current tabs).</summary>
        private static IEnumerable<Page> Chain(Page page)
        {
            while (page != null)
            {
                yield return page;
                page = page switch
                {
                    NavigationPage n => n.CurrentPage,
                    MasterDetailPage m => m.Detail,
                    TabbedPage t => t.CurrentPage,
                    _ => null,
                };
            }
        }

        /// <summary>The navigation page new pages are pushed on inside page (not descending into pushed pages).</summary>
        private static NavigationPage CurrentNavigation(Page page)
            => Chain(page).OfType<NavigationPage>().FirstOrDefault();

        /// <summary>Every page in page's tree.</summary>
        private static IEnumerable<Page> Tree(Page page)
        {
            if (page == null) yield break;
            yield return page;
            IEnumerable<Page> children = page switch
            {
                NavigationPage n => n.Navigation.NavigationStack,
                MasterDetailPage m => new[] { m.Master, m.Detail },
                TabbedPage t => t.Children,
                _ => Enumerable.Empty<Page>(),
            };
            foreach (var child in children.ToList())
            foreach (var p in Tree(child))
                yield return p;
        }

        private static IEnumerable<Page> AllPages(Application app)
        {
            if (app?.MainPage == null) return Enumerable.Empty<Page>();
            return new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack).SelectMany(Tree).ToList();
        }

        /// <summary>The pages on screen: the top modal (or main page), down through current pages;
        /// a master/detail shows both its master and its detail.</summary>
        private static List<Page> Visible(Application app)
        {
            var result = new List<Page>();
            void Add(Page page)
            {
                if (page == null) return;
                result.Add(page);
                switch (page)
                {
                    case NavigationPage n: Add(n.CurrentPage); break;
                    case MasterDetailPage m: Add(m.Master); Add(m.Detail); break;
                    case TabbedPage t: Add(t.CurrentPage); break;
                }
            }
            Add(TopPage(app));
            return result;
        }

        /// <summary>Brings lifecycle calls in step with the page tree (runs on the main thread after
        /// every change; also after pops, menu and tab changes made outside the presenter).</summary>
        internal static void Update()
        {
            if (_suspended > 0 || _updating)
            {
                _dirty = true;
                return;
            }
            _updating = true;
            try
            {
                do
                {
                    _dirty = false;
                    UpdateOnce();
                } while (_dirty);
            }
            finally { _updating = false; }
        }

        private static void UpdateOnce()
        {
            var app = Application.Current;
            if (!ReferenceEquals(app, _app))
            {
                _app = app;
                _live = new List<Page>();
                _visible = new List<Page>();
                if (app != null) app.ModalPopped += (s, e) => { if (ReferenceEquals(s, _app)) Update(); };
            }
            var live = AllPages(app).ToList();
            var visible = Visible(app);
            var gone = _live.Where(p => !live.Contains(p)).ToList();
            var hidden = _visible.Where(p => !visible.Contains(p)).Reverse().ToList();
            var shown = visible.Where(p => !_visible.Contains(p)).ToList();
            _live = live;
            _visible = visible;
            foreach (var page in hidden) Safely(() => ((IPageController)page).SendDisappearing(), page);
            foreach (var page in gone)
            {
                if (!(page is IMvxFormsPage mp) || mp.ViewModel == null) continue;
                var vm = mp.ViewModel;
                Safely(() => vm.ViewDestroy(true), page);
                if (Awaited.TryGetValue(vm, out var tcs)) tcs.TrySetCanceled();
            }
            foreach (var page in shown) Safely(() => ((IPageController)page).SendAppearing(), page);
        }

        private static void Safely(Action action, Page page)
        {
            try { action(); }
            catch (Exception e) { MvxLog.Error($"Page lifecycle call failed on {page.GetType().Name}", e); }
        }

        /// <summary>The page class whose MvxContentPage/MvxMasterDetailPage/MvxTabbedPage type argument is viewModelType.</summary>
        private static Type FindPageType(Type viewModelType)
        {
            lock (PageTypes)
            {
                if (!PageTypes.ContainsKey(viewModelType))
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && Scanned.Add(a)))
                        ScanAssembly(assembly);
                if (PageTypes.TryGetValue(viewModelType, out var pageType)) return pageType;
            }
            throw new InvalidOperationException(
                $"MvvmCross.Forms: no page found for {viewModelType.FullName} (a page class deriving from MvxContentPage<{viewModelType.Name}>, MvxMasterDetailPage<...> or MvxTabbedPage<...>).");
        }

        private static void ScanAssembly(Assembly assembly)
        {
            if (!assembly.GetReferencedAssemblies().Any(n => n.Name == "MvvmCross.Forms")) return;
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                for (var b = type.BaseType; b != null; b = b.BaseType)
                {
                    if (!b.IsGenericType) continue;
                    var definition = b.GetGenericTypeDefinition();
                    if (definition != typeof(MvxContentPage<>) && definition != typeof(MvxMasterDetailPage<>) && definition != typeof(MvxTabbedPage<>))
                        continue;
                    var vmType = b.GetGenericArguments()[0];
                    // Two pages for one view model: the first by full name is used, every time.
                    if (!PageTypes.TryGetValue(vmType, out var known) || string.CompareOrdinal(type.FullName, known.FullName) < 0)
                        PageTypes[vmType] = type;
                    break;
                }
            }
        }
    }
}
