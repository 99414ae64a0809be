/*
 * Presents the event list for EventsViewModel in the detail area of a master-detail layout, inside
 * a navigation page. The constructor loads the compiled XAML, and the binding set is built once
 * the view model is assigned.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Events;
using Xamarin.Forms.Xaml;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using CalreRel.Core.Helpers;
using System;

namespace CalreRel.Core.Pages.Events
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventListPage : MvxContentPage<EventsViewModel>
    {
        public EventListPage()
        {
            try
            {
                // Any exception from loading the XAML is caught and discarded, so the page is
                // still constructed even if loading fails.
                InitializeComponent();
            }
            catch (Exception e)
            {
                // There's the weirdest bug on one of the device.
                // throws swallowed exception Invalid handle.
                // see this https://stackoverflow.com/questions/9747824/invalid-handle-but-no-exception-in-study/9748263#9748263
            }
        }

        protected override void OnViewModelSet()
        {
            // Base handling runs before the binding set is created and applied.
            base.OnViewModelSet();

            var set = this.CreateBindingSet<EventListPage, EventsViewModel>();
            
            set.Apply();
        }

        
    }
}
