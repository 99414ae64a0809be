/*
 * Code-behind for the exam result page bound to ExamResultViewModel, shown inside a navigation
 * page. Besides loading its XAML, it can build a row template for score items whose labels take
 * styles from page resources first, then from application resources.
 */
using CalreRel.API.Services;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxContentPagePresentation(WrapInNavigationPage = true)]
	public partial class ExamResultPage : MvxContentPage<CalreRel.Core.ViewModels.OnlineExam.ExamResultViewModel>
	{
		public ExamResultPage ()
		{
			InitializeComponent ();
		}

		private DataTemplate CreateScoreItemTemplate ()
		{
			// The factory runs each time a cell is created, so every row gets its own grid and
			// labels.
			return new DataTemplate (() =>
			{
				var grid = new Grid { Padding = new Thickness (10) };
				// The first column is twice as wide as each of the other three.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				var scoreTypeLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Start,
					Style = FindStyle ("LabelStyle")
				};
				scoreTypeLabel.SetBinding (Label.TextProperty, "ScoreType");
				grid.Children.Add (scoreTypeLabel);

				var scoreLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					Style = FindStyle ("LabelStyle")
				};
				Grid.SetColumn (scoreLabel, 1);
				// Score is shown with three decimals, so 7.5 appears as 7.500.
				scoreLabel.SetBinding (Label.TextProperty, "Score", stringFormat: "{0:0.000}");
				grid.Children.Add (scoreLabel);

				return new MvxViewCell { View = grid };
			});
		}

		private Style FindStyle (string key)
		{
			// If the page lacks the key, the application dictionary is used, and its indexer
			// throws when the key is absent there too.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (Style)value;
			return (Style)Application.Current.Resources[key];
		}
	}
}
