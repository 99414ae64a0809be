using CalreRel.Core.Enums;
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using static MvvmCross.Forms.Views.MvxTabbedPage;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true,
                                NoHistory = false)]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
    }
}
