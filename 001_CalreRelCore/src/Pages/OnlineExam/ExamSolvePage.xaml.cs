/*
 * Implements an exam-solving page: a question image with zoom buttons, a timer control handed to
 * the view model, and a finger-drawing layer with pencil, eraser and hand modes. Touch events
 * build one path per touch id in temporaryPaths; when a touch is released its path moves into
 * completedPaths along with the colour, width and blend mode in force at that moment. Each repaint
 * draws the live paths with the current settings and the saved ones with their own. Toolbar
 * handlers switch modes, swap the tools panel with the colour or width pickers, and set the pen
 * state that later strokes record.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using CalreRel.Core.ViewModels.OnlineExam;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalreRel.Core.Models.Exam;

namespace CalreRel.Core.Pages.OnlineExam
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamSolvePage : MvxContentPage<ExamSolveViewModel>
    {
        
        /// <summary>
        /// Makes sure the timer is wired to the view model only once, even if the page appears
        /// again after a modal returns.
        /// </summary>
        bool _firstTime = true;
        bool IsEraserActive;

        private static Color selectedColor
        {
            get
            {
                return Color.CornflowerBlue;
            }
        }


        private static Color unSelectedColor
        {
            get
            {
                return Color.White;
            }
        }

        
        /// <summary>
        /// Keyed by touch id, so several fingers can each draw their own path at the same time.
        /// </summary>
        Dictionary<long, SKPath> temporaryPaths;
        SKCanvas canvas;
        /// <summary>
        /// Saved strokes in the order they were finished, each with the settings it was drawn with.
        /// </summary>
        List<SavedStrokes> completedPaths;


        float strokeWidth = 10;
        /// <summary>
        /// The setter raises property change only when the value actually changes; the same holds
        /// for PencilColor.
        /// </summary>
        private float StrokeWidth
        {
            get => strokeWidth;
            set
            {
                if (strokeWidth == value)
                    return;
                strokeWidth = value;
                OnPropertyChanged();
            }
        }

        SKColor penColor = SKColors.Red;
        private SKColor PencilColor
        {
            get
            {
                return penColor;
            }
            set
            {
                if (penColor == value)
                    return;
                penColor = value;
                OnPropertyChanged();
            }
        }
        
        

        public ExamSolvePage()
        {
            temporaryPaths = new Dictionary<long, SKPath>();
            completedPaths = new List<SavedStrokes>();
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            
        }

        protected override void OnAppearing()
        {
            if (_firstTime)
            {
                // Timer must be set first, because the next line attaches the handler through
                // ViewModel.Timer.
                ViewModel.Timer = timerCotrol;
                ViewModel.Timer.TimerStatusChange = ViewModel.TimerStatusChange;
                _firstTime = false;
            }
            base.OnAppearing();
        }

        private void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            var surface = e.Surface;
            canvas = surface.Canvas;

            // Reflects the current mode, so paths still being drawn show the pen or eraser
            // settings as they are now.
            var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeJoin = SKStrokeJoin.Round,
                StrokeCap = SKStrokeCap.Round,
                Color = IsEraserActive ? SKColors.Transparent : PencilColor,
                StrokeWidth = StrokeWidth,
                BlendMode = IsEraserActive ? SKBlendMode.Clear : SKBlendMode.SrcATop,
                HintingLevel = SKPaintHinting.Full
            };

            foreach (var path in temporaryPaths)
            {
                canvas.DrawPath(path.Value, paint);
            }

            foreach (var path in completedPaths)
            {
                // Each saved stroke is redrawn with the colour and blend mode saved with it.
                paint.Color = path.BlendMode == SKBlendMode.Clear ? SKColors.Transparent : path.Color;
                paint.BlendMode = path.BlendMode;
                paint.StrokeWidth = path.StrokeWidth;
                canvas.DrawPath(path.Path, paint);
            }
        }

        private void OnClearButtonClicked(object sender, EventArgs args)
        {
            // The view is taken out of the layout and added back, then both lists are emptied, so
            // nothing is left to redraw.
            mainLayout.Children.Remove(skCanvasView); // Remove Control    
            mainLayout.Children.Add(skCanvasView); // Add Control
             completedPaths.Clear();
             temporaryPaths.Clear();
        } 

        private void OnTouch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                
                case SKTouchAction.Pressed:
                    SKPath newPath = new SKPath();
                    newPath.MoveTo(e.Location);
                    // An indexer assignment, so a repeated Pressed for the same id replaces the
                    // old path rather than throwing.
                    temporaryPaths[e.Id] = newPath;

                    

                    break;

                
                case SKTouchAction.Moved:
                    // Hover moves without contact, and moves for an id with no Pressed, add no
                    // points.
                    if (e.InContact && temporaryPaths.TryGetValue(e.Id, out SKPath path))
                        path.LineTo(e.Location);

                    break;

                case SKTouchAction.Released:
                    // The stroke keeps the pen settings at the moment of release, not those at the
                    // moment it began.
                    if (temporaryPaths.TryGetValue(e.Id, out SKPath releasedPath))
                    {
                        completedPaths.Add(new SavedStrokes
                        {
                            Color = PencilColor,
                            Path = releasedPath,
                            StrokeWidth = StrokeWidth,
                            BlendMode = IsEraserActive ? SKBlendMode.Clear : SKBlendMode.SrcATop
                        });
                    }

                    temporaryPaths.Remove(e.Id);

                    break;

                case SKTouchAction.Cancelled:
                    // A cancelled touch is discarded and is never saved as a stroke.
                    temporaryPaths.Remove(e.Id);

                    break;

                case SKTouchAction.Entered:
                case SKTouchAction.Exited:
                    break;

                default:
                    // Any action type not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }

            // Redraw is requested only while the finger is in contact, so hover events do not
            // trigger a repaint.
            if (e.InContact)
            {
                e.Handled = true;
                ((SKCanvasView)sender).InvalidateSurface();
            }
        }

        

        private void OnHandButtonClicked(object sender, EventArgs e)
        {
            // Disabling the canvas view stops it from taking touches. The eraser flag is left
            // unchanged in this mode.
            skCanvasView.IsEnabled = false;

            pencilButton.BackgroundColor = unSelectedColor;
            handButton.BackgroundColor = selectedColor;
            eraserButton.BackgroundColor = unSelectedColor;
        }

        private void OnPencilButtonClicked(object sender, EventArgs e)
        {
            IsEraserActive = false;
            // Turns the canvas back on in case hand mode had turned it off.
            skCanvasView.IsEnabled = true;
            pencilButton.BackgroundColor = selectedColor;
            handButton.BackgroundColor = unSelectedColor;
            eraserButton.BackgroundColor = unSelectedColor;
        }


        private void ZoomInClicked(object sender, EventArgs e)
        {
            questionImage.ZoomIn();
        }

        private void ZoomOutClicked(object sender, EventArgs e)
        {
            questionImage.ZoomOut();
        }

        private void ResetScaleClicked(object sender, EventArgs e)
        {
            questionImage.RestoreScaleValues();
        }

        private void OnEraserButtonClicked(object sender, EventArgs e)
        {
            // Strokes saved from now on get the Clear blend mode until pencil mode is chosen
            // again.
            IsEraserActive = true;
            pencilButton.BackgroundColor = unSelectedColor;
            handButton.BackgroundColor = unSelectedColor;
            eraserButton.BackgroundColor = selectedColor;
        }

        private void SelectColorButtonClicked(object sender, EventArgs e)
        {
            colors.IsVisible = true;
            tools.IsVisible = false;
        }

        private void ChangeColorButtonClicked(object sender, EventArgs e)
        {
            // Each colour button must carry an SKColor as its CommandParameter, or this cast
            // throws.
            SKColor color = (SKColor)((Button)sender).CommandParameter;
            PencilColor = color;
            // Sets the colour indicator to match the new pen colour, then returns from the colour
            // picker to the tools panel.
            colorFont.Color = SkiaSharp.Views.Forms.Extensions.ToFormsColor(color);
            CloseColorsButtonClicked(sender, e);
        }

        private void PencilButton_OnPressed(object sender, EventArgs e)
        {
            // The pencil button's pressed event opens the stroke-width picker in place of the
            // tools panel.
            strokeWidths.IsVisible = true;
            tools.IsVisible = false;
        }

        private void CloseColorsButtonClicked(object sender, EventArgs e)
        {
            colors.IsVisible = false;
            tools.IsVisible = true;
        }

        private void ClosestrokeWidthsButtonClicked(object sender, EventArgs e)
        {
            strokeWidths.IsVisible = false;
            tools.IsVisible = true;
        }

        private void ChangeStrokeButtonClicked(object sender, EventArgs e)
        {
            // The parameter is converted to an integer; for example "20" gives a width of 20. Only
            // later strokes use it, since saved strokes keep their own width.
            StrokeWidth = Convert.ToInt32(((Button)sender).CommandParameter);
            ClosestrokeWidthsButtonClicked(sender, e);
        }

    }
}
