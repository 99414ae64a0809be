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
    }
}
