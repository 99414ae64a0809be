/*
 * Code-behind for a MvvmCross Forms page, shown modally and typed to the change-class view model,
 * whose layout comes from compiled XAML.
 */
using CalreRel.Core.Resources;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Account
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeClassPage : MvxContentPage<ViewModels.Account.ChangeClassViewModel>
    {
        public ChangeClassPage()
        {
            // Builds the XAML-defined elements, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
