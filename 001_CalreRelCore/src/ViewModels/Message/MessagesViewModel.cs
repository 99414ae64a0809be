/*
 * Backs a chat screen for one conversation: it loads the conversation's messages through the
 * message service, sends text and an optional picked file, and lets the user delete their own
 * messages, open attachments or leave the conversation. The conversation id arrives through
 * Prepare, and Initialize then performs the first load. Every load, send, delete or filter change
 * ends in FetchMessages, which replaces the whole Messages collection. The Messages setter keeps
 * IsNotFound and IsRefreshing in step with each new list. ScrollToBottomEvent hands the view the
 * last message after a successful load.
 */
using CalreRel.Core.Models.Messaging;
using CalreRel.Core.Services.Interfaces;
using MvvmCross.Navigation;
using Xamarin.Forms;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using System.Linq;
using MvvmCross.ViewModels;
using Acr.UserDialogs;

namespace CalreRel.Core.ViewModels.Message
{
    /// <summary>
    /// Mesajlar sayfası view modeli
    /// </summary>
	public partial class MessagesViewModel : BaseViewModel<int>
	{
	    private int _conversationId;
	    private bool _fileSelected;
	    private string _filterString;
	    private bool _isNotFound;
	    private bool _isRefreshing;
	    private MessageModel _message;
	    private string _messageContent;
	    private ObservableCollection<MessageModel> _messages;
	    private IMessageService _messageService;
	    private FileResult _selectedFile;


        /// <summary>
        /// Signature for the scroll request; the argument is the message the list should bring into
        /// view.
        /// </summary>
        public delegate void ScrollToBottomDelegate(MessageModel message);

        public event ScrollToBottomDelegate ScrollToBottomEvent; //scroll olayını tanımlıyoruz.

        //Servisleri aldığımiz constructor metodu
		public MessagesViewModel(IMessageService messageService, IMvxNavigationService navigationService)
		{
            _messageService = messageService;
            _navigationService = navigationService;
		}

