/*
 * Sets up the MvvmCross app and routes push notifications. Initialize registers services,
 * repositories and a few fixed types in the IoC container, picks the start object, configures
 * OneSignal when notifications are enabled and finally syncs app settings; a failure at any step
 * is logged and skips the steps after it. Opened and received notification callbacks both go to
 * NotificationActions, which turns the payload's keys into navigation and then shows the body in
 * an alert. The static methods pass push registration, privacy consent, external user id and
 * outcome calls straight to OneSignal.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Acr.UserDialogs;
using CalreRel.Core.Services.Interfaces;
using CalreRel.Core.AppContext;
using CalreRel.Core.ViewModels;
using CalreRel.Core.ViewModels.Assignments;
using CalreRel.Core.ViewModels.Books;
using CalreRel.Core.ViewModels.Events;
using CalreRel.Core.ViewModels.Main;
using CalreRel.Core.ViewModels.Message;
using CalreRel.Core.ViewModels.News;
using CalreRel.Core.ViewModels.Notification;
using CalreRel.Core.ViewModels.OnlineExam;
using CalreRel.Core.ViewModels.Solution;
using Xamarin.Essentials;
using Xamarin.Forms;
using CalreRel.Core.Enums;
using CalreRel.Core.Models.Books;

namespace CalreRel.Core
{
    public class MvxApp : MvvmCross.ViewModels.MvxApplication
    {
        public override void Initialize()
        {
            try
            {
                // Every creatable type in this assembly whose name ends in Service is registered
                // under the interfaces it implements, created on first resolve and shared after
                // that.
                CreatableTypes()
                    .EndingWith("Service")
                    .AsInterfaces()
                    .RegisterAsLazySingleton();

                // Repository types are registered under their own class, also as lazily created
                // shared instances.
                CreatableTypes()
                    .EndingWith("Repository")
                    .AsTypes()
                    .RegisterAsLazySingleton();

                // RegisterType gives a new instance on each resolve, unlike the singletons above.
                Mvx.IoCProvider.RegisterType<IAppSettings, Services.Implementations.AppSettings>();
                Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
                Mvx.IoCProvider.RegisterType<IWorkContext, WorkContext>();
                Mvx.IoCProvider.RegisterType<Rest.Interfaces.IRestClient, Rest.Implementations.RestClient>();
                // Every resolve of IUserDialogs returns the library's shared instance.
                Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => Acr.UserDialogs.UserDialogs.Instance);
                // Both calls register the app start object; the later one, AppStart, replaces
                // MainViewModel as what MvvmCross resolves at launch.
                RegisterAppStart<MainViewModel>();
                RegisterCustomAppStart<AppStart>();
                if (AppContext.AppContext.Settings.NotificationIsActive)
                {
                    // On iOS the permission prompt is not shown at init (RegisterIOS asks later)
                    // and launch URLs open in the app; notifications arriving in the foreground
                    // still display.
                    OneSignal.Current.StartInit(Constants.OneSignalAppId).Settings(new Dictionary<string, bool>() {
                    { iOSSettingsKeys.kOSSettingsKeyAutoPrompt, false },
                    { iOSSettingsKeys.kOSSettingsKeyInAppLaunchURL, true } })
                    .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                    .UnsubscribeWhenNotificationsAreDisabled(true)
                    .HandleNotificationOpened((result) => {

                        // A tapped notification is handled with isAppWorking false, so the main
                        // page is opened before the target page.
                        NotificationActions(result.notification);
                    })
                    .HandleNotificationReceived((notification) => {

                        // A notification received while running skips the main page step.
                        NotificationActions(notification,true);
                    })
                    .HandleInAppMessageClicked((action) => {
                        

                    }).EndInit();
                }
                // Runs only if every registration and the OneSignal setup above completed without
                // throwing.
                Mvx.IoCProvider.Resolve<IMainService>().SyncAppSettings();
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }

        }

        /// <summary>
        /// Being async void, callers cannot await it or see its failures; every exception is caught
        /// and logged inside.
        /// </summary>
        public async void NotificationActions(OSNotification notification,bool isAppWorking = false)
        {
            try
            {
                var _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

                if (!isAppWorking)
                {
                    await _navigationService.Navigate<MainViewModel, bool>(false);
                }

                // Each key below is checked on its own, not as alternatives, so a payload carrying
                // several keys triggers each matching navigation in the order written; key names
                // are the AppNavigation member names.
                if (notification.payload.additionalData != null)
                {
                    if (notification.payload.additionalData.TryGetValue(AppNavigation.Assignments.ToString(), out object resultAssignment))
                    {
                        // A value that parses as an int opens the list and then that item's
                        // detail, for example 42 opens the assignments list then assignment 42; a
                        // missing or non-numeric value such as abc opens only the list.
                        if (resultAssignment != null && Int32.TryParse(resultAssignment.ToString(), out int targetId))
                        {
                            await _navigationService.Navigate<AssignmentsViewModel>();
                            await _navigationService.Navigate<AssignmentDetailViewModel, int>(targetId);

                        }
                        else
                        {
                            await _navigationService.Navigate<AssignmentsViewModel>();
                        }
                    }

                    if (notification.payload.additionalData.TryGetValue(AppNavigation.Messages.ToString(), out object resultMessage))
                    {
                        // Same pattern for messages: a numeric id opens the conversations list and
                        // then that conversation's messages.
                        if (resultMessage != null && Int32.TryParse(resultMessage.ToString(), out int targetId))
                        {
                            await _navigationService.Navigate<ConversationsViewModel>();
                            await _navigationService.Navigate<MessagesViewModel,int>(targetId);

                        }
                        else
                        {
                            await _navigationService.Navigate<ConversationsViewModel>();
                        }
                    }

                    if (notification.payload.additionalData.TryGetValue(AppNavigation.Url.ToString(), out object resultUrl))
                    {
                        await Browser.OpenAsync(resultUrl.ToString(), BrowserLaunchMode.SystemPreferred);
                    }

                    if (notification.payload.additionalData.TryGetValue(AppNavigation.Calendar.ToString(), out object resultEvent))
                    {
                        // The key's value is not read; the events page always opens at the current
                        // date and time.
                        await _navigationService.Navigate<EventsViewModel, DateTime>(DateTime.Now);
                    }
                    if (notification.payload.additionalData.TryGetValue(AppNavigation.Book.ToString(), out object resultBook))
                    {
                        await _navigationService.Navigate<BookListViewModel>();
                    }
                    if (notification.payload.additionalData.TryGetValue(AppNavigation.BookSolution.ToString(), out object resultBookSolution))
                    {
                        if (resultBookSolution != null && Int32.TryParse(resultBookSolution.ToString(), out int targetId))
                        {
                            // The book id comes from the payload and the book name from the
                            // notification title.
                            var bookModel = new BookModel() { BookId = targetId, BookName = notification.payload.title };
                            await _navigationService.Navigate<SolutionContentViewModel,BookModel>(bookModel);
                        }
                        else
                        {
                            await _navigationService.Navigate<SolutionListViewModel>();
                        }
                    }
                    if (notification.payload.additionalData.TryGetValue(AppNavigation.OnlineExam.ToString(), out object resultOnlineExam))
                    {
                        
                        // The exam id must parse as a Guid and the second tuple item is passed as
                        // null; otherwise the exam list opens.
                        if (resultOnlineExam != null && Guid.TryParse(resultOnlineExam.ToString(), out Guid examUid))
                        {
                            await _navigationService.Navigate<ExamPreviewViewModel, Tuple<Guid, int?>>(new Tuple<Guid, int?>(examUid, null));
                        }
                        else
                        {
                            await _navigationService.Navigate<ExamsViewModel>();
                        }
                    }

                    if (notification.payload.additionalData.TryGetValue(AppNavigation.News.ToString(), out object resultNews))
                    {
                        await _navigationService.Navigate<NewsListViewModel>();
                    }
                }
                else
                {
                    // With no additional data at all, the notification list opens.
                    await _navigationService.Navigate<NotificationListViewModel>();
                }

                // Its own try keeps an alert failure from reaching the outer handler; the body is
                // shown after navigation in both opened and received cases, with a single Tamam
                // button.
                try
                {
                    UserDialogs.Instance.Alert(notification.payload.body, null, "Tamam");
                }
                catch (Exception ex)
                {
                    Logs.Log(ex);
                }
                
            }
            catch (Exception ex)
            {
                Logs.Log(ex);
            }
        }

        /// <summary>
        /// Triggers the push permission request that Initialize turned off as an automatic prompt
        /// on iOS.
        /// </summary>
        public static void RegisterIOS()
        {
            OneSignal.Current.RegisterForPushNotifications();
        }
        
        public static void ConsentStatusChanged(bool consent)
        {
            OneSignal.Current.UserDidProvidePrivacyConsent(consent);
        }
        /// <summary>
        /// True when OneSignal no longer requires consent, the negation of
        /// RequiresUserPrivacyConsent.
        /// </summary>
        public static bool UserDidProvideConsent()
        {
            return !OneSignal.Current.RequiresUserPrivacyConsent();
        }

        public static void SetRequiresConsent(bool required)
        {
            OneSignal.Current.SetRequiresUserPrivacyConsent(required);
        }

        public static void SetExternalUserId(string externalId)
        {
            OneSignal.Current.SetExternalUserId(externalId);
        }
        public static void RemoveExternalUserId()
        {
            OneSignal.Current.RemoveExternalUserId();
        }
        public static void SendOutcome(string outcomeName)
        {
            OneSignal.Current.SendOutcome(outcomeName);
        }
        public static void SendUniqueOutcome(string outcomeName)
        {
            OneSignal.Current.SendUniqueOutcome(outcomeName);
        }
        public static void SendOutcomeWithValue(string outcomeName, float value)
        {
            OneSignal.Current.SendOutcomeWithValue(outcomeName, value);
        }
    }
}
