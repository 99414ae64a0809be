// Stand-in for the publisher's book, smart-book, activation-code, package and video-lesson API.
// Books (one list for the catalogue, reading, tests and
// solutions; their contents' tests are State.BookTests), smart books, packages and video lessons come from
// the seed; favourites and deletions are kept in memory. Activation codes are a purchase check:
// RegisterCode refuses every code, and the seed registers none (UserActivations starts empty).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public class Book
    {
        public int BookId { get; set; }
        public int DisplayOrder { get; set; }
        public string BookName { get; set; }
        public int ClassId { get; set; }
        public string ClassName { get; set; }
        public int LessonId { get; set; }
        public string LessonName { get; set; }
        public int CategoryId { get; set; }
        public int EducationYearId { get; set; }
        public int PublisherId { get; set; }
        public string Publisher { get; set; }
        public string Author { get; set; }
        public string GroupStr { get; set; }
        public string CoverImageUrl { get; set; }
        public bool HasSolution { get; set; }
        public string ShopUrl { get; set; }
        public string BookFlipBookUrl { get; set; }
        public int DisplayStartPage { get; set; }
        public int DisplayEndPage { get; set; }
        public bool IsSmartBook { get; set; }
        public JsonArray BookPages { get; set; } = new();
        public List<BookContentItem> BookContents { get; set; } = new();   // their tests: State.BookTests
        public JsonArray Exams { get; set; } = new();
        public JsonArray Questions { get; set; } = new();   // smart books: DbQuestion
    }

    public class BookContentItem { public int Id { get; set; } public string Title { get; set; } public int? PageNo { get; set; } public bool IsRoot { get; set; } }
    public class BookFilterItem { public int Id { get; set; } public string Name { get; set; } }
    public class UserActivation
    {
        public int UserACtivationId { get; set; }
        public int Id => UserACtivationId;             // the app keeps its copy under Id and deletes it by UserACtivationId
        public int UserId { get; set; }
        public string Code { get; set; }
        public DateTime? ExpireDate { get; set; }
        public int ActivationCodeType { get; set; }   // 10 book, 20 lesson, 30 package, 40 video lesson
        public int? BookType { get; set; }            // 10 question bank, 20 subject, 30 trying exams
        public int EntityId { get; set; }
        public Guid EntityGuid { get; set; }
        public string EntityName { get; set; }
    }
    public class Package { public int Id { get; set; } public string Name { get; set; } public JsonArray Books { get; set; } = new(); public JsonArray OnlineExams { get; set; } = new(); public JsonArray VideoLessons { get; set; } = new(); }
    public class VideoLesson
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PublicCoverImageUrl { get; set; }
        public string ClassName { get; set; }
        public string LessonName { get; set; }
        public JsonArray VideoLessonContentModels { get; set; } = new();
    }
    public record FavoriteBook(int UserId, int BookId);

    public partial class State
    {
        public List<Book> Books { get; set; } = new();
        public List<BookFilterItem> BookCategories { get; set; } = new();
        public List<BookFilterItem> BookEducationYears { get; set; } = new();
        public List<BookFilterItem> BookPublishers { get; set; } = new();
        public JsonArray BookActivities { get; set; } = new();
        public List<UserActivation> UserActivations { get; set; } = new();
        public List<Package> Packages { get; set; } = new();
        public List<VideoLesson> VideoLessons { get; set; } = new();
        public List<FavoriteBook> FavoriteBooks { get; set; } = new();
    }

    public static partial class Api
    {
        static void MapBooks(WebApplication app)
        {
            // AppBookFilter as JSON -> PagedResult of the books (smart books on /smartbook).
            app.MapPost("/api/book/getbooks", (HttpContext c, State s) => FindBooks(c, s, false));
            app.MapPost("/api/smartbook/smartbook/getbooks", (HttpContext c, State s) => FindBooks(c, s, true));

            // One book with its pages, contents (each with its tests), exams (smart books: questions) and the user's favourite mark.
            app.MapGet("/api/book/getbook", (HttpContext c, State s) => OneBook(c, s, false));
            app.MapGet("/api/smartbook/smartbook/GetSmartBook", (HttpContext c, State s) => OneBook(c, s, true));

            app.MapGet("/api/book/getbookactivity", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                string id = await Req.Arg(c, "activityId");
                var a = s.BookActivities.FirstOrDefault(x => x?["Id"]?.ToString() == id);
                return a == null ? Results.NotFound(new { Message = "Etkinlik bulunamadı." }) : Data(a);
            });

            // The filter lists (classes and lessons as the books name them).
            app.MapGet("/api/book/getlessons", (State s) => Data(s.Books.GroupBy(b => b.LessonId).OrderBy(g => g.First().LessonName).Select(g => Item(g.Key, g.First().LessonName))));
            app.MapGet("/api/book/getclasses", (State s) => Data(s.Books.GroupBy(b => b.ClassId).OrderBy(g => g.Key).Select(g => Item(g.Key, g.First().ClassName))));
            app.MapGet("/api/book/getcategories", (State s) => Data(s.BookCategories.Select(x => Item(x.Id, x.Name))));
            app.MapGet("/api/book/geteducationyears", (State s) => Data(s.BookEducationYears.Select(x => Item(x.Id, x.Name))));
            app.MapGet("/api/book/getpublishers", (State s) => Data(s.BookPublishers.Select(x => Item(x.Id, x.Name))));

            // Toggles the favourite; ExtraData is the new state.
            app.MapGet("/api/book/AddOrRemoveFavoriteBook", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "bookId");
                if (s.Books.All(b => b.BookId != id)) return Error("Kitap bulunamadı.");
                var fav = new FavoriteBook(u.Id, id.Value);
                if (s.FavoriteBooks.Remove(fav)) return Ok("Kitap favorilerden çıkarıldı.", false);
                s.FavoriteBooks.Add(fav);
                return Ok("Kitap favorilere eklendi.", true);
            });
            app.MapGet("/api/book/IsBookFovorite", async (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized() : Data(s.FavoriteBooks.Contains(new FavoriteBook(u.Id, await Req.Int(c, "bookId") ?? 0))));
            app.MapGet("/api/book/GetUserFavoriteBooks", (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized()
                    : Data(s.Books.Where(b => s.FavoriteBooks.Contains(new FavoriteBook(u.Id, b.BookId))).Select(b => Summary(b, true))));

            // The user's activation codes; a new code never passes the purchase check.
            app.MapGet("/api/activationcodes/activationcode/GetAll", (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized() : Data(s.UserActivations.Where(a => a.UserId == u.Id)));
            app.MapPost("/api/activationcodes/activationcode/RegisterCode", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                return string.IsNullOrWhiteSpace(await Req.Arg(c, "Code")) ? Error("Aktivasyon kodu giriniz.")
                    : Error("Aktivasyon kodu geçersiz veya daha önce kullanılmış.");
            });
            app.MapPost("/api/activationcodes/activationcode/Delete", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "id");
                return s.UserActivations.RemoveAll(a => a.UserId == u.Id && a.UserACtivationId == id) > 0
                    ? Ok("Aktivasyon kodu silindi.") : Error("Aktivasyon kodu bulunamadı.");
            });

            app.MapGet("/api/productpackages/packages/PackageDetail", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                int? id = await Req.Int(c, "packageId");
                var p = s.Packages.FirstOrDefault(x => x.Id == id);
                return p == null ? Results.NotFound(new { Message = "Paket bulunamadı." }) : Data(new { p.Id, p.Books, p.OnlineExams, p.VideoLessons });
            });

            app.MapGet("/api/videolessons/videolesson/GetAll", (HttpContext c, State s) =>
                s.UserOf(c) is null ? Results.Unauthorized()
                    : Data(s.VideoLessons.Select(v => new { v.Id, v.Title, v.Description, v.PublicCoverImageUrl, v.ClassName, v.LessonName })));
            app.MapGet("/api/videolessons/videolesson/GetVideoLessonContents", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                int? id = await Req.Int(c, "videoLessonId");
                var v = s.VideoLessons.FirstOrDefault(x => x.Id == id);
                return v == null ? Results.NotFound(new { Message = "Video ders bulunamadı." }) : Data(v);
            });
            app.MapGet("/api/videolessons/videolesson/GetVideo", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is null) return Results.Unauthorized();
                string id = await Req.Arg(c, "videoId");
                var videos = s.VideoLessons.SelectMany(v => v.VideoLessonContentModels).SelectMany(x => x["VideoLessonItemModels"].AsArray()).ToList();
                int i = videos.FindIndex(x => x["Id"]?.ToString() == id);   // the app asks by the item's Id
                if (i < 0) return Results.NotFound(new { Message = "Video bulunamadı." });
                var video = videos[i].DeepClone().AsObject();
                video["IsCanWatch"] = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(Result(true, new[] { "" }), Json.Options));
                video["PreviousVideoId"] = i > 0 ? videos[i - 1]["Id"]?.DeepClone() : null;
                video["NextVideoId"] = i + 1 < videos.Count ? videos[i + 1]["Id"]?.DeepClone() : null;
                return Data(video);
            });
        }

        static async Task<IResult> FindBooks(HttpContext c, State s, bool smart)
        {
            // Signed out, only the solutions list is served, and only while the setting offers it to everyone.
            if (s.UserOf(c) is null && !(SolutionsForEveryone(s) && !smart && bool.TryParse(await Req.Arg(c, "IsSolutionsPage"), out var page) && page))
                return Results.Unauthorized();
            string name = await Req.Arg(c, "Name");
            int? classId = await Req.Int(c, "ClassId"), lessonId = await Req.Int(c, "LessonId"), categoryId = await Req.Int(c, "CategoryId"),
                yearId = await Req.Int(c, "EducationYearId"), publisherId = await Req.Int(c, "PublisherId");
            bool hasSolution = bool.TryParse(await Req.Arg(c, "HasSolution"), out var h) && h;
            var items = s.Books.Where(b => b.IsSmartBook == smart
                    && (string.IsNullOrWhiteSpace(name) || b.BookName.Contains(name.Trim(), StringComparison.CurrentCultureIgnoreCase))
                    && (classId is null or 0 || b.ClassId == classId) && (lessonId is null or 0 || b.LessonId == lessonId)
                    && (categoryId is null or 0 || b.CategoryId == categoryId) && (yearId is null or 0 || b.EducationYearId == yearId)
                    && (publisherId is null or 0 || b.PublisherId == publisherId) && (!hasSolution || b.HasSolution))
                .OrderBy(b => b.DisplayOrder).ThenBy(b => b.BookId).Select(b => Summary(b, false)).ToList();
            return Data(new { Items = items, NextPage = 0, PreviousPage = 0, RecordCount = items.Count });
        }

        static object Summary(Book b, bool favorite) => new
        {
            b.BookId, b.DisplayOrder, b.BookName, b.ClassName, b.LessonName, b.GroupStr, b.Publisher, b.Author,
            b.CoverImageUrl, b.HasSolution, IsFavorite = favorite,
        };

        static async Task<IResult> OneBook(HttpContext c, State s, bool smart)
        {
            if (s.UserOf(c) is not { } u) return Results.Unauthorized();
            int? id = await Req.Int(c, "bookId");
            var b = s.Books.FirstOrDefault(x => x.BookId == id && x.IsSmartBook == smart);
            if (b == null) return Results.NotFound(new { Message = "Kitap bulunamadı." });
            return Data(new
            {
                b.BookId, b.DisplayOrder, b.BookName, b.ClassName, b.LessonName, b.GroupStr, b.Publisher, b.Author, b.CoverImageUrl,
                b.HasSolution, b.ShopUrl, b.BookFlipBookUrl, b.DisplayStartPage, b.DisplayEndPage, b.BookPages, b.Exams,
                BookContents = b.BookContents.Select(ct => new { ct.Id, ct.Title, ct.PageNo, ct.IsRoot, Tests = s.BookTests.Where(t => t.BookId == b.BookId && t.ContentId == ct.Id).Select(t => TestOf(s, t, u)) }),
                Questions = smart ? b.Questions : null, IsFavorite = s.FavoriteBooks.Contains(new FavoriteBook(u.Id, b.BookId)),
            });
        }
    }
}
