/*
 * Builds the row layout for the exam preview page: a cell holding a two-column grid with a wrapped
 * name label and a short question-count label. The small Bind helper attaches a binding path to a
 * view and hands the same view back, so bindings can be set inside the nested object initializers.
 */
using System;
using Xamarin.Forms;
using MvvmCross.Forms.Views;
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamPreviewPage : MvxContentPage<ExamPreviewViewModel>
    {
        /// <summary>
        /// Each call creates a new cell; its "Name" and "QuestionCount" paths resolve against
        /// whatever BindingContext the cell is later given.
        /// </summary>
        private object LoadDataTemplate()
        {
            // The star column takes the width left after the fixed 40-unit column: a 360-wide row
            // minus the 20+20 margin leaves 320, so the name gets 280 and the count 40.
            return new ViewCell()
            {
                View = new Grid()
                {
                    Margin = new Thickness(20, 0, 20, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) },
                    },

                    Children =
                    {
                        {
                            Bind(new Label()
                            {
                                FontSize = 12,
                                Style = (Xamarin.Forms.Style)App.Current.Resources["LabelStyle"],
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HorizontalTextAlignment = TextAlignment.Start,
                                LineBreakMode = LineBreakMode.WordWrap,
                                MaxLines = 3,
                                VerticalOptions = LayoutOptions.Center
                            }, Label.TextProperty, "Name"),
                            0, 0
                        },

                        {
                            new Label()
                            {
                                // Only the first span is bound, so the literal suffix always
                                // follows the number, e.g. QuestionCount 25 shows "25 Soru ".
                                FontSize = 11,
                                Style = (Xamarin.Forms.Style)App.Current.Resources["LabelStyle"],
                                HorizontalOptions = LayoutOptions.End,
                                LineBreakMode = LineBreakMode.WordWrap,
                                MaxLines = 2,
                                VerticalOptions = LayoutOptions.Center,
                                FormattedText = new FormattedString()
                                {
                                    Spans =
                                    {
                                        Bind(new Span(), Span.TextProperty, "QuestionCount"),

                                        new Span()
                                        {
                                            Text = " Soru "
                                        }
                                    }
                                }
                            },
                            1, 0
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Returning the same instance lets a binding be attached where an initializer expects the
        /// view itself; the BindableObject constraint is what makes SetBinding available.
        /// </summary>
        private static T Bind<T>(T bindable, BindableProperty property, string path) where T : BindableObject
        {
            bindable.SetBinding(property, path);
            return bindable;
        }
    }
}
