using System.Threading.Tasks;
using Xunit;

namespace CalreRel.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsThePublicLandingWithTheServedSettings()
        {
            await using var app = await AppOnPhone.Start();

            var screen = await app.Do("show");

            Assert.Contains("PublicHomePage", screen);
            Assert.Contains("button: Kurum, Öğretmen, Veli Girişi", screen);
            Assert.Contains("button: Öğrenci Girişi", screen);
            // The seed has ShowSolutionsEveryone set, so the solutions shortcut is offered, and the
            // server serves the books with solutions and their solutions to a signed-out user.
            Assert.Contains("button: Çözümler", screen);
            var books = await app.Do("tap Çözümler");
            Assert.Contains("row: LGS Matematik Soru Bankası", books);
            Assert.DoesNotContain("Türkçe Konu Anlatımlı", books);
            Assert.Contains("row: Üslü İfadeler Test 1 | Sayfa 6", await app.Do("tap \"LGS Matematik Soru Bankası\""));
            Assert.Contains("row: 10. Soru | E", await app.Do("tap \"Üslü İfadeler Test 1\""));
            Assert.Contains("== 2. Soru ==", await app.Do("tap \"2. Soru\""));
        }
    }
}
