/*
 * Builds in code the row layout for a list of per-lesson exam results: a padded six-column grid
 * with a bold, wrapping lesson name followed by five centered labels for the counts and the
 * average, wrapped in a ViewCell. Fonts and styles come from the running application's resource
 * dictionary.
 */
using CalreRel.Core.ViewModels.BatchScan;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.BatchScan
{
	[XamlFilePath("Pages\\BatchScan\\BatchScanExamResultPage.xaml")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class BatchScanExamResultPage : MvxContentPage<BatchScanExamResultViewModel>
	{
		private sealed class LessonResultCellTemplate
		{
			internal object LoadDataTemplate()
			{
				var grid = new Grid { Padding = new Thickness(10d) };
				// Star widths 2:1:1:1:1:1 give the name column 2/7 of the row and each number
				// column 1/7.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				var lessonNameLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = (double)FindResource("smallMediumSize"),
					LineBreakMode = LineBreakMode.WordWrap,
					MaxLines = 2,
					Style = (Style)FindResource("LabelStyle")
				};
				// No column is set, so the name stays in column 0, and the binding resolves
				// against each row's item.
				lessonNameLabel.SetBinding(Label.TextProperty, "LessonName");
				grid.Children.Add(lessonNameLabel);

				grid.Children.Add(CreateCountLabel(1, new Binding("CorrectAnswerCount")));
				grid.Children.Add(CreateCountLabel(2, new Binding("WrongAnswerCount")));
				grid.Children.Add(CreateCountLabel(3, new Binding("NullAnswerCount")));
				grid.Children.Add(CreateCountLabel(4, new Binding("NetCount")));
				// The format shows two decimals, so an average of 3.456 displays as "3.46".
				grid.Children.Add(CreateCountLabel(5, new Binding("Average", stringFormat: "{0:0.00}")));

				return new ViewCell { View = grid };
			}

			private static Label CreateCountLabel(int column, BindingBase textBinding)
			{
				var label = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					Style = (Style)FindResource("LabelStyle")
				};
				// Column indexes 1 to 5 place the numbers to the right of the name.
				Grid.SetColumn(label, column);
				label.SetBinding(Label.TextProperty, textBinding);
				return label;
			}

			private static object FindResource(string key)
			{
				return Application.Current.Resources[key];
			}
		}
	}
}
