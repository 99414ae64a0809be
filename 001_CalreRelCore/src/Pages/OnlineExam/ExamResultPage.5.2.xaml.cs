/*
 * Defines a tabbed exam-result page for ExamResultViewModel, shown inside a navigation page that
 * keeps back history; on Android its title follows ExamName.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                // One-way, so the title follows later ExamName changes on the binding context;
                // other platforms skip this binding.
                SetBinding(TitleProperty, "ExamName", BindingMode.OneWay);
            }
        }
    }
}
