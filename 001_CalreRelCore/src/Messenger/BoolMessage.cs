namespace CalreRel.Core.Messenger
{
    /// <summary>A MessagingCenter message that tells whether the announced action succeeded.</summary>
    public class BoolMessage
    {
        public BoolMessage(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }
}
