// Online exams, their results, statistics and exam reports of the API stand-in.
// Exam dates in the seed are days relative to the server's start (StartDays/EndDays), so an exam stays
// open, closed or upcoming whenever it runs. Question ids are Exam.Id * 1000 + the question's place in
// the exam (1..N); a result keeps the answers as one string in that order (' ' = empty).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    public class OnlineExam
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public int ClassId { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int DisplayOrder { get; set; }
        public double StartDays { get; set; }
        public double EndDays { get; set; }
        public int? ExamDuration { get; set; }
        public bool? UseOpticalForm { get; set; }
        public bool IsActivationCodeRequired { get; set; }
        public string DownloadUrl { get; set; }
        public string CoverUrl { get; set; }
        /// <summary>Finishing leads to the report (numeric RedirectUrl) instead of the result (Guid).</summary>
        public bool ReportRedirect { get; set; }
        public bool SolutionsAccessible { get; set; }
        public int? RelatedExamId { get; set; }
        public bool IsRelatedExamPassRequired { get; set; }
        public List<ExamSectionSeed> Sections { get; set; } = new();
        public List<ScoreTypeSeed> ScoreTypes { get; set; } = new();
        [JsonIgnore] public DateTime Start => Loaded.AddDays(StartDays);
        [JsonIgnore] public DateTime End => Loaded.AddDays(EndDays);
        [JsonIgnore] public DateTime Loaded { get; set; } = DateTime.Now;
        [JsonIgnore] public bool InProgress => Start <= DateTime.Now && DateTime.Now <= End;
        [JsonIgnore] public bool Completed => DateTime.Now > End;

        /// <summary>Every question in exam order: (id, section, lesson, number in section, key letter, gain, solution image).</summary>
        public List<(int Id, ExamSectionSeed Section, ExamLessonSeed Lesson, int Number, string Key, string Gain, string Solution)> Questions()
        {
            var list = new List<(int, ExamSectionSeed, ExamLessonSeed, int, string, string, string)>();
            foreach (var s in Sections)
            {
                int n = 0;
                foreach (var l in s.Lessons)
                    for (int i = 0; i < l.Key.Length; i++)
                        list.Add((Id * 1000 + list.Count + 1, s, l, ++n, l.Key[i].ToString(), l.Gains.ElementAtOrDefault(i) ?? "Genel", l.Solutions.ElementAtOrDefault(i)));
            }
            return list;
        }
    }
    public class ExamSectionSeed { public int Id { get; set; } public string Name { get; set; } public List<ExamLessonSeed> Lessons { get; set; } = new(); }
    /// <summary>A lesson of a section: its answer key (one letter a question), each question's gain (kazanım) and solution image ("" none).</summary>
    public class ExamLessonSeed { public int LessonId { get; set; } public string Name { get; set; } public string Key { get; set; } public int OptionCount { get; set; } = 4; public List<string> Gains { get; set; } = new(); public List<string> Solutions { get; set; } = new(); }
    /// <summary>Score = Base + the sum of each lesson's net times its weight.</summary>
    public class ScoreTypeSeed { public int Id { get; set; } public string Name { get; set; } public double Base { get; set; } public Dictionary<string, double> Weights { get; set; } = new(); }
    public class OnlineExamResult
    {
        public int Id { get; set; }
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int ExamId { get; set; }
        public int UserId { get; set; }
        public string Answers { get; set; } = "";
        public int RemainSeconds { get; set; }
        public double DaysAgo { get; set; }
        public DateTime Date { get; set; }
    }

    public partial class State
    {
        public List<OnlineExam> OnlineExams { get; set; } = new();
        public List<OnlineExamResult> OnlineExamResults { get; set; } = new();
        /// <summary>Net = correct - wrong / this (LGS: three wrong answers take one right one).</summary>
        public double WrongPerNet { get; set; } = 3;
    }

    public static partial class Api
    {
        record LessonScore(ExamLessonSeed Lesson, int Correct, int Wrong, int Empty, double Net, List<object> Answers);

        /// <summary>A result scored from the exam's answer key: per lesson counts and nets, then the scores.</summary>
        public static (List<(ExamLessonSeed Lesson, int Correct, int Wrong, int Empty, double Net)> Lessons, List<(ScoreTypeSeed Type, double Score)> Scores)
            Score(State s, OnlineExam e, string answers)
        {
            var qs = e.Questions();
            var lessons = qs.GroupBy(q => q.Lesson).Select(g =>
            {
                var marks = g.Select(q => (q.Key, A: Answer(answers, qs.IndexOf(q)))).ToList();
                int correct = marks.Count(m => m.A == m.Key), empty = marks.Count(m => m.A == null), wrong = marks.Count - correct - empty;
                return (g.Key, correct, wrong, empty, Math.Round(correct - wrong / s.WrongPerNet, 2));
            }).ToList();
            var scores = e.ScoreTypes.Select(t => (t, Math.Round(t.Base + lessons.Sum(l =>
                l.Item5 * (t.Weights.TryGetValue(l.Item1.LessonId.ToString(), out var w) ? w : 0)), 3))).ToList();
            return (lessons, scores);
        }

        static string Answer(string answers, int i) => i < answers.Length && answers[i] != ' ' ? answers[i].ToString() : null;

        static void MapExams(WebApplication app)
        {
            foreach (var r in app.Services.GetService(typeof(State)) is State st ? st.OnlineExamResults : new())
                if (r.Date == default) r.Date = DateTime.Now.AddDays(-r.DaysAgo);

            // The exams of the user's classes (admins: all).
            app.MapGet("/api/OnlineExam/OnlineExamMobile/GetAllOnlineExams", (HttpContext c, State s) =>
                s.UserOf(c) is not { } u ? Results.Unauthorized()
                : Data(s.OnlineExams.Where(e => u.IsAdmin || u.GroupIds.Contains(e.ClassId)).Select(e => ExamOf(s, u, e, false))));

            // ?guid=&bookLetType=: the exam with sections and questions; the key only once it has ended.
            app.MapPost("/api/OnlineExam/OnlineExamMobile/GetOnlineExam", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string guid = (await Req.Arg(c, "guid"))?.ToLowerInvariant();
                var e = s.OnlineExams.FirstOrDefault(x => x.Guid.ToString() == guid);
                if (e == null && s.BatchExams.FirstOrDefault(x => x.Guid.ToString() == guid) is { } b) return Data(BatchExamModel(b));   // a batch-scan exam (Api.Assign.cs)
                return e == null ? Results.NotFound() : Data(ExamOf(s, u, e, true));
            });

            // Activation codes are a purchase check: the stand-in refuses every code.
            app.MapPost("/api/OnlineExam/OnlineExamMobile/CheckActivationCode", () => Error("Aktivasyon kodu geçersiz."));

            // FinishExamModel; stored once per user and exam, scored from the answer key.
            app.MapPost("/api/OnlineExam/OnlineExamMobile/FinishExam", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var m = await Req.Body<FinishExamBody>(c);
                var e = s.OnlineExams.FirstOrDefault(x => x.Id == m?.ExamId);
                if (e == null) return Error("Sınav bulunamadı.");
                if (!e.InProgress && !u.IsAdmin) return Error("Sınav için belirlenen aralık dışındayız.");
                if (s.OnlineExamResults.Any(r => r.ExamId == e.Id && r.UserId == u.Id)) return Error("Sınav daha önceden tamamlanmış!");
                var qs = e.Questions();
                var answers = new string(qs.Select(q => m.UserAnswers?.FirstOrDefault(a => a.QuestionId == q.Id)?.UserAnswer is { Length: 1 } a ? a[0] : ' ').ToArray());
                var result = new OnlineExamResult { Id = State.NextId(s.OnlineExamResults, r => r.Id), ExamId = e.Id, UserId = u.Id, Answers = answers, RemainSeconds = m.RemainSeconds, Date = DateTime.Now };
                s.OnlineExamResults.Add(result);
                return Data(new
                {
                    Results = new[] { new { Status = 1, Description = "Sınavınız kaydedildi.", RedirectUrl = e.ReportRedirect ? result.Id.ToString() : null } },
                    ExtraData = result.Guid.ToString(),
                });
            });

            // ?guid=: a result as ExamResultModel.
            app.MapPost("/api/OnlineExam/OnlineExamMobile/GetExamResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string guid = (await Req.Arg(c, "guid"))?.ToLowerInvariant();
                var r = ResultOf(s, u, x => x.Guid.ToString() == guid);
                if (r == null) return Results.NotFound();
                var e = s.OnlineExams.First(x => x.Id == r.ExamId);
                var (lessons, scores) = Score(s, e, r.Answers);
                var owner = s.Users.First(x => x.Id == r.UserId);
                return Data(new
                {
                    UserTitle = $"{owner.FirstName} {owner.LastName}", ExamName = e.Name, ExamId = e.Id,
                    SchoolName = s.Schools.FirstOrDefault(x => x.Id == owner.SchoolId)?.Name, HasSchool = owner.SchoolId != 0,
                    DurationText = Duration(e, r), ResultDate = r.Date,
                    ScoreTypeResults = scores.Select(x => new { ScoreType = x.Type.Name, x.Score, CommonOrder = Rank(s, e, r, x.Type), CommonParticipantCount = s.OnlineExamResults.Count(y => y.ExamId == e.Id) }),
                    LessonModels = lessons.Select(l => new
                    {
                        LessonName = l.Lesson.Name, CorrectAnswerCount = l.Correct, WrongAnswerCount = l.Wrong, NullAnswerCount = l.Empty, NetCount = l.Net,
                        UserAnswers = AnswersOf(e, r, l.Lesson),
                    }),
                    ExamResultVisible = e.Completed, ExamResultVisibleDate = e.End,
                });
            });

            // ?guid=: the user's own result is removed.
            app.MapPost("/api/OnlineExam/OnlineExamMobile/DeleteExamResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                string guid = (await Req.Arg(c, "guid"))?.ToLowerInvariant();
                var r = s.OnlineExamResults.FirstOrDefault(x => x.Guid.ToString() == guid && x.UserId == u.Id);
                if (r == null) return Error("Sınav sonucu bulunamadı.");
                s.OnlineExamResults.Remove(r);
                return Ok("Sınav sonucu silindi.");
            });

            // The user's results, score charts per category and score type, net charts per category and lesson.
            app.MapGet("/api/UserResult/GetUserStatistics", (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var mine = MyResults(s, u);
                return Data(new
                {
                    UserExamResults = mine.Select(x => UserExamResultOf(s, x.e, x.r)),
                    UserScoreChartModels = mine.GroupBy(x => x.e.CategoryId).SelectMany(g => g.First().e.ScoreTypes.Select(t => new
                    {
                        CategoryId = g.Key, g.First().e.CategoryName, ScoreTypeName = t.Name, ScoreTypeId = t.Id,
                        UserScoreList = g.Select(x => new { ScoreTypeName = t.Name, ScoreTypeId = t.Id, ScoreDate = x.r.Date, Score = Score(s, x.e, x.r.Answers).Scores.First(y => y.Type.Id == t.Id).Score }),
                    })),
                    UserNetChartModels = mine.GroupBy(x => x.e.CategoryId).SelectMany(g => LessonsOf(g.Select(x => x.e)).Select(l => new
                    {
                        CategoryId = g.Key, g.First().e.CategoryName, LessonName = l.Name, l.LessonId,
                        UserLessonStatistics = g.SelectMany(x => Score(s, x.e, x.r.Answers).Lessons.Where(y => y.Lesson.LessonId == l.LessonId)
                            .Select(y => LessonStatOf(y, x.r))),
                    })),
                });
            });

            // Per category: score and lesson-net line charts over the user's exams, and the results.
            app.MapGet("/api/MepStatistics/Statistics/GetUserReports", (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                return Data(new
                {
                    GeneralExamReports = MyResults(s, u).GroupBy(x => x.e.CategoryId).Select(g => new
                    {
                        TryingExamCategoryId = g.Key, TryingExamCategoryName = g.First().e.CategoryName,
                        StudentScoreStatsChartModels = g.First().e.ScoreTypes.Select(t => new
                        {
                            EntityId = t.Id, Header = t.Name, Names = g.Select(x => x.e.Name),
                            Values = g.Select(x => Score(s, x.e, x.r.Answers).Scores.First(y => y.Type.Id == t.Id).Score),
                        }),
                        StudentLessonStatsChartModels = LessonsOf(g.Select(x => x.e)).Select(l => new
                        {
                            EntityId = l.LessonId, Header = l.Name, Names = g.Select(x => x.e.Name),
                            Values = g.Select(x => Score(s, x.e, x.r.Answers).Lessons.Where(y => y.Lesson.LessonId == l.LessonId).Sum(y => y.Net)),
                        }),
                        UserResults = g.Select(x => new { ResultId = x.r.Id, TryingExamId = x.e.Id, ExamName = x.e.Name, IsExternal = false }),
                    }),
                });
            });

            // ?resultId=&examId=&isExternal=: one result as UserResultModel.
            app.MapGet("/api/MepStatistics/Statistics/GetUserResult", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "resultId");
                var r = ResultOf(s, u, x => x.Id == id);
                if (r == null) return Results.NotFound();
                var e = s.OnlineExams.First(x => x.Id == r.ExamId);
                var (lessons, scores) = Score(s, e, r.Answers);
                return Data(new
                {
                    ResultId = r.Id, TryingExamId = e.Id, ExamName = e.Name, IsExternal = false, DurationText = Duration(e, r),
                    ExamResultVisible = e.Completed, ExamResultVisibleDate = e.End, IsSolutionAccessible = e.SolutionsAccessible,
                    UserScores = scores.Select(x => new { ScoreType = x.Type.Name, x.Score }),
                    LessonModels = lessons.Select(l => new
                    {
                        TestName = l.Lesson.Name, CorrectAnswerCount = l.Correct, WrongAnswerCount = l.Wrong, NullAnswerCount = l.Empty, NetCount = l.Net,
                        UserAnswers = AnswersOf(e, r, l.Lesson),
                    }),
                });
            });

            // ?examCategoryId=&lessonId=: the user's answers of a lesson over a category, by gain.
            app.MapGet("/api/MepStatistics/Statistics/GetLessonReport", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? category = await Req.Int(c, "examCategoryId"), lessonId = await Req.Int(c, "lessonId");
                var marks = MyResults(s, u).Where(x => x.e.CategoryId == category)
                    .SelectMany(x => x.e.Questions().Select((q, i) => (q, A: Answer(x.r.Answers, i))))
                    .Where(m => m.q.Lesson.LessonId == lessonId).ToList();
                return Data(new
                {
                    LessonName = marks.Select(m => m.q.Lesson.Name).FirstOrDefault(),
                    GainReports = marks.GroupBy(m => m.q.Gain).Select(g =>
                    {
                        int correct = g.Count(m => m.A == m.q.Key), empty = g.Count(m => m.A == null);
                        return new
                        {
                            Title = g.Key, QuestionCount = g.Count(), CorrectAnswerCount = correct, WrongAnswerCount = g.Count() - correct - empty,
                            EmptyCount = empty, SuccessRate = Math.Round(100.0 * correct / g.Count(), 2),
                        };
                    }),
                });
            });

            // The exams a school report can be taken for.
            app.MapGet("/api/MepStatistics/Statistics/GetExamSelectList", (HttpContext c, State s) =>
                s.UserOf(c) is null ? Results.Unauthorized()
                : Data(s.OnlineExams.OrderBy(e => e.DisplayOrder).Select(e => new { TryingExamId = e.Id, Title = e.Name, e.CategoryName, IsExternal = false })));
        }

        /// <summary>The result a user may see: their own; teachers and admins any.</summary>
        static OnlineExamResult ResultOf(State s, User u, Func<OnlineExamResult, bool> match) =>
            s.OnlineExamResults.FirstOrDefault(r => match(r) && (r.UserId == u.Id || u.IsAdmin || State.IsTeacher(u)));

        static List<(OnlineExam e, OnlineExamResult r)> MyResults(State s, User u) =>
            s.OnlineExamResults.Where(r => r.UserId == u.Id).OrderBy(r => r.Date)
                .Select(r => (s.OnlineExams.First(e => e.Id == r.ExamId), r)).ToList();

        static IEnumerable<ExamLessonSeed> LessonsOf(IEnumerable<OnlineExam> exams) =>
            exams.SelectMany(e => e.Sections.SelectMany(x => x.Lessons)).GroupBy(l => l.LessonId).Select(g => g.First());

        static int Rank(State s, OnlineExam e, OnlineExamResult r, ScoreTypeSeed t)
        {
            double mine = Score(s, e, r.Answers).Scores.First(x => x.Type == t).Score;
            return 1 + s.OnlineExamResults.Count(y => y.ExamId == e.Id && Score(s, e, y.Answers).Scores.First(x => x.Type == t).Score > mine);
        }

        static string Duration(OnlineExam e, OnlineExamResult r) =>
            e.ExamDuration is int d ? $"{(d * 60 - r.RemainSeconds) / 60} dk" : null;

        static List<object> AnswersOf(OnlineExam e, OnlineExamResult r, ExamLessonSeed l) =>
            e.Questions().Select((q, i) => (q, i)).Where(x => x.q.Lesson == l).Select(x => (object)new
            {
                QuestionId = x.q.Id, QuestionNumber = x.q.Number, EntityId = l.LessonId, CorrectAnswer = x.q.Key,
                StudentAnswer = Answer(r.Answers, x.i), HasSolution = e.SolutionsAccessible && !string.IsNullOrEmpty(x.q.Solution),
            }).ToList();

        /// <summary>An exam question for the question-solution and question-image calls: its solution once the exam's solutions are open; batch-scan exams' questions in Api.Assign.cs.</summary>
        static BookTestQuestion ExamQuestionById(State s, int? id)
        {
            var (e, q) = s.OnlineExams.SelectMany(e => e.Questions().Select(q => (e, q))).FirstOrDefault(x => x.q.Id == id);
            if (e == null) return BatchQuestionById(s, id);
            return new BookTestQuestion
            {
                QuestionId = q.Id, QuestionNumber = q.Number, QuestionImageUrl = $"{s.ServerUrl}/exams/{e.Id}/questions/{q.Id}.png",
                CorrectAnswer = e.SolutionsAccessible ? q.Key : null, SolutionImageUrl = e.SolutionsAccessible ? q.Solution : null,
            };
        }

        static object LessonStatOf((ExamLessonSeed Lesson, int Correct, int Wrong, int Empty, double Net) l, OnlineExamResult r) => new
        {
            LessonName = l.Lesson.Name, AppLessonId = l.Lesson.LessonId, CorrectAnswerCount = l.Correct, WrongAnswerCount = l.Wrong,
            NullAnswerCount = l.Empty, NetCount = l.Net, ResultDate = r.Date, TryingExamResultId = r.Id,
        };

        /// <summary>The user's result as UserExamResult (GetUserStatistics, the home page's last scores). No TryingExamId: that marks a
        /// practice-exam result; an online exam's result opens by its Guid and is deleted by it.</summary>
        public static object UserExamResultOf(State s, OnlineExam e, OnlineExamResult r)
        {
            var (lessons, scores) = Score(s, e, r.Answers);
            return new
            {
                r.Guid, r.Id, TryingExamCategoryId = e.CategoryId, TryingExamName = e.Name, e.Name, r.UserId,
                UserLessonStatistics = lessons.Select(l => LessonStatOf(l, r)),
                UserScores = scores.Select(x => new
                {
                    ScoreTypeName = x.Type.Name, ScoreTypeId = x.Type.Id, ScoreDate = r.Date, x.Score, TryingExamResultId = r.Id,
                    TotalParticipants = s.OnlineExamResults.Count(y => y.ExamId == e.Id), UserRank = Rank(s, e, r, x.Type),
                }),
                DurationText = Duration(e, r), ResultDate = r.Date,
            };
        }

        /// <summary>An exam as OnlineExamModel for the user: dates, state, the user's result, and (in full) its sections.</summary>
        static object ExamOf(State s, User u, OnlineExam e, bool full)
        {
            var result = s.OnlineExamResults.FirstOrDefault(r => r.ExamId == e.Id && r.UserId == u.Id);
            var related = s.OnlineExams.FirstOrDefault(x => x.Id == e.RelatedExamId);
            var relatedResult = related == null ? null : s.OnlineExamResults.FirstOrDefault(r => r.ExamId == related.Id && r.UserId == u.Id);
            return new
            {
                e.Id, e.Guid, e.Name, e.ClassId, ClassName = s.UserGroups.FirstOrDefault(g => g.Id == e.ClassId)?.Name, e.DisplayOrder,
                PublicCoverImageUrl = e.CoverUrl, ExamStartDate = e.Start, ExamEndDate = e.End, IsHaveSpecialDate = true,
                ExamDate = $"{e.Start:dd.MM.yyyy HH:mm}<br/>{e.End:dd.MM.yyyy HH:mm}",
                NotStarted = DateTime.Now < e.Start, e.InProgress, e.Completed, CanSolvable = e.InProgress, IsActive = true,
                ExamResultGuid = result != null && !e.ReportRedirect ? result.Guid : (Guid?)null,
                ExamResultId = result != null && e.ReportRedirect ? result.Id : (int?)null,
                CompletedByUser = result != null, TryingExamCategoryId = e.CategoryId,
                e.ExamDuration, IsTimeLimited = e.ExamDuration != null, e.UseOpticalForm, e.IsActivationCodeRequired, IsActivatedByCode = false,
                RelatedTryingExamId = e.RelatedExamId, RelatedExamPassed = relatedResult != null, e.IsRelatedExamPassRequired,
                RelatedExamModel = related == null ? null : new
                {
                    related.Id, related.Guid, related.Name,
                    ExamResultGuid = relatedResult != null && !related.ReportRedirect ? relatedResult.Guid : (Guid?)null,
                    ExamResultId = relatedResult != null && related.ReportRedirect ? relatedResult.Id : (int?)null,
                },
                IsDownloadable = e.DownloadUrl != null, e.DownloadUrl, e.SolutionsAccessible, HasSolution = e.SolutionsAccessible,
                Sections = !full ? null : e.Sections.Select((sec, i) => new
                {
                    sec.Id, sec.Name, DisplayOrder = i + 1,
                    Lessons = sec.Lessons.Select(l => new { l.Name, QuestionCount = l.Key.Length }),
                    Questions = e.Questions().Where(q => q.Section == sec).Select(q => new
                    {
                        q.Id, SectionId = sec.Id, SectionName = sec.Name, SectionLessonId = q.Lesson.LessonId, SectionLessonName = q.Lesson.Name,
                        QuestionNumber = q.Number, q.Lesson.OptionCount, CorrectAnswer = e.Completed ? q.Key : null,
                        QuestionImageUrl = $"exams/{e.Id}/questions/{q.Id}.png", HasImage = true,
                    }),
                }),
            };
        }

        public class FinishExamBody
        {
            public int ExamId { get; set; }
            public int RemainSeconds { get; set; }
            public int? BookLetType { get; set; }
            public List<FinishAnswer> UserAnswers { get; set; }
        }
        public class FinishAnswer { public int QuestionId { get; set; } public int QuestionNumber { get; set; } public int LessonId { get; set; } public string UserAnswer { get; set; } }
    }
}
