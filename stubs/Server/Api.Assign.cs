// Stand-in for the publisher's assignment, class-room and batch-scan API (Assignments/Assignment,
// MySchool/SchoolManage, OnlineExam/BatchScan), a student's book-test results for his teachers
// (MepStatistics), the test pickers, and the exam calls these jobs make
// (exam result by id; mapped with a lower priority, Order 1, so that the online-exams area's
// endpoints win once it serves them; the exam model call serves batch exams in Api.Exams.cs). The test, question, solution and optical-form calls
// (assignment tests and batch-scan sheets too) are served in Api.BookTests.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public class ClassRoom { public int Id { get; set; } public string Name { get; set; } public int SchoolId { get; set; } public int AppClassId { get; set; } public int Branch { get; set; } public List<int> TeacherIds { get; set; } = new(); public List<int> StudentIds { get; set; } = new(); }
    /// <summary>A book test: its questions are numbered 1..Answers.Length with ids Id*100+n.</summary>
    public class AssignTest { public int Id { get; set; } public string Title { get; set; } public int BookId { get; set; } public string BookName { get; set; } public int ContentId { get; set; } public string ContentName { get; set; } public int ChoiceCount { get; set; } = 4; public string Answers { get; set; } }
    public class Assignment { public int Id { get; set; } public string Title { get; set; } public string Description { get; set; } public DateTime StartDate { get; set; } public DateTime EndDate { get; set; } public int TeacherId { get; set; } public List<int> ClassRoomIds { get; set; } = new(); public List<int> TestIds { get; set; } = new(); public string ReportLink { get; set; } }
    public class AssignmentResult { public int Id { get; set; } public int AssignmentId { get; set; } public int TestId { get; set; } public int StudentId { get; set; } public int Duration { get; set; } public DateTime CompleteDate { get; set; } public Dictionary<int, string> Answers { get; set; } = new(); }
    /// <summary>An exam for batch scanning; one section per lesson, question ids Id*1000+section*100+n.</summary>
    public class BatchExam
    {
        public int Id { get; set; } public Guid Guid { get; set; } public string Name { get; set; } public string ClassName { get; set; } public int SchoolId { get; set; } public List<BatchSection> Sections { get; set; } = new();

        /// <summary>Every question in exam order: (id, section, number in section, key letter, solution image).</summary>
        public IEnumerable<(int Id, BatchSection Section, int Number, string Key, string Solution)> Questions() =>
            Sections.SelectMany(x => x.Answers.Select((k, i) => (Id * 1000 + x.Id * 100 + i + 1, x, i + 1, k.ToString(), x.Solutions.ElementAtOrDefault(i))));
    }
    /// <summary>A section: its answer key (one letter a question) and each question's solution image ("" none).</summary>
    public class BatchSection { public int Id { get; set; } public string Name { get; set; } public string Answers { get; set; } public List<string> Solutions { get; set; } = new(); }
    public class BatchResult { public int Id { get; set; } public int ExamId { get; set; } public int UserId { get; set; } public DateTime ResultDate { get; set; } public Dictionary<int, string> Answers { get; set; } = new(); }

    public partial class State
    {
        public List<ClassRoom> ClassRooms { get; set; } = new();
        public List<AssignTest> AssignTests { get; set; } = new();
        public List<Assignment> Assignments { get; set; } = new();
        public List<AssignmentResult> AssignmentResults { get; set; } = new();
        public List<BatchExam> BatchExams { get; set; } = new();
        public List<BatchResult> BatchResults { get; set; } = new();
    }

    static partial class Api
    {
        static string Name(User u) => $"{u.FirstName} {u.LastName}".Trim();
        static int Correct(string key, IDictionary<int, string> answers) => key.Select((c, i) => answers.TryGetValue(i + 1, out var a) && a == c.ToString() ? 1 : 0).Sum();
        static int Blank(string key, IDictionary<int, string> answers) => Enumerable.Range(1, key.Length).Count(n => !answers.TryGetValue(n, out var a) || string.IsNullOrEmpty(a));
        static Dictionary<int, string> AnswersOf(JsonNode body, Func<JsonNode, int> number) => (body?["UserAnswers"] as JsonArray ?? new JsonArray())
            .Where(a => a != null).GroupBy(number).ToDictionary(g => g.Key, g => (string)g.First()["UserAnswer"]);

        static void MapAssign(WebApplication app)
        {
            // ---- Assignments ----
            const string A = "/api/Assignments/Assignment/";
            IEnumerable<Assignment> Visible(State s, User u) => s.Assignments.Where(a => a.TeacherId == u.Id
                || s.ClassRooms.Any(c => a.ClassRoomIds.Contains(c.Id) && c.StudentIds.Contains(u.Id)));
            object Brief(Assignment a) => new { a.Id, a.Title, a.Description, a.StartDate, a.EndDate };

            app.MapPost(A + "GetAssignmentsFiltered", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var f = await Req.Body(c);
                string title = (string)f?["Title"];
                DateTime? from = Date(f?["StartDate"]), to = Date(f?["EndDate"]);
                return Data(Visible(s, u).Where(a => (string.IsNullOrEmpty(title) || a.Title.Contains(title, StringComparison.CurrentCultureIgnoreCase))
                        && (from == null || a.EndDate >= from) && (to == null || a.StartDate <= to))
                    .OrderByDescending(a => a.StartDate).Select(Brief));
            });
            app.MapGet(A + "GetAssignmentWithContents", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "assignmentId");
                var a = Visible(s, u).FirstOrDefault(x => x.Id == id);
                if (a == null) return Results.NotFound();
                bool open = a.StartDate <= DateTime.Now && DateTime.Now <= a.EndDate, student = a.TeacherId != u.Id;
                return Data(new
                {
                    a.Id, a.Title, a.Description, a.StartDate, a.EndDate, a.ReportLink,
                    StudentId = student ? u.Id : 0, CanSolvable = open, InProgress = open,
                    Contents = a.TestIds.Select(tid => s.AssignTests.First(t => t.Id == tid)).Select(t =>
                    {
                        var r = s.AssignmentResults.FirstOrDefault(x => x.AssignmentId == a.Id && x.TestId == t.Id && x.StudentId == u.Id);
                        return new { Type = 1, TestId = t.Id, TestName = t.Title, t.BookName, BookContentName = t.ContentName, CanSolvable = open && r == null, HasResult = r != null, ResultId = r?.Id, IsActivationRequired = false };
                    }),
                });
            });
            app.MapGet(A + "GetAssignmentClassRooms", async (HttpContext c, State s) =>
            {
                int? id = await Req.Int(c, "assignmentId");
                var a = s.Assignments.FirstOrDefault(x => x.Id == id);
                return Data(s.ClassRooms.Where(r => a != null && a.ClassRoomIds.Contains(r.Id)).Select(r => new { ClassRoomId = r.Id, r.Name }));
            });
            app.MapGet(A + "GetAssignmentClassRoomUsers", async (HttpContext c, State s) =>
            {
                int? id = await Req.Int(c, "assignmentId"), room = await Req.Int(c, "classRoomId"), test = await Req.Int(c, "testId");
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == room);
                return Data(s.Users.Where(x => r != null && r.StudentIds.Contains(x.Id)).Select(x =>
                {
                    var res = s.AssignmentResults.FirstOrDefault(z => z.AssignmentId == id && z.TestId == test && z.StudentId == x.Id);
                    return new { UserId = x.Id, Name = Name(x), IsCompleted = res != null, CompleteDate = res?.CompleteDate };
                }));
            });
            app.MapPost(A + "AddAssignment", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var m = await Req.Body<Assignment>(c);
                var body = await Req.Body(c);
                var rooms = (body?["SelectedClassRoomIds"] as JsonArray)?.Select(x => (int)x).ToList() ?? new();
                var tests = (body?["SelectedTestIds"] as JsonArray)?.Select(x => (int)x).ToList() ?? new();
                if (string.IsNullOrWhiteSpace(m?.Title)) return Error("Başlık girilmesi gerekiyor.");
                if (m.EndDate < m.StartDate) return Error("Bitiş tarihi başlangıç tarihinden önce olamaz.");
                if (!rooms.Any() || rooms.Any(id => s.ClassRooms.All(r => r.Id != id || !r.TeacherIds.Contains(u.Id)))) return Error("Sınıf bulunamadı.");
                if (!tests.Any() || tests.Any(id => s.AssignTests.All(t => t.Id != id))) return Error("Test bulunamadı.");
                int newId = State.NextId(s.Assignments, x => x.Id);
                s.Assignments.Add(new Assignment { Id = newId, Title = m.Title.Trim(), Description = m.Description, StartDate = m.StartDate, EndDate = m.EndDate, TeacherId = u.Id, ClassRoomIds = rooms, TestIds = tests, ReportLink = "odev/" + newId });
                return Ok("Ödev eklendi.");
            });
            app.MapPost(A + "SaveAssignmentResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var b = await Req.Body(c);
                int aid = (int?)b?["AssignmentId"] ?? 0, tid = (int?)b?["TestId"] ?? 0;
                var a = Visible(s, u).FirstOrDefault(x => x.Id == aid);
                if (a == null || !a.TestIds.Contains(tid)) return Error("Ödev bulunamadı.");
                // The assignment's teacher saves a scan for a student of its class rooms (StudentId); a student for himself.
                int student = a.TeacherId == u.Id ? (int?)b["StudentId"] ?? 0 : u.Id;
                if (!s.ClassRooms.Any(r => a.ClassRoomIds.Contains(r.Id) && r.StudentIds.Contains(student))) return Error("Öğrenci bu ödevin sınıflarında bulunamadı.");
                if (DateTime.Now < a.StartDate || DateTime.Now > a.EndDate) return Error("Ödev için belirlenen süre dışında ödev çözülemez.");
                if (s.AssignmentResults.Any(x => x.AssignmentId == aid && x.TestId == tid && x.StudentId == student)) return Error("Bu ödevi daha önce tamamladınız.");
                s.AssignmentResults.Add(new AssignmentResult { Id = State.NextId(s.AssignmentResults, x => x.Id), AssignmentId = aid, TestId = tid, StudentId = student, Duration = (int?)b["Duration"] ?? 0, CompleteDate = DateTime.Now, Answers = AnswersOf(b, q => (int?)q["QuestionNumber"] ?? 0) });
                return Ok("Ödeviniz kaydedildi.");
            });
            app.MapGet(A + "GetAssignmentTestResult", async (HttpContext c, State s) =>
            {
                int? aid = await Req.Int(c, "assignmentId"), tid = await Req.Int(c, "testId"), sid = await Req.Int(c, "studentId");
                var r = s.AssignmentResults.FirstOrDefault(x => x.AssignmentId == aid && x.TestId == tid && x.StudentId == sid);
                var a = s.Assignments.FirstOrDefault(x => x.Id == aid);
                var t = s.AssignTests.FirstOrDefault(x => x.Id == tid);
                var st = s.Users.FirstOrDefault(x => x.Id == sid);
                if (r == null || a == null || t == null || st == null) return Results.NotFound();
                return Data(new
                {
                    UserTitle = Name(st), ClassRoomName = s.ClassRooms.FirstOrDefault(x => a.ClassRoomIds.Contains(x.Id) && x.StudentIds.Contains(st.Id))?.Name,
                    AssignmentName = a.Title, TestName = t.Title, r.CompleteDate,
                    CorrectAnswerCount = Correct(t.Answers, r.Answers), NullAnswerCount = Blank(t.Answers, r.Answers),
                    WrongAnswerCount = t.Answers.Length - Correct(t.Answers, r.Answers) - Blank(t.Answers, r.Answers),
                    TestQuestions = t.Answers.Select((k, i) => new { QuestionId = t.Id * 100 + i + 1, QuestionNumber = i + 1, CorrectAnswer = k.ToString(), StudentAnswer = r.Answers.GetValueOrDefault(i + 1), HasSolution = true }),
                });
            });

            // ---- Class rooms ----
            const string M = "/api/MySchool/SchoolManage/";
            object Room(State s, ClassRoom r) => new
            {
                r.Id, r.Name, r.SchoolId, SchoolName = s.Schools.FirstOrDefault(x => x.Id == r.SchoolId)?.Name, r.AppClassId, r.Branch,
                AppClassName = s.UserGroups.FirstOrDefault(g => g.Id == r.AppClassId)?.Name,
                Students = s.Users.Where(u => r.StudentIds.Contains(u.Id) && !u.IsDeleted).Select(u => new { UserId = u.Id, Name = Name(u), u.StudentNumber }),
            };
            app.MapGet(M + "GetUserClassRooms", (HttpContext c, State s) =>
                s.UserOf(c) is { } u ? Data(s.ClassRooms.Where(r => r.TeacherIds.Contains(u.Id)).Select(r => Room(s, r))) : Results.Unauthorized());
            app.MapGet(M + "GetClassRoom", async (HttpContext c, State s) =>
                s.ClassRooms.FirstOrDefault(r => r.Id == Req.Int(c, "classRoomId").Result) is { } r ? Data(Room(s, r)) : Results.NotFound());
            app.MapGet(M + "GetAppClasses", (State s) => Data(s.UserGroups.Where(g => g.Type == 20).Select(g => Item(g.Id, g.Name))));
            app.MapGet(M + "GetBranches", (State s) => Data("ABCDEF".Select(l => new { Text = l.ToString(), Value = l.ToString() })));
            app.MapPost(M + "AddClassRoom", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var m = await Req.Body<ClassRoom>(c);
                if (m == null || s.UserGroups.All(g => g.Id != m.AppClassId || g.Type != 20)) return Error("Sınıf seçilmesi gerekiyor.");
                string name = string.IsNullOrWhiteSpace(m.Name) ? $"{m.AppClassId}-{(char)('A' + Math.Max(m.Branch, 1) - 1)}" : m.Name.Trim();
                if (s.ClassRooms.Any(r => r.SchoolId == u.SchoolId && r.Name == name)) return Error("Bu isimde bir sınıf zaten var.");
                s.ClassRooms.Add(new ClassRoom { Id = State.NextId(s.ClassRooms, x => x.Id), Name = name, SchoolId = u.SchoolId, AppClassId = m.AppClassId, Branch = m.Branch, TeacherIds = new() { u.Id } });
                return Ok("Sınıf eklendi.");
            });
            app.MapGet(M + "GetSuitableUsersForClassRoom", async (HttpContext c, State s) =>
            {
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == Req.Int(c, "classRoomId").Result);
                return Data(s.Users.Where(u => r != null && !u.IsDeleted && u.SchoolId == r.SchoolId && u.Roles.Any(x => x is 20 or 110) && !r.StudentIds.Contains(u.Id)).Select(u => Item(u.Id, Name(u))));
            });
            app.MapPost(M + "AddStudentsToClassRoom", async (HttpContext c, State s) =>
            {
                var b = await Req.Body(c);
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == ((int?)b?["ClassRoomId"] ?? 0));
                var ids = (b?["UserIds"] as JsonArray)?.Select(x => (int)x).ToList() ?? new();
                if (r == null) return Error("Sınıf bulunamadı.");
                if (!ids.Any()) return Error("Öğrenci seçilmesi gerekiyor.");
                r.StudentIds.AddRange(ids.Where(i => !r.StudentIds.Contains(i) && s.Users.Any(u => u.Id == i)));
                return Ok("Öğrenciler sınıfa eklendi.");
            });
            app.MapPost(M + "AddStudentToClassRoom", async (HttpContext c, State s) =>
            {
                var m = await Req.Body<RegisterModel>(c);
                var b = await Req.Body(c);
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == ((int?)b?["ClassRoomId"] ?? 0));
                if (r == null || m == null) return Error("Sınıf bulunamadı.");
                if (s.UserByEmail(m.Email) != null) return Error("Bu e-posta adresi ile kayıtlı bir kullanıcı zaten var");
                if (CheckPassword(m.Password, m.ConfirmPassword) is { } pe) return Error(pe);
                var u = new User { Id = State.NextId(s.Users, x => x.Id), Email = m.Email.Trim(), Password = m.Password, FirstName = m.FirstName?.Trim(), LastName = m.LastName?.Trim(), MobilePhone = m.MobilePhone, StudentNumber = (string)b["StudentNumber"], SchoolId = r.SchoolId, Roles = new() { 20 }, GroupIds = new() { r.AppClassId } };
                s.Users.Add(u);
                r.StudentIds.Add(u.Id);
                return Ok("Öğrenci sınıfa eklendi.");
            });
            app.MapPost(M + "RemoveStudentFromClassRoom", async (HttpContext c, State s) =>
            {
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == Req.Int(c, "classRoomId").Result);
                int uid = await Req.Int(c, "userId") ?? 0;
                if (r == null || !r.StudentIds.Remove(uid)) return Error("Öğrenci sınıfta bulunamadı.");
                return Ok("Öğrenci sınıftan çıkarıldı.");
            });

            // ---- A student's book-test results: for the student, a teacher of his class rooms and admins ----
            const string S = "/api/MepStatistics/Statistics/";
            object All() => Item(0, "Tümü");   // 0: no filter
            app.MapGet(S + "GetClassSelectList", (State s) => Data(s.Books.GroupBy(b => b.ClassId).OrderBy(g => g.Key).Select(g => Item(g.Key, g.First().ClassName)).Prepend(All())));
            app.MapGet(S + "GetLessonSelectList", (State s) => Data(s.Books.GroupBy(b => b.LessonId).OrderBy(g => g.First().LessonName).Select(g => Item(g.Key, g.First().LessonName)).Prepend(All())));
            app.MapGet(S + "GetUserTestResults", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int student = await Req.Int(c, "userId") ?? 0;
                int? classId = await Req.Int(c, "classId"), lessonId = await Req.Int(c, "lessonId");
                if (student != u.Id && !TeachesStudent(s, u, student)) return Results.StatusCode(403);
                return Data(s.TestResults.Where(r => r.UserId == student).OrderByDescending(r => r.ResultDate)
                    .Select(r => (r, b: s.Books.FirstOrDefault(b => b.BookId == s.BookTests.First(t => t.Id == r.TestId).BookId)))
                    .Where(x => (classId is null or 0 || x.b?.ClassId == classId) && (lessonId is null or 0 || x.b?.LessonId == lessonId))
                    .Select(x => ResultOf(s, x.r)));
            });

            // ---- Batch scan ----
            const string B = "/api/OnlineExam/BatchScan/";
            object Student(State s, User u, int examId) { var r = s.BatchResults.FirstOrDefault(x => x.ExamId == examId && x.UserId == u.Id); return new { UserId = u.Id, Name = Name(u), u.StudentNumber, ExamResultId = r?.Id, ResultDate = r?.ResultDate }; }
            app.MapGet(B + "GetAllExams", (HttpContext c, State s) => s.UserOf(c) is { } u ? Data(s.BatchExams.Where(e => e.SchoolId == u.SchoolId).Select(BatchExamModel)) : Results.Unauthorized());
            app.MapGet(B + "GetClassRoomUserByExamId", async (HttpContext c, State s) =>
            {
                int exam = await Req.Int(c, "examId") ?? 0;
                var r = s.ClassRooms.FirstOrDefault(x => x.Id == Req.Int(c, "classRoomId").Result);
                return Data(s.Users.Where(u => r != null && r.StudentIds.Contains(u.Id)).Select(u => Student(s, u, exam)));
            });
            app.MapGet(B + "GetStudentsBySchool", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } t) return Results.Unauthorized();
                int exam = await Req.Int(c, "examId") ?? 0;
                return Data(s.Users.Where(u => !u.IsDeleted && u.SchoolId == t.SchoolId && u.Roles.Any(x => x is 20 or 110)).Select(u => Student(s, u, exam)));
            });
            app.MapPost(B + "SaveUserResult", async (HttpContext c, State s) =>
            {
                var b = await Req.Body(c);
                var e = s.BatchExams.FirstOrDefault(x => x.Id == ((int?)b?["ExamId"] ?? 0));
                var u = s.Users.FirstOrDefault(x => x.Id == ((int?)b?["UserId"] ?? 0));
                if (e == null || u == null) return Error("Sınav veya öğrenci bulunamadı.");
                s.BatchResults.RemoveAll(x => x.ExamId == e.Id && x.UserId == u.Id);
                var r = new BatchResult { Id = State.NextId(s.BatchResults, x => x.Id), ExamId = e.Id, UserId = u.Id, ResultDate = DateTime.Now, Answers = AnswersOf(b, q => (int?)q["QuestionId"] ?? 0) };
                s.BatchResults.Add(r);
                return Ok("Sonuç kaydedildi.", r.Id);
            });
            app.MapPost(B + "GetAllExamResults", async (HttpContext c, State s) =>
            {
                var b = await Req.Body(c);
                int exam = (int?)b?["TryingExamId"] ?? 0;
                string name = (string)b?["UserName"];
                var e = s.BatchExams.FirstOrDefault(x => x.Id == exam);
                var all = s.BatchResults.Where(r => r.ExamId == exam).ToList();
                var results = all.Select(r => (r, u: s.Users.First(x => x.Id == r.UserId)))
                    .Where(x => string.IsNullOrEmpty(name) || Name(x.u).Contains(name, StringComparison.CurrentCultureIgnoreCase))
                    .Select(x => new { x.r.Id, UserId = x.u.Id, UserName = Name(x.u), ScoreTypeName = "Toplam", Score = Score(s, x.r), SchoolOrder = Rank(s, x.r, true), CommonOrder = Rank(s, x.r, false) })
                    .OrderByDescending(x => x.Score).ToList();
                return Data(new { Results = results, ScoreTypes = new[] { Item(1, "Toplam") }, CommonParticipantCount = all.Count,
                    SchoolParticipantCount = all.Count(r => s.Users.First(x => x.Id == r.UserId).SchoolId == e?.SchoolId) });
            });
            app.MapPost(B + "DeleteExamResult", async (HttpContext c, State s) =>
                s.BatchResults.RemoveAll(r => r.Id == Req.Int(c, "id").Result) > 0 ? Ok("Sonuç silindi.") : Error("Sonuç bulunamadı."));

            // ---- Exam calls of the online-exams area these jobs make (lower priority), and the test pickers ----
            app.MapPost("/api/OnlineExam/OnlineExamMobile/GetExamResultById", async (HttpContext c, State s) =>
            {
                var r = s.BatchResults.FirstOrDefault(x => x.Id == Req.Int(c, "resultId").Result);
                if (r == null) return Results.NotFound();
                var e = s.BatchExams.First(x => x.Id == r.ExamId);
                var u = s.Users.First(x => x.Id == r.UserId);
                return Data(new
                {
                    UserTitle = Name(u), ExamName = e.Name, ExamId = e.Id, r.ResultDate, ExamResultVisible = true,
                    SchoolName = s.Schools.FirstOrDefault(x => x.Id == u.SchoolId)?.Name,
                    ScoreTypeResults = new[] { new { ScoreType = "Toplam", Score = Score(s, r), CommonOrder = Rank(s, r, false), CommonParticipantCount = s.BatchResults.Count(x => x.ExamId == e.Id) } },
                    LessonModels = e.Sections.Select(x =>
                    {
                        var ans = e.Questions().Where(q => q.Section == x).ToList();
                        int ok = ans.Count(a => r.Answers.GetValueOrDefault(a.Id) == a.Key), blank = ans.Count(a => string.IsNullOrEmpty(r.Answers.GetValueOrDefault(a.Id)));
                        return new
                        {
                            LessonName = x.Name, CorrectAnswerCount = ok, WrongAnswerCount = ans.Count - ok - blank, NullAnswerCount = blank, NetCount = ok,
                            UserAnswers = ans.Select(a => new { QuestionId = a.Id, QuestionNumber = a.Number, CorrectAnswer = a.Key, StudentAnswer = r.Answers.GetValueOrDefault(a.Id), HasSolution = !string.IsNullOrEmpty(a.Solution) }),
                        };
                    }),
                });
            }).WithOrder(1);
            app.MapGet("/api/book/GetBooksSelectList", (State s) => Data(s.AssignTests.GroupBy(t => t.BookId).Select(g => Item(g.Key, g.First().BookName))));
            app.MapGet("/api/book/GetBookContentsSelectList", async (HttpContext c, State s) =>
            {
                int book = await Req.Int(c, "bookId") ?? 0;
                return Data(s.AssignTests.Where(t => t.BookId == book).GroupBy(t => t.ContentId).Select(g => Item(g.Key, g.First().ContentName)));
            });
            app.MapGet("/api/book/GetTestsSelectList", async (HttpContext c, State s) =>
            {
                int content = await Req.Int(c, "bookContentId") ?? 0;
                return Data(s.AssignTests.Where(t => t.ContentId == content).Select(t => Item(t.Id, t.Title)));
            });
        }

        /// <summary>A batch-scan exam as the exam model (GetAllExams, and GetOnlineExam in Api.Exams.cs).</summary>
        static object BatchExamModel(BatchExam e) => new
            {
                e.Id, e.Guid, e.Name, e.ClassName, CanSolvable = true, UseOpticalForm = true, IsActive = true,
                Sections = e.Sections.Select(x => new
                {
                    x.Id, x.Name, DisplayOrder = x.Id,
                    Questions = e.Questions().Where(q => q.Section == x).Select(q => new { q.Id, SectionId = x.Id, SectionName = x.Name, SectionLessonId = x.Id, SectionLessonName = x.Name, QuestionNumber = q.Number, CorrectAnswer = q.Key, OptionCount = 4 }),
                }),
            };

        /// <summary>1 + the results of the exam scored higher (among the student's school's results when <paramref name="school"/>).</summary>
        static int Rank(State s, BatchResult r, bool school)
        {
            int schoolId = s.Users.First(x => x.Id == r.UserId).SchoolId;
            double mine = Score(s, r);
            return 1 + s.BatchResults.Count(x => x.ExamId == r.ExamId && Score(s, x) > mine && (!school || s.Users.First(y => y.Id == x.UserId).SchoolId == schoolId));
        }

        /// <summary>A batch-scan exam's question for the question-solution call (its seeded solution).</summary>
        static BookTestQuestion BatchQuestionById(State s, int? id) =>
            s.BatchExams.SelectMany(e => e.Questions().Where(q => q.Id == id).Select(q => new BookTestQuestion
            {
                QuestionId = q.Id, QuestionNumber = q.Number, CorrectAnswer = q.Key, SolutionImageUrl = q.Solution,
                QuestionImageUrl = $"{s.ServerUrl}/exams/batch/{e.Id}/questions/{q.Id}.png",
            })).FirstOrDefault();

        /// <summary>A teacher of one of the student's class rooms, or an admin.</summary>
        static bool TeachesStudent(State s, User u, int studentId) =>
            u.IsAdmin || s.ClassRooms.Any(r => r.TeacherIds.Contains(u.Id) && r.StudentIds.Contains(studentId));

        static double Score(State s, BatchResult r)
        {
            var e = s.BatchExams.First(x => x.Id == r.ExamId);
            var key = e.Questions().ToList();
            return Math.Round(100.0 * key.Count(a => r.Answers.GetValueOrDefault(a.Id) == a.Key) / key.Count, 2);
        }

        static DateTime? Date(JsonNode n) => DateTime.TryParse(n?.ToString(), out var d) ? d : null;
    }
}
