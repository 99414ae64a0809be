/*
 * Xunit tests that drive the app on a simulated phone through text commands, where each `Do` call
 * returns the new screen as text. They check that text, the in-memory server data in `app.State`
 * and the current page's view model. `SignedIn` and `OpenExam` are chained helpers: start, sign
 * in, clear connection prompts, then go through the menu to an exam. Several tests copy and clear
 * `AccessTokens` so the server refuses calls, then put the tokens back before the next step.
 * `Charts` reads the chart values shown in the screen's rows.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    /// <summary>Online exams, the exam file, statistics, exam reports, school reports.</summary>
    public class ExamsTests
    {
        /// <summary>Signs in and answers any connection prompt of calls other areas serve.</summary>
        static async Task<AppOnPhone> SignedIn(string email, string password)
        {
            var app = await AppOnPhone.Start();
            var screen = await app.SignIn(email, password);
            while (screen.Contains("[confirm] Bağlantı Problemi")) screen = await app.Do("2");
            return app;
        }

        /// <summary>
        /// Returns the exam's preview screen, and works from any page that has the menu.
        /// </summary>
        static async Task<string> OpenExam(AppOnPhone app, string name)
        {
            await app.Do("menu");
            await app.Do("tap \"Online Sınavlar\"");
            return await app.Do($"tap \"{name}\"");
        }

        [Fact]
        public async Task ExamSolvedInTheAppIsScoredRemindedAndOpensTheReport()
        {
            await using var app = await SignedIn("ali.demir@calrerel.test", "ogrenci1");
            var preview = await OpenExam(app, "LGS Deneme 1");
            Assert.Contains("row: Türkçe | 4 Soru", preview);
            await app.Do("tap \"Sınava Başla\"");
            await app.Do("tap \"Sınava Başla\"");   // starts the timer
            // Question 1 gets A and question 2 gets B, and every other question stays empty.
            await app.Do("tap A");
            await app.Do("tap Sonraki");
            await app.Do("tap B");

            // A save that fails tells the user and runs the timer again, so the exam can be finished later.
            var tokens = app.State.AccessTokens.ToList();
            // With no tokens the server refuses the save, so finishing the exam fails on purpose.
            app.State.AccessTokens.Clear();
            await app.Do("tap \"Sınavı Bitir\"");
            Assert.Contains("[alert] Sınavınız kaydedilemedi. Lütfen tekrar deneyin.", await app.Do("Evet"));
            // After the failed save the timer is active again, which lets the user retry.
            Assert.True(((CalreRel.Core.ViewModels.OnlineExam.ExamSolveViewModel)app.Phone.CurrentPage.BindingContext).Timer.TimerIsActive);
            Assert.DoesNotContain(app.State.OnlineExamResults, r => r.ExamId == 1 && r.UserId == 4);
            // Restoring every copied token lets the second finish reach the server.
            foreach (var token in tokens) app.State.AccessTokens[token.Key] = token.Value;

            await app.Do("tap \"Sınavı Bitir\"");
            var report = await app.Do("Evet");

            // Both answered Türkçe questions count as right and two stay empty, and all four
            // Matematik questions stay empty.
            Assert.Contains("row: Türkçe | 2 | 0 | 2 | 2", report);
            Assert.Contains("row: Matematik | 0 | 0 | 4 | 0", report);
            var stored = app.State.OnlineExamResults.Single(r => r.ExamId == 1 && r.UserId == 4);
            // One character per question, with a space for each unanswered one: 2 letters and 6
            // spaces match the 4 Türkçe and 4 Matematik questions.
            Assert.Equal("AB      ", stored.Answers);
            // The expected reminder time is the exam's end plus one hour, converted to UTC and
            // formatted with the invariant culture so it matches the push text exactly.
            var end = app.State.OnlineExams.Single(e => e.Id == 1).End.AddHours(1).ToUniversalTime().ToString("U", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Contains($"push posted: to {Com.OneSignal.PhoneHooks.PlayerId} (this phone) | after {end} | LGS Deneme 1 tamamlandı. Hemen giriş yap", report);
        }

        [Fact]
        public async Task OpticalFormAnswersOpenTheExamResult()
        {
            await using var app = await SignedIn("zeynep.celik@calrerel.test", "ogrenci2");
            await OpenExam(app, "LGS Optik Deneme");
            await app.Do("tap \"Sınava Başla\"");
            await app.Do("tap 6");                   // the form's own start
            await app.Do("tap \"Genel\"");
            await app.Do("tap 8");                   // question 1: B
            await app.Do("tap \"Kaydet ve Devam Et\"");
            await app.Do("tap 2");                   // finish
            var result = await app.Do("Evet");

            Assert.Contains("tab: Net (selected)", result);
            // One wrong answer and no right one gives a net of 0 − 1/3 ≈ −0,33. Screen numbers use
            // a comma as the decimal separator.
            Assert.Contains("row: Türkçe | 0 | 1 | 1 | -0,33", result);
            Assert.Contains("row: Türkçe", await app.Do("tap Grafikler"));
            // Chart labels use a dot. `StartsWith` is used because the other rows' charts follow
            // after " / ".
            Assert.StartsWith("0 1 1 -0.33 / ", Charts(app));   // right, wrong, empty, net
        }

        [Fact]
        public async Task ActivationCodeIsRefusedWithTheServersMessage()
        {
            await using var app = await SignedIn("ali.demir@calrerel.test", "ogrenci1");
            await OpenExam(app, "Yayın Denemesi (Kodlu)");
            Assert.Contains("[prompt] Aktivasyon Kodunuzu Giriniz", await app.Do("tap \"Sınava Başla\""));
            // The refused code stores no result for exam 4.
            Assert.Contains("[alert] Aktivasyon kodu geçersiz.", await app.Do("KOD-12345"));
            Assert.DoesNotContain(app.State.OnlineExamResults, r => r.ExamId == 4);
        }

        [Fact]
        public async Task ExamFileIsSavedInTheStorageFolderAndOpened()
        {
            await using var app = await SignedIn("ali.demir@calrerel.test", "ogrenci1");
            await OpenExam(app, "LGS Deneme 1");

            // A refresh that gets no exam (the server refuses the token) ends, so the next one loads it again.
            var tokens = app.State.AccessTokens.ToList();
            app.State.AccessTokens.Clear();
            // The refresh without tokens shows no question rows, yet the next refresh still loads
            // them.
            Assert.DoesNotContain("row: Türkçe | 4 Soru", await app.Do("tap \"pull to refresh\""));
            foreach (var token in tokens) app.State.AccessTokens[token.Key] = token.Value;
            Assert.Contains("row: Türkçe | 4 Soru", await app.Do("tap \"pull to refresh\""));
            await app.Do("tap \"Pdf Olarak İndir\"");
            var screen = await app.Do("Evet");

            // The expected PDF path is inside the app's data folder, under the simulated storage
            // folder.
            string file = Path.Combine(app.DataDir, "sdcard", "Jalbevia Yayınları", "LGS Deneme 1.pdf");
            // The file must begin with the PDF header, not just exist.
            Assert.StartsWith("%PDF", File.ReadAllText(file));
            Assert.Contains("opened: open file: " + file, screen);
        }

        /// <summary>The values of the charts (Microcharts' ChartView) in the screen's rows.</summary>
        static string Charts(AppOnPhone app) => string.Join(" / ", app.Phone.Items.Where(i => i.Kind == "row")
            .SelectMany(i => ((Xamarin.Forms.Layout<Xamarin.Forms.View>)i.Element).Children.OfType<Microcharts.Forms.ChartView>())
            .Select(v => string.Join(" ", v.Chart.Entries.Select(e => e.ValueLabel))));

        [Fact]
        public async Task StatisticsListTheResultsChartThemAndDeleteOne()
        {
            await using var app = await SignedIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            var list = await app.Do("tap \"İstatistikler\"");
            Assert.Contains("LGS Deneme 0 |", list);
            // The statistics row carries the score and the right (D) and wrong (Y) counts for each
            // lesson.
            Assert.Contains("LGS Puanı:219,414 (Türkçe:D:3,Y:1,Matematik:D:3,Y:0)", list);
            Assert.Contains("row: LGS Puanı", await app.Do("tap \"Puan Grafiği\""));
            // One result means the score chart has exactly one value.
            Assert.Equal("219,414", Charts(app));
            Assert.Contains("row: Matematik", await app.Do("tap \"Net Grafiği\""));
            // Net is right minus a third of wrong: Türkçe 3 − 1/3 ≈ 2.67 and Matematik 3 − 0 = 3.
            Assert.Equal("2.67 / 3", Charts(app));
            await app.Do("tap Puanlarım");

            await app.Do("tap Sil");
            Assert.Contains("[alert] Sınav sonucu silindi.", await app.Do("Evet"));
            // After the delete, no result of user 4 remains in the server data.
            Assert.DoesNotContain(app.State.OnlineExamResults, r => r.UserId == 4);
            Assert.Empty(app.State.ErrorLogs);       // the home page after sign-in and the statistics log no error
        }

        [Fact]
        public async Task ExamReportsShowTheLessonReportAndTheAnswerKey()
        {
            await using var app = await SignedIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("menu");
            await app.Do("tap \"Sınav Raporları\"");
            await app.Do("tap \"LGS Denemeleri\"");
            await app.Do("tap \"Ders Grafikleri\"");
            var lesson = await app.Do("tap 3");      // Türkçe's report card
            // The header row shows the topic's counts and its percentage.
            Assert.Contains("header: Paragraf | 2 | 1 | 1 | 0 | 50", lesson);

            await app.Do("back");
            await app.Do("back");
            await app.Do("tap \"LGS Deneme 0\"");
            // The ranking page shows the same score as the statistics list.
            Assert.Contains("row: LGS Puanı | 219,414", await app.Do("tap \"Puan - Sıralama\""));
            await app.Do("back");
            var key = await app.Do("tap \"Cevap Anahtarı\"");
            // Each key row shows the question number, its answer and the answer given.
            Assert.Contains("row: 3 | C | Cevap : | A", key);

            // The exam's solutions are open: a question's seeded solution image; one without gets the app's toast.
            Assert.Contains("== 3. Soru ==", await app.Do("tap \"3 | C | Cevap : | A\""));
            // The image address is the server URL plus the exam id (2) and the question's solution
            // file (2003).
            Assert.Equal(app.State.ServerUrl + "/content/exams/2/solutions/2003.png",
                ((CalreRel.Core.ViewModels.Solution.ImageSolutionViewModel)app.Phone.CurrentPage.BindingContext).CurrentSolution.SolutionImageUrl);
            await app.Do("back");
            // Question 4 has no seeded solution, so the app shows its own message instead of a
            // page.
            Assert.Contains("Çözüm Yayınlanmamış.", await app.Do("tap \"4 | B | Cevap : | B\""));
        }

        [Fact]
        public async Task SchoolReportOpensTheReportAddressForThePickedExam()
        {
            await using var app = await SignedIn("ayse.yilmaz@calrerel.test", "ogretmen1");
            await app.Do("menu");
            await app.Do("tap \"Okul Raporları\"");
            // Without a picked exam, the report is refused before any address is built.
            Assert.Contains("[alert] Rapor alabilmek için sınav seçilmesi gerekmektedir", await app.Do("tap \"Rapor Görüntüle\""));
            await app.Do("tap \"Sınav Seç\"");
            await app.Do("tap \"LGS Deneme 0\"");
            await app.Do("tap 4");                   // include the students' reports
            var screen = await app.Do("tap \"Rapor Görüntüle\"");

            // The report address carries the picked exam's id, the include-students flag from
            // option 4 and the user's school id.
            Assert.Contains("/MepStatistics/ExportReportPdf/GetSchoolReport?tryingExamId=2&includeUserReport=True&schoolId=1", screen);
        }

        [Fact]
        public async Task SchoolReportNeedsTheUsersSchool()
        {
            await using var app = await AppOnPhone.Start();
            // The school id is cleared before signing in, so the signed-in user has no school.
            app.State.Users.Single(u => u.Id == 2).SchoolId = 0;
            var screen = await app.SignIn("ayse.yilmaz@calrerel.test", "ogretmen1");
            while (screen.Contains("[confirm] Bağlantı Problemi")) screen = await app.Do("2");
            await app.Do("menu");
            await app.Do("tap \"Okul Raporları\"");
            await app.Do("tap \"Sınav Seç\"");
            await app.Do("tap \"LGS Deneme 0\"");

            // With an exam picked but no school, the report is refused with the school message.
            Assert.Contains("[alert] Rapor alabilmek için okulunuzun olması gerekemektedir", await app.Do("tap \"Rapor Görüntüle\""));
        }
    }
}
