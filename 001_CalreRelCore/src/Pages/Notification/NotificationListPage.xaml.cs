/*
 * Code-behind for a MvvmCross Forms page tied to NotificationListViewModel, shown inside a
 * navigation page and kept in navigation history.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Notification;

namespace CalreRel.Core.Pages.Notification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class NotificationListPage : MvxContentPage<NotificationListViewModel>
    {
        public NotificationListPage()
        {
            // Builds the page's controls from its compiled XAML; they do not exist before this
            // call.
            InitializeComponent();
        }
    }
}
