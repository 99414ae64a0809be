/*
 * These xUnit tests cover the assignment, class and batch-scan screens, seen as a teacher or as a
 * student. They drive the app through commands and check the returned screen text together with
 * the server data in app.State. A sign-in helper and a wrapping Do helper deal with the connection
 * dialogs raised by home-page calls that these tests do not serve. The wrapper retries a command
 * after answering such a dialog "2". Optical sheets are written as image files by
 * OptikSheet.Write, and the returned path is sent as a command. The tests then check both what the
 * app shows and what it stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    public class AssignTests
    {
        /// <summary>
        /// The e-mail addresses of the two seeded accounts that these tests sign in with.
        /// </summary>
        const string Teacher = "ayse.yilmaz@calrerel.test", Student = "ali.demir@calrerel.test";

        /// <summary>
        /// Unlike the account tests, this helper leaves the app's settings unchanged. After signing
        /// in it checks the screen up to three times and answers "2" whenever a connection problem
        /// is shown.
        /// </summary>
        static async Task<AppOnPhone> SignedIn(string email, string password)
        {
            var app = await AppOnPhone.Start();
            var screen = await app.SignIn(email, password);
            // The home page makes calls of other areas; while they are not served it asks to go on offline.
            for (int i = 0; i < 3; i++) if ((await app.Do("show")).Contains("Bağlantı Problemi")) await app.Do("2");
            return app;
        }

        /// <summary>A command; a connection dialog of the home page's unserved calls (other areas) that takes it is answered "go on offline" first.</summary>
        static async Task<string> Do(AppOnPhone app, string command)
        {
            var screen = await app.Do(command);
            // A screen starting with "no such choice" means the command's target was not there,
            // because a dialog covered it. The helper answers "2" and sends the command again, at
            // most three times, and returns the last screen even if it still failed.
            for (int i = 0; i < 3 && screen.StartsWith("no such choice"); i++) { await app.Do("2"); screen = await app.Do(command); }
            return screen;
        }

        [Fact]
        public async Task TeacherFiltersAndAddsAnAssignmentForAClassRoomWithAPickedTest()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            await Do(app, "menu");
            var list = await Do(app, "tap \"Ödevler\"");
            Assert.Contains("Üslü sayılar ödevi", list);
            Assert.DoesNotContain("Geçen dönem ödevi", list);   // ended before today, the first filter's start

            await Do(app, "tap \"Ödev Ekle\"");
            Assert.Contains("Başlık girilmesi gerekiyor.", await Do(app, "tap \"Ödevi Kaydet\""));
            await Do(app, "tap \"Tamam\"");
            await Do(app, "type \"Başlık\" Karekök ödevi");
            await Do(app, "tap \"Sınıf Seç\"");
            await Do(app, "tap \"8-A\"");
            // After "Seç ve Kapat", the picked class is shown on the assignment form.
            Assert.Contains("8-A", await Do(app, "tap \"Seç ve Kapat\""));
            await Do(app, "tap \"Test Ekle\"");
            await Do(app, "pick \"Kitap Seçiniz\" 1");
            await Do(app, "pick \"Ünite Seçiniz\" 2");
            Assert.Contains("Kareköklü İfadeler Test 1", await Do(app, "tap \"Kareköklü İfadeler Test 1\""));
            list = await Do(app, "tap \"Ödevi Kaydet\"");

            var added = app.State.Assignments.Single(a => a.Title == "Karekök ödevi");
            // The stored assignment holds exactly the picked class and the picked test.
            Assert.Equal(new[] { 1 }, added.ClassRoomIds);
            Assert.Equal(new[] { 102 }, added.TestIds);
            Assert.Contains("Karekök ödevi", list);
        }

        [Fact]
        public async Task TeacherSeesAStudentsResultThroughClassRoomsAndStudents()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            // The server gets a result for the assignment's test before the screens are opened,
            // with answers to questions 1 to 3.
            app.State.AssignmentResults.Add(new Server.AssignmentResult { Id = 1, AssignmentId = 1, TestId = 101, StudentId = 4, CompleteDate = DateTime.Now, Answers = { [1] = "A", [2] = "B", [3] = "D" } });
            await Do(app, "menu");
            await Do(app, "tap \"Ödevler\"");
            await Do(app, "tap \"Üslü sayılar ödevi\"");
            await Do(app, "tap \"Üslü İfadeler Test 1\"");
            var users = await Do(app, "tap \"8-A\"");
            Assert.Contains("Ali Demir", users);
            Assert.Contains("Zeynep Çelik", users);
            var result = await Do(app, "tap \"Ali Demir\"");
            Assert.Contains("Test : Üslü İfadeler Test 1", result);
            // The three answers give 2 right and 1 wrong. The other 7 of the test's 10 questions
            // count as empty: 2 + 1 + 7 = 10.
            Assert.Contains("label: Doğru\n4. label: 2\n5. label: Yanlış\n6. label: 1\n7. label: Boş\n8. label: 7", result);

            // The teacher scans a sheet for a student who has not solved it: the result is the student's.
            await Do(app, "back");
            await Do(app, "tap \"Zeynep Çelik\"");
            await app.Do("1");   // the scanner's help
            // The sheet names the test but marks no answers. The next tap marks question 1 by
            // hand.
            await app.Do(OptikSheet.Write(Path.Combine(app.DataDir, "blank-sheet.png"), "T|101"));
            await app.Do("tap 6");   // question 1: A
            // The new row shows the student's name with the date in dd.MM.yyyy form.
            Assert.Matches(@"row: Zeynep Çelik \| \d\d\.\d\d\.\d{4}", await Do(app, "tap 2"));
            var stored = app.State.AssignmentResults.Single(r => r.Id != 1);
            // The stored result belongs to the student picked on the list, not to the signed-in
            // teacher.
            Assert.Equal((5, "A"), (stored.StudentId, stored.Answers[1]));
        }

        [Fact]
        public async Task StudentSolvesInTheAppAndSeesTheResultTheReportAndASolution()
        {
            await using var app = await SignedIn(Student, "ogrenci1");
            await Do(app, "menu");
            Assert.DoesNotContain("Ödev Ekle", await Do(app, "tap \"Ödevler\""));   // a teacher's toolbar item
            await Do(app, "tap \"Üslü sayılar ödevi\"");
            Assert.Contains("Uygulama üzerinden çöz", await Do(app, "tap \"Üslü İfadeler Test 1\""));
            await Do(app, "2");
            await Do(app, "tap \"Devam Et\"");
            await Do(app, "tap \"A\"");
            await Do(app, "tap \"Sonraki\"");
            await Do(app, "tap \"C\"");
            await Do(app, "tap \"Testi Bitir\"");
            var detail = await Do(app, "1");
            Assert.Contains("row: Üslü İfadeler Test 1 | Üslü İfadeler | Tamamlandı", detail);
            // Only the answered questions are joined, in question order, so the two taps stored A
            // for question 1 and C for question 2.
            Assert.Equal("1:A,2:C", string.Join(",", app.State.AssignmentResults.Single(r => r.StudentId == 4).Answers.Where(a => !string.IsNullOrEmpty(a.Value)).OrderBy(a => a.Key).Select(a => $"{a.Key}:{a.Value}")));
            Assert.Contains("opened: browser: ", await Do(app, "tap \"Rapor\""));

            var result = await Do(app, "tap \"Üslü İfadeler Test 1\"");
            // One right and one wrong. The row tapped next shows question 2 answered C, with B as
            // the answer.
            Assert.Contains("label: Doğru\n4. label: 1\n5. label: Yanlış\n6. label: 1", result);
            await Do(app, "tap \"2 | C | Cevap : | B\"");
            Assert.Contains("== 2. Soru ==", await Do(app, "2"));
        }

        [Fact]
        public async Task StudentSolvesThroughTheOpticalFormAndSeesTheResult()
        {
            // The sheet is written to the temp folder before the app starts. It marks four answers
            // for the test.
            var sheet = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-assignment-sheet.png"), "T|101", "A", "B", "C", "A");
            await using var app = await SignedIn(Student, "ogrenci1");
            await Do(app, "menu");
            await Do(app, "tap \"Ödevler\"");
            await Do(app, "tap \"Üslü sayılar ödevi\"");
            await Do(app, "tap \"Üslü İfadeler Test 1\"");
            await Do(app, "1");
            await app.Do("1");   // the scanner's help
            // Four of the ten questions are read from the sheet.
            Assert.Contains("label: 4 Çözülen - Toplam 10 Soru", await app.Do(sheet));
            var detail = await Do(app, "tap 2");
            Assert.Contains("row: Üslü İfadeler Test 1 | Üslü İfadeler | Tamamlandı", detail);
            // All ten questions are stored, with an empty value for each unanswered one: A, B, C
            // and A followed by six empties.
            Assert.Equal("A,B,C,A,,,,,,", string.Join(",", app.State.AssignmentResults.Single(r => r.StudentId == 4).Answers.OrderBy(a => a.Key).Select(a => a.Value)));
            // Of the four answers read, 3 are right and 1 is wrong.
            Assert.Contains("label: Doğru\n4. label: 3\n5. label: Yanlış\n6. label: 1", await Do(app, "tap \"Üslü İfadeler Test 1\""));
        }

        [Fact]
        public async Task TeacherAddsAnExistingStudentToAClassRoomAndRemovesOne()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            // The seeded book-test result has 1 right, 1 wrong and 8 empty answers. These are the
            // last three numbers in the row checked below.
            app.State.TestResults.Add(new Server.TestResult { Id = 1, UserId = 4, TestId = 101, ResultDate = DateTime.Now, Answers = { [10101] = "A", [10102] = "C" }, Correct = 1, Wrong = 1, Empty = 8 });
            await Do(app, "menu");
            await Do(app, "tap \"Sınıflarım\"");
            var detail = await Do(app, "tap \"8-A\"");
            Assert.Contains("row: 101 | Ali Demir", detail);

            // A student's book-test results, filtered by class and lesson, open for the teacher.
            const string row = "row: LGS Matematik Soru Bankası | Üslü İfadeler | Üslü İfadeler Test 1 | 1 | 1 | 8";
            Assert.Contains(row, await Do(app, "tap \"Sonuçlar\""));
            // Filtering by another lesson hides the result, and switching back to the first lesson
            // shows it again.
            Assert.Contains("Herhangi bir sonuç bulunamadı", await Do(app, "pick \"Ders Seçiniz\" Türkçe"));
            Assert.Contains(row, await Do(app, "pick \"Ders Seçiniz\" Matematik"));
            Assert.Contains("label: Doğru\n2. label: 1\n3. label: Yanlış\n4. label: 1", await Do(app, "tap \"Üslü İfadeler Test 1\""));
            await Do(app, "back");
            await Do(app, "back");
            Assert.Contains("Mevcut Öğrencilerden Seç", await Do(app, "tap \"\U000f0801\""));
            await Do(app, "1");
            await Do(app, "tap \"Can Öztürk\"");
            detail = await Do(app, "tap \"Seç ve Kapat\"");
            // The chosen student joins the class, which now has three student ids.
            Assert.Equal(new[] { 4, 5, 6 }, app.State.ClassRooms[0].StudentIds);
            Assert.Contains("Can Öztürk", detail);

            // The button that follows the first student's "Sonuçlar" button is the one tapped
            // next.
            Assert.Contains("10. row: 101 | Ali Demir\n  11. button: Sonuçlar\n  12. button: [", detail);
            await Do(app, "tap 12");
            detail = await Do(app, "1");
            // Tapping that button and confirming with "1" removes the first student, which leaves
            // two ids.
            Assert.Equal(new[] { 5, 6 }, app.State.ClassRooms[0].StudentIds);
            Assert.DoesNotContain("Ali Demir", detail);
        }

        [Fact]
        public async Task TeacherSeesABatchScanResultAndAStudentsResult()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            // Two batch results are seeded for the same exam, each with different answers, so the
            // results list has two students to rank.
            app.State.BatchResults.Add(new Server.BatchResult { Id = 1, ExamId = 301, UserId = 4, ResultDate = DateTime.Now, Answers = { [301101] = "A", [301102] = "B", [301201] = "A" } });
            app.State.BatchResults.Add(new Server.BatchResult { Id = 2, ExamId = 301, UserId = 5, ResultDate = DateTime.Now, Answers = { [301101] = "A", [301201] = "D", [301202] = "C" } });
            await Do(app, "tap \"Toplu Okutma\"");
            await Do(app, "tap \"LGS Deneme 1\"");
            var results = await Do(app, "2");
            // The first column is the rank, and the higher score of the two takes rank 1. Scores
            // are shown with a comma as the decimal separator.
            Assert.Contains("row: 2 | Ali Demir | Toplam | 25,000 | 2", results);
            Assert.Contains("row: 1 | Zeynep Çelik | Toplam | 37,500 | 1", results);
            var result = await Do(app, "tap \"Ali Demir\"");
            Assert.Contains("row: Matematik | 2 | 0 | 2 | 2", result);
            Assert.Contains("row: Sıra : 2", await Do(app, "tap \"Puan-Sıralama\""));
            await Do(app, "tap \"Net Bilgileri\"");
            await Do(app, "tap Ayrıntılar");
            Assert.Contains("== 1. Soru ==", await Do(app, "tap 3"));   // its seeded solution
        }

        [Fact]
        public async Task TeacherScansAStudentsBatchSheetChecksItSavesTheResultAndScansTheNext()
        {
            // The sheet names the exam and marks five rows, leaving the third and fourth blank.
            // That makes three marked answers out of eight questions.
            var sheet = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-batch-sheet.png"), "E|0b000000-0000-4000-8000-000000000301", "A", "B", "", "", "D");
            await using var app = await SignedIn(Teacher, "ogretmen1");
            await Do(app, "tap \"Toplu Okutma\"");
            await Do(app, "tap \"LGS Deneme 1\"");
            await Do(app, "1");
            await Do(app, "tap \"8-A\"");
            await Do(app, "tap \"Ali Demir\"");
            await app.Do("1");   // the scanner's help
            // The sheet's first four rows answer Matematik, the next four Türkçe.
            Assert.Contains("8 sorudan 3 soru işaretlenmiş olarak okundu.", await app.Do(sheet));
            // Two of the four Matematik questions are marked, from the sheet's first and second
            // rows.
            Assert.Contains("label: Matematik\n5. label: 2 Çözülen - Toplam 4 Soru", await app.Do("tap 6"));
            Assert.Contains("row: Matematik | 2 Çözülen - Toplam 4 | Düzenlemek İçin Dokunun", await app.Do("tap \"Kaydet ve Devam Et\""));
            await app.Do("tap \"Sonucu Kaydet\"");
            var result = await app.Do("1");
            Assert.Contains("row: Matematik | 2 | 0 | 2 | 2", result);
            Assert.Contains("row: Türkçe | 1 | 0 | 3 | 1", result);
            // The two Matematik answers and the fifth row, which is Türkçe's first question, are
            // stored. The empty answers are filtered out before joining.
            Assert.Equal("301101:A,301102:B,301201:D", string.Join(",", app.State.BatchResults.Single(r => r.UserId == 4).Answers.Where(x => !string.IsNullOrEmpty(x.Value)).OrderBy(x => x.Key).Select(x => $"{x.Key}:{x.Value}")));

            // The next student of the same exam: her sheet is read, saved and ranked above his.
            var next = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-batch-sheet-2.png"), "E|0b000000-0000-4000-8000-000000000301", "A", "B", "C", "D", "D");
            await app.Do("tap \"Yeni Optik Okut\"");
            // Back on the class list, the student scanned a moment ago shows today's date.
            Assert.Contains("row: Ali Demir | " + DateTime.Now.ToString("dd.MM.yyyy"), await app.Do("tap \"8-A\""));
            await app.Do("tap \"Zeynep Çelik\"");
            // This sheet marks all five rows, so five of the eight questions are read.
            Assert.Contains("8 sorudan 5 soru işaretlenmiş olarak okundu.", await app.Do(next));
            await app.Do("tap \"Sonucu Kaydet\"");
            Assert.Contains("row: Matematik | 4 | 0 | 0 | 4", await app.Do("1"));
            // This result ranks first, above the student scanned before.
            Assert.Contains("row: Sıra : 1", await app.Do("tap \"Puan-Sıralama\""));
        }

        [Fact]
        public async Task ABookTestSheetInBatchScanGetsTheAppsMessage()
        {
            // The sheet carries a book-test code instead of an exam code.
            var sheet = OptikSheet.Write(Path.Combine(Path.GetTempPath(), "calrerel-batch-booksheet.png"), "CALREREL-OPTIK-TEST-101", "A");
            await using var app = await SignedIn(Teacher, "ogretmen1");
            await Do(app, "tap \"Toplu Okutma\"");
            await Do(app, "tap \"LGS Deneme 1\"");
            await Do(app, "1");
            Assert.Contains("Ali Demir", await Do(app, "tap \"8-A\""));
            await app.Do("type \"Öğrenci Ara\"");   // an empty search shows the same list and ends the refresh
            // The current page's binding context is cast to the batch-scan users view model, so
            // that its refresh flag can be read directly.
            Assert.False(((CalreRel.Core.ViewModels.BatchScan.BatchScanUsersViewModel)app.Phone.CurrentPage.BindingContext).IsRefreshing);
            await Do(app, "tap \"Ali Demir\"");
            await app.Do("1");   // the scanner's help
            Assert.Contains("Okutulan optik form deneme olmalı", await app.Do(sheet));
            // The wrong kind of sheet is rejected with the app's message, and nothing is stored on
            // the server.
            Assert.Empty(app.State.BatchResults);
        }
    }
}
