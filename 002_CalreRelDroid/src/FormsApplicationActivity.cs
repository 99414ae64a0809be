using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross;
using MvvmCross.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace CalreRel.Droid
{
    /// <summary>
    /// The app's main activity. OnCreate starts the app as Android launches it: Xamarin.Forms, then
    /// the setup (IoC, MvxApp, FormsApp), then the Forms application is loaded and the registered
    /// app start shows the first page.
    /// </summary>
    public class FormsApplicationActivity : FormsAppCompatActivity
    {
        /// <summary>The running activity (null before the first OnCreate and after it is destroyed).</summary>
        public static FormsApplicationActivity Current { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Current = this;
            Forms.Init(this, savedInstanceState);

            var setup = new Setup();
            setup.Initialize();
            LoadApplication(setup.FormsApplication);
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start();
        }

        protected override void OnDestroy()
        {
            if (Current == this)
            {
                Current = null;
            }
            base.OnDestroy();
        }

        /// <summary>Full screen: the status bar is hidden.</summary>
        public void HideBar()
        {
            Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public void ShowBar()
        {
            Window.ClearFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
