/*
 * Shows per-lesson exam statistics as rows of a ListView declared in the page's XAML. The
 * constructor loads the XAML, looks the list up by name, and gives it an item template built in
 * code. For each row the template makes a six-column grid of labels, and each label is bound by
 * property name to the row's item.
 */
using Xamarin.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
	{
        /// <summary>
        /// Set from the XAML by name, because the lookup uses this field's own name as the key.
        /// </summary>
        ListView lessonStatistics;

        public ExamResultPage () 
		{
			// This must run before the lookup below, or the named ListView does not exist yet. If
			// FindByName returns null, the ItemTemplate assignment throws.
			InitializeComponent ();
            
            lessonStatistics = this.FindByName<ListView>(nameof(lessonStatistics));
            // The factory runs once for each cell the list creates, so every row gets its own
            // labels.
            lessonStatistics.ItemTemplate = new DataTemplate(() =>
            {
                // The name column is 2 of 7 star units. At 700 units of usable width it gets 200
                // and each of the five number columns gets 100.
                Grid viewCell = new Grid
                {
                    Padding = 10,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
                };
                
                // No column is set here, so the label sits in column 0. The resource must exist
                // and hold a double, or the cast throws.
                Label lblLessonName = new Label
                {
                    FontSize = (double)Application.Current.Resources["smallMediumSize"],
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2
                };
                // Binding paths are plain strings. If an item property is renamed, its cell shows
                // blank instead of failing.
                lblLessonName.SetBinding(Label.TextProperty, "LessonName");
                viewCell.Children.Add(lblLessonName);

                Label lblCorrectAnswerCount = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(lblCorrectAnswerCount, 1);
                lblCorrectAnswerCount.SetBinding(Label.TextProperty, "CorrectAnswerCount");
                viewCell.Children.Add(lblCorrectAnswerCount);

                Label lblWrongAnswerCount = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(lblWrongAnswerCount, 2);
                lblWrongAnswerCount.SetBinding(Label.TextProperty, "WrongAnswerCount");
                viewCell.Children.Add(lblWrongAnswerCount);

                Label lblNullAnswerCount = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(lblNullAnswerCount, 3);
                lblNullAnswerCount.SetBinding(Label.TextProperty, "NullAnswerCount");
                viewCell.Children.Add(lblNullAnswerCount);

                Label lblNetCount = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(lblNetCount, 4);
                lblNetCount.SetBinding(Label.TextProperty, "NetCount");
                viewCell.Children.Add(lblNetCount);

                Label lblAverage = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(lblAverage, 5);
                // With this format 7.5 shows as "7.50". The other counts use their default text.
                lblAverage.SetBinding(Label.TextProperty, new Binding("Average", stringFormat: "{0:0.00}"));
                viewCell.Children.Add(lblAverage);

                // ListView templates must produce a Cell, so the grid is wrapped in one.
                return new ViewCell
                {
                    View = viewCell
                };
            });
        }
	}
}
