using CalreRel.Core.Services;
using Xunit;

namespace CalreRel.Tests.Rules
{
    /// <summary>
    /// The service results the app shows: the worst severity decides success and which messages
    /// are shown.
    /// </summary>
    public class ResultStatusTests
    {
        [Fact]
        public void ErrorOutranksWarningAndOnlyItsMessagesAreShown()
        {
            var result = new ResultStatus().AddWarning("eksik alan").AddError("hata 1").AddError("hata 2");

            Assert.False(result.IsSuccess);
            Assert.Equal(EnumResultStatus.Error, result.Status);
            Assert.Equal("hata 1, hata 2", result.Description);
        }

        [Fact]
        public void WarningStillCountsAsSuccess()
        {
            var result = new ResultStatus().AddSuccess("kaydedildi").AddWarning("eksik alan");

            Assert.True(result.IsSuccess);
            Assert.Equal("eksik alan", result.Description);
        }
    }
}
