/*
 * Builds in code the row template for the tabbed page that shows a mock exam's results through
 * ExamResultViewModel. LoadDataTemplate returns a DataTemplate whose factory builds a ViewCell: a
 * centered header, then a row of four caption and value pairs. Translate supplies the fixed
 * captions by running TranslateExtension directly. CreateBoundLabel supplies the values, binding
 * each label's Text to a path under the item's Key member, with an optional style.
 */
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.ViewModels.Exam;
using CalreRel.Core.Models.QuestionWrapper;
using CalreRel.Core.Resources;
using Microcharts;
using SkiaSharp;

namespace CalreRel.Core.Pages.Exam
{
    [MvxContentPagePresentation(WrapInNavigationPage =true, NoHistory =false)]
    /// <summary>
    /// 模拟考试结果页
    /// </summary>
    public partial class ExamResultPage : MvxTabbedPage<ExamResultViewModel>
    {
        /// <summary>
        /// 加载相应的DataTemplate
        /// </summary>
        /// <returns>The data template.</returns>
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs each time the list creates a cell, so every cell gets its own new
            // controls instead of sharing one instance.
            return new DataTemplate(() =>
            {
                // The outer StackLayout has no orientation set, so it stacks vertically: the
                // header row sits above the row of counts.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                // CenterAndExpand centers the lesson name and lets its row take
                                // the spare width; the header uses the headerTextStyle resource,
                                // which must exist in the application resources or the indexer
                                // throws.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                {
                                    CreateBoundLabel("Key.LessonName", (Style)Application.Current.Resources["headerTextStyle"])
                                }
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children = 
                                {
                                    new StackLayout
                                    {
                                        // Each caption and its number get their own horizontal
                                        // stack, so the pair stays side by side as one unit inside
                                        // the centered row.
                                        Orientation = StackOrientation.Horizontal,
                                        Children = 
                                        {
                                            new Label
                                            {
                                                // The caption is a plain string fixed when the cell
                                                // is built; only the value label beside it is bound.
                                                Text = Translate("examresultpage_label_correctanswercount")
                                            },
                                            CreateBoundLabel("Key.CorrectAnswerCount"),
                                        }
                                    },
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children =
                                        {
                                            new Label
                                            {
                                                Text = Translate("examresultpage_label_wronganswercount")
                                            },
                                            CreateBoundLabel("Key.WrongAnswerCount"),
                                        }
                                    },
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children = 
                                        {
                                            new Label
                                            {
                                                Text = Translate("examresultpage_label_nullanswercount")
                                            },
                                            CreateBoundLabel("Key.NullAnswerCount"),
                                        }
                                    },
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children = 
                                        {
                                            new Label
                                            {
                                                // This is the last of the four pairs, so the net
                                                // count shows at the right end of the row.
                                                Text = Translate("examresultpage_label_netcount")
                                            },
                                            CreateBoundLabel("Key.NetCount"),
                                        }
                                    },
                                    
                                }
                            },
                        },
                    }
                };
            });
        }

        /// <summary>
        /// Returns the localized text for a resource key by calling the markup extension the XAML
        /// would use, outside of XAML.
        /// </summary>
        private static string Translate(string key)
        {
            // ProvideValue gets a null service provider, so no target information reaches the
            // extension. The result is cast straight to string, which throws if a non-string comes
            // back.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Makes a label whose Text follows the given binding path, relative to the binding context
        /// the label inherits from its cell.
        /// </summary>
        private static Label CreateBoundLabel(string path, Style style = null)
        {
            var label = new Label();
            // With no style argument the label keeps its default look.
            if (style != null)
                label.Style = style;
            // A string path such as "Key.NetCount" reads NetCount from the item's Key. The text
            // updates whenever the bound source raises change notification.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
