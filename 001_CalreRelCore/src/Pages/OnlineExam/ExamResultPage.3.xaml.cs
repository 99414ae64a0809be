/*
 * Displays exam results for an ExamResultViewModel in a page that MvvmCross wraps in a navigation
 * page. CreateResultTemplate builds, for each bound item, a cell showing its Key.ScoreType above a
 * fixed caption and its Key.Score.
 */
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel>
    {
        public ExamResultPage()
        {
            // Loads the XAML, which must define the LabelStyle resource the template looks up.
            this.InitializeComponent();
        }

        private DataTemplate CreateResultTemplate()
        {
            // The factory runs once per cell, so every cell gets its own label instances.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var scoreTypeLabel = new Label { Style = (Style)Resources["LabelStyle"] };
                scoreTypeLabel.SetBinding(Label.TextProperty, "Key.ScoreType");

                var scoreLabel = new Label { Style = (Style)Resources["LabelStyle"] };
                // Always shows three decimals, e.g. a score of 87.5 is shown as 87.500.
                scoreLabel.SetBinding(Label.TextProperty, "Key.Score", stringFormat: "{0:0.000}");

                // The outer stack keeps the default vertical orientation, so the two inner blocks
                // sit one above the other.
                var stack = new StackLayout
                {
                    Children =
                    {
                        new StackLayout
                        {
                            // Centers the block horizontally within the cell's width.
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                scoreTypeLabel
                            }
                        },
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                new Label{Style =(Style)Resources["LabelStyle"], Text = "Puan"},
                                scoreLabel
                            }
                        }
                    }
                };

                return new ViewCell { View = stack };
            });
            return dataTemplate;
        }
    }
}
