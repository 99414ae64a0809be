/*
 * Wraps the messaging endpoints under one base address: listing conversations and their messages,
 * sending a text or a file, leaving a conversation and deleting a message. Every method has the
 * same shape. It throws when IsOnline is false, so being offline and a failed request end in the
 * same catch block. It then asks ConnectionProblem whether to try again and, if so, calls itself
 * recursively with the same arguments. Nothing is cached, so a final failure gives null, an error
 * ResultStatus or a toast, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CalreRel.Core.Helpers;
using CalreRel.Core.Messenger;
using CalreRel.Core.Models.Messaging;
using CalreRel.Core.Services.Interfaces;
using Flurl;
using Flurl.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalreRel.Core.Services.Implementations
{
    public class MessageService : BaseService, IMessageService
    {
        /// <summary>
        /// Built once when the type is first used, from the value of Constants.BaseUrl at that
        /// time.
        /// </summary>
        static readonly string BaseUri = Constants.BaseUrl + "/messaging/message";

        /// <summary>
        /// A null filter is sent as an empty string, so the filter parameter is always in the
        /// query. A declined retry returns null, so callers must check for it.
        /// </summary>
        public async Task<List<ConversationModel>> GetAllByUser(string filter)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var url = BaseUri.AppendPathSegment("GetAllByUser");
                var request = url.SetToken();
                return await request.SetQueryParams(new { filter = filter ?? "" }).GetJsonAsync<List<ConversationModel>>();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await GetAllByUser(filter);
                }

                return null;
            }
        }

        public async Task<List<MessageModel>> GetMessages(int conversationId, string filter)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var url = BaseUri.AppendPathSegment("GetMessages");
                var request = url.SetToken();
                return await request.SetQueryParams(new { conversationId, filter = filter ?? "" }).GetJsonAsync<List<MessageModel>>();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await GetMessages(conversationId, filter);
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike the list methods, a final failure here returns a ResultStatus carrying an error
        /// instead of null.
        /// </summary>
        public async Task<ResultStatus> SendMessage(int conversationId, string message, FileResult uploadedFile = null)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var url = BaseUri.AppendPathSegment("SendMessage");
                var request = url.SetToken();
                // With no text, the attached file's name becomes the message; with neither text
                // nor file, message is null.
                var response = request.SetQueryParams(new { conversationId, message = message ?? uploadedFile?.FileName });
                // A file is sent as a multipart POST in the form field "uploadedfile", read from
                // its FullPath; without a file, a bodiless POST carries only the query parameters.
                if (uploadedFile != null)
                {
                    return await response.PostMultipartAsync(mp =>
                        mp.AddFile("uploadedfile", uploadedFile.FullPath)).ReceiveJson<ResultStatus>();
                }

                return await response.PostAsync().ReceiveJson<ResultStatus>();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    return await SendMessage(conversationId, message, uploadedFile);
                }

                return new ResultStatus().AddError("Bu işlem için internet bağlantısı gereklidir.");
            }
        }

        /// <summary>
        /// Nothing is returned, so the user learns of a final failure only through the toast below.
        /// </summary>
        public async Task LeaveConversation(int conversationId)
        {
            try
            {
                if (!IsOnline)
                {
                    throw new Exception("İnternet bağlantısı yok");
                }

                var url = BaseUri.AppendPathSegment("LeaveConversation");
                var request = url.SetToken();
                var response = request.SetQueryParams(new { conversationId });
                await response.PostAsync();
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    await LeaveConversation(conversationId);
                    return;
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
            }
        }

        public async Task DeleteMessage(int messageId)
        {
            try
            {
                // Behaves like the other methods, only written as if/else: offline throws into the
                // catch.
                if (IsOnline)
                {
                    var url = BaseUri.AppendPathSegment("DeleteMessage");
                    var request = url.SetToken();
                    var response = request.SetQueryParams(new { messageId });
                    await response.PostAsync();
                }
                else
                {
                    throw new Exception("İnternet bağlantısı yok");
                }
            }
            catch (Exception exception)
            {
                if (await ConnectionProblem(exception))
                {
                    await DeleteMessage(messageId);
                    return;
                }

                UserDialogs.Instance.Toast("Bu işlem için internet bağlantısı gerekmektedir.");
            }
        }
    }
}
