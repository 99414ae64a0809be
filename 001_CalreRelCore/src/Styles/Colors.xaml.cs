/*
 * Xamarin.Forms resource dictionary whose constructor fills itself by loading its paired XAML
 * markup.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Styles
{
    public partial class Colors : ResourceDictionary
    {
        public Colors() {
            InitializeComponent();
        }
    }
}
