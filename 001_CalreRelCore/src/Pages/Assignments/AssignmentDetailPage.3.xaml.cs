/*
 * Builds a list row in code for the assignment detail page as a ViewCell whose labels bind by
 * property name to the cell's binding context. The row is a grid: three text labels are stacked in
 * a wide left column. The right column holds either a fixed result label or a stack of action
 * labels, and HasResult decides which one shows. Styles and the converter are looked up through
 * FindResource, which checks the page's resources before the application's.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.Assignments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Assignments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public class AssignmentDetailPage : MvxContentPage<AssignmentDetailViewModel>
    {
        /// <summary>
        /// Each call returns a new cell with new views. Binding paths are plain strings resolved
        /// against whatever object the cell receives as context, so a renamed property leaves its
        /// label empty without an error.
        /// </summary>
        protected ViewCell CreateAssignmentCell()
        {
            // If the key is missing or the resource is not a Style, labelStyle is null and every
            // label keeps its default style.
            var labelStyle = FindResource("LabelStyle") as Style;

            var grid = new Grid
            {
                Margin = new Thickness(20, 0, 20, 0)
            };
            // Column 0 takes all the width left over after column 1, which sizes itself to the
            // result or action text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Three star rows split the row height equally, one for each text label.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var bookLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 3,
                Style = labelStyle,
                VerticalOptions = LayoutOptions.Center
            };
            bookLabel.SetBinding(Label.TextProperty, "BookName");
            Grid.SetRow(bookLabel, 0);
            Grid.SetColumn(bookLabel, 0);
            grid.Children.Add(bookLabel);

            var contentLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 3,
                Style = labelStyle,
                VerticalOptions = LayoutOptions.Center
            };
            contentLabel.SetBinding(Label.TextProperty, "BookContentName");
            Grid.SetRow(contentLabel, 1);
            Grid.SetColumn(contentLabel, 0);
            grid.Children.Add(contentLabel);

            var testLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
                Style = labelStyle,
                VerticalOptions = LayoutOptions.Center
            };
            testLabel.SetBinding(Label.TextProperty, "TestName");
            Grid.SetRow(testLabel, 2);
            Grid.SetColumn(testLabel, 0);
            grid.Children.Add(testLabel);

            var resultLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Style = labelStyle,
                Text = "Sonuç",
                TextColor = AppColors.PrimaryColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Spanning all three rows keeps the result text vertically centred against the whole
            // left column.
            resultLabel.SetBinding(VisualElement.IsVisibleProperty, "HasResult");
            Grid.SetRow(resultLabel, 0);
            Grid.SetRowSpan(resultLabel, 3);
            Grid.SetColumn(resultLabel, 1);
            grid.Children.Add(resultLabel);

            var actionStack = new StackLayout();
            // HasResult drives both right-column views, and this one goes through the negating
            // converter, so the stack shows when the result label is hidden. That split depends on
            // the converter resource being found.
            actionStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasResult", converter: FindResource("negateBooleanConverter") as IValueConverter));
            Grid.SetRow(actionStack, 0);
            Grid.SetRowSpan(actionStack, 3);
            // This stack sits in the same grid cell as resultLabel, so their opposite visibility
            // is what keeps them from overlapping.
            Grid.SetColumn(actionStack, 1);

            var actionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Style = labelStyle,
                TextColor = AppColors.PrimaryColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // CanSolvable and IsActivationRequired are bound separately. Both action labels can
            // appear together stacked, or neither can.
            actionLabel.SetBinding(VisualElement.IsVisibleProperty, "CanSolvable");
            actionLabel.SetBinding(Label.TextProperty, "ActionString");
            actionStack.Children.Add(actionLabel);

            var activationLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Style = labelStyle,
                Text = "Aktivasyon Gir",
                TextColor = AppColors.PrimaryColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            activationLabel.SetBinding(VisualElement.IsVisibleProperty, "IsActivationRequired");
            actionStack.Children.Add(activationLabel);

            // The stack is added only after its children, so it enters the grid already filled.
            grid.Children.Add(actionStack);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// The page's own Resources are checked first, then the application's. The result is null
        /// when neither holds the key, and callers cast with "as", so a value of the wrong type
        /// also becomes null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
