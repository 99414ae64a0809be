/*
 * End-to-end tests for three menu screens on the simulated phone: the score calculator, the weekly
 * events calendar and the contact page. Each test signs in through OpenFromMenu and reads numbered
 * items off the text screen with Line, so it can address taps, typing and picks. It then checks
 * both the rendered screen and the server's in-memory State, so every change is confirmed on both
 * sides.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.Resources;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    public class CalcTests
    {
        /// <summary>Signs in as Ali and opens a menu entry (a "server unreachable" question from calls
        /// of other areas is answered "continue offline", which changes nothing when the server is up).</summary>
        static async Task<AppOnPhone> OpenFromMenu(string entry)
        {
            var app = await AppOnPhone.Start();
            var screen = await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            while (screen.Contains("dialog: [confirm] Bağlantı Problemi")) screen = await app.Do("2");
            await app.Do("menu");
            await app.Do($"tap \"{entry}\"");
            return app;
        }

        /// <summary>
        /// Returns the number of the first screen line that contains text. For "12. row: Türkçe (20
        /// Soru)" it trims the line, splits at the first dot and parses 12. First throws when no
        /// line matches, and int.Parse throws when the matching line has no leading number.
        /// </summary>
        static int Line(string screen, string text) =>
            int.Parse(screen.Split('\n').First(l => l.Contains(text)).Trim().Split('.')[0]);

        [Fact]
        public async Task ScoreIsCalculatedFromTheServedCoefficientsAndSavedUnderAName()
        {
            await using var app = await OpenFromMenu("Puan Hesapla");
            var screen = await app.Do("tap \"LGS Deneme\"");
            Assert.Contains("row: Türkçe (20 Soru)", screen);
            // The two items numbered right after a lesson's row are its correct and wrong entries.
            // So turkce + 1 gets 15 correct and turkce + 2 gets 3 wrong, as the "Türkçe | 15 | 3"
            // result row confirms.
            int turkce = Line(screen, "Türkçe (20 Soru)"), mat = Line(screen, "Matematik (20 Soru)");
            await app.Do($"type {turkce + 1} 15");
            await app.Do($"type {turkce + 2} 3");
            await app.Do($"type {mat + 1} 10");
            screen = await app.Do("tap \"Hesapla\"");

            // LGS: 100 + (15 - 3/3) x 4 + 10 x 4
            Assert.Contains("row: LGS Puanı | 196", screen);
            Assert.Contains("row: Türkçe | 15 | 3", screen);
            screen = await app.Do("tap 1");
            Assert.Contains("[prompt] İsim", screen);
            screen = await app.Do("Ekim denemesi");
            Assert.Contains("Puanınız kaydedildi.", screen);

            // Single also fails unless exactly one score was stored. 4 is the signed-in student's
            // user id, and the net 14 is 15 - 3/3.
            var saved = Assert.Single(app.State.CalculatedScores);
            Assert.Equal("Ekim denemesi", (string)saved["Name"]);
            Assert.Equal(4, (int)saved["UserId"]);
            Assert.Equal(196, (double)saved["UserScores"][0]["Score"]);
            Assert.Equal(14, (double)saved["UserLessonStatistics"][0]["NetCount"]);

            // Listed again: the home page's last scores, once refreshed.
            for (int i = 0; i < 3; i++) screen = await app.Do("back");
            Assert.DoesNotContain("Ekim denemesi", screen);
            screen = await app.Do("tap \"pull to refresh\"");
            while (screen.Contains("dialog: [confirm] Bağlantı Problemi")) screen = await app.Do("2");
            Assert.Contains("row: Ekim denemesi | LGS Puanı:196", screen);
        }

        [Fact]
        public async Task TheWeekShowsTheServedEventsAndAddsEditsCompletesAndDeletesThem()
        {
            await using var app = await OpenFromMenu("Etkinlikler");
            var tr = new CultureInfo("tr-TR");
            // Day headers are written in Turkish as "d MMMM", so today and the day a week ahead
            // are formatted the same way to find and check them.
            string today = DateTime.Today.ToString("d MMMM", tr), nextWeek = DateTime.Today.AddDays(7).ToString("d MMMM", tr);
            var screen = await app.Do("show");
            Assert.Contains("16:00 - 17:00", screen);
            Assert.Contains("Matematik tekrarı", screen);

            // Add on today's header.
            screen = await app.Do($"tap \"{today}\"");
            Assert.Contains("Yeni Etkinlik", screen);
            Assert.Contains("Yeni Etkinlik", await app.Do("tap \"Kaydet ve Kapat\""));   // a title the server refuses keeps the form open
            await app.Do("type \"Başlık\" Kitap oku");
            // Reads from the form screen captured when the form opened, because the two steps
            // above did not reassign screen. The first time item is the start and the next one is
            // the end.
            await app.Do($"pick {Line(screen, "time:")} 20:00");
            await app.Do($"pick {Line(screen, "time:") + 1} 21:15");
            screen = await app.Do("tap \"Kaydet ve Kapat\"");
            Assert.Contains("20:00 - 21:15", screen);
            var added = app.State.UserEvents.Single(e => e.Name == "Kitap oku");
            Assert.Equal(4, added.UserId);
            Assert.Equal(DateTime.Today.AddHours(20), added.StartDate);

            // Mark the seeded event completed, then edit it (its long-press menu: edit, delete).
            int row = Line(screen, "Matematik tekrarı");
            // Counting from the event's row, +1 toggles completion, +2 opens the editor and +3
            // deletes, as the delete step below also uses.
            await app.Do($"tap {row + 1}");
            // The app sends the change after the tap has settled on screen: give the call a moment.
            for (int i = 0; i < 50 && !app.State.UserEvents.Single(e => e.Id == 1).IsCompleted; i++) await Task.Delay(100);
            Assert.True(app.State.UserEvents.Single(e => e.Id == 1).IsCompleted);
            screen = await app.Do($"tap {row + 2}");
            Assert.Contains("entry [Başlık]: Matematik tekrarı", screen);
            screen = await app.Do("type \"Başlık\" Kesir tekrarı");
            screen = await app.Do("tap \"Kaydet ve Kapat\"");
            Assert.Contains("Kesir tekrarı", screen);
            Assert.Equal("Kesir tekrarı", app.State.UserEvents.Single(e => e.Id == 1).Name);

            // Delete the added one.
            screen = await app.Do($"tap {Line(screen, "Kitap oku") + 3}");
            Assert.DoesNotContain("Kitap oku", screen);
            Assert.DoesNotContain(app.State.UserEvents, e => e.Name == "Kitap oku");

            // Next week, then back to today.
            screen = await app.Do($"tap {Line(screen, "button: " + IconFont.ChevronRight)}");
            Assert.Contains(nextWeek, screen);
            Assert.Contains("Fen testi çöz", screen);   // seeded a week from today
            Assert.DoesNotContain("Kesir tekrarı", screen);
            screen = await app.Do($"tap {Line(screen, "button: " + IconFont.CalendarBlank)}");
            Assert.Contains("Kesir tekrarı", screen);
        }

        [Fact]
        public async Task ContactShowsTheServedInfoWithTheMapPinAndCallsAndMails()
        {
            await using var app = await OpenFromMenu("İletişim");
            var screen = await app.Do("show");
            Assert.Contains("Kızılay Mah. Atatürk Bulvarı No: 1, Çankaya / Ankara", screen);
            Assert.Contains("map: pin CalreRel Yayınları (39.9208, 32.8541)", screen);
            // The phone number and the e-mail address are handed to the launcher as tel: and
            // mailto: links rather than opening an app page.
            Assert.Contains("opened: launcher: tel:03120000000", await app.Do("tap \"03120000000\""));
            Assert.Contains("opened: launcher: mailto:iletisim@calrerel.test", await app.Do("tap \"iletisim@calrerel.test\""));
        }
    }
}
