/*
 * Displays a camera scan view with a Skia canvas overlay that outlines detected squares. The view
 * model raises a square-detected event, which is wired to AddFrame once the view model is set.
 * AddFrame keeps at most one square per position, dropping a position's entry when an empty square
 * arrives, and then requests a repaint. The paint handler scales each stored square from
 * camera-preview coordinates to canvas coordinates and draws it.
 */
using CalreRel.Core.Models;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalreRel.Core.Pages.MobilOptik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class MobilOptikPage : MvxContentPage<ViewModels.MobilOptik.MobilOptikViewModel>
    {
        private List<Square> _squareList;
        private bool _drawingActive;

        private List<Square> squareList
        {
            get => _squareList;
            set
            {
                // Only assigning a different list instance raises a property change; the in-place
                // edits in AddFrame do not pass through this setter.
                if (Equals(_squareList, value))
                    return;
                _squareList = value;
                OnPropertyChanged();
            }
        }

        public MobilOptikPage()
        {
            InitializeComponent();
            // Both scan delays are set to 3 and autofocus is requested before the page is shown.
            scanView.Options.DelayBetweenAnalyzingFrames = 3;
            scanView.Options.DelayBetweenContinuousScans = 3;
            scanView.AutoFocus();

            squareList = new List<Square>();
        }

        public void AddFrame(Square square)
        {
            // Position acts as the key, so an update replaces the earlier square at the same
            // position rather than adding a second one.
            if (squareList.Any(x => x.Position == square.Position))
            {
                var index = squareList.FindIndex(x => x.Position == square.Position);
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
                // An empty square at a position not yet stored is ignored, so empty squares are
                // never kept in the list.
                if (!square.IsEmpty)
                {
                    squareList.Add(square);
                }
            }

            // Removing the handler before adding it keeps exactly one subscription, however many
            // times AddFrame runs.
            SkCanvasView.PaintSurface -= OnCanvasViewPaintSurface;
            SkCanvasView.PaintSurface += OnCanvasViewPaintSurface;
            SkCanvasView.InvalidateSurface();
        }


        public void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();
            var paint = new SKPaint
            {
                Color = SKColors.Orange,
                TextSize = 75,
                TextAlign = SKTextAlign.Right
            };

            _drawingActive = true;
            for (int i = 0; i < squareList.Count; i++)
            {
                // Resizing the rectangle on the screen.
                var rectX = (float)((squareList[i].X - squareList[i].Width / 2) * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                // X and Y are treated as the square's centre, so half the size is subtracted to
                // get the top-left corner, which is then scaled by canvas size over preview size;
                // for example, with a canvas twice the preview width, X 100 and Width 40 give (100
                // - 20) * 2 = 160.
                var rectY = (float)((squareList[i].Y - squareList[i].Height / 2) * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));

                // Width and height use the same per-axis scale factors as the corner, so the drawn
                // box stays aligned with the preview.
                var rectWidth = (float)(squareList[i].Width * (SkCanvasView.CanvasSize.Width / OmrConstants.CameraPreviewWidth));
                var rectHeight = (float)(squareList[i].Height * (SkCanvasView.CanvasSize.Height / OmrConstants.CameraPreviewHeight));

                canvas.DrawRect(rectX, rectY, rectWidth, rectHeight, paint);
            }
            _drawingActive = false;
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            var set = this.CreateBindingSet<MobilOptikPage, ViewModels.MobilOptik.MobilOptikViewModel>();
            // Subscribing here, after the view model exists, routes each detection into AddFrame.
            ViewModel.SquareDetectedEvent += AddFrame;
            set.Apply();
        }
    }
}
