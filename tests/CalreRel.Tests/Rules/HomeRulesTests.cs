/*
 * Drives the app on a phone through text commands, each answered with the screen's text, to check
 * the home screen's QR reading, notification filtering and deleting a result. Each test starts its
 * own app and signs in as the same student first.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Rules
{
    public class HomeRulesTests
    {
        [Fact]
        public async Task APhotoWithoutACodeIsNotRead()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            string blank = Path.Combine(app.DataDir, "blank.png");
            // The image holds no code at all, so the reader has nothing to find.
            File.WriteAllBytes(blank, CalreRel.Server.Api.Png(200, 200, 0xFF));

            await app.Do("tap \"QR Kod Okut\"");
            await app.Do("tap \"Kamera\"");
            // The photo is handed over by its path once the camera is open.
            var screen = await app.Do(blank);

            Assert.Contains("Kod okunamadı", screen);
            // The camera button stays on screen after the failure, so another photo can be tried.
            Assert.Contains("button: Kamera", screen);
        }

        [Fact]
        public async Task TheNotificationFilterNarrowsTheList()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await app.Do("push open {\"title\":\"Bildirim\",\"body\":\"Yeni\"}");

            // Typing "deneme" into the search box keeps only the entries whose text matches it.
            var screen = await app.Do("type \"Ara...\" deneme");

            Assert.Contains("Deneme sonucu", screen);
            Assert.DoesNotContain("Ödev hatırlatma", screen);
        }

        [Fact]
        public async Task DeletingAResultTheServerNoLongerHasShowsItsMessage()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            // Removing user 4's results on the server makes the delete refer to a result that no
            // longer exists.
            app.State.OnlineExamResults.RemoveAll(r => r.UserId == 4);

            await app.Do("tap \"Sil\"");   // on LGS Deneme 0, the only result
            // Answers the prompt that "Sil" opens with 1.
            var screen = await app.Do("1");

            Assert.Contains("Sınav sonucu bulunamadı.", screen);
            Assert.Contains("LGS Deneme 0", screen);   // the list is refetched only after a delete that succeeded
        }
    }
}
