/*
 * Builds the exam result page and two list templates in code: one shows each score as a type label
 * beside a three-decimal value, the other shows each named chart at a fixed size. The DataTemplate
 * factories run again for every cell that a list creates, so each cell gets its own views, and the
 * bindings resolve against that item's ScoreType, Score, Name and Chart properties.
 */
using DLToolkit.Forms.Controls;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.Controls;
using CalreRel.Core.ViewModels.OnlineExam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel>
    {
        public ExamResultPage() : base()
        {
            // Loads the XAML-declared layout; it must run before anything reads the page's
            // Resources.
            InitializeComponent();
        }
        object LoadScoreDataTemplate()
        {
            var template = new DataTemplate(() =>
            {
                var viewCell = new MvxViewCell();
                
                // Star widths 2:1:1:1 split the row into fifths, so the score type gets 2/5 of the
                // width and each other column gets 1/5; only the first two columns receive a
                // label.
                var grid = new Grid()
                {
                    Padding = new Thickness(10.0),
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
                    }
                };

                // With no Grid.SetColumn call, this label stays in column 0.
                var tmpTextLbl = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Start
                };
                tmpTextLbl.SetBinding(Label.TextProperty, new Binding("ScoreType"));
                grid.Children.Add(tmpTextLbl);

                var tmpScoreLbl = new Label()
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                Grid.SetColumn(tmpScoreLbl, 1);
                // The format keeps exactly three decimals, so a Score of 3.5 shows as "3.500".
                tmpScoreLbl.SetBinding(Label.TextProperty, new Binding("Score", stringFormat: "{0:0.000}"));
                grid.Children.Add(tmpScoreLbl);

                viewCell.View = grid;
                return viewCell;
            });
            return template;
        }
        object LoadChartDataTemplate()
        {
            var template = new DataTemplate(() =>
            {
                var viewCell = new FlowStackCell()
                {
                    Padding = new Thickness(5.0)
                };
                // "LabelStyle" is read from this page's Resources when each cell is built, not
                // when the method is called.
                var tmpTextLbl = new Label()
                {
                    Style = (Style)Resources["LabelStyle"],
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                tmpTextLbl.SetBinding(Label.TextProperty, new Binding("Name"));
                viewCell.Children.Add(tmpTextLbl);
                // A fixed 200 by 200 request gives every chart cell the same size whatever its
                // data.
                var tmpChart = new ChartView()
                {
                    HeightRequest = 200.0,
                    WidthRequest = 200.0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                tmpChart.SetBinding(ChartView.ChartProperty, new Binding("Chart"));
                viewCell.Children.Add(tmpChart);
                return viewCell;
            });
            return template;
        }
    }
}
