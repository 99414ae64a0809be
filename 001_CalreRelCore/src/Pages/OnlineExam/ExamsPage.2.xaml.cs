/*
 * Code-behind for a compiled XAML page bound to ExamsViewModel, which MvvmCross shows in the
 * detail area of a master-detail layout, wrapped in a navigation page that keeps history.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Detail, WrapInNavigationPage = true,NoHistory =false,Position =MasterDetailPosition.Detail)]
    public partial class ExamsPage : MvxContentPage<ExamsViewModel>
    {
        public ExamsPage()
        {
            // Builds the controls declared in the XAML; fields for named elements stay null until
            // this call runs.
            InitializeComponent();
        }
    }
}
