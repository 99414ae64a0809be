// Book tests, their solutions and the optical form (with calls that other jobs share):
// tests, results and solutions, and the optical-form templates the phone's scanner reads
// against. The tests belong to the contents of State.Books (see Api.Books.cs); the assignment
// tests (State.AssignTests) are served by the same calls, getquestionsolution also the exams' questions. Results are scored
// here from the answer keys. The solution calls need no sign-in while ShowSolutionsEveryone is on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public class BookTestQuestion
    {
        public int QuestionId { get; set; }
        public int QuestionNumber { get; set; }
        public string CorrectAnswer { get; set; }
        public double? Point { get; set; }
        public string QuestionImageUrl { get; set; }
        public string SolutionImageUrl { get; set; }
        public string SolutionVideoUrl { get; set; }
        public bool IsVideoApproved { get; set; }
        public bool HasSolution => !string.IsNullOrEmpty(SolutionImageUrl) || IsVideoApproved;
    }

    public class BookTest
    {
        public int Id { get; set; }
        public int BookId { get; set; }
        public int ContentId { get; set; }
        public string Title { get; set; }
        public int? StartPageNumber { get; set; }
        public int ChoiceCount { get; set; } = 5;
        public bool IsTimeLimited { get; set; }
        public string Duration { get; set; } = "00:30:00";
        public bool AreSolutionsPublished { get; set; } = true;
        public List<BookTestQuestion> Questions { get; set; } = new();
    }

    /// <summary>A sheet layout: the QR text printed on it, the test it answers, sheet bounds and answer blocks (sheet units between the corner squares' centres).</summary>
    public class OpticalForm
    {
        public string QrString { get; set; }
        public int TestId { get; set; }
        public int SheetBoundsWidth { get; set; }
        public int SheetBoundsHeight { get; set; }
        public List<Dictionary<string, int>> AnswerBlocks { get; set; } = new();
    }

    public class TestResult
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int TestId { get; set; }
        public string DurationText { get; set; }
        public DateTime ResultDate { get; set; }
        public Dictionary<int, string> Answers { get; set; } = new();   // question id -> the student's answer
        public int Correct { get; set; }
        public int Wrong { get; set; }
        public int Empty { get; set; }
        public double Net => Correct - Wrong / 4.0;
    }

    public partial class State
    {
        public List<BookTest> BookTests { get; set; } = new();
        public List<OpticalForm> OpticalForms { get; set; } = new();
        public List<TestResult> TestResults { get; set; } = new();
    }

    public static partial class Api
    {
        /// <summary>A book's test, or an assignment test (its questions 1..n with ids Id*100+n).</summary>
        static BookTest TestById(State s, int? id) => s.BookTests.FirstOrDefault(t => t.Id == id)
            ?? s.AssignTests.Where(t => t.Id == id).Select(t => new BookTest
            {
                Id = t.Id, BookId = t.BookId, ContentId = t.ContentId, Title = t.Title, ChoiceCount = t.ChoiceCount,
                Questions = t.Answers.Select((k, i) => new BookTestQuestion
                {
                    QuestionId = t.Id * 100 + i + 1, QuestionNumber = i + 1, CorrectAnswer = k.ToString(),
                    QuestionImageUrl = $"{s.ServerUrl}/digital/questions/{t.Id * 100 + i + 1}.png", SolutionImageUrl = $"{s.ServerUrl}/digital/solutions/{t.Id * 100 + i + 1}.png",
                }).ToList(),
            }).FirstOrDefault();

        static BookTestQuestion QuestionById(State s, int? id) =>
            (s.BookTests.SelectMany(t => t.Questions).FirstOrDefault(q => q.QuestionId == id) is { } q) ? q
            : TestById(s, id / 100)?.Questions.FirstOrDefault(x => x.QuestionId == id) ?? ExamQuestionById(s, id);

        /// <summary>The solution calls (the solutions page's book list, and the three mapped below) answer without a sign-in while the served setting offers them to everyone.</summary>
        static bool SolutionsForEveryone(State s) => s.AppSettings["ShowSolutionsEveryone"] is JsonValue v && v.TryGetValue(out bool on) && on;

        static bool MayReadSolutions(HttpContext c, State s) => s.UserOf(c) != null || SolutionsForEveryone(s);

        static object TestOf(State s, BookTest t, User u) => new
        {
            t.Id, t.BookId, t.Title, t.StartPageNumber, t.ChoiceCount, t.IsTimeLimited, t.Duration,
            Name = t.Title,
            TestResultId = s.TestResults.LastOrDefault(r => r.TestId == t.Id && r.UserId == u.Id)?.Id,
            HasAnySolution = t.Questions.Any(q => q.HasSolution),
            Questions = t.Questions.Select(q => new { q.QuestionId, q.QuestionNumber, q.CorrectAnswer, q.Point, q.QuestionImageUrl, q.SolutionImageUrl, TestId = t.Id }),
        };

        static object SolutionOf(BookTestQuestion q) => new
        {
            q.QuestionId, q.QuestionNumber, Title = $"{q.QuestionNumber}. Soru", q.CorrectAnswer, CorrectAnswerStr = q.CorrectAnswer,
            q.SolutionImageUrl, q.SolutionVideoUrl, ShowVideoUrl = q.SolutionVideoUrl, q.IsVideoApproved,
            SolutionType = q.IsVideoApproved ? 20 : string.IsNullOrEmpty(q.SolutionImageUrl) ? 0 : 10,
        };

        /// <summary>A result as UserTestResultModel: counts, net, score out of 100, rank by net among the test's participants (each user's last result).</summary>
        static object ResultOf(State s, TestResult r)
        {
            var t = s.BookTests.First(x => x.Id == r.TestId);
            var book = s.Books.FirstOrDefault(b => b.BookId == t.BookId);
            var last = s.TestResults.Where(x => x.TestId == r.TestId).GroupBy(x => x.UserId).Select(g => g.Last()).ToList();
            double score = Math.Round(Math.Max(0, r.Net) * 100.0 / Math.Max(1, t.Questions.Count), 2);
            return new
            {
                r.Id, r.UserId, r.TestId, TestTitle = t.Title, BookName = book?.BookName,
                BookContentName = book?.BookContents.FirstOrDefault(c => c.Id == t.ContentId)?.Title,
                QuestionCount = t.Questions.Count, r.DurationText, r.ResultDate,
                CorrectAnswerCount = r.Correct, WrongAnswerCount = r.Wrong, NullAnswerCount = r.Empty, NetCount = r.Net,
                TotalParticipants = last.Count, UserRank = last.Count(x => x.Net > r.Net) + 1,
                Score = score, ScoreComment = score >= 70 ? "Çok iyi" : score >= 50 ? "İyi" : "Tekrar etmelisin",
                HasSolution = t.Questions.Any(q => q.HasSolution),
                UserAnswers = t.Questions.Select(q => new
                {
                    q.QuestionId, q.QuestionNumber, q.CorrectAnswer, q.Point, q.HasSolution,
                    StudentAnswer = r.Answers.TryGetValue(q.QuestionId, out var a) ? a : null,
                }),
            };
        }

        static void MapBookTests(WebApplication app)
        {
            // The contents of a book with their tests' solution state.
            app.MapPost("/api/book/GetBookSolutionContents", async (HttpContext c, State s) =>
            {
                if (!MayReadSolutions(c, s)) return Results.Unauthorized();
                int? bookId = await Req.Int(c, "bookId");
                var b = s.Books.FirstOrDefault(x => x.BookId == bookId);
                if (b == null) return Data(new object[0]);
                return Data(b.BookContents.Select((ct, i) => new
                {
                    ContentId = ct.Id, ContentName = ct.Title, StartPage = ct.PageNo, DisplayOrder = i,
                    Tests = s.BookTests.Where(t => t.BookId == b.BookId && t.ContentId == ct.Id).Select(t => new
                    {
                        TestId = t.Id, TestName = t.Title, StartPage = t.StartPageNumber, t.AreSolutionsPublished,
                    }),
                }));
            });

            // The solutions of a test's questions (none while they are not published).
            app.MapPost("/api/book/gettestsolutions", async (HttpContext c, State s) =>
            {
                if (!MayReadSolutions(c, s)) return Results.Unauthorized();
                int? testId = await Req.Int(c, "testId");
                var t = s.BookTests.FirstOrDefault(x => x.Id == testId);
                if (t == null) return Data(new object[0]);
                return Data(t.Questions.Select(q => t.AreSolutionsPublished ? SolutionOf(q)
                    : new { q.QuestionId, q.QuestionNumber, Title = $"{q.QuestionNumber}. Soru" }));
            });

            // One question's solution (book, assignment and exam questions).
            app.MapPost("/api/book/getquestionsolution", async (HttpContext c, State s) =>
            {
                if (!MayReadSolutions(c, s)) return Results.Unauthorized();
                int? id = await Req.Int(c, "questionId");
                var q = QuestionById(s, id);
                return q == null ? Results.NotFound() : Data(SolutionOf(q));
            });

            // A test with its questions and the user's result id, if any.
            foreach (var path in new[] { "/api/test/gettest", "/api/test/GetTestSolveModel" })
                app.MapGet(path, async (HttpContext c, State s) =>
                {
                    if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                    int? testId = await Req.Int(c, "testId");
                    var t = TestById(s, testId);
                    return t == null ? Results.NotFound() : Data(TestOf(s, t, u));
                });

            // Stores the answers and scores them from the answer key (the app's counts are not trusted).
            app.MapPost("/api/test/SaveUserTestResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var body = await Req.Body(c);
                var t = s.BookTests.FirstOrDefault(x => x.Id == (int?)body?["TestId"]);
                if (t == null) return Results.BadRequest(new { Message = "Test bulunamadı." });
                var r = new TestResult { Id = State.NextId(s.TestResults, x => x.Id), UserId = u.Id, TestId = t.Id, ResultDate = DateTime.Now, DurationText = (string)body["DurationText"] };
                foreach (var a in body["UserAnswers"]?.AsArray() ?? new System.Text.Json.Nodes.JsonArray())
                    if ((string)a?["StudentAnswer"] is { Length: > 0 } answer && (int?)a["QuestionId"] is int qid)
                        r.Answers[qid] = answer;
                foreach (var q in t.Questions)
                    if (!r.Answers.TryGetValue(q.QuestionId, out var a)) r.Empty++;
                    else if (a == q.CorrectAnswer) r.Correct++;
                    else r.Wrong++;
                s.TestResults.Add(r);
                return Data(ResultOf(s, r));
            });

            // A stored result, for its owner, a teacher of the owner's class rooms and admins.
            app.MapGet("/api/test/GetUserTestResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "testResultId");
                var r = s.TestResults.FirstOrDefault(x => x.Id == id && (x.UserId == u.Id || TeachesStudent(s, u, x.UserId)));
                return r == null ? Results.NotFound() : Data(ResultOf(s, r));
            });

            // A question's image address, as a JSON string.
            app.MapGet("/api/test/GetQuestionImage", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) == null) return Results.Unauthorized();
                int? id = await Req.Int(c, "questionId");
                var q = QuestionById(s, id);
                return q == null ? Results.NotFound() : Data(q.QuestionImageUrl);
            });

            // The sheet layout of a scanned QR text: a book test's sheet with its test (EntityType 0 = Test);
            // "E|<exam guid>" a batch-scan exam sheet (11 = GeneralTryingExam), "T|<test id>" an assignment test sheet
            // (0 = ExamResult), laid out as the first book-test sheet; null for an unknown code.
            app.MapGet("/api/opticalForm/GetOpticalForm", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string qr = await Req.Arg(c, "qrString");
                var f = s.OpticalForms.FirstOrDefault(x => x.QrString == qr);
                if (f != null && TestById(s, f.TestId) is { } t)
                    return Data(new { EntityType = 0, Template = new { f.SheetBoundsWidth, f.SheetBoundsHeight }, f.AnswerBlocks, TestModel = TestOf(s, t, u) });
                var p = qr?.Split('|');
                var first = s.OpticalForms[0];
                var sheet = new { first.SheetBoundsWidth, first.SheetBoundsHeight };
                if (p?.Length == 2 && p[0] == "E" && s.BatchExams.FirstOrDefault(e => e.Guid.ToString() == p[1]) is { } exam)
                    return Data(new { EntityType = 11, ExamGuid = exam.Guid, Template = sheet, AnswerBlocks = Blocks(first, exam.Sections.Select(x => x.Answers.Length)) });
                if (p?.Length == 2 && p[0] == "T" && int.TryParse(p[1], out var id) && TestById(s, id) is { } test)
                    return Data(new { EntityType = 0, Template = sheet, AnswerBlocks = Blocks(first, new[] { test.Questions.Count }), TestModel = TestOf(s, test, u) });
                return Data(null);
            });
        }

        /// <summary>One answer block a section (BlockId its index), a row a question, stacked down from where the
        /// sheet's first block starts, with its row height and options.</summary>
        static List<Dictionary<string, int>> Blocks(OpticalForm sheet, IEnumerable<int> rows)
        {
            var b = sheet.AnswerBlocks[0];
            int y = b["Y"], rowHeight = b["Height"] / b["Rows"];
            return rows.Select((n, i) =>
            {
                var block = new Dictionary<string, int>(b) { ["BlockId"] = i, ["Y"] = y, ["Rows"] = n, ["Height"] = n * rowHeight };
                y += n * rowHeight;
                return block;
            }).ToList();
        }
    }
}
