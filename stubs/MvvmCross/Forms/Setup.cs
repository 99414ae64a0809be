// Stand-in for MvvmCross.Forms (not served by any registry here): the Forms application base and a
// platform-neutral setup that a platform setup (Android's MvxFormsAndroidSetup) derives from.
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }

    /// <summary>
    /// Start sequence (Initialize): new IoC container -> InitializeFirstChance() (framework
    /// services; a derived setup adds platform services after calling base) -> TApplication is
    /// created, registered as IMvxApplication and initialized -> TFormsApplication is created (it
    /// becomes Application.Current). The platform then loads the Forms application and calls
    /// Mvx.IoCProvider.Resolve&lt;IMvxAppStart&gt;().Start() (or StartAsync()).
    /// </summary>
    public abstract class MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : MvxApplication, new()
        where TFormsApplication : Application, new()
    {
        public bool IsInitialized { get; private set; }

        /// <summary>The app's MvxApplication, once Initialize has run.</summary>
        public TApplication MvxApplicationInstance { get; private set; }

        /// <summary>The app's Xamarin.Forms application, once Initialize has run.</summary>
        public TFormsApplication FormsApplication { get; private set; }

        /// <summary>Registers the framework services (navigation, logging, JSON); the app may replace them.</summary>
        protected virtual void InitializeFirstChance()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxLogProvider());
            ioc.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
        }

        protected virtual TFormsApplication CreateFormsApplication() => new TFormsApplication();

        public virtual void Initialize()
        {
            if (IsInitialized) return;
            IsInitialized = true;
            MvxIoCProvider.Initialize();
            InitializeFirstChance();
            MvxApplicationInstance = new TApplication();
            Mvx.IoCProvider.RegisterSingleton<IMvxApplication>(MvxApplicationInstance);
            MvxApplicationInstance.Initialize();
            FormsApplication = CreateFormsApplication();
        }
    }
}
