/*
 * Binds a compiled XAML page to ExamsViewModel, which MvvmCross shows in the master-detail detail
 * area, wrapped in a navigation page and kept in back history.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamsPage : MvxContentPage<ExamsViewModel>
    {
        public ExamsPage()
        {
            // Builds the controls declared in the XAML, so none exist before this call.
            InitializeComponent();
        }
    }
}
