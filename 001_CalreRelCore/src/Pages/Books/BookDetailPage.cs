/*
 * Builds, in code, the cell template for the exam rows of the book detail page. Each cell is a
 * two-column flow-grid cell. Its left column holds a pair of status icons and the exam name, and
 * its right column holds an icon that shows only when the row has a test. The values IsSolved,
 * TryingExamName and HasTest are read through bindings on each cell's binding context. Styles and
 * the converter are resolved by key through FindResource, which checks the page's resources first
 * and then the application-wide ones.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
namespace CalreRel.Core.Pages.Books {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::MvvmCross.Forms.Presenters.Attributes.MvxContentPagePresentationAttribute(NoHistory=false)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\Books\\BookDetailPage.xaml")]
    public partial class BookDetailPage : global::MvvmCross.Forms.Views.MvxContentPage<CalreRel.Core.ViewModels.Books.BookDetailViewModel> {

        /// <summary>
        /// Keeps the page's resource dictionary so that building a cell can resolve styles and the
        /// converter without a reference to the page itself.
        /// </summary>
        private sealed class ExamCellTemplate {
            private readonly ResourceDictionary pageResources;

            internal ExamCellTemplate(ResourceDictionary pageResources) {
                this.pageResources = pageResources;
            }

            /// <summary>
            /// A key found in neither dictionary, or a null dictionary, yields null. The casts at
            /// the call sites then pass that on as a null style or converter.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (pageResources != null && pageResources.TryGetValue(key, out value))
                    return value;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            internal object LoadDataTemplate() {
                var cell = new global::DLToolkit.Forms.Controls.FlowGridCell();
                // Gives each cell its own name scope, so names inside one cell cannot clash with
                // those in another cell.
                NameScope.SetNameScope(cell, new NameScope());
                // Star widths split the row 70 to 30. On a 300-unit-wide cell, for example, the
                // left column gets 210 and the right column gets 90.
                cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                var statusLayout = new StackLayout {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(statusLayout, 0);

                // The unsolved icon reads IsSolved through the converter found under
                // negateBooleanConverter, while the solved icon below reads the same flag
                // directly.
                var unsolvedLabel = new Label();
                unsolvedLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsSolved", converter: (IValueConverter)FindResource("negateBooleanConverter")));
                unsolvedLabel.Style = (Style)FindResource("JustFontIconStyle");
                unsolvedLabel.Text = "\uDB80\uDD5A";
                unsolvedLabel.TextColor = Color.Red;
                statusLayout.Children.Add(unsolvedLabel);

                var solvedLabel = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
                solvedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSolved"));
                solvedLabel.Style = (Style)FindResource("JustFontIconStyle");
                solvedLabel.Text = "\uDB81\uDDE1";
                solvedLabel.TextColor = Color.Green;
                solvedLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                statusLayout.Children.Add(solvedLabel);

                var examNameLabel = new Label {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                examNameLabel.Style = (Style)FindResource("LabelStyle");
                examNameLabel.SetBinding(Label.TextProperty, new Binding("TryingExamName"));
                examNameLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                examNameLabel.VerticalTextAlignment = TextAlignment.Center;
                statusLayout.Children.Add(examNameLabel);

                cell.Children.Add(statusLayout);

                // Placed in the second column with a bottom margin of 10, and shown only while
                // HasTest is true.
                var testLabel = new Label {
                    Margin = new Thickness(0, 0, 0, 10),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(testLabel, 1);
                testLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasTest"));
                testLabel.Style = (Style)FindResource("JustFontIconStyle");
                testLabel.Text = "\uDB82\uDF2B";
                testLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                testLabel.VerticalTextAlignment = TextAlignment.Center;
                cell.Children.Add(testLabel);

                // Each call returns a new cell, so no view instances are shared between rows.
                return cell;
            }
        }
    }
}
