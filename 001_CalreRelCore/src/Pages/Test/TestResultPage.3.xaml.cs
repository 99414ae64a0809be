/*
 * Builds, in code, the row template for a list of test results: a five-column, two-row Grid per
 * item, with each child placed and data-bound through two chaining extension methods defined
 * below. Cell sets the Grid attached properties and Bind adds a path binding, and each returns the
 * same element so calls chain inside the Children initializer. The binding paths resolve against
 * each row's binding context.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Test;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    /// <summary>
    /// Shown in the detail area of a master-detail layout, inside a navigation page, and kept in
    /// the back stack.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = false)]
    public class TestResultPage : MvxContentPage<TestResultViewModel>
    {
        /// <summary>
        /// Built once in the constructor. The factory lambda runs each time the template creates
        /// content, so every row gets its own Grid and children.
        /// </summary>
        private readonly DataTemplate resultTemplate;

        public TestResultPage() : base()
        {
            // Star widths 15/20/50/15/15 total 115, so the answer column gets 50/115, about 43% of
            // the width left after padding. The star row takes the remaining height and the auto
            // row sizes to the earnings label. Resource lookups inside the lambda happen whenever
            // a row is created, not when the page is built.
            resultTemplate = new DataTemplate(() => new Grid()
            {
                Padding = new Thickness(10, top: 0, 10, bottom: 0),
                MinimumHeightRequest = 50,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(15d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(15d, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(15d, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                Children =
                {
                     new Label { Style = (Style) Application.Current.Resources["LabelStyle"], FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }
                        .Cell(0, 0, rowSpan: 2)
                        .Bind(Label.TextProperty, "QuestionNumber"),
                     new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }
                      .Cell(0, 1)
                      .Bind(Label.TextProperty, "StudentAnswerTxt")
                      .Bind(Label.TextColorProperty, "ResultBg"),
                      new StackLayout() { HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Children =
                      {
                           new Label { Text = "Cevap : ", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }
                           .Bind(Label.TextColorProperty, "ResultBg"),
                           new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }
                           .Bind(Label.TextProperty, "CorrectAnswer")
                           .Bind(Label.TextColorProperty, "ResultBg")
                      }
                      }.Cell(0, 2),
                      new Label() { BackgroundColor = Color.Transparent, FontFamily = (string) Application.Current.Resources["MaterialFontFamily"], FontSize = 24, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }
                      .Cell(0, 3, rowSpan: 2)
                      .Bind(Label.TextProperty, "Icon")
                      .Bind(Label.TextColorProperty, "ResultBg"),
                      new Label { Text = "\udb81\udc0d", Style = (Style) Application.Current.Resources["JustFontIconStyle"], VerticalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center}
                          .Cell(0, 4, rowSpan: 2)
                          .Bind(VisualElement.IsVisibleProperty, "HasSolution"),
                      new Label { FontSize = 10, LineBreakMode = LineBreakMode.WordWrap, MaxLines = 3, Style = (Style) Application.Current.Resources["LabelStyle"]}
                         .Cell(1, 1, columnSpan: 2)
                         .Bind(VisualElement.IsVisibleProperty, "HasEarnings")
                         .Bind(Label.TextProperty, "Earnings"),
                }
            });
        }
    }

    internal static class TestResultTemplateExtensions
    {
        /// <summary>
        /// Sets a binding by property path only, so it reads from the element's binding context.
        /// Returning the element as T keeps its concrete type, so Cell and further Bind calls can
        /// follow.
        /// </summary>
        public static T Bind<T>(this T element, BindableProperty property, string path) where T : BindableObject
        {
            element.SetBinding(property, path);
            return element;
        }

        /// <summary>
        /// Writes all four attached properties every time, with spans defaulting to 1, so a view
        /// never keeps an earlier span. For example, Cell(1, 1, columnSpan: 2) puts the earnings
        /// label in the second row across columns 1 and 2.
        /// </summary>
        public static T Cell<T>(this T view, int row, int column, int rowSpan = 1, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }
    }
}
