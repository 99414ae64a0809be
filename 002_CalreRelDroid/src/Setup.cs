/*
 * Runs the MvvmCross first-chance initialisation, then registers Android implementations of the
 * shared localisation, file and download services as IoC singletons. The status bar and Apple
 * sign-in implementations are registered with Xamarin.Forms' DependencyService.
 */
using Android.Content;
using CalreRel.Core;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Droid.Services;
using MvvmCross;
using MvvmCross.Forms.Platforms.Android.Core;

namespace CalreRel.Droid
{
    public class Setup : MvxFormsAndroidSetup<MvxApp, FormsApp>
    {
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            // Each factory runs on the first resolve, and that same instance is returned
            // afterwards.
            Mvx.IoCProvider.RegisterSingleton<ILocalizeService>(() => new LocalizeService());
            Mvx.IoCProvider.RegisterSingleton<IFileService>(() => new FileService());
            Mvx.IoCProvider.RegisterSingleton<CalreRel.Core.Services.IDownloadManager>(() => new DownloadManager());
            // The shared pages resolve the status bar, and the login page the Apple sign-in, through Xamarin.Forms' DependencyService.
            Xamarin.Forms.DependencyService.Register<CalreRel.Core.VideoLibrary.IStatusBar, StatusBar>();
            Xamarin.Forms.DependencyService.Register<CalreRel.Core.Services.IAppleSignInService, AppleSignInService>();
        }
    }
}
