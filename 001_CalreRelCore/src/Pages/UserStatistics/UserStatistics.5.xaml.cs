/*
 * Provides a shared list-cell template that builds, in code, a card showing one item's score-type
 * title above a chart, bound to the item's ScoreTypeName and Chart properties. Colors come from
 * application resources and follow the light or dark app theme, while the page constructor only
 * loads its XAML.
 */
using CalreRel.Core.Components;
using CalreRel.Core.ViewModels.UserStatistics;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.UserStatistics
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[MvxMasterDetailPagePresentation(WrapInNavigationPage = true, Position = MasterDetailPosition.Detail)]
	public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
	{
		/// <summary>
		/// The factory runs each time a cell is created, so every cell gets its own view tree while
		/// the template object is shared.
		/// </summary>
		internal static readonly DataTemplate ScoreChartTemplate = new DataTemplate(CreateScoreChartCell);

		public UserStatistics()
		{
			InitializeComponent();
		}

		private static object CreateScoreChartCell()
		{
			var card = new CardView
			{
				Margin = new Thickness(5)
			};
			card.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				ResourceColor("ListBackgroundColor"),
				ResourceColor("DarkListBackgroundColor"));

			var stack = new StackLayout
			{
				Spacing = 0
			};

			var title = new LabelSection();
			// Paths resolve against the cell's BindingContext, which is the list item.
			title.SetBinding(LabelSection.TextProperty, "ScoreTypeName");
			stack.Children.Add(title);
			stack.Children.Add(new HeaderDivider());

			var outerGrid = new Grid
			{
				Padding = new Thickness(20)
			};

			var innerGrid = new Grid();
			innerGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				ResourceColor("PageBackgroundColor"),
				ResourceColor("DarkPageBackgroundColor"));

			var chart = new ChartView
			{
				HeightRequest = 300,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			chart.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				ResourceColor("ListBackgroundColor"),
				ResourceColor("DarkListBackgroundColor"));
			chart.SetBinding(ChartView.ChartProperty, "Chart");

			innerGrid.Children.Add(chart);
			outerGrid.Children.Add(innerGrid);
			stack.Children.Add(outerGrid);
			card.Content = stack;

			return new ViewCell
			{
				View = card
			};
		}

		private static Color ResourceColor(string key)
		{
			// Needs Application.Current; a missing key or non-Color value throws rather than
			// falling back.
			return (Color)Application.Current.Resources[key];
		}
	}
}
