using Xamarin.Forms;

namespace CalreRel.Core.Components
{
    /// <summary>
    /// A section header label.
    /// </summary>
    public class LabelSection : Label
    {
        public LabelSection()
        {
            FontAttributes = FontAttributes.Bold;
            Margin = new Thickness(8, 8, 8, 4);
        }
    }
}
