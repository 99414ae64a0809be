/*
 * End-to-end tests for the student's home page and the screens it leads to: banners, last scores
 * with their results and solutions, news, QR scanning, pushes, notifications, messages, server
 * settings, offline caching and error logging. Each test starts a fresh app against an in-memory
 * server and signs in as the seeded student. It drives the text screen with commands and checks
 * both the screen and app.State. QrPhoto turns a code into a real PNG whose path is given as the
 * answer to the camera step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Server;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.QrCode;

namespace CalreRel.Tests.Jobs
{
    public class HomeTests
    {
        const string Ali = "ali.demir@calrerel.test", AliPassword = "ogrenci1";

        /// <summary>A PNG photo of a QR code holding <paramref name="text"/>, written with ZXing's writer.</summary>
        public static string QrPhoto(AppOnPhone app, string text)
        {
            // ZXing renders a 300 x 300 pixel QR code with a two-module margin as raw BGRA bytes.
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Width = 300, Height = 300, Margin = 2 } }.Write(text);
            // The bitmap uses the same size and Bgra8888 layout, so the bytes can be copied in as
            // they are.
            using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            // Copies the bytes straight into the bitmap's pixel memory. Both sides are width x
            // height x 4 bytes, so the lengths match.
            System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
            // A fresh GUID in each name keeps several photos in one test, as in the scanner loop,
            // from overwriting each other.
            string path = Path.Combine(app.DataDir, "qr-" + Guid.NewGuid().ToString("N") + ".png");
            using (var file = File.Create(path)) bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            return path;
        }

        [Fact]
        public async Task HomeShowsTheServedSectionsOpensAScoreAndTheFavouriteAndDeletesAScore()
        {
            await using var app = await AppOnPhone.Start();
            // Added to the server's state before sign-in, so the home page loaded at sign-in
            // already lists it among the events.
            app.State.UserEvents.Add(new UserEventRec { Id = 9, UserId = 4, Name = "Fen deneyi", StartDate = DateTime.Today.AddHours(23), EndDate = DateTime.Today.AddHours(23).AddMinutes(30) });

            var home = await app.SignIn(Ali, AliPassword);

            Assert.DoesNotContain("toolbar:", home);   // batch scan and the toolbar's QR and optical-form icons are hidden for a student
            Assert.Contains("tap: [1.png]", home);
            // Finds the carousel's item number on the phone and picks its second entry, which
            // shows the second banner image.
            Assert.Contains("tap: [2.png]", await app.Do($"pick {app.Phone.Items.First(i => i.Kind == "carousel").Number} 2"));
            // Tapping that banner opens its server page in the external browser instead of an app
            // page.
            Assert.Contains("opened: browser: " + app.State.ServerUrl + "/pages/deneme-takvimi", await app.Do("tap \"[2.png]\""));
            Assert.Contains("button: QR Kod Okut", home);
            Assert.Contains("Deneme sınavı sonuçları açıklandı", home);
            const string score = "LGS Deneme 0 | LGS Puanı:219,414 (Türkçe:D:3,Y:1,Matematik:D:3,Y:0)";
            Assert.Contains("row: " + score, home);
            Assert.Contains("row: Fen deneyi", home);

            // The score opens its result, whose questions open their solutions.
            Assert.Contains("row: Türkçe | 3 | 1 | 0 | 2,67", await app.Do($"tap \"{score}\""));
            Assert.Contains("row: 3 | C | Cevap : | A", await app.Do("tap Ayrıntılar"));
            Assert.Contains("== 3. Soru ==", await app.Do("tap \"3 | C | Cevap : | A\""));
            // The solution page's view model holds an image address built on the server URL.
            Assert.Equal(app.State.ServerUrl + "/content/exams/2/solutions/2003.png",
                ((CalreRel.Core.ViewModels.Solution.ImageSolutionViewModel)app.Phone.CurrentPage.BindingContext).CurrentSolution.SolutionImageUrl);
            // Three backs leave the solution, the question list and the result, returning to home.
            await app.Do("back");
            await app.Do("back");
            await app.Do("back");

            // The favourite smart book opens in the smart-book reader.
            Assert.Contains("label: Sayfa 1", await app.Do("tap \"Akıllı Kitap LGS Matematik | 8. Sınıf - Matematik\""));
            await app.Do("tap Kapat");

            // "Sil" asks for confirmation, which "1" accepts. Afterwards no result of user 4 is
            // left on the server.
            await app.Do("tap \"Sil\"");
            var screen = await app.Do("1");
            Assert.Contains("Sınav sonucu silindi.", screen);
            Assert.DoesNotContain("LGS Deneme 0", screen);
            Assert.DoesNotContain(app.State.OnlineExamResults, r => r.UserId == 4);
        }

        [Fact]
        public async Task NewsListOpensTheDetail()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);

            // "Tümünü Gör" opens the full news list from home.
            var list = await app.Do("tap \"Tümünü Gör\"");
            Assert.Contains("header: Duyurular", list);   // grouped by category
            Assert.Contains("Kütüphane saatleri değişti", list);

            var detail = await app.Do("tap \"Kütüphane saatleri değişti\"");
            Assert.Contains("hafta sonu da 10.00-16.00", detail);
        }

        [Fact]
        public async Task QrPhotoOpensTheCodesContentAndAnUnknownCodeIsRefused()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);

            await app.Do("tap \"QR Kod Okut\"");
            await app.Do("tap \"Kamera\"");
            // The photo's path answers the camera step. A code with no linked content is refused
            // with a message, and the scanner stays open, so the next step can tap "Kamera" again
            // directly.
            var unknown = await app.Do(QrPhoto(app, "CR-YOK-99"));
            Assert.Contains("Kod ile ilişkili herhangi bir içerik bulunamadı.", unknown);

            await app.Do("tap \"Kamera\"");
            var news = await app.Do(QrPhoto(app, "CR-HABER-1"));
            Assert.Contains("8. sınıflar deneme sınavının sonuçları yayımlandı.", news);
            // A known code replaces the scanner page with its content, so the camera button is
            // gone.
            Assert.DoesNotContain("button: Kamera", news);
            await app.Do("back");

            // Each type the scanner routes opens the seeded item its code names.
            foreach (var (code, shows) in new[]
            {
                ("CR-TEST-101", "label: Üslü İfadeler Test 1 Sayfa :6"), ("CR-KITAP-1", "row: Üslü İfadeler | 6"),
                ("CR-UNITE-3", "row: Üslü İfadeler Test 1 Sayfa :6"), ("CR-ETKINLIK-1", "web: " + app.State.ServerUrl + "/digital/activities/1"),
                ("CR-SINAV-1", "row: Matematik | 4 Soru"), ("CR-VIDEO-1", "row: EBOB ve EKOK"), ("CR-VIDEO-ICERIK-2", "3. header: Üslü İfadeler"),
                ("CR-VIDEO-12", "PreviewVideo?id=1&code=vd12"), ("CR-WEB-1", "opened: browser: " + app.State.ServerUrl + "/pages/yayinevi"),
            })
            {
                // Each round starts from home: it opens the scanner, photographs the code and
                // checks the content that the code's type routes to.
                await app.Do("tap \"QR Kod Okut\"");
                await app.Do("tap \"Kamera\"");
                Assert.Contains(shows, await app.Do(QrPhoto(app, code)));
                // The web code's result is handed to the external browser, so no page was pushed
                // and no back follows it.
                if (code != "CR-WEB-1") await app.Do("back");
            }
        }

        [Fact]
        public async Task NotificationsAreReadDeletedAndCleared()   // reached by a push without payload
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);

            // A push with only a title and a body and no data key lands on the notifications list,
            // which shows the push body together with the stored notifications.
            var list = await app.Do("push open {\"title\":\"Bildirim\",\"body\":\"Yeni bildiriminiz var\"}");
            Assert.Contains("Yeni bildiriminiz var", list);
            Assert.Contains("Ödev hatırlatma", list);

            var opened = await app.Do("tap \"Ödev hatırlatma\"");
            Assert.Contains("Matematik ödevinin son günü yarın.", opened);
            // Opening a notification marks it read on the server.
            Assert.True(app.State.Notifications.Single(n => n.Id == 1).IsRead);

            await app.Do("tap \"Tümü Okundu\"");
            Assert.All(app.State.Notifications.Where(n => n.UserId == 4), n => Assert.True(n.IsRead));

            await app.Do("tap \"Tüm Bildirimleri Sil\"");
            // "1" confirms the clearing. The check below on user 5 shows it only removes the
            // signed-in account's notifications.
            var cleared = await app.Do("1");
            Assert.DoesNotContain(app.State.Notifications, n => n.UserId == 4);
            Assert.DoesNotContain("Ödev hatırlatma", cleared);
            Assert.Contains(app.State.Notifications, n => n.UserId == 5);
        }

        [Fact]
        public async Task MessagesAreSentWithAFileAndAConversationIsLeft()   // reached by a push
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);

            // A push whose data holds the Messages key opens the conversation list.
            var conversations = await app.Do("push {\"title\":\"Mesaj\",\"body\":\"Yeni mesaj\",\"data\":{\"Messages\":\"\"}}");
            Assert.Contains("Matematik - 8. Sınıf", conversations);

            var thread = await app.Do("tap \"Matematik - 8. Sınıf\"");
            Assert.Contains("Yarınki derse pergel getirin.", thread);

            await app.Do("type \"Mesaj\" Pergelim hazır.");
            string file = Path.Combine(app.DataDir, "odev.pdf");
            // Writes a small file starting with a PDF header, to be attached.
            File.WriteAllText(file, "%PDF-1.4");
            await app.Do("tap 7");   // the attach button
            // The file path answers the picker that the attach button opened.
            await app.Do(file);
            var sent = await app.Do("tap 9");   // send (the file name line came in above)
            // The newest stored message is the one just sent. It must carry the typed text, sender
            // id 4 and an attachment path ending in the file's name.
            var stored = app.State.ConversationMessages.Last();
            Assert.Equal(("Pergelim hazır.", 4), (stored.Content, stored.SenderId));
            Assert.EndsWith("/odev.pdf", stored.Attachment);
            Assert.Contains("Pergelim hazır.", sent);

            await app.Do("tap \"Sohbetten Ayrıl\"");
            await app.Do("1");
            // Leaving, confirmed with "1", removes user 4 from conversation 1's members.
            Assert.DoesNotContain(4, app.State.Conversations.Single(c => c.Id == 1).UserIds);
        }

        [Fact]
        public async Task PushOpensTheScreenOfItsKeyAndShowsItsBody()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);

            // The News key with id 1 opens that news item and also shows the push body on it.
            var screen = await app.Do("push open {\"title\":\"Haber\",\"body\":\"Yeni bir haber yayımlandı\",\"data\":{\"News\":\"1\"}}");

            Assert.Contains("Yeni bir haber yayımlandı", screen);
            Assert.Contains("Kütüphane saatleri değişti", screen);

            // A calendar push opens the week of today.
            var week = await app.Do("push open {\"title\":\"Takvim\",\"body\":\"Etkinlik eklendi\",\"data\":{\"Calendar\":\"1\"}}");
            // A push with the Calendar key opens the current week, whose header for today is
            // formatted "dddd, d MMMM" in Turkish.
            Assert.Contains("header: " + DateTime.Today.ToString("dddd, d MMMM", new System.Globalization.CultureInfo("tr-TR")), week);
        }

        [Fact]
        public async Task SettingsFromTheServerHideTheQrButtonOnRefresh()
        {
            await using var app = await AppOnPhone.Start();
            Assert.Contains("button: QR Kod Okut", await app.SignIn(Ali, AliPassword));

            // The setting is changed only in the server's state, so it takes effect once the home
            // page is refreshed.
            app.State.AppSettings["ShowQrCodeOnHome"] = false;
            var screen = await app.Do("tap \"pull to refresh\"");

            Assert.DoesNotContain("QR Kod Okut", screen);
            Assert.Contains("button: Mobil Optik", screen);
        }

        [Fact]
        public async Task OfflineTheHomeAndTheBooksShowWhatWasLoadedOnline()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);
            // News is cleared on the server after sign-in, so any news still shown offline must
            // come from what the app kept from the online load.
            app.State.News.Clear();

            await app.Do("offline");
            // Refreshing without a connection asks whether to continue, and "2" chooses to
            // continue offline.
            var asked = await app.Do("tap \"pull to refresh\"");
            Assert.Contains("İnternet bağlantısı yok.", asked);
            var screen = await app.Do("2");   // Çevrimdışı Devam Et

            Assert.Contains("Deneme sınavı sonuçları açıklandı", screen);
            Assert.Contains("LGS Deneme 0", screen);

            // A book opened online is kept with its tests' questions and read back offline.
            await app.Do("online");
            await app.Do("menu");
            await app.Do("tap \"Kitaplar\"");
            await app.Do("tap \"LGS Matematik Soru Bankası\"");
            await app.Do("offline");
            await app.Do("back");
            var books = await app.Do("tap \"pull to refresh\"");
            // The connection question may or may not appear at this point, so it is answered only
            // when shown.
            if (books.Contains("[confirm] Bağlantı Problemi")) books = await app.Do("2");
            Assert.Contains("row: LGS Matematik Soru Bankası", books);
            Assert.DoesNotContain("LGS Türkçe", books);
            Assert.Contains("row: Asal Çarpanlara Ayırma", await app.Do("tap \"LGS Matematik Soru Bankası\""));
        }

        [Fact]
        public async Task ErrorsAreLoggedOnlineAndDroppedOffline()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn(Ali, AliPassword);
            // With its token gone from the server, the next refresh gets a 401, and the app logs
            // that to the server along with the phone's description.
            app.State.AccessTokens.Clear();   // the server no longer knows the session

            await app.Do("tap \"pull to refresh\"");
            Assert.Contains(app.State.ErrorLogs, l => l.Message.Contains("401") && l.Message.Contains("Telefon : CalreRel"));

            // The count is taken after the online log. An offline refresh must add nothing to it.
            int logged = app.State.ErrorLogs.Count;
            await app.Do("2");
            await app.Do("offline");
            await app.Do("tap \"pull to refresh\"");
            Assert.Equal(logged, app.State.ErrorLogs.Count);
        }
    }
}
