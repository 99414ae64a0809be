/*
 * Defines a book detail page bound to BookDetailViewModel and the row template for its flow grid.
 * Each time ItemTemplate is read, it hands out a new DataTemplate whose factory builds a fresh
 * BookItemTemplate for every cell. That builder lays out a three-column grid cell and binds its
 * labels to each item's Title, PageNo, IsRoot, HasTest, FontSize and FontAttributes. Styles and
 * the negating converter are looked up through FindResource, first in the page's resources and
 * then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Books;
using DLToolkit.Forms.Controls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;

namespace CalreRel.Core.Pages.Books
{
    [MvxContentPagePresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetailPage : MvxContentPage<BookDetailViewModel>
    {
        public BookDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each read returns a new DataTemplate, and each cell gets its own BookItemTemplate that
        /// keeps this page for resource lookups.
        /// </summary>
        internal DataTemplate ItemTemplate => new DataTemplate(() => new BookItemTemplate(this).LoadDataTemplate());

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page entry overrides an application entry
            // with the same key; if neither has the key, null is returned.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private sealed class BookItemTemplate
        {
            private readonly BookDetailPage _page;

            internal BookItemTemplate(BookDetailPage page)
            {
                _page = page;
            }

            internal object LoadDataTemplate()
            {
                var cell = new FlowGridCell();
                // Column 0 takes the remaining width after the fixed 50-unit page-number column
                // and the 30-unit icon column.
                cell.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                cell.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                // If no resource has this key, the cast yields null and the IsRoot bindings below
                // are applied without negation.
                var negateBooleanConverter = _page.FindResource("negateBooleanConverter") as IValueConverter;

                var sectionTitleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 3,
                    Style = _page.FindResource("LabelStyle") as Style,
                    VerticalOptions = LayoutOptions.Center
                };
                sectionTitleLabel.SetBinding(Label.FontAttributesProperty, "FontAttributes");
                sectionTitleLabel.SetBinding(Label.FontSizeProperty, "FontSize");
                // Shown only for non-root items; the root label below shares column 0 with the
                // opposite condition, so only one title is visible per row.
                sectionTitleLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRoot", converter: negateBooleanConverter);
                sectionTitleLabel.SetBinding(Label.TextProperty, "Title");
                cell.Children.Add(sectionTitleLabel);

                var rootTitleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 3,
                    Style = _page.FindResource("LabelStyle") as Style,
                    VerticalOptions = LayoutOptions.Center
                };
                // Spanning all three columns lets a root title use the full row width and be
                // centered across it.
                Grid.SetColumn(rootTitleLabel, 0);
                Grid.SetColumnSpan(rootTitleLabel, 3);
                rootTitleLabel.SetBinding(Label.FontAttributesProperty, "FontAttributes");
                rootTitleLabel.SetBinding(Label.FontSizeProperty, "FontSize");
                rootTitleLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRoot");
                rootTitleLabel.SetBinding(Label.TextProperty, "Title");
                cell.Children.Add(rootTitleLabel);

                var pageNoLabel = new Label
                {
                    FontSize = 11,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    MaxLines = 1,
                    Style = _page.FindResource("LabelStyle") as Style,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(pageNoLabel, 1);
                // Root rows hide the page number, so column 1 shows nothing for them.
                pageNoLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRoot", converter: negateBooleanConverter);
                pageNoLabel.SetBinding(Label.TextProperty, "PageNo");
                cell.Children.Add(pageNoLabel);

                var testIconLabel = new Label
                {
                    Style = _page.FindResource("JustFontIconStyle") as Style,
                    Text = "\uDB82\uDF2B"
                };
                // The icon's glyph and style are fixed, and only its visibility comes from the
                // item through HasTest.
                Grid.SetColumn(testIconLabel, 2);
                testIconLabel.SetBinding(VisualElement.IsVisibleProperty, "HasTest");
                cell.Children.Add(testIconLabel);

                return cell;
            }
        }
    }
}
