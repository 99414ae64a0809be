/*
 * Shows exam results in a page whose view model is initialized each time the page appears, if a
 * binding context is set. A row template lays out one lesson's result in a six-column grid: the
 * lesson name, then four counts and an average. Each value is bound by property name on the row's
 * item. Sizes and styles are looked up in the page's resources first, falling back to the
 * application's.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.OnlineExam {
    [XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ExamResultPage : MvxContentPage<ExamResultViewModel> {
		public ExamResultPage () {
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Init runs on every appearance, not only the first, for example when navigating back
            // to this page.
            if (BindingContext != null)
                ViewModel.Init();
        }

        private DataTemplate CreateLessonResultTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(10) };
                // Star widths total 7 units (2 for the name, 1 for each of five value columns), so
                // the name gets 2/7 of the row width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                for (int column = 1; column < 6; column++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lessonName = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)GetResource("smallMediumSize"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = (Style)GetResource("LabelStyle")
                };
                lessonName.SetBinding(Label.TextProperty, "LessonName");
                grid.Children.Add(lessonName);

                AddValueLabel(grid, 1, "CorrectAnswerCount", null);
                AddValueLabel(grid, 2, "WrongAnswerCount", null);
                AddValueLabel(grid, 3, "NullAnswerCount", null);
                AddValueLabel(grid, 4, "NetCount", null);
                // Average shows two decimals, e.g. 72.456 displays as 72.46; the counts pass null
                // and show their plain value.
                AddValueLabel(grid, 5, "Average", "{0:0.00}");

                return new ViewCell { View = grid };
            });
        }

        private void AddValueLabel(Grid grid, int column, string path, string stringFormat)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)GetResource("LabelStyle")
            };
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
            grid.Children.Add(label);
        }

        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary's indexer throws KeyNotFoundException if the key is in
            // neither dictionary.
            return Application.Current.Resources[key];
        }
    }
}
