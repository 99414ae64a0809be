// Stand-in for MvvmCross.Forms' Android setup (MvvmCross.Forms.Platforms.Android.Core): the
// platform-neutral start sequence of MvvmCross.Forms' MvxFormsSetup, run on the phone's main thread
// after Forms.Init (the activity's OnCreate does both, then loads FormsApplication and starts the
// registered IMvxAppStart).
using System;
using MvvmCross.Forms.Core;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Platforms.Android.Core
{
    public abstract class MvxFormsAndroidSetup<TApplication, TFormsApplication> : MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : MvxApplication, new()
        where TFormsApplication : Application, new()
    {
        /// <summary>Runs the start sequence; Xamarin.Forms must be initialized first (Forms.Init), as on Android.</summary>
        public override void Initialize()
        {
            if (!Xamarin.Forms.Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init in the activity's OnCreate before the setup.");
            base.Initialize();
        }
    }
}
