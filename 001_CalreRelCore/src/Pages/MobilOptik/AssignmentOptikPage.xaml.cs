/*
 * Draws outlines of detected squares on a SkiaSharp canvas over a barcode scanner view. The view
 * model raises SquareDetectedEvent, AddFrame inserts, replaces or removes that square by its
 * Position, and then the canvas repaints. The paint handler scales each square from camera-preview
 * coordinates to canvas pixels.
 */
using System.Linq;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System.Collections.Generic;
using CalreRel.Core.Models;
using CalreRel.Core.ViewModels.MobilOptik;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Xaml;


namespace CalreRel.Core.Pages.MobilOptik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class AssignmentOptikPage : MvxContentPage<AssignmentOptikViewModel>
    {
        /// <summary>
        /// Holds at most one square per Position; empty squares are never kept.
        /// </summary>
        private List<Square> _squareList;

        private List<Square> squareList
        {
            get { return _squareList; }
            set
            {
                // Only replacing the list raises the notification; in-place edits from AddFrame go
                // through the getter and raise nothing.
                if (Equals(_squareList, value))
                    return;

                _squareList = value;
                OnPropertyChanged(nameof(squareList));
            }
        }

        public AssignmentOptikPage()
        {
            InitializeComponent();

            scanView.Options.DelayBetweenAnalyzingFrames = 3;
            scanView.Options.DelayBetweenContinuousScans = 3;

            scanView.AutoFocus();

            // Must exist before the view model is set, because AddFrame and the paint handler read
            // it.
            squareList = new List<Square>();
        }

        /// <summary>
        /// Updates the list by Position and then requests a repaint. An empty square at a known
        /// Position removes it. An empty square at a new Position changes nothing and returns
        /// before any repaint.
        /// </summary>
        public void AddFrame(Square square)
        {
            if (squareList.Any(x => x.Position == square.Position))
            {
                int index = squareList.FindIndex(x => x.Position == square.Position);

                if (square.IsEmpty)
                {
                    squareList.Remove(squareList[index]);
                }
                else
                {
                    squareList[index] = square;
                }
            
            }
            else
            {
                if (square.IsEmpty)
                    return;

                squareList.Add(square);
            }


            // Removing and then adding keeps exactly one subscription, however often AddFrame
            // runs.
            SkCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            SkCanvasView.PaintSurface += OnCanvasViewPaintSurface;   
            SkCanvasView.InvalidateSurface();
        }

        bool _drawingActive;
        public void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var surface = args.Surface;
            var canvas = surface.Canvas;

            canvas.Clear();

            var paint = new SKPaint();
            paint.Color = SKColors.Orange;
            paint.TextSize = 75;
            paint.TextAlign = SKTextAlign.Center;

            _drawingActive = true;

            for (int i = 0; i < squareList.Count; i++)
            {
                float startX;
                // X and Y are the square's centre, so half the size is subtracted first. If the
                // canvas is twice the preview width, X=100 and Width=40 give startX=(100−20)×2=160
                // and squareWidth=80.
                startX = (float)((squareList[i].X - (squareList[i].Width / 2)) * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float startY;
                startY = (float)((squareList[i].Y - (squareList[i].Height / 2)) * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));

                float squareWidth;
                squareWidth = (float)(squareList[i].Width * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float squareHeight;
                squareHeight = (float)(squareList[i].Height * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));

                canvas.DrawRect(startX, startY, squareWidth, squareHeight, paint);
            }

            _drawingActive = false;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            var bindings = this.CreateBindingSet<AssignmentOptikPage, AssignmentOptikViewModel>();

            // This subscription connects detection events to the drawing code.
            ViewModel.SquareDetectedEvent += AddFrame;

            bindings.Apply();
        }

    }

}
