/*
 * Resource dictionary populated from its companion XAML through InitializeComponent at
 * construction time.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Styles
{
    public partial class Widgets : ResourceDictionary
    {
        public Widgets() {
            InitializeComponent();
        }
    }
}
