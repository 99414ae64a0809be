using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Assignments;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    /// <summary>
    /// Presented wrapped in a navigation page and kept in back history; the view model type binds
    /// its content.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class AssignmentDetailPage : MvxContentPage<AssignmentDetailViewModel>
    {
    }
}
