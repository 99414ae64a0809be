/*
 * Shows the messages view model in a navigation page and scrolls its list on request: once the
 * view model is attached, its scroll-to-bottom event is routed to a handler that jumps the list to
 * a given message.
 */
using CalreRel.Core.ViewModels.Message;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using CalreRel.Core.Models.Messaging;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalreRel.Core.Pages.Message
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : MvxContentPage<MessagesViewModel>
    {
        public MessagesPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            var set = this.CreateBindingSet<MessagesPage, MessagesViewModel>();

            // The view model is set when this override runs, so its event can be hooked here.
            this.ViewModel.ScrollToBottomEvent += new MessagesViewModel.ScrollToBottomDelegate(ScrollToBottom);

            set.Apply();
        }

        public void ScrollToBottom(MessageModel message)
        {
            // Places the message at the bottom edge of the view without animation.
            Messages.ScrollTo(message, position: ScrollToPosition.End, animated: false);
        }

     
    }
}
