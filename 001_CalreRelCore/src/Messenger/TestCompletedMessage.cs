using CalreRel.Core.Models.Test;

namespace CalreRel.Core.Messenger
{
    /// <summary>Sent under "testcompleted" with the test whose result was just saved.</summary>
    public class TestCompletedMessage
    {
        public TestCompletedMessage(TestModel test)
        {
            Test = test;
        }

        public TestModel Test { get; }
    }
}
