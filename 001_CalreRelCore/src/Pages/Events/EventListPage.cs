/*
 * Shows an EventsViewModel as the detail of a master-detail layout, wrapped in a navigation page;
 * the constructor loads the page markup, and a binding set is applied once MvvmCross assigns the
 * view model.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

using CalreRel.Core.ViewModels.Events;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Events
{
    [MvxMasterDetailPagePresentation(
        MasterDetailPosition.Detail,
        WrapInNavigationPage = true
    )]
    public partial class EventListPage : MvxContentPage<EventsViewModel>
    {
        public EventListPage()
        {
            // Any exception from loading the markup is caught and discarded, so the page is still
            // constructed.
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            {
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            this.CreateBindingSet<EventListPage, EventsViewModel>()
                .Apply();
        }
    }
}
