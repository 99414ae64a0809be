/*
 * Drives a signed-in student through a book's test end to end on the phone, and checks both the
 * screens and the result the server stored. Each test starts its own app and server through
 * Student and walks the menu to a test of a seeded book. That test's first two keys are A and B,
 * and the student answers A and C, so the expected score is one right, one wrong and eight blank
 * out of ten. The last two tests hand a generated optical sheet image to the mobile optic reader's
 * camera prompt, once with a code the server knows and once without.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    public class BookTestsTests
    {
        /// <summary>Signs in as the first student and answers the connection questions other areas' calls may raise.</summary>
        static async Task<AppOnPhone> Student()
        {
            var app = await AppOnPhone.Start();
            // The loop keeps answering option 2 while the returned screen still carries a
            // connection confirm, since one answer can reveal the next; each test then starts from
            // a screen without a dialog.
            var screen = await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            while (screen.Contains("[confirm] Bağlantı Problemi")) screen = await app.Do("2");
            return app;
        }

        [Fact]
        public async Task AnswersABookTestOnTheOpticalFormAndSeesTheServerScoredResult()
        {
            await using var app = await Student();
            await app.Do("menu");
            await app.Do("tap \"Kitaplar\"");
            await app.Do("tap \"Matematik Soru Bankası\"");
            await app.Do("tap \"Üslü İfadeler\"");
            // Testi Çöz asks how to solve, and its choices must include the in-app option before
            // option 1 is picked below.
            Assert.Contains("Uygulama üzerinden çöz", await app.Do("tap \"Testi Çöz\""));
            await app.Do("1");   // Optik Forma İşaretle
            var screen = await app.Do("tap \"Teste Başla\"");
            // Single-letter buttons are the optical form's bubbles, listed row by row with five
            // per question (A to E), so index 0 is question 1's A and index 7 = 5 + 2 is question
            // 2's C.
            var rows = app.Phone.Items.Where(i => i.Kind == "button" && i.Text.Length == 1).ToList();
            await app.Do($"tap {rows[0].Number}");    // question 1: A (key A)
            await app.Do($"tap {rows[7].Number}");    // question 2: C (key B)
            await app.Do("tap \"Kaydet ve Sonucuma Git\"");
            // The save raises a choice, and answer 1 leads to the result page; its labels are
            // numbered in screen order, hence the 2./4./6. prefixes in the assertion.
            screen = await app.Do("1");
            Assert.Contains("label: Doğru\n2. label: 1\n3. label: Yanlış\n4. label: 1\n5. label: Boş\n6. label: 8", screen);
            // Single also proves that exactly one result was stored for the student; 101 is the
            // test's id, and 1 + 1 + 8 accounts for all ten questions.
            var stored = app.State.TestResults.Single();
            Assert.Equal((101, 1, 1, 8), (stored.TestId, stored.Correct, stored.Wrong, stored.Empty));
        }

        [Fact]
        public async Task SolvesABookTestInTheAppOnceTheTimerRuns()
        {
            await using var app = await Student();
            await app.Do("menu");
            await app.Do("tap \"Kitaplar\"");
            await app.Do("tap \"Matematik Soru Bankası\"");
            await app.Do("tap \"Üslü İfadeler\"");
            await app.Do("tap \"Testi Çöz\"");
            // Before the timer starts, the finish button is shown disabled; Devam Et starts the
            // timer and enables it.
            Assert.Contains("button: Testi Bitir (disabled)", await app.Do("2"));   // Uygulama üzerinden çöz
            Assert.Contains("button: Testi Bitir\n", await app.Do("tap \"Devam Et\""));
            await app.Do("tap A");            // question 1: A (key A)
            await app.Do("tap Sonraki");
            await app.Do("tap C");            // question 2: C (key B)
            await app.Do("tap \"Testi Bitir\"");
            var screen = await app.Do("1");
            var stored = app.State.TestResults.Single();
            Assert.Equal((101, 1, 1, 8), (stored.TestId, stored.Correct, stored.Wrong, stored.Empty));
            // Question 2's row pairs the given answer C with the key B; seeing it means the result
            // page is on top.
            Assert.Contains("row: 2 | C | Cevap : | B", screen);   // the solving page has closed
        }

        [Fact]
        public async Task BookSolutionsOpenTheVideoOnTheBrowserAndToastWhenThereIsNone()
        {
            await using var app = await Student();
            await app.Do("menu");
            await app.Do("tap \"Çözümler\"");
            var screen = await app.Do("tap \"Matematik Soru Bankası\"");
            Assert.Contains("row: Kareköklü İfadeler Test 1 | Sayfa 21", screen);
            screen = await app.Do("tap \"Üslü İfadeler Test 1\"");
            Assert.Contains("row: 10. Soru | E", screen);
            // Video Çözüm hands the solution's address to the phone's browser, as the opened line
            // shows; question 10 has no published solution, so tapping it only gives the message.
            Assert.Contains("opened: browser: " + app.State.ServerUrl + "/lessons/solutions/10101", await app.Do("tap \"Video Çözüm\""));
            Assert.Contains("Çözüm Yayınlanmamış.", await app.Do("tap \"10. Soru\""));
        }

        [Fact]
        public async Task MobileOpticalFormReadsTheSheetIntoTheTestAndFinishes()
        {
            // The sheet carries the test's code and ten answers; the blank sixth and the
            // double-marked tenth (AB) count as unsolved, which gives 8 solved of 10.
            var sheet = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-optik-sheet.png"), "CALREREL-OPTIK-TEST-101",
                "A", "B", "C", "A", "E", "", "B", "C", "D", "AB");
            await using var app = await Student();
            // Mobil Optik raises a file prompt for the camera, and the value OptikSheet.Write
            // returned is typed as its answer on the next line.
            Assert.Contains("[file] Kamera", await app.Do("tap \"Mobil Optik\""));
            var screen = await app.Do(sheet);
            Assert.Contains("label: 8 Çözülen - Toplam 10 Soru", screen);
            await app.Do("tap \"Kaydet ve Sonucuma Git\"");
            screen = await app.Do("1");
            // Question 4, marked A against key D, is the one wrong answer; the other seven marks
            // are right and the two unsolved are blank: 7 + 1 + 2 = 10.
            Assert.Contains("row: 4 | A | Cevap : | D", screen);
            Assert.Contains("label: Doğru\n2. label: 7\n3. label: Yanlış\n4. label: 1\n5. label: Boş\n6. label: 2", screen);
            // Only the eight readable marks are stored, in question order, with no entries for the
            // blank or double-marked questions.
            Assert.Equal("A,B,C,A,E,B,C,D", string.Join(",", app.State.TestResults.Single().Answers.OrderBy(a => a.Key).Select(a => a.Value)));
        }

        [Fact]
        public async Task ASheetWhoseCodeTheServerDoesNotKnowGetsTheAppsAlert()
        {
            var sheet = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-optik-unknown.png"), "UNKNOWN-SHEET", "A");
            await using var app = await Student();
            await app.Do("tap \"Mobil Optik\"");
            // A code the server cannot match gets the app's alert, and no test result is stored.
            Assert.Contains("Optik Form ile ilişkili içerik bulunamadı.", await app.Do(sheet));
            Assert.Empty(app.State.TestResults);
        }
    }
}
