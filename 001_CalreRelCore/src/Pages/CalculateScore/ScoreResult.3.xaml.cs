/*
 * Shows ScoreResultViewModel as the master-detail detail pane, wrapped in a navigation page and
 * kept in back history.
 */
using CalreRel.Core.ViewModels.CalculateScore;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.CalculateScore
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false, Position = MasterDetailPosition.Detail)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreResult : MvxContentPage<ScoreResultViewModel>
    {
        public ScoreResult()
        {
            // Builds the controls declared in the compiled XAML markup.
            InitializeComponent();
        }
    }
}
