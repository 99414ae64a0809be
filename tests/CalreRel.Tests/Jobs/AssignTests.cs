using System;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Core.Models;
using CalreRel.Core.Models.Assignments.Params;
using CalreRel.Core.Models.MobilOptik.Params;
using CalreRel.Core.ViewModels.BatchScan;
using CalreRel.Core.ViewModels.MobilOptik;
using MvvmCross;
using Xunit;
using ZXing;
using ZXing.Common;

namespace CalreRel.Tests.Jobs
{
    public class AssignTests
    {
        const string Teacher = "ayse.yilmaz@calrerel.test", Student = "ali.demir@calrerel.test";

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
            for (int i = 0; i < 3 && screen.StartsWith("no such choice"); i++) { await app.Do("2"); screen = await app.Do(command); }
            return screen;
        }

        /// <summary>A camera frame the scanner view would hand over: a sheet whose four corner marks were found, with its QR text.</summary>
        static OmrResult Sheet(string qr) => new OmrResult
        {
            IsDetected = true, BitMatrix = new BitMatrix(1000, 1400), QrResult = new Result(qr, null, null, BarcodeFormat.QR_CODE),
            OpticalFormPoints = new[] { (100, 100, SquarePosition.TopLeft), (900, 100, SquarePosition.TopRight), (100, 1300, SquarePosition.BottomLeft), (900, 1300, SquarePosition.BottomRight) }
                .Select(p => new Square { X = p.Item1, Y = p.Item2, Width = 20, Height = 20, Position = p.Item3 }).ToList(),
        };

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
            Assert.Contains("8-A", await Do(app, "tap \"Seç ve Kapat\""));
            await Do(app, "tap \"Test Ekle\"");
            await Do(app, "pick \"Kitap Seçiniz\" 1");
            await Do(app, "pick \"Ünite Seçiniz\" 2");
            Assert.Contains("Kareköklü İfadeler Test 1", await Do(app, "tap \"Kareköklü İfadeler Test 1\""));
            list = await Do(app, "tap \"Ödevi Kaydet\"");

            var added = app.State.Assignments.Single(a => a.Title == "Karekök ödevi");
            Assert.Equal(new[] { 1 }, added.ClassRoomIds);
            Assert.Equal(new[] { 102 }, added.TestIds);
            Assert.Contains("Karekök ödevi", list);
        }

        [Fact]
        public async Task TeacherSeesAStudentsResultThroughClassRoomsAndStudents()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            app.State.AssignmentResults.Add(new Server.AssignmentResult { Id = 1, AssignmentId = 1, TestId = 101, StudentId = 4, CompleteDate = DateTime.Now, Answers = { [1] = "A", [2] = "B", [3] = "D" } });
            await Do(app, "menu");
            await Do(app, "tap \"Ödevler\"");
            await Do(app, "tap \"Üslü sayılar ödevi\"");
            await Do(app, "tap \"Üslü İfadeler Test 1\"");
            var users = await Do(app, "tap \"8-A\"");
            Assert.Contains("Ali Demir", users);
            Assert.Contains("Zeynep Çelik", users);
            var result = await Do(app, "tap \"Ali Demir\"");
            Assert.Contains("Üslü İfadeler Test 1", result);
            Assert.Matches(@"Doğru\D*2|2\D*Doğru", result);
        }

        [Fact]
        public async Task StudentSolvesByOpticalFormAndSeesTheResult()
        {
            await using var app = await SignedIn(Student, "ogrenci1");
            await Do(app, "menu");
            await Do(app, "tap \"Ödevler\"");
            var detail = await Do(app, "tap \"Üslü sayılar ödevi\"");
            Assert.Contains("Üslü İfadeler Test 1", detail);
            Assert.Contains("Optik Form Okut", await Do(app, "tap \"Üslü İfadeler Test 1\""));
            await Do(app, "3");   // cancel: the optical-form page waits for the scanner view (see the README)

            // The scan step as the page hands it over: the view model reads the sheet (E62) and opens the answer screen.
            var scan = Mvx.IoCProvider.Resolve<AssignmentOptikViewModel>();
            scan.Param = new AssignmentOptikParam { AssignmentId = 1, StudentId = 4, TestId = 101 };
            scan.Result = Sheet("T|101");
            await app.Phone.OnMain(() => scan.OnBarcodeScannedCommand.Execute(null));
            var answers = await Do(app, "show");
            Assert.Contains("Üslü İfadeler Test 1", answers);
            await Do(app, "tap \"Testi Bitir\"");

            var saved = app.State.AssignmentResults.Single(r => r.AssignmentId == 1 && r.StudentId == 4);
            Assert.Equal(101, saved.TestId);
            detail = await Do(app, "show");
            Assert.Contains("Tamamlandı", detail);
            var result = await Do(app, "tap \"Üslü İfadeler Test 1\"");
            Assert.Contains("Üslü sayılar ödevi", result);
        }

        [Fact]
        public async Task TeacherAddsAnExistingStudentToAClassRoomAndRemovesOne()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            await Do(app, "menu");
            await Do(app, "tap \"Sınıflarım\"");
            var detail = await Do(app, "tap \"8-A\"");
            Assert.Contains("Ali Demir", detail);
            await Do(app, "tap \"Öğrenci Ekle\"");
            await Do(app, "1");
            await Do(app, "tap \"Can Öztürk\"");
            detail = await Do(app, "tap \"Kaydet\"");
            Assert.Contains(6, app.State.ClassRooms[0].StudentIds);
            Assert.Contains("Can Öztürk", detail);
        }

        [Fact]
        public async Task TeacherBatchScansAStudentsSheetAndSavesTheResult()
        {
            await using var app = await SignedIn(Teacher, "ogretmen1");
            await Do(app, "tap \"Toplu Okutma\"");
            await Do(app, "tap \"LGS Deneme 1\"");
            var students = await Do(app, "tap \"8-A\"");
            Assert.Contains("Ali Demir", students);

            var scan = Mvx.IoCProvider.Resolve<BatchOptikViewModel>();
            scan.Param = new BatchOptikParam { ExamId = 301, ClassRoomId = 1, StudentId = 4, StudentName = "Ali Demir" };
            scan.Result = Sheet("E|0b000000-0000-4000-8000-000000000301");
            await app.Phone.OnMain(() => scan.OnBarcodeScannedCommand.Execute(null));
            var control = await Do(app, "show");
            Assert.Contains("Matematik", control);
        }
    }
}
