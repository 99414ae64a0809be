namespace CalreRel.Core.Models.Messaging
{
    /// <summary>A message thread of the user; its Id opens the thread's messages.</summary>
    public class ConversationModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
