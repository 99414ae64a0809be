// Stand-in for MvvmCross (not served by any registry here): MvxApplication (registrations,
// CreatableTypes, app start) and MvxAppStart, written from MvxApp.cs and AppStart.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        /// <summary>Shows the first view model without waiting (failures are logged).</summary>
        void Start(object hint = null);

        /// <summary>Shows the first view model; completes when that navigation has.</summary>
        Task StartAsync(object hint = null);
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>Public, non-abstract, non-generic classes of the app's assembly that have a public constructor.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            Type[] types;
            try { types = GetType().Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => t.IsClass && !t.IsAbstract && (t.IsPublic || t.IsNestedPublic)
                                    && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }

        /// <summary>The app start navigates to TViewModel (replaces any earlier app start).</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => RegisterCustomAppStart<MvxAppStart<TViewModel>>();

        /// <summary>The app start is TMvxAppStart, built through IoC when first resolved (the last registration wins).</summary>
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            var ioc = (MvxIoCProvider)Mvx.IoCProvider;
            ioc.Register(typeof(IMvxAppStart), MvxIoCProvider.Once(() => ioc.IoCConstruct(typeof(TMvxAppStart))));
        }
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        public void Start(object hint = null)
        {
            StartAsync(hint).ContinueWith(t => MvxLog.Error("App start failed", t.Exception?.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        public Task StartAsync(object hint = null) => NavigateToFirstViewModel(hint) ?? Task.CompletedTask;

        protected virtual Task NavigateToFirstViewModel(object hint = null) => Task.CompletedTask;
    }

    /// <summary>What RegisterAppStart&lt;TViewModel&gt;() registers.</summary>
    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null) => NavigationService.Navigate<TViewModel>();
    }
}
