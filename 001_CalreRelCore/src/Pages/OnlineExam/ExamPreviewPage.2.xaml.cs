using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.OnlineExam;


namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamPreviewPage : MvxContentPage<ExamPreviewViewModel>
    {
    }
}
