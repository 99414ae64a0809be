/*
 * Shows a test question with a finger-drawing layer on top, using SkiaSharp. Touch events build
 * one path per touch id, and a finished path is stored with the colour, width and blend mode in
 * force when it ended. The paint handler redraws every stored and in-progress path each time the
 * surface is invalidated. Toolbar handlers switch between pencil, eraser and hand modes, open and
 * close the colour and stroke-width panels, and pass zoom commands to the question image. On first
 * appearance the page hands its timer control to the view model.
 */
using CalreRel.Core.Models.Exam;
using CalreRel.Core.ViewModels.Test;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Test
{
    [MvxModalPresentation(NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestSolvePage : MvxContentPage<TestSolveViewModel>
    {
        private SKCanvas canvas;
        private List<SavedStrokes> completedPaths;
        /// <summary>
        /// Strokes still being drawn, keyed by touch id so several fingers can draw at once; each
        /// entry lives from Pressed until Released or Cancelled.
        /// </summary>
        private Dictionary<long, SKPath> temporaryPaths;
        /// <summary>
        /// Set by the eraser button and cleared only by the pencil button; the hand button leaves
        /// it as it is.
        /// </summary>
        private bool IsEraserActive;


        private static Color selectedColor => Color.CornflowerBlue;
        private static Color unSelectedColor => Color.White;
        private bool _firstTime;
        private float _strokeWidth;
        private SKColor _pencilColor;

        private float StrokeWidth
        {
            get => _strokeWidth;
            set
            {
                // Setting the same width again returns early, so no change notification is raised.
                if (_strokeWidth == value)
                {
                    return;
                }

                _strokeWidth = value;
                OnPropertyChanged(nameof(StrokeWidth));
            }
        }

        private SKColor PencilColor
        {
            get => _pencilColor;
            set
            {
                if (_pencilColor == value)
                {
                    return;
                }

                _pencilColor = value;
                OnPropertyChanged(nameof(PencilColor));
            }
        }

        public TestSolvePage()
        {
            _firstTime = true;
            temporaryPaths = new Dictionary<long, SKPath>();
            completedPaths = new List<SavedStrokes>();
            _strokeWidth = 10f;
            _pencilColor = SKColors.Red;
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override void OnAppearing()
        {
            // The timer control is wired into the view model once; later appearances of the page
            // skip this.
            if (_firstTime)
            {
                ViewModel.Timer = timerCotrol;
                ViewModel.Timer.TimerStatusChange = ViewModel.TimerStatusChange;
                _firstTime = false;
            }

            base.OnAppearing();
        }

        void OnPainting(object sender, SKPaintSurfaceEventArgs e)
        {
            SKSurface surface = e.Surface;
            canvas = surface.Canvas;
            // One paint object serves every path; its settings start from the current tool and are
            // then overwritten per saved stroke in the second loop.
            SKPaint paint = new SKPaint()
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeJoin = SKStrokeJoin.Round,
                StrokeCap = SKStrokeCap.Round,
                Color = IsEraserActive ? SKColors.Transparent : PencilColor,
                StrokeWidth = StrokeWidth,
                BlendMode = IsEraserActive ? SKBlendMode.Src : SKBlendMode.SrcOver,
                HintingLevel = SKPaintHinting.Full
            };

            // In-progress strokes have no stored settings yet, so they use the current pencil or
            // eraser settings.
            foreach (SKPath stroke in temporaryPaths.Values)
            {
                canvas.DrawPath(stroke, paint);
            }

            foreach (SavedStrokes stroke in completedPaths)
            {
                // Each saved stroke is drawn with its own stored BlendMode; eraser strokes
                // (Src blending) are drawn transparent.
                paint.BlendMode = stroke.BlendMode;
                paint.Color = stroke.BlendMode == SKBlendMode.Src ? SKColors.Transparent : stroke.Color;
                paint.StrokeWidth = stroke.StrokeWidth;
                canvas.DrawPath(stroke.Path, paint);
            }
        }

        void OnClearButtonClicked(object sender, EventArgs args)
        {
            // The canvas view is taken out of the layout and put back; both stroke collections are
            // then emptied, so the next paint has nothing to draw.
            mainLayout.Children.Remove(skCanvasView); // Remove todas las líneas del canvase
            mainLayout.Children.Add(skCanvasView);
            completedPaths.Clear();
            temporaryPaths.Clear();
        }

        void OnTouch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    SKPath path = new SKPath();
                    path.MoveTo(e.Location);
                    // Indexing by id replaces any path left under the same touch id instead of
                    // throwing.
                    temporaryPaths[e.Id] = path;
                    break;

                case SKTouchAction.Moved:
                    // Only draw on screen if touch is in contact
                    if (e.InContact && temporaryPaths.TryGetValue(e.Id, out path))
                    {
                        path.LineTo(e.Location);
                    }
                    break;

                // The stroke keeps the colour, width and mode in force at release, so later tool
                // changes do not restyle it.
                case SKTouchAction.Released:
                    // Add finger path to saved paths
                    if (temporaryPaths.TryGetValue(e.Id, out path))
                    {
                        completedPaths.Add(new SavedStrokes()
                        {
                            Color = PencilColor,
                            Path = path,
                            StrokeWidth = StrokeWidth,
                            BlendMode = IsEraserActive ? SKBlendMode.Src : SKBlendMode.SrcOver
                        });
                    }
                    // This runs even when no path was found, so an unmatched release is ignored.
                    temporaryPaths.Remove(e.Id);
                    break;

                case SKTouchAction.Cancelled:
                    temporaryPaths.Remove(e.Id);
                    break;

                case SKTouchAction.Entered:
                case SKTouchAction.Exited:
                    break;

                // Any touch action not listed above throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Update screen
            if (e.InContact)
            {
                e.Handled = true;
                ((SKCanvasView)sender).InvalidateSurface();
            }
        }

        void OnHandButtonClicked(object sender, EventArgs e)
        {
            // Disabling the view stops it from receiving touches, so no strokes are made in this
            // mode.
            skCanvasView.IsEnabled = false;
            pencilButton.BackgroundColor = unSelectedColor;
            handButton.BackgroundColor = selectedColor;
            eraserButton.BackgroundColor = unSelectedColor;
        }

        void OnPencilButtonClicked(object sender, EventArgs e)
        {
            IsEraserActive = false;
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

        void OnEraserButtonClicked(object sender, EventArgs e)
        {
            IsEraserActive = true;
            pencilButton.BackgroundColor = unSelectedColor;
            handButton.BackgroundColor = unSelectedColor;
            eraserButton.BackgroundColor = selectedColor;
        }

        /// <summary>
        /// The colour panel and the tools panel swap visibility; CloseColorsButtonClicked swaps
        /// them back.
        /// </summary>
        void SelectColorButtonClicked(object sender, EventArgs e)
        {
            colors.IsVisible = true;
            tools.IsVisible = false;
        }

        void ChangeColorButtonClicked(object sender, EventArgs e)
        {
            // The button's CommandParameter must hold a boxed SKColor, otherwise this cast throws
            // InvalidCastException.
            SKColor color = (SKColor)((Button)sender).CommandParameter;
            PencilColor = color;
            // The colour sample in the toolbar is updated to match, and the palette is then
            // closed.
            colorFont.Color = color.ToFormsColor();
            CloseColorsButtonClicked(sender, e);
        }

        private void PencilButton_OnPressed(object sender, EventArgs e)
        {
            strokeWidths.IsVisible = true;
            tools.IsVisible = false;
        }

        void CloseColorsButtonClicked(object sender, EventArgs e)
        {
            colors.IsVisible = false;
            tools.IsVisible = true;
        }

        void ClosestrokeWidthsButtonClicked(object sender, EventArgs e)
        {
            strokeWidths.IsVisible = false;
            tools.IsVisible = true;
        }

        void ChangeStrokeButtonClicked(object sender, EventArgs e)
        {
            // The parameter is converted to an int and widened to float: a parameter of "20" gives
            // a width of 20f. A value that is not a whole number makes the conversion throw.
            StrokeWidth = Convert.ToInt32(((Button)sender).CommandParameter);
            ClosestrokeWidthsButtonClicked(sender, e);
        }
    }
}
