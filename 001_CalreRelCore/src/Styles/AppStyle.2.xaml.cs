/*
 * Code-behind for a resource dictionary; InitializeComponent fills it from the XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyle : ResourceDictionary
    {
        public AppStyle()
        {
            InitializeComponent();
        }
    }
}
