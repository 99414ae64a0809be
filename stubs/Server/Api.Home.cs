// Stand-in for the publisher's API, home area: news (E27), notifications (E28..E32), messages
// (E33..E37), QR codes (E26), and what the home page reads beside its items: favourite books (E51)
// and last exam results (E70, E72); the user's events (E87) are in Api.Calc.cs. Part of the server stand-in (Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public class Notification { public int Id { get; set; } public int UserId { get; set; } public string Title { get; set; } public string Message { get; set; } public DateTime NotifyDate { get; set; } public bool IsRead { get; set; } }
    public class Conversation { public int Id { get; set; } public string Title { get; set; } public List<int> UserIds { get; set; } = new(); }
    public class ConversationMessage { public int Id { get; set; } public int ConversationId { get; set; } public int SenderId { get; set; } public string Content { get; set; } public DateTime CreateDate { get; set; } public string Attachment { get; set; } }
    /// <summary>QrCodeType as the app's enum numbers it (News 34, Browser 35, Exam 9 ...); Entity is the type's model.</summary>
    public class QrCode { public string Code { get; set; } public int QrCodeType { get; set; } public int EntityId { get; set; } public Guid Guid { get; set; } public int? EnumBookLetType { get; set; } public JsonNode Entity { get; set; } }
    /// <summary>A user's exam result as UserExamResult reads it (UserScores, UserLessonStatistics as they are).</summary>
    public class UserExamResult { public Guid Guid { get; set; } = Guid.NewGuid(); public int UserId { get; set; } public string Name { get; set; } public int? TryingExamId { get; set; } public DateTime ResultDate { get; set; } public JsonArray UserScores { get; set; } = new(); public JsonArray UserLessonStatistics { get; set; } = new(); }

    public partial class State
    {
        public List<JsonObject> News { get; set; } = new();
        public List<Notification> Notifications { get; set; } = new();
        public List<Conversation> Conversations { get; set; } = new();
        public List<ConversationMessage> ConversationMessages { get; set; } = new();
        public List<QrCode> QrCodes { get; set; } = new();
        public List<UserExamResult> UserExamResults { get; set; } = new();

        public IEnumerable<UserExamResult> LastResultsOf(User u, int count) =>
            UserExamResults.Where(r => r.UserId == u.Id).OrderByDescending(r => r.ResultDate).Take(count);
    }

    public static partial class Api
    {
        static bool Has(string text, string filter) => string.IsNullOrEmpty(filter) || (text ?? "").Contains(filter, StringComparison.CurrentCultureIgnoreCase);

        /// <summary>The home items: the news item carries the latest news, LastScores the user's last five
        /// results after what other areas put there.</summary>
        static void FillHomeItems(State s, User u, JsonObject item)
        {
            switch ((int?)item["HomePageItemType"])
            {
                case 2: item["News"] = new JsonArray(s.News.Take(5).Select(n => n.DeepClone()).ToArray()); break;
                case 5: item["UserExamResults"] = new JsonArray((item["UserExamResults"] as JsonArray ?? new JsonArray()).Select(x => x?.DeepClone())
                    .Concat(s.LastResultsOf(u, 5).Select(r => JsonSerializer.SerializeToNode(r, Json.Options))).ToArray()); break;
            }
        }

        static void MapHome(WebApplication app)
        {
            if (!HomeItemFillers.Contains(FillHomeItems)) HomeItemFillers.Add(FillHomeItems);

            // E27
            app.MapGet("/api/news/getallnews", (HttpContext c, State s) => s.UserOf(c) is null ? Results.Unauthorized() : Data(s.News));

            // E28..E32 (the user's own notifications).
            const string n = "/api/notifications/notification/";
            app.MapGet(n + "GetAllByUser", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string filter = await Req.Arg(c, "filter");
                return Data(s.Notifications.Where(x => x.UserId == u.Id && (Has(x.Title, filter) || Has(x.Message, filter))).OrderByDescending(x => x.NotifyDate));
            });
            app.MapPost(n + "MarkAsRead", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "id");
                var x = s.Notifications.FirstOrDefault(x => x.Id == id && x.UserId == u.Id);
                if (x == null) return Results.NotFound();
                x.IsRead = !bool.TryParse(await Req.Arg(c, "isRead"), out var read) || read;
                return Data(x);
            });
            app.MapPost(n + "MarkAllAsRead", (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                s.Notifications.Where(x => x.UserId == u.Id).ToList().ForEach(x => x.IsRead = true);
                return Ok("Tüm bildirimler okundu olarak işaretlendi.");
            });
            app.MapPost(n + "Delete", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "id");
                return s.Notifications.RemoveAll(x => x.Id == id && x.UserId == u.Id) > 0 ? Ok("Bildirim silindi.") : Error("Bildirim bulunamadı.");
            });
            app.MapPost(n + "DeleteAll", (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                s.Notifications.RemoveAll(x => x.UserId == u.Id);
                return Ok("Tüm bildirimler silindi.");
            });

            // E33..E37 (conversations the user is in).
            const string m = "/api/messaging/message/";
            Conversation ConversationOf(State s, User u, int? id) => s.Conversations.FirstOrDefault(x => x.Id == id && x.UserIds.Contains(u.Id));
            app.MapGet(m + "GetAllByUser", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string filter = await Req.Arg(c, "filter");
                return Data(s.Conversations.Where(x => x.UserIds.Contains(u.Id) && Has(x.Title, filter)).Select(x => new { x.Id, x.Title }));
            });
            app.MapGet(m + "GetMessages", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var conversation = ConversationOf(s, u, await Req.Int(c, "conversationId"));
                if (conversation == null) return Results.NotFound();
                string filter = await Req.Arg(c, "filter");
                return Data(s.ConversationMessages.Where(x => x.ConversationId == conversation.Id && Has(x.Content, filter)).OrderBy(x => x.CreateDate)
                    .Select(x => new { x.Id, x.Content, x.CreateDate, x.Attachment, IsIncoming = x.SenderId != u.Id,
                        SenderName = s.Users.FirstOrDefault(w => w.Id == x.SenderId) is { } w ? $"{w.FirstName} {w.LastName}" : "" }));
            });
            app.MapPost(m + "SendMessage", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var conversation = ConversationOf(s, u, await Req.Int(c, "conversationId"));
                if (conversation == null) return Error("Bu sohbete mesaj gönderemezsiniz.");
                var file = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files["uploadedfile"] : null;
                string content = (await Req.Arg(c, "message"))?.Trim();
                if (string.IsNullOrEmpty(content) && file == null) return Error("Mesaj boş olamaz.");
                var message = new ConversationMessage { Id = State.NextId(s.ConversationMessages, x => x.Id), ConversationId = conversation.Id, SenderId = u.Id, Content = content, CreateDate = DateTime.Now };
                // The attachment is kept by name; the app opens it under the portal's address (served as a file).
                if (file != null) message.Attachment = $"uploads/messages/{message.Id}/{Path.GetFileName(file.FileName)}";
                s.ConversationMessages.Add(message);
                return Ok("Mesajınız gönderildi.");
            });
            app.MapPost(m + "LeaveConversation", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                ConversationOf(s, u, await Req.Int(c, "conversationId"))?.UserIds.Remove(u.Id);
                return Results.Ok();
            });
            app.MapPost(m + "DeleteMessage", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "messageId");
                s.ConversationMessages.RemoveAll(x => x.Id == id && x.SenderId == u.Id);
                return Results.Ok();
            });

            // E26: a code nothing is bound to comes back with a type the app does not route (-1).
            app.MapGet("/api/QrCode/QrCode/GetQrCodeModel", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                string code = (await Req.Arg(c, "qrCode"))?.Trim();
                return Data(s.QrCodes.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase)) ?? new QrCode { Code = code, QrCodeType = -1 });
            });

            // E72 (?recordCount=): the user's own results.
            app.MapGet("/api/UserResult/GetUserTryingExamResults", async (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized() : Data(s.LastResultsOf(u, await Req.Int(c, "recordCount") ?? int.MaxValue)));
        }
    }
}
