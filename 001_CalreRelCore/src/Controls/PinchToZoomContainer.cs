/*
 * Wraps one child view so the user can zoom and move it by pinching, panning and double tapping,
 * and lets code step the zoom with ZoomIn and ZoomOut. Every handler works on Content's Scale and
 * Translation with the anchor at the top-left corner, so each zoom also shifts the translation to
 * keep the focus point in place. Pinch, double tap and the zoom methods share _currentScale and
 * _startScale. Pinch and double tap keep their resting translation in _xOffset/_yOffset, while
 * panning keeps its own in _x/_y. The constructor wires the handlers and attaches the recognizers,
 * and RemoveGestures/AddGestures detach and reattach them.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalreRel.Core.Controls
{
    public class PinchToZoomContainer : ContentView
    {
        private double _currentScale = 1;
        private double _startScale = 1;
        private double _xOffset = 0;
        private double _yOffset = 0;

        /// <summary>
        /// Only ZoomIn checks this ceiling. Pinch and double tap do not.
        /// </summary>
        private readonly double _maxScale = 5;

        private readonly TapGestureRecognizer tap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
        private readonly PinchGestureRecognizer pinchGesture = new PinchGestureRecognizer();
        private readonly PanGestureRecognizer pan = new PanGestureRecognizer();

        private double _x;
        private double _y;

    
        private bool _secondDoubleTapp;

        public PinchToZoomContainer()
        {
            tap.Tapped += DoubleTapped;
            pinchGesture.PinchUpdated += PinchUpdated;
            pan.PanUpdated += OnPanUpdated;

            AddGestures();
        }

        private void PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    // Records the scale at which this pinch begins. With the anchor at 0,0,
                    // scaling grows the content to the right and down, and the Running branch
                    // moves it back so the pinch point stays put.
                    _startScale = Content.Scale;
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // e.Scale is the ratio since the last update, not since Started. For example,
                    // with _startScale 2 and e.Scale 1.05, 0.1 is added. The result is then held
                    // at 0.5 or more.
                    _currentScale += (e.Scale - 1) * _startScale;
                    _currentScale = Math.Max(0.5, _currentScale);

                    // These lines turn ScaleOrigin, a fraction of the container, into a fraction
                    // of the content's own width. They allow for where the content sits and for
                    // the translation already applied.
                    var renderedX = Content.X + _xOffset;
                    var deltaX = renderedX / Width;
                    var deltaWidth = Width / (Content.Width * _startScale);
                    var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                    var renderedY = Content.Y + _yOffset;
                    var deltaY = renderedY / Height;
                    var deltaHeight = Height / (Content.Height * _startScale);
                    var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                    // The content moves left by the distance the focus point would drift. For
                    // example, with originX 0.5, width 200 and scale going from 1 to 1.5, targetX
                    // drops by 50.
                    var targetX = _xOffset - (originX * Content.Width) * (_currentScale - _startScale);
                    var targetY = _yOffset - (originY * Content.Height) * (_currentScale - _startScale);

                    // The translation is held between -(width × (scale − 1)) and 0 so the
                    // content's edges do not come inside the container. At scale 2 with width 200
                    // the range is −200..0. Below scale 1 the lower bound is positive, so the
                    // result is 0.
                    Content.TranslationX =
                        Math.Min(0, Math.Max(targetX, -Content.Width * (_currentScale - 1)));
                    Content.TranslationY =
                        Math.Min(0, Math.Max(targetY, -Content.Height * (_currentScale - 1)));

                    Content.Scale = _currentScale;

                    break;
                case GestureStatus.Completed:
                    // The final translation becomes the base that the next pinch or double tap
                    // builds on.
                    _xOffset = Content.TranslationX;
                    _yOffset = Content.TranslationY;
                    break;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX is measured from the start of the pan, so it is added to the
                    // translation saved when the last pan ended. It is multiplied by this
                    // container's Scale, not by Content.Scale.
                    var newX = (e.TotalX * Scale) + _x;
                    var newY = (e.TotalY * Scale) + _y;

                    var widthScaled = Content.Width * Content.Scale;
                    var heightScale = Content.Height * Content.Scale;

                    {
                        // The limits come from the main page size. For example, with a scaled
                        // width of 800 and a page width of 400, newX is held between −600 and 200.
                        var minValue = (widthScaled - Application.Current.MainPage.Width / 2)* -1;
                        var maxValue = Math.Min(Application.Current.MainPage.Width / 2, widthScaled / 2);

                        if (newX < minValue) newX = minValue;
                        if (newX > maxValue) newX = maxValue;
                    }

                    {
                        var minValue = (heightScale - Application.Current.MainPage.Height / 2)* -1;
                        var maxValue = Math.Min(Application.Current.MainPage.Height / 2, heightScale / 2);

                        if (newY < minValue) newY = minValue;
                        if (newY > maxValue) newY = maxValue;
                    }

                    Content.TranslationX = newX;
                    Content.TranslationY = newY;

                    break;
                case GestureStatus.Completed:
                    // Only a completed pan saves its translation. Started and Canceled change
                    // nothing, and any other status throws.
                    _x = Content.TranslationX;
                    _y = Content.TranslationY;
                    break;
                case GestureStatus.Started:
                case GestureStatus.Canceled:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public async void DoubleTapped(object sender, EventArgs e)
        {
            // Ten steps of 2^0.1 multiply to 2, so each double tap doubles or halves the scale in
            // small animated steps.
            double multiplicator = Math.Pow(2, 0.1);
            _startScale = Content.Scale;
            Content.AnchorX = 0;
            Content.AnchorY = 0;

            // The zoom is centered on the middle of the content (origin 0.5), not on the tap
            // point. Otherwise the math is the same as for a pinch.
            for (int i = 0; i < 10; i++)
            {
                if (!_secondDoubleTapp)
                    _currentScale = _currentScale * multiplicator;
                else
                    _currentScale = _currentScale / multiplicator;

                var renderedX = Content.X + _xOffset;
                var deltaX = renderedX / Width;
                var deltaWidth = Width / (Content.Width * _startScale);
                var originX = (0.5 - deltaX) * deltaWidth;

                var renderedY = Content.Y + _yOffset;
                var deltaY = renderedY / Height;
                var deltaHeight = Height / (Content.Height * _startScale);
                var originY = (0.5 - deltaY) * deltaHeight;

                var targetX = _xOffset - (originX * Content.Width) * (_currentScale - _startScale);
                var targetY = _yOffset - (originY * Content.Height) * (_currentScale - _startScale);
                Content.TranslationX =
                    Math.Min(0, Math.Max(targetX, -Content.Width * (_currentScale - 1)));
                Content.TranslationY =
                    Math.Min(0, Math.Max(targetY, -Content.Height * (_currentScale - 1)));

                Content.Scale = _currentScale;

                // The short await lets each step render. Because the method is async void, the
                // caller does not wait for the loop.
                await Task.Delay(10);
            }

            // Each double tap alternates between zooming in and zooming out.
            _secondDoubleTapp = !_secondDoubleTapp;

            _xOffset = Content.TranslationX;
            _yOffset = Content.TranslationY;
        }

        public void RemoveGestures()
        {
            // The Contains checks mean repeated calls neither fail nor register a recognizer
            // twice.
            if (GestureRecognizers.Contains(tap))
                GestureRecognizers.Remove(tap);

            if (GestureRecognizers.Contains(pinchGesture))
                GestureRecognizers.Remove(pinchGesture);

            if (GestureRecognizers.Contains(pan))
                GestureRecognizers.Remove(pan);
        }

        public void AddGestures()
        {
            if (!GestureRecognizers.Contains(tap))
                GestureRecognizers.Add(tap);

            if (!GestureRecognizers.Contains(pinchGesture))
                GestureRecognizers.Add(pinchGesture);

            if (!GestureRecognizers.Contains(pan))
                GestureRecognizers.Add(pan);
        }

        public double ZoomIn()
        {
            // The scale grows in 0.2 steps while it is below 5, so it can end a little above 5,
            // for example 4.9 → 5.1.
            if (_currentScale < _maxScale)
            {
                _currentScale += 0.2;
                ScaleTo(_currentScale);
            }

            return _currentScale;
        }

        public double ZoomOut()
        {
            if (_currentScale > 0.5)
            {
                // The step is 0.2 above scale 1 and 0.1 at or below it, stopping once the scale is
                // 0.5 or less. For example, 0.6 → 0.5.
                if (_currentScale > 1)
                    _currentScale -= 0.2;
                else
                    _currentScale -= 0.1;

                ScaleTo(_currentScale);
            }

            return _currentScale;
        }


        private void ScaleTo(double scale)
        {
            // Both 250 ms animations start without being awaited, while _currentScale changes at
            // once. The translation animates back to 0.
            Content.ScaleTo(scale, 250, Easing.CubicInOut);
            Content.TranslateTo(0, 0, 250, Easing.CubicInOut);
            _currentScale = scale;
        }

        public void RestoreScaleValues()
        {
            // This returns to _startScale, the scale recorded at the last pinch start or double
            // tap, which need not be 1. It also clears both saved offset pairs.
            Content.ScaleTo(_startScale, 250, Easing.CubicInOut);
            Content.TranslateTo(0, 0, 250, Easing.CubicInOut);
            _currentScale = _startScale;

            _x = _xOffset = Content.TranslationX = 0;
            _y = _yOffset = Content.TranslationY = 0;
        }
    }
}
