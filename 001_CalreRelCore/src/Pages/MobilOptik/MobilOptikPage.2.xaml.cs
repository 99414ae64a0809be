/*
 * Collects the squares the view model reports and draws them as orange rectangles over the camera
 * scanner preview. The constructor sets up the scan view and an empty list. OnViewModelSet
 * connects the view model's SquareDetectedEvent to AddFrame, which updates the list and asks for a
 * repaint. The paint handler then redraws every stored square, scaled from camera preview
 * coordinates to the canvas size.
 */
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.ViewModels.MobilOptik;
using DevOmr.Core.Models;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.MobilOptik
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class MobilOptikPage : MvxContentPage<MobilOptikViewModel>
    {
        private List<Square> _squareList;
        private bool _drawingActive;

        private List<Square> squareList
        {
            get => _squareList;
            set
            {
                // The static Equals on two lists compares references, so assigning the same list
                // instance raises no change notification.
                if (Equals(squareList, value)) return;

                _squareList = value;
                OnPropertyChanged(nameof(squareList));
            }
        }

        public MobilOptikPage()
        {
            InitializeComponent();
            scanView.Options.DelayBetweenAnalyzingFrames = 3;
            scanView.Options.DelayBetweenContinuousScans = 3;
            scanView.AutoFocus();
            squareList = new List<Square>();
        }

        public void AddFrame(Square square)
        {
            // Squares are keyed by Position: a matching entry is replaced, or removed if the
            // incoming square is empty, and an empty square with no match is dropped.
            if (squareList.Any(x => x.Position == square.Position))
            {
                int index = squareList.FindIndex(x => x.Position == square.Position);
                if (square.IsEmpty) squareList.Remove(squareList[index]);
                else squareList[index] = square;
            }
            else if (!square.IsEmpty)
                squareList.Add(square);

            // Detaching before attaching keeps a single handler subscribed however often AddFrame
            // runs, so each invalidation paints once.
            SkCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            SkCanvasView.PaintSurface += OnCanvasViewPaintSurface;
            SkCanvasView.InvalidateSurface();
        }

        public void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();
            SKPaint redPaint = new SKPaint
            {
                Color = SKColors.Orange,
                TextSize = (float)75,
                TextAlign = SKTextAlign.Right,
            };
            _drawingActive = true;

            for (int i = 0; i < squareList.Count; i++)
            {
                // X and Y are taken as the square's centre, so subtracting half the size gives the
                // top-left corner; with X=100, Width=40 and a canvas twice the preview width,
                // x=(100-20)*2=160.
                float x = (float)((squareList[i].X - (squareList[i].Width / 2)) * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float y = (float)((squareList[i].Y - (squareList[i].Height / 2)) * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));
                float w = (float)((squareList[i].Width) * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float h = (float)((squareList[i].Height) * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));
                canvas.DrawRect(x, y, w, h, redPaint);
            }

            _drawingActive = false;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            var set = this.CreateBindingSet<MobilOptikPage, MobilOptikViewModel>();
            // Every square the view model detects arrives in AddFrame, which triggers the repaint.
            ViewModel.SquareDetectedEvent += AddFrame;

            set.Apply();
        }
    }
}
