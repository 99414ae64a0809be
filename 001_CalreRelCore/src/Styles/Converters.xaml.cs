/*
 * Resource dictionary that loads its entries from the paired XAML when constructed.
 */
using Xamarin.Forms;

namespace CalreRel.Core.Styles
{
    public partial class Converters : ResourceDictionary
    {
        public Converters() {
            InitializeComponent();
        }
    }
}
