/*
 * Two rules on books: every activation code entered through the code screen is refused, and the
 * smart book's test mode walks the questions of the following pages and stops after the last one.
 */
using System.Linq;
using System.Threading.Tasks;
using CalreRel.Tests.Jobs;
using Xunit;

namespace CalreRel.Tests.Rules
{
    public class BooksRulesTests
    {
        [Fact]
        public async Task EveryActivationCodeIsRefusedEvenOneTheServerKnows()
        {
            await using var app = await AppOnPhone.Start();
            Assert.Empty(app.State.UserActivations);   // no user starts with a registered code
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            BooksTests.RegisterCodes(app);
            await BooksTests.MenuEntry(app, "Etkinlik Kodları");

            // The codes are copied into a list first, so the loop does not enumerate the server's
            // collection while submitting each code. The count of 3 after the loop shows that no
            // code was added or removed.
            foreach (var code in app.State.UserActivations.Select(a => a.Code).ToList())
            {
                await app.Do("tap \"Kod Ekle\"");
                Assert.Contains("Aktivasyon kodu geçersiz", await app.Do(code));
            }
            Assert.Equal(3, app.State.UserActivations.Count);
        }

        [Fact]
        public async Task SmartBookTestModeStepsThroughTheQuestionsOfLaterPagesThenEnds()
        {
            await using var app = await AppOnPhone.Start();
            await app.SignIn("ali.demir@calrerel.test", "ogrenci1");
            await BooksTests.MenuEntry(app, "Akıllı Kitaplar");
            Assert.DoesNotContain("\U000F0756", await app.Do("tap \"Akıllı Kitap LGS Matematik\""));   // no question up to page 1
            await app.Do("tap Sonraki");

            // The glyph button, absent on page 1, jumps to page 2. There, Cevap reveals each
            // answer and Sonraki moves to the next question, crossing to page 3.
            Assert.Contains("label: Sayfa 2", await app.Do("tap \"\U000F0756\""));
            Assert.Contains("Doğru Cevap : B", await app.Do("tap Cevap"));
            await app.Do("tap Sonraki");
            Assert.Contains("Doğru Cevap : D", await app.Do("tap Cevap"));
            Assert.Contains("label: Sayfa 3", await app.Do("tap Sonraki"));
            Assert.Contains("Doğru Cevap : A", await app.Do("tap Cevap"));

            // Past the last question, test mode ends: the answer button is gone and the reader
            // stays on page 3.
            var ended = await app.Do("tap Sonraki");
            Assert.DoesNotContain("button: Cevap", ended);
            Assert.Contains("label: Sayfa 3", ended);
        }
    }
}
