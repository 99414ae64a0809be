/*
 * Binds ConversationsViewModel to its XAML layout, which is compiled at build time and loaded by
 * the constructor; MvvmCross shows the page in a navigation page and keeps it in the back stack.
 */
using CalreRel.Core.ViewModels.Message;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Message
{
    /// <summary>The user's conversations; a tap opens the thread (MessagesPage).</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    public partial class ConversationsPage : MvxContentPage<ConversationsViewModel>
    {
        public ConversationsPage()
        {
            InitializeComponent();
        }
    }
}
