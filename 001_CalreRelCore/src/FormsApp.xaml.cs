/*
 * Forms application root: the constructor loads the compiled XAML and starts OneSignal only when
 * the notification setting is on, logging any failure instead of throwing, and OnStart then asks
 * OneSignal for push registration.
 */
using System;
using DLToolkit.Forms.Controls;
using MvvmCross;
using MvvmCross.ViewModels;
using Com.OneSignal;
using MvvmCross.Forms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.AppContext;
using Xamarin.Essentials;
using CalreRel.Core.Enums;

namespace CalreRel.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormsApp : MvxFormsApplication
    {
        public FormsApp()
        {
            try
            {
                InitializeComponent();
                if (AppContext.AppContext.Settings.NotificationIsActive)
                {
                    OneSignal.Current.StartInit(Constants.OneSignalAppId).EndInit();
                }
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        protected override void OnStart()
        {
            // Runs whether or not the constructor started OneSignal.
            OneSignal.Current.RegisterForPushNotifications();
        }
    }
}
