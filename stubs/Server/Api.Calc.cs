// Stand-in API of the score calculator, the study calendar (and the home page's
// events of the day) and the publisher's contact info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CalreRel.Server
{
    /// <summary>A calendar event as the app's UserEvent reads it. Seeded events may give DayOffset
    /// (days from today): their dates then keep only the time of day.</summary>
    public class UserEventRec
    {
        public int Id { get; set; }
        public int UserId { get; set; }   // 0 for the publisher's events (the app reads it as int)
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsApiEvent { get; set; }
        public int? ApiEventId { get; set; }
        public bool ReminderActive { get; set; }
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public int? DayOffset { get; set; }
    }

    public partial class State
    {
        /// <summary>Exam types of the score calculator (CalculateScoreModel: ExamId, ExamName, ScoreTypes, Sections[Lessons]).</summary>
        public JsonArray ScoreCalculations { get; set; } = new();
        /// <summary>Saved calculated scores (the app's UserExamResult, with UserId and Guid added).</summary>
        public List<JsonObject> CalculatedScores { get; set; } = new();
        public JsonObject ContactInfo { get; set; } = new();
        /// <summary>Events of one user (UserId) or, with IsApiEvent, the publisher's events for everyone.</summary>
        public List<UserEventRec> UserEvents { get; set; } = new();

        public IEnumerable<UserEventRec> EventsOf(User u, DateTime start, DateTime end) => UserEvents
            .Where(e => (e.IsApiEvent || e.UserId == u.Id) && e.StartDate <= end && e.EndDate >= start)
            .OrderBy(e => e.StartDate);
    }

    public static partial class Api
    {
        static void MapCalc(WebApplication app)
        {
            var state = (State)app.Services.GetService(typeof(State));
            foreach (var e in state.UserEvents.Where(e => e.DayOffset.HasValue))
            {
                e.StartDate = DateTime.Today.AddDays(e.DayOffset.Value) + e.StartDate.TimeOfDay;
                e.EndDate = DateTime.Today.AddDays(e.DayOffset.Value) + e.EndDate.TimeOfDay;
                e.DayOffset = null;
            }

            // Every exam type (the app's classId argument reaches no query parameter).
            app.MapGet("/api/CalculateScore/GetExamsForScoreCalculate", (HttpContext c, State s) =>
                s.UserOf(c) is null ? Results.Unauthorized() : Data(s.ScoreCalculations));

            // The score the app worked out, saved under the name the user gave.
            app.MapPost("/api/CalculateScore/SaveUserScore", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                if (await Req.Body(c) is not JsonObject score) return Error("Puan bilgisi okunamadı.");
                if (string.IsNullOrWhiteSpace((string)score["Name"])) return Error("İsim boş bırakılamaz.");
                score["UserId"] = u.Id;
                score["Guid"] = Guid.NewGuid().ToString();
                s.CalculatedScores.Add(score);
                return Ok("Puanınız kaydedildi.");
            });

            app.MapGet("/api/contact/GetContactInfo", (State s) => Data(s.ContactInfo));

            // The user's events (and the publisher's) that touch [startDate, endDate].
            app.MapGet("/api/UserCalendar/GetEventsOfSpecialDate", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                if (!DateTime.TryParse(await Req.Arg(c, "startDate"), out var start) || !DateTime.TryParse(await Req.Arg(c, "endDate"), out var end))
                    return Results.BadRequest(new { Message = "Tarih aralığı okunamadı." });
                return Data(s.EventsOf(u, start, end));
            });

            // The body is a UserEvent; the answer (read as a string) a bare number, non-zero when saved.
            app.MapPost("/api/UserCalendar/SaveEvent", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var e = await Req.Body<UserEventRec>(c);
                if (e == null || string.IsNullOrWhiteSpace(e.Name)) return Data(0);
                e.Id = State.NextId(s.UserEvents, x => x.Id);
                e.UserId = u.Id;
                e.IsApiEvent = false;
                e.DayOffset = null;
                s.UserEvents.Add(e);
                return Data(e.Id);
            });
            app.MapPost("/api/UserCalendar/UpdateUserEvent", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                var e = await Req.Body<UserEventRec>(c);
                var kept = s.UserEvents.FirstOrDefault(x => x.Id == e?.Id && x.UserId == u.Id && !x.IsApiEvent);
                if (kept == null) return Data(0);
                // The completed switch sends only part of the event: a missing name keeps the stored one.
                if (!string.IsNullOrWhiteSpace(e.Name))
                {
                    kept.Name = e.Name; kept.Description = e.Description;
                    kept.StartDate = e.StartDate; kept.EndDate = e.EndDate; kept.ReminderActive = e.ReminderActive;
                }
                kept.IsCompleted = e.IsCompleted;
                return Data(kept.Id);
            });

            // ?eventId=, empty body.
            app.MapPost("/api/UserCalendar/DeleteUserEvent", async (HttpContext c, State s) =>
            {
                if (s.UserOf(c) is not { } u) return Results.Unauthorized();
                int? id = await Req.Int(c, "eventId");
                int removed = s.UserEvents.RemoveAll(x => x.Id == id && x.UserId == u.Id && !x.IsApiEvent);
                return removed == 0 ? Error("Etkinlik bulunamadı.") : Ok("Etkinlik silindi.");
            });

            // The user's events of today (also the home page's EventsOfDay item).
            app.MapGet("/api/UserCalendar/GetUserLastEvents", (HttpContext c, State s) =>
                s.UserOf(c) is { } u ? Data(s.EventsOf(u, DateTime.Today, DateTime.Today.AddDays(1).AddTicks(-1))) : Results.Unauthorized());
            if (!HomeItemFillers.Contains(FillCalcHomeItems)) HomeItemFillers.Add(FillCalcHomeItems);
        }

        /// <summary>The home page's EventsOfDay (today's events) and LastScores (the saved calculated
        /// scores come first, newest first, before what other areas put there).</summary>
        static void FillCalcHomeItems(State s, User u, JsonObject item)
        {
            if ((int?)item["HomePageItemType"] == 4)
                item["UserEvents"] = JsonSerializer.SerializeToNode(s.EventsOf(u, DateTime.Today, DateTime.Today.AddDays(1).AddTicks(-1)), Json.Options);
            if ((int?)item["HomePageItemType"] == 5)
                item["UserExamResults"] = new JsonArray(s.CalculatedScores.Where(x => (int?)x["UserId"] == u.Id).Reverse().Select(x => x.DeepClone())
                    .Concat((item["UserExamResults"] as JsonArray ?? new JsonArray()).Select(x => x?.DeepClone())).ToArray());
        }
    }
}
