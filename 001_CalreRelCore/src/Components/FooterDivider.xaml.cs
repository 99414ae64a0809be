/*
 * Reusable content view whose visual layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterDivider : ContentView
    {
        public FooterDivider()
        {
            // Builds the child elements declared in the XAML into this view.
            InitializeComponent();
        }
    }
}
