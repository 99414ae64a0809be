/*
 * Builds, in code, a list cell for a statistics page: a card holding a title bound to LessonName,
 * a divider, and a padded chart bound to Chart. Both the card and the chart container take light
 * and dark background colors from resources. LoadDataTemplate returns the finished ViewCell as
 * object, and FindResource looks each color up first in the page's resources, then in the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.UserStatistics;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class UserStatistics : MvxContentPage<UserStatisticsViewModel>
    {

		private object LoadDataTemplate()
		{
			// Main vertical stack
			StackLayout verticalStack = new StackLayout
			{
				Spacing = 0
			};

			Components.LabelSection headerSection = new Components.LabelSection();
			// The path resolves against the cell's BindingContext, so each item must expose
			// LessonName.
			headerSection.SetBinding(Components.LabelSection.TextProperty, "LessonName");

			verticalStack.Children.Add(headerSection);
			verticalStack.Children.Add(new Components.HeaderDivider());

			Grid pageBackgroundGrid = new Grid
			{
				Padding = new Thickness(20)
			};

			ChartView chartView = new ChartView
			{
				HeightRequest = 300,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			// Each item's Chart property supplies the chart drawn here at a fixed height of 300.
			chartView.SetBinding(ChartView.ChartProperty, "Chart");

			Grid chartContainerGrid = new Grid()
			{
				Children =
				{
					chartView
				}
			};
			// The background switches between the two colors as the system theme changes.
			chartContainerGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				(Color)FindResource("ListBackgroundColor"),
				(Color)FindResource("DarkListBackgroundColor"));

			pageBackgroundGrid.Children.Add(chartContainerGrid);

			verticalStack.Children.Add(pageBackgroundGrid);

			var cardView = new Components.CardView();
			cardView.Margin = new Thickness(5);
			cardView.SetAppThemeColor(VisualElement.BackgroundColorProperty,
				(Color)FindResource("ListBackgroundColor"),
				(Color)FindResource("DarkListBackgroundColor"));
			cardView.Content = verticalStack;

			var viewCell = new ViewCell();
			viewCell.View = cardView;

			return viewCell;
		}

		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;

			// Falls back to application resources, and a key missing there too makes the lookup
			// fail.
			return Application.Current.Resources[key];
		}
	}
}
