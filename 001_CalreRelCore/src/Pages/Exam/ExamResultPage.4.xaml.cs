/*
 * Builds the tabbed exam result page, plus a cell template for flow lists that shows an item's
 * Name above its Chart in a 200 by 200 chart view. Label styles are looked up in page resources
 * first, then in application resources.
 */
using DLToolkit.Forms.Controls;
using Microcharts.Forms;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Exam;
using Xamarin.Forms;

namespace CalreRel.Core.Pages.Exam
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
	public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
	{
		public ExamResultPage ()
		{
			InitializeComponent ();
		}

		private DataTemplate CreateResultItemTemplate ()
		{
			// The factory runs for each new cell, so every cell gets its own label and chart bound
			// to its item.
			return new DataTemplate (() =>
			{
				var nameLabel = new Label
				{
					Style = FindStyle ("headerTextStyle"),
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				nameLabel.SetBinding (Label.TextProperty, "Name");

				var chartView = new ChartView
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 200d,
					WidthRequest = 200d
				};
				chartView.SetBinding (ChartView.ChartProperty, "Chart");

				var cell = new FlowStackCell
				{
					Padding = new Thickness (5d)
				};
				cell.Children.Add (nameLabel);
				cell.Children.Add (chartView);
				return cell;
			});
		}

		/// <summary>
		/// A missing key, or a value that is not a Style, yields null and leaves the label
		/// unstyled.
		/// </summary>
		private Style FindStyle (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value as Style;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
				return value as Style;
			return null;
		}
	}
}
