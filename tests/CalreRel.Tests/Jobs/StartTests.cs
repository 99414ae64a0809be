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
            // The seed has ShowSolutionsEveryone set, so the solutions shortcut is offered.
            Assert.Contains("button: Çözümler", screen);
        }
    }
}
