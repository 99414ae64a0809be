/*
 * Shows a camera scan view with an orange overlay of detected squares drawn on a SkiaSharp canvas.
 * The view model raises SquareDetectedEvent, and AddFrame merges each square into a list that
 * holds one entry per Position, dropping entries whose square is empty. Each update asks the
 * canvas to repaint. The paint handler then maps every stored square from camera-preview
 * coordinates onto the canvas.
 */
using System.Collections.Generic;
using System.Linq;
using CalreRel.Core.Omr.Views;
using CalreRel.Core.ViewModels.MobilOptik;
using PritaVel.Core.Models;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Binding.BindingContext;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
// ReSharper disable All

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
                if (Equals(_squareList, value)) return;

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
            // A matching Position means an update to a tracked square. An empty square removes
            // that entry, and a non-empty one replaces it in place.
            if (squareList.Any(x => x.Position == square.Position))
            {
                var index = squareList.FindIndex(x => x.Position == square.Position);
                if (square.IsEmpty)
                    squareList.Remove(squareList[index]);
                else
                {
                    squareList[index] = square;
                }
            }
            else
            {
                // Empty squares for an untracked Position are ignored, so the list never holds an
                // empty entry.
                if (!square.IsEmpty)
                    squareList.Add(square);
            }

            // Removing the handler before adding it keeps exactly one subscription, however often
            // AddFrame runs.
            SkCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            SkCanvasView.PaintSurface += OnCanvasViewPaintSurface;
            SkCanvasView.InvalidateSurface();
        }

        public void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            SKPaint textPaint = new SKPaint
            {
                Color = SKColors.Orange,
                TextSize = 75,
                TextAlign = SKTextAlign.Right,
            };

            _drawingActive = true;

            for (int i = 0; i < squareList.Count; i++)
            {
                // Square X and Y are centres, so half the size is subtracted to get the top-left
                // corner. Example: X=100, Width=40, canvas twice the preview width gives
                // (100-20)*2=160.
                float x = (float)((squareList[i].X - squareList[i].Width / 2) * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float y = (float)((squareList[i].Y - squareList[i].Height / 2) * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));
                float w = (float)(squareList[i].Width * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                float h = (float)(squareList[i].Height * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));

                canvas.DrawRect(x, y, w, h, textPaint);
            }
            _drawingActive = false;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            var bindingSet = this.CreateBindingSet<MobilOptikPage, MobilOptikViewModel>();
            // Subscribing here works because the ViewModel is only available once it has been set.
            ViewModel.SquareDetectedEvent += AddFrame;
            bindingSet.Apply();
        }
    }
}
