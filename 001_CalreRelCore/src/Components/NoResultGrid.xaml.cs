/*
 * A compiled-XAML grid showing a message and a tappable link label; its write-only properties push
 * values straight into the named XAML elements.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoResultGrid : Grid
    {
        public NoResultGrid()
        {
            InitializeComponent();
        }

        public string Text
        {
            set
            {
                alertText.Text = value;
            }
        }

        public string GoToLabelText
        {
            set
            {
                // The ">>" suffix is added on every set.
                gotoLabel.Text = value + ">>";
            }
        }
        
        public TapGestureRecognizer TabCommand
        {
            set
            {
                // Each set adds another recognizer rather than replacing one, so assigning twice
                // leaves both attached.
                gotoLabel.GestureRecognizers.Add(value);
            }
        }

    }
}
