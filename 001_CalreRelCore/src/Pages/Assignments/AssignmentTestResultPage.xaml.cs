/*
 * Page bound to AssignmentTestResultViewModel, presented inside a navigation page and kept in
 * navigation history because NoHistory is false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.ViewModels.Assignments;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Assignments
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentTestResultPage : MvxContentPage<AssignmentTestResultViewModel>
    {
        public AssignmentTestResultPage()
        {
            // Builds the XAML-defined layout, which is compiled at build time; named elements are
            // unset until this runs.
            InitializeComponent();
        }
    }
}
