/*
 * Code-behind for a XAML resource dictionary, populated when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Styles
{
    public partial class AppStyle : ResourceDictionary
    {
        public AppStyle()
        {
            // Loads the XAML-declared entries; skipping it leaves the dictionary empty.
            InitializeComponent();
        }
    }
}
