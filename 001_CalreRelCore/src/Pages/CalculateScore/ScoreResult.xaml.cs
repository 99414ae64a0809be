/*
 * Shows the score result as a detail page in the master-detail layout, wrapped in a navigation
 * page and kept in back history, bound to ScoreResultViewModel.
 */
using CalreRel.Core.ViewModels.CalculateScore;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, WrapInNavigationPage = true)]
    public partial class ScoreResult : MvxContentPage<ScoreResultViewModel>
    {
        public ScoreResult()
        {
            // Builds the page's controls from the XAML, which is compiled ahead of time.
            InitializeComponent();
        }
    }
}
