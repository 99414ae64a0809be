using CalreRel.Core.Models.Messaging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CalreRel.Core.Services.Interfaces
{
    /// <summary>
    /// Conversations and their messages for the current user.
    /// </summary>
    public interface IMessageService
    {
        Task<List<ConversationModel>> GetAllByUser(string filter); // tüm dialoglar
        Task<List<MessageModel>> GetMessages(int conversationId, string filter); // dialogdaki mesajlar
        /// <summary>
        /// An optional file may be sent along with the text.
        /// </summary>
        Task<ResultStatus> SendMessage(int conversationId, string message, FileResult uploadedFile = null); // dialoga mesaj gönder
        Task LeaveConversation(int conversationId); // dialogtan ayrıl
        Task DeleteMessage(int messageId); // mesaj ya da resmi mesajı sil
    }
}
