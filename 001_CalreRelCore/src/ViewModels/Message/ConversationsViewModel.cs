/*
 * Loads the user's conversations from the message service, filtered by FilterString, into a
 * collection the view binds to, and opens the message screen for a chosen conversation.
 * Initialize, the refresh command and every FilterString change all run FetchConversations.
 * FetchConversations raises IsRefreshing, and the Conversations setter later clears it and sets
 * IsNotFound. Choosing an item through the Conversation property runs the selection command and
 * then puts the property back to null, so the same item can be chosen again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CalreRel.Core.Models.Messaging;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;

namespace CalreRel.Core.ViewModels.Message
{
    public class ConversationsViewModel : BaseViewModel
    {
        private readonly IMessageService _messageService;
        private readonly IMvxNavigationService _navigationService;

        // -- Props --------------------------------------------------
        public ConversationsViewModel(IMessageService messageService, IMvxNavigationService navigationService)
        {
            _messageService = messageService;
            _navigationService = navigationService;
        }

        public override async Task Initialize()
        {
            await FetchConversations();
        }

        private ConversationModel _conversation;

        public ConversationModel Conversation
        {
            get => _conversation;
            set
            {
                if (Equals(_conversation, value)) return;
                _conversation = value;
                RaisePropertyChanged(() => Conversation);

                // Setting the property back to null below re-enters this setter, raises the change
                // and returns here, so the reset cannot recurse further.
                if (_conversation == null) return;
                ConversationSelectedCommand.Execute(_conversation);
                Conversation = null;
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command instance.
        /// </summary>
        public ICommand ConversationSelectedCommand => new Command<ConversationModel>(
            async conversation => await ConversationSelected(conversation));

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                SetProperty(ref _isRefreshing, value);
            }
        }

        private bool _isNotFound;
        public bool IsNotFound
        {
            get => _isNotFound;
            set
            {
                if (_isNotFound == value) return;
                SetProperty(ref _isNotFound, value);
            }
        }

        public ICommand FetchConversationsCommand => new Command(async () => await FetchConversations());

        private async Task ConversationSelected(ConversationModel conversation)
        {
            using (UserDialogs.Instance.Loading("Yükleniyor"))
            {
                // The conversation's Id is passed as the navigation parameter, and the loading
                // dialog is disposed once the navigation task completes.
                await _navigationService.Navigate<MessagesViewModel, int>(conversation.Id);
            }
        }

        private ObservableCollection<ConversationModel> _conversations;
        public ObservableCollection<ConversationModel> Conversations
        {
            get => _conversations;
            set
            {
                if (Equals(_conversations, value)) return;
                SetProperty(ref _conversations, value);
                // Every fetch assigns a new collection instance, so this runs on each fetch. For
                // example, an empty result gives IsNotFound true and stops the refresh indicator.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        private string _filterString;
        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal)) return;
                SetProperty(ref _filterString, value);

                // The fetch is not awaited, so the setter returns before the new list arrives.
                FetchConversations();
            }
        }

        // -- Utils --------------------------------------------------

        private async Task FetchConversations()
        {
            IsRefreshing = true;

            await Task.Delay(100); // Delay it for show onRefresh

            try
            {
                await _messageService.GetAllByUser(FilterString).ContinueWith(res =>
                {
                    // A null result from the service becomes an empty list, which sets IsNotFound
                    // to true.
                    if (!res.IsCompleted || res.Result == null)
                    {
                        Conversations = new ObservableCollection<ConversationModel>();
                        return;
                    }

                    Conversations = new ObservableCollection<ConversationModel>(res.Result);
                });
            }
            catch (Exception)
            {
                // If the service task faults, reading res.Result inside the continuation throws.
                // The awaited continuation then rethrows here, which leaves an empty list.
                Conversations = new ObservableCollection<ConversationModel>();
            }
        }
    }
}
