/*
 * Frame with zero padding that, only on iOS, also drops its shadow, border and background.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Components
{
    public class CardView : Frame
    {
        public CardView()
        {
            this.Padding = (Thickness)0;
            // Other platforms return here and keep the Frame defaults.
            if (Device.RuntimePlatform != Device.iOS) return;
            this.HasShadow = false;
            this.BorderColor = Color.Transparent;
            this.BackgroundColor = Color.Transparent;
        }
    }
}
