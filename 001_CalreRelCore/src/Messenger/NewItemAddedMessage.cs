namespace CalreRel.Core.Messenger
{
    /// <summary>
    /// Sent under "itemadded" when an event, an exam result or a calculated score was added or
    /// changed, so lists showing them reload.
    /// </summary>
    public class NewItemAddedMessage
    {
        public NewItemAddedMessage(object sender, bool isEvent = false, bool isResult = false, bool isScore = false)
        {
            Sender = sender;
            IsEventAdded = isEvent;
            IsResultAdded = isResult;
            IsScoreAdded = isScore;
        }

        public object Sender { get; }
        public bool IsEventAdded { get; }
        public bool IsResultAdded { get; }
        public bool IsScoreAdded { get; }
    }
}