        /// <summary>
        /// Konuşma Id
        /// </summary>
        public int ConversationId
        {
            get { return _conversationId; }
            set
            {
                if (_conversationId == value)
                {
                    return;
                }

                _conversationId = value;
                RaisePropertyChanged(() => ConversationId);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so ConversationId is already set when the
        /// first FetchMessages reads it.
        /// </summary>
        public override void Prepare(int param) => ConversationId = param;

        public override async Task Initialize() => await FetchMessages();

        #region MESSAGES

        /// <summary>
        /// Seçilen mesajı tutan property
        /// </summary>
        public MessageModel Message
        {
            get => _message;
            set
            {
                // Selecting the same item again would stop here, which is why the setter clears
                // itself at the end.
                if (Equals(_message, value))
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged(() => Message);
                if(_message == null)
                {
                    return;
                }
                // The selection is handed off to the command and then reset to null, which raises
                // a second change notification and leaves nothing selected in the list.
                MessageSelectedCommand.Execute(_message);
                Message = null;
            }
        }

        /// <summary>
        /// Gönderilecek mesaj içeriğini tutacak property
        /// </summary>
        public string MessageContent
        {
            get => _messageContent;

            set
            {
                if (string.Equals(_messageContent, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _messageContent, value);
            }
        }
		#endregion
        #region COMMANDS
        /// <summary>
        /// Mesaj seçildiğinde işletilecek komut
        /// </summary>
        public ICommand MessageSelectedCommand => new Command<MessageModel>(async (message) => await MessageSelected(message));

        /// <summary>
        /// Mesajı göndermek için kullanılacak komut
        /// </summary>
        public ICommand SendMessageCommand => new Command(async () => 
        {
            // Nothing is sent when there is neither text nor a picked file; text alone, a file
            // alone, or both are accepted.
            if (string.IsNullOrEmpty(MessageContent) && !FileSelected)
            {
                return;
            }

            using (UserDialogs.Instance.Loading("Gönderiliyor"))
            {
                var result = await _messageService.SendMessage(ConversationId, MessageContent, SelectedFile);
                // The file is cleared whether or not the send succeeds, while the typed text is
                // cleared only on success and kept after a failure.
                SelectedFile = null;
                if (result.IsSuccess)
                {
                    MessageContent = null;
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(result.Description, null, "Tamam");
                }
                await FetchMessages(); //Işlemin arkasından listeyi yeniliyoruz
            }
        });

        /// <summary>
        /// Gönderilecek dosyayı tutan property
        /// </summary>
        public FileResult SelectedFile
        {
            get => _selectedFile;
            set
            {
                if (Equals(_selectedFile, value))
                {
                    return;
                }

                SetProperty(ref _selectedFile, value);
                // FileSelected is derived here, so every path that clears SelectedFile also turns
                // FileSelected off.
                FileSelected = value != null;
            }
        }

        /// <summary>
        /// Dosya seçilip seçilmediğini tutan property
        /// </summary>
        public bool FileSelected
        {
            get => _fileSelected;
            set
            {
                if (_fileSelected == value)
                {
                    return;
                }

                SetProperty(ref _fileSelected, value);
            }
        }

        /// <summary>
        /// Dosya seçmek için kullanılacak komut
        /// </summary>
        public ICommand SelectFileCommand => new Command(async () =>
        {
            try
            {
                var result = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Göndermek istediğiniz dosyayı seçiniz" });
                // A cancelled picker yields null, so the file picked earlier stays selected.
                if (result != null)
                {
                    SelectedFile = result;
                }
            }
            catch (Exception)
            {
                // Any picker exception drops the current selection rather than reaching the
                // caller.
                SelectedFile = null;
            }
        });

        /// <summary>
        /// Seçili dosyayı temizleyecek komut
        /// </summary>
        public ICommand RemoveFileCommand => new Command(async () => SelectedFile = null);

        /// <summary>
        /// Mesajlar listesini yenilemek için kullanılır
        /// </summary>
        public ICommand FetchMessagesCommand => new Command(async () => await FetchMessages());

        /// <summary>
        /// Konuşmadan ayrılma komutu
        /// </summary>
        public ICommand LeaveConversationCommand => new Command(async () =>
        {
            var response = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = "Bu sohbetten ayrılmak istediğine emin misin?", OkText = T("common_yes"), CancelText = T("common_no") });
            if (!response)
            {
                return;
            }

            // The view model is closed only after the leave call finishes; a declined confirmation
            // returns above without calling the service.
            await _messageService.LeaveConversation(ConversationId);

            await _navigationService.Close(this);
        });
        #endregion

        #region FILE
        /// <summary>
        /// Listeyi son mesaja kaydırmak için kullanılan method
        /// </summary>
        private void ScrollToBottom()
        {
            // An empty list raises no event, so the view is never asked to scroll to a null item.
            if (Messages.Count > 0)
            {
                ScrollToBottomEvent?.Invoke(Messages.LastOrDefault());
            }
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                {
                    return;
                }

                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public bool IsNotFound
        {
            get => _isNotFound;

            set
            {
                if (_isNotFound == value)
                {
                    return;
                }

                _isNotFound = value;
                RaisePropertyChanged(() => IsNotFound);
            }
        }
        
        private async Task MessageSelected(MessageModel message)
        {
            if (message == null)
            {
                return;
            }
            
            // Incoming messages offer no actions: selecting one with an attachment opens it, and
            // selecting one without an attachment does nothing.
            if (message.IsIncoming)
            {
                if (!string.IsNullOrEmpty(message.Attachment))
                {
                    await PreviewFile(message.Attachment);
                }
                return;
            }

            var messageActions = new List<string> { "Mesajı Sil" };
            if (!string.IsNullOrEmpty(message.Attachment))
            {
                messageActions.Add("Dosya Görüntüle");
            }

            // The dialog returns the text of the chosen button; choosing cancel returns text that
            // matches neither case below, so nothing happens.
            var action = await UserDialogs.Instance.ActionSheetAsync("İşlem seçiniz", "", "İptal", null, messageActions.ToArray());
            switch (action)
            {
                case "Mesajı Sil":
                    await DeleteMessage(message.Id);
                    break;
                case "Dosya Görüntüle":
                    await PreviewFile(message.Attachment);
                    break;
            }
        }

        public async Task DeleteMessage(int messageId)
        {
            // Deletion goes through its own confirmation, so choosing the delete action and then
            // declining here leaves the message untouched.
            var response = await UserDialogs.Instance.ConfirmAsync(new ConfirmConfig { Message = "Bu mesajı silmek istediğinize emin misiniz?", OkText = T("common_yes"), CancelText = T("common_no") });
            if (!response)
            {
                return;
            }

            await _messageService.DeleteMessage(messageId);

            await FetchMessages();
        }

        public async Task PreviewFile(string attachment)
        {
            // The attachment value is appended to a fixed base address, and the result is opened
            // in the browser.
            await Xamarin.Essentials.Browser.OpenAsync("https://portal.example/" + attachment);
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Mesajlar listesini tutacak property
        /// </summary>
        public ObservableCollection<MessageModel> Messages
        {
            get => _messages;

            set
            {
                if (Equals(_messages, value))
                {
                    return;
                }

                SetProperty(ref _messages, value);
                // A null or empty list sets IsNotFound, and any assignment ends the refresh
                // indicator. For example, loading zero messages gives IsNotFound true and
                // IsRefreshing false.
                IsNotFound = value == null || !value.Any();
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Filtrelemek için kullanılacak metni tutacak property
        /// </summary>
        public string FilterString
        {
            get => _filterString;
            set
            {
                if (string.Equals(_filterString, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                
                SetProperty(ref _filterString, value);
                // Each text change starts a reload filtered by the new text; the task is not
                // awaited, so the setter returns before the list arrives.
                FetchMessages(); //Ek komut olmadan sürekli tetikleniyor.
            }
        }

        private async Task FetchMessages()
        {
            // The refresh indicator is switched off by the Messages setter, so every path below
            // that assigns Messages ends it.
            IsRefreshing = true;
            // Waits 100 ms before calling the service.
            await Task.Delay(100);
            try
            {
                // If GetMessages faults, reading Result inside the continuation throws, the
                // awaited continuation task rethrows, and the catch below shows an empty list.
                await _messageService.GetMessages(ConversationId, FilterString).ContinueWith(res =>
                {
                    if (!res.IsCompleted || res.Result == null)
                    {
                        // A null result is shown as an empty list, which sets IsNotFound through
                        // the Messages setter.
                        Messages = new ObservableCollection<MessageModel>();
                        return;
                    }

                    Messages = new ObservableCollection<MessageModel>(res.Result);
                });
                // This runs only after the continuation has assigned the new list, so the event
                // receives its last message.
                ScrollToBottom();
            }
            catch (Exception)
            {
                Messages = new ObservableCollection<MessageModel>();
            }
        }
        #endregion
    }
}
