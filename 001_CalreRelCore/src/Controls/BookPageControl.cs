/*
 * Shows a book-style page view where the user can pinch-zoom, pan and double-tap to zoom the
 * content, and can swipe between pages when the content is at its unzoomed scale. The content is
 * expected to be a RelativeLayout whose first three children serve as the previous, next and
 * current page. Pinch and double-tap change Content.Scale and the content's translation. Pan is
 * routed by that scale: it either moves the zoomed content within bounds or drags the current page
 * while fading in a neighbour. _xOffset and _yOffset carry translation from one gesture to the
 * next, and a finished swipe past CardMoveDistance runs one of the two swipe commands with the
 * BindingContext.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CalreRel.Core.Controls
{
    public class BookPageControl : ContentView
    {
        /// <summary>
        /// Bindable command run when a swipe ends leftward past the threshold, or when it ends
        /// rightward with no right command set; it defaults to null and binds one way.
        /// </summary>
        public static readonly BindableProperty SwipedLeftCommandProperty = BindableProperty.Create(
            nameof(SwipedLeftCommand),
            typeof(ICommand),
            typeof(BookPageControl),
            null,
            BindingMode.OneWay);

        public static readonly BindableProperty SwipedRightCommandProperty = BindableProperty.Create(
           nameof(SwipedRightCommand),
            typeof(ICommand),
            typeof(BookPageControl),
            null,
            BindingMode.OneWay);


        /// <summary>
        /// The setter raises PropertyChanged for this name only when the new command differs from
        /// the current one by Equals.
        /// </summary>
        public ICommand SwipedLeftCommand
        {
            get { return (ICommand)GetValue(SwipedLeftCommandProperty); }
            set
            {
                if (!Equals(SwipedLeftCommand, value))
                {
                    SetValue(SwipedLeftCommandProperty, value);
                    OnPropertyChanged();
                }
            }

        }

        public ICommand SwipedRightCommand
        {
            get { return (ICommand)GetValue(SwipedRightCommandProperty); }
            set
            {
                if (!Equals(SwipedRightCommand, value))
                {
                    SetValue(SwipedRightCommandProperty, value);
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Scale, offsets and size are kept between gesture callbacks, because each pinch or pan
        /// event reports values relative to its own start.
        /// </summary>
        double _currentScale = 1;
        double _startScale = 1;
        double _xOffset = 0;
        double _yOffset = 0;
        double _width = 0;
        double _height = 0;

        /// <summary>
        /// Double-tap cycles through these scales, and pan treats the content as unzoomed only at
        /// exactly MinScale.
        /// </summary>
        const double MinScale = 1;
        const double CenterScale = 2;
        const double MaxScale = 3;
        /// <summary>
        /// Raised during the end handlers and checked by the running handlers, so a pan update is
        /// ignored while an end step is under way.
        /// </summary>
        bool _ignoreTouch = false;
        const int AnimationLength = 500;
        public View PreviousPage;
        public View CurrentPage;
        public View NextPage;
        float _cardDistance;
        int cardMoveDistance;
        /// <summary>
        /// Horizontal pan distance, compared after truncation to int, that must be exceeded before
        /// neighbours fade in and before a swipe fires a command; at 0, any drag of one unit or
        /// more counts.
        /// </summary>
        public int CardMoveDistance
        {
            get { return cardMoveDistance; }
            set
            {
                if (cardMoveDistance != value)
                {
                    cardMoveDistance = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True from the start of a page swipe until its end; pinch and zoomed panning are ignored
        /// while it is set.
        /// </summary>
        bool _changeViewStarted;
        public BookPageControl()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;
            GestureRecognizers.Add(pinchGesture);
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
            var tapGesture = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 2,
            };
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
            // The pages are looked up again at the start of every swipe, so this early lookup only
            // matters when Content is already set here.
            var relativelayout = Content as RelativeLayout;
            if (relativelayout == null) return;
            PreviousPage = relativelayout.Children[0];
            NextPage = relativelayout.Children[1];
            CurrentPage = relativelayout.Children[2];

        }
        /// <summary>
        /// The allocated size is kept for the pan bounds, which compare the scaled content against
        /// it.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _width = width;
            _height = height;

        }

        void PinchGesture_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            // Zooming is blocked while a page swipe is being dragged, so scale and page
            // translation can't interfere with each other.
            if (_changeViewStarted) return;
            if (e.Status == GestureStatus.Started)
            {
                _startScale = Content.Scale;
                // A top-left anchor lets the translation below be computed from the pinch origin
                // alone.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the last update, so it is added to the running
                // scale: starting at 1 with e.Scale 1.1 gives 1.1. Only the lower limit is
                // enforced; there is no cap at MaxScale.
                _currentScale += (e.Scale - 1) * _startScale;
                _currentScale = Math.Max(MinScale, _currentScale);

                var renderedX = Content.X + _xOffset;
                var deltaX = renderedX / Width;
                var deltaWidth = Width / (Content.Width * _startScale);
                var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                var renderedY = Content.Y + _yOffset;
                var deltaY = renderedY / Height;
                var deltaHeight = Height / (Content.Height * _startScale);
                var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                var targetX = _xOffset - (originX * Content.Width) * (_currentScale - _startScale);
                var targetY = _yOffset - (originY * Content.Height) * (_currentScale - _startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (_currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (_currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = _currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                _xOffset = Content.TranslationX;
                _yOffset = Content.TranslationY;
            }
        }
        /// <summary>
        /// The exact check means any zoom, even a slight one, switches pan from page swiping to
        /// moving the content. Any gesture status other than the four handled ones throws.
        /// </summary>
        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Math.Abs(Content.Scale - MinScale) <= 0)
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        HandleTouchStartChangeView();
                        break;
                    case GestureStatus.Running:
                        HandleTouchChangeView((float)e.TotalX);
                        break;
                    case GestureStatus.Completed:
                        HandleTouchEndChangeView();
                        // Offsets are stored after a swipe so a later pinch or zoomed pan starts
                        // from the content's current translation.
                        _xOffset = Content.TranslationX;
                        _yOffset = Content.TranslationY;
                        break;
                    case GestureStatus.Canceled:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        break;
                    case GestureStatus.Running:
                        HandleTouchRunning(e);
                        break;
                    case GestureStatus.Completed:
                        HandleTouchCompleted();
                        break;
                    case GestureStatus.Canceled:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

        }

        void HandleTouchRunning(PanUpdatedEventArgs e)
        {
            if (_ignoreTouch || _changeViewStarted) return;

            // The pan total is scaled by the control's own Scale, not the content's, and is then
            // added to the stored offset.
            var contentX = e.TotalX * Scale + _xOffset;
            var contentY = e.TotalY * Scale + _yOffset;

            var actualContentWidth = Content.Width * Content.Scale;
            var actualContentHeight = Content.Height * Content.Scale;

            var containerIsWide = actualContentWidth > _width;
            var containerIsTall = actualContentHeight > _height;

            if (containerIsWide)
            {
                // With width 400 and content scaled to 800, contentX is held between -600 and 200.
                // On an axis where the scaled content fits, it is pinned to 0.
                var minX = (actualContentWidth - _width / 2) * -1;
                var maxX = Math.Min(_width / 2, actualContentWidth / 2);

                if (contentX < minX)
                {
                    contentX = minX;
                }

                if (contentX > maxX)
                {
                    contentX = maxX;
                }
            }
            else
            {
                contentX = 0;
            }

            if (containerIsTall)
            {
                var minY = (actualContentHeight - _height / 2) * -1;
                var maxY = Math.Min(_height / 2, actualContentHeight / 2);

                if (contentY < minY)
                {
                    contentY = minY;
                }

                if (contentY > maxY)
                {
                    contentY = maxY;
                }
            }
            else
            {
                contentY = 0;
            }

            Content.TranslationX = contentX;
            Content.TranslationY = contentY;
        }

        void HandleTouchCompleted()
        {
            // The offsets become the base for the next pan, since TotalX and TotalY restart at
            // zero with each gesture.
            _ignoreTouch = true;
            // Store the translation delta's of the wrapped view
            _xOffset = Content.TranslationX;
            _yOffset = Content.TranslationY;


            _ignoreTouch = false;
        }

        void HandleTouchStartChangeView()
        {
            // Sets the flag before anything else so pinch and zoomed pan stay locked for the whole
            // swipe, and resets the distance so a tap-like pan can't reuse an earlier swipe's
            // value.
            _changeViewStarted = true;
            _cardDistance = 0;
            var relativelayout = Content as RelativeLayout;
            if (relativelayout != null)
            {
                PreviousPage = relativelayout.Children[0];
                NextPage = relativelayout.Children[1];
                CurrentPage = relativelayout.Children[2];
            }

        }

        void HandleTouchChangeView(float differenceX)
        {
            if (_ignoreTouch) return;

            if (Content.IsVisible)
            {
                // The last running distance is kept for HandleTouchEndChangeView, which uses it to
                // decide whether to fire a command.
                _cardDistance = differenceX;

                var actualContentWidth = Content.Width * Content.Scale;
                var actualContentHeight = Content.Height * Content.Scale;

                var contentX = differenceX * Scale + _xOffset;

                // At scale 1 with content and view both 400 wide, the bounds are -200 and 200.
                var minX = (actualContentWidth - _width / 2) * -1;
                var maxX = Math.Min(_width / 2, actualContentWidth / 2);

                if (contentX < minX)
                {
                    contentX = minX;
                }

                if (contentX > maxX)
                {
                    contentX = maxX;
                }

                // A fresh spring animation starts on every pan update, so the page eases toward
                // the finger rather than jumping to it.
                CurrentPage.TranslateTo(contentX, 0, AnimationLength, Easing.SpringOut);
                if (Math.Abs((int)_cardDistance) > CardMoveDistance)
                {
                    // With bounds -200 and 200, a distance of 100 gives (100 + 200) / 400 = 0.75,
                    // so the current page fades toward 0.65 and the neighbour toward 0.75.
                    var transition = (Math.Abs((int)_cardDistance) - minX) / (maxX - minX);
                    // Dragging right reveals PreviousPage and dragging left reveals NextPage, with
                    // the other neighbour hidden.
                    if (_cardDistance > CardMoveDistance)
                    {
                        CurrentPage.FadeTo(1.40 - transition, AnimationLength, Easing.Linear);
                        PreviousPage.FadeTo(transition, AnimationLength, Easing.Linear);
                        NextPage.FadeTo(0, AnimationLength, Easing.Linear);
                    }
                    else
                    {
                        CurrentPage.FadeTo(1.40 - transition, AnimationLength, Easing.Linear);
                        NextPage.FadeTo(transition, AnimationLength, Easing.Linear);
                        PreviousPage.FadeTo(0, AnimationLength, Easing.Linear);
                    }
                }
                else
                {
                    CurrentPage.FadeTo(1, AnimationLength, Easing.Linear);
                    PreviousPage.FadeTo(0, AnimationLength, Easing.Linear);
                    NextPage.FadeTo(0, AnimationLength, Easing.Linear);
                }
            }
        }

        void HandleTouchEndChangeView()
        {
            _ignoreTouch = true;

            // Opacity is restored first whatever the outcome, so the neighbours never stay visible
            // after the finger lifts.
            CurrentPage.FadeTo(1, 125, Easing.Linear);
            PreviousPage.FadeTo(0, 100, Easing.Linear);
            NextPage.FadeTo(0, 100, Easing.Linear);

            if (Math.Abs((int)_cardDistance) > CardMoveDistance)
            {
                // Runs the right command for a positive distance if it is set. Otherwise,
                // including a right swipe when that command is null, the left command runs if it
                // is set.
                if (SwipedRightCommand != null && _cardDistance > 0)
                {
                    SwipedRightCommand.Execute(BindingContext);
                }
                else
                {
                    SwipedLeftCommand?.Execute(BindingContext);
                }
                // A zero duration snaps the page back at once, so the content bound after the
                // command appears in place without a slide.
                CurrentPage.TranslateTo(0, 0, 0, Easing.SpringOut);
                CurrentPage.RotateTo(0, AnimationLength, Easing.SpringOut);
            }
            else
            {
                CurrentPage.TranslateTo(0, 0, AnimationLength, Easing.SpringOut);
                CurrentPage.RotateTo(0, AnimationLength, Easing.SpringOut);
            }

            _ignoreTouch = false;
            // Clearing both flags re-enables pinch and the next swipe.
            _changeViewStarted = false;
        }
        async void OnTapped(object sender, EventArgs e)
        {
            // Each double tap moves 1 to 2, then 2 to 3, and any other scale (3 or a pinch value
            // in between) back to 1. The 0.1 tolerance lets pinched values close to a step count
            // as that step.
            if (Math.Abs(Content.Scale - CenterScale) < 0.1)
            {
                Content.AnchorX = Content.AnchorY = 0.5;
                await Content.ScaleTo(MaxScale, AnimationLength, Easing.CubicInOut);
            }
            else if (Math.Abs(Content.Scale - MinScale) < 0.1)
            {
                Content.AnchorX = Content.AnchorY = 0.5;
                await Content.ScaleTo(CenterScale, AnimationLength, Easing.CubicInOut);
            }
            else
            {
                // The translation is cleared instantly before shrinking, so the content returns to
                // its unshifted position at scale 1.
                await Content.TranslateTo(0, 0, 0, Easing.CubicInOut);
                await Content.ScaleTo(MinScale, AnimationLength / 2, Easing.CubicInOut);
            }

            // The pinch and pan state is synced to the animated result, so the next gesture
            // continues from what is on screen.
            _currentScale = Content.Scale;
            _xOffset = Content.TranslationX;
            _yOffset = Content.TranslationY;

        }

    }
}
