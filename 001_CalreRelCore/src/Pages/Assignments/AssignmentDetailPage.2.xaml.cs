/*
 * Defines the assignment detail page, which MvvmCross pairs with AssignmentDetailViewModel and
 * presents inside a navigation page; its layout is loaded from XAML at runtime.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Assignments;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentationAttribute(WrapInNavigationPage = true, NoHistory = false)]
    public class AssignmentDetailPage : MvxContentPage<AssignmentDetailViewModel>
    {
        private void __InitComponentRuntime()
        {
            // Builds this page's elements from the XAML that belongs to the AssignmentDetailPage
            // type and applies them to this instance.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CalreRel.Core.Pages.Assignments.AssignmentDetailPage));
        }
    }
}
