using System.Threading.Tasks;
using CalreRel.Core.Helpers;
using Xunit;

namespace CalreRel.Tests.Rules
{
    /// <summary>The offline login keeps the password encrypted with the phone's key and compares the decrypted text.</summary>
    public class AccountRulesTests
    {
        [Fact]
        public void KeptPasswordDecryptsToTheTypedOneOnly()
        {
            var kept = "Gizli+Şifre 12".Encrypt();

            Assert.NotEqual("Gizli+Şifre 12", kept);
            Assert.Equal("Gizli+Şifre 12", kept.Decrypt());
            Assert.NotEqual("gizli+şifre 12", kept.Decrypt());
        }

        /// <summary>Solutions while signed out follow the served ShowSolutionsEveryone on both landings.</summary>
        [Fact]
        public async Task SolutionsNotOpenToEveryoneAreOfferedOnNeitherLanding()
        {
            await using var app = await AppOnPhone.Start();
            app.State.AppSettings["ShowSolutionsEveryone"] = false;

            // The public landing's shortcut reads the served settings before it opens anything.
            var landing = await app.Do("tap \"Çözümler\"");
            Assert.Contains("Çözümleri görüntülemek için giriş yapmanız gerekmektedir.", landing);
            Assert.DoesNotContain("button: Çözümler", landing);
            Assert.DoesNotContain("button: Çözümler", await app.Do("tap \"Öğrenci Girişi\""));
        }
    }
}
