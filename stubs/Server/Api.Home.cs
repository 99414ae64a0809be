// Stand-in for the publisher's API, home area: news, notifications, messages,
// QR codes, and what the home page reads beside its items: favourite books
// and last exam results (from the online-exam results of Api.Exams.cs, which GetExamResult and DeleteExamResult open
// and delete); the user's events are in Api.Calc.cs. Part of the server stand-in (Program.cs).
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
    /// <summary>QrCodeType as the app's enum numbers it (Test 0, Books 2, BookCategory 3, BookActivity 4, Exam 9, News 34,
    /// Browser 35, VideoLesson 36, VideoLessonContent 37, VideoLessonVideo 38); EntityId names a seeded item, whose model
    /// is built at each scan (EntityOf). Only a browser code keeps its Entity (the address) in the seed.</summary>
    public class QrCode { public string Code { get; set; } public int QrCodeType { get; set; } public int EntityId { get; set; } public Guid Guid { get; set; } public int? EnumBookLetType { get; set; } public JsonNode Entity { get; set; } }

    public partial class State
    {
        public List<JsonObject> News { get; set; } = new();
        public List<Notification> Notifications { get; set; } = new();
        public List<Conversation> Conversations { get; set; } = new();
        public List<ConversationMessage> ConversationMessages { get; set; } = new();
        public List<QrCode> QrCodes { get; set; } = new();

        /// <summary>The user's last online-exam results (State.OnlineExamResults, the store GetExamResult opens them from), newest first, as UserExamResult.</summary>
        public IEnumerable<object> LastResultsOf(User u, int count) =>
            OnlineExamResults.Where(r => r.UserId == u.Id).OrderByDescending(r => r.Date).Take(count)
                .Select(r => Api.UserExamResultOf(this, OnlineExams.First(e => e.Id == r.ExamId), r));
    }

    public static partial class Api
    {
        /// <summary>The model a code's type opens, from the item it names as stored now (null: no such item).</summary>
        static JsonNode EntityOf(State s, User u, QrCode q)
        {
            JsonNode Node(object o) => o == null ? null : JsonSerializer.SerializeToNode(o, Json.Options);
            IEnumerable<(VideoLesson v, JsonNode ct)> VideoContents() => s.VideoLessons.SelectMany(v => v.VideoLessonContentModels.Select(ct => (v, ct)));
            switch (q.QrCodeType)
            {
                case 0:   // Test: the test with its book
                    if (TestById(s, q.EntityId) is not { } t) return null;
                    var test = Node(TestOf(s, t, u));
                    test["Book"] = Node(s.Books.Where(b => b.BookId == t.BookId).Select(b => Summary(b, false)).FirstOrDefault());
                    return test;
                case 2: return Node(s.Books.Where(b => b.BookId == q.EntityId).Select(b => Summary(b, false)).FirstOrDefault());   // Books
                case 3:   // BookCategory: (book, content with its tests); EntityId is the content
                    var book = s.Books.FirstOrDefault(b => b.BookContents.Any(ct => ct.Id == q.EntityId));
                    var content = book?.BookContents.First(ct => ct.Id == q.EntityId);
                    return Node(book == null ? null : new { Item1 = Summary(book, false), Item2 = new { content.Id, content.Title, content.PageNo, content.IsRoot,
                        Tests = s.BookTests.Where(t => t.BookId == book.BookId && t.ContentId == content.Id).Select(t => TestOf(s, t, u)) } });
                case 4: return s.BookActivities.FirstOrDefault(a => (int?)a?["Id"] == q.EntityId)?.DeepClone();   // BookActivity
                case 9: return s.OnlineExams.Any(e => e.Id == q.EntityId) ? Node(q.EntityId) : null;   // Exam: opened by its Guid
                case 34: return s.News.FirstOrDefault(n => (int?)n["Id"] == q.EntityId)?.DeepClone();   // News
                case 36: return s.VideoLessons.Any(v => v.Id == q.EntityId) ? Node(q.EntityId) : null;   // VideoLesson
                case 37: return VideoContents().Where(x => (int?)x.ct?["Id"] == q.EntityId).Select(x => Node(x.v.Id)).FirstOrDefault();   // VideoLessonContent: its lesson's id
                case 38: return VideoContents().Where(x => x.ct?["VideoLessonItemModels"]?.AsArray().Any(i => (int?)i?["Id"] == q.EntityId) == true)
                    .Select(x => Node(x.v.Id)).FirstOrDefault();   // VideoLessonVideo: the lesson holding the video
                default: return q.Entity?.DeepClone();
            }
        }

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

            app.MapGet("/api/news/getallnews", (HttpContext c, State s) => s.UserOf(c) is null ? Results.Unauthorized() : Data(s.News));

            // The user's own notifications.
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

            // Conversations the user is in.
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

            // A code nothing is bound to (or whose item is gone) comes back with a type the app does not route (-1).
            app.MapGet("/api/QrCode/QrCode/GetQrCodeModel", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string code = (await Req.Arg(c, "qrCode"))?.Trim();
                var q = s.QrCodes.FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
                var entity = q == null ? null : EntityOf(s, u, q);
                if (entity == null) return Data(new QrCode { Code = code, QrCodeType = -1 });
                return Data(new QrCode { Code = q.Code, QrCodeType = q.QrCodeType, EntityId = q.EntityId, EnumBookLetType = q.EnumBookLetType, Entity = entity,
                    Guid = q.QrCodeType == 9 ? s.OnlineExams.First(e => e.Id == q.EntityId).Guid : q.Guid });
            });

            // ?recordCount=: the user's own results.
            app.MapGet("/api/UserResult/GetUserTryingExamResults", async (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized() : Data(s.LastResultsOf(u, await Req.Int(c, "recordCount") ?? int.MaxValue)));
        }
    }
}
