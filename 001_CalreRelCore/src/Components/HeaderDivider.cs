using Xamarin.Forms;

namespace CalreRel.Core.Components
{
    /// <summary>
    /// The thin line under a section header.
    /// </summary>
    public class HeaderDivider : BoxView
    {
        public HeaderDivider()
        {
            HeightRequest = 1;
            Color = Color.FromHex("#ECECEC");
        }
    }
}
