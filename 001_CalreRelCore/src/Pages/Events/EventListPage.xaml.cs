/*
 * Shows the events list as the detail pane of a master-detail layout, wrapped in a navigation page
 * that keeps history, with an EventsViewModel as its view model.
 */
using CalreRel.Core.ViewModels.Events;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class EventListPage : MvxContentPage<EventsViewModel>
    {
        public EventListPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The set is typed to this page and EventsViewModel, so bindings added before Apply
            // refer to members of both.
            var set = this.CreateBindingSet<EventListPage, EventsViewModel>();
            set.Apply();
        }
    }

}
