/*
 * Resource dictionary whose entries come from its XAML markup, loaded by InitializeComponent.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Styles
{
    public partial class Icons : ResourceDictionary
    {
        public Icons() {
            InitializeComponent();
        }
    }
}
