using System;

namespace CalreRel.Core.Models.Messaging
{
    /// <summary>
    /// One message of a thread. IsIncoming marks messages from others; Attachment is the address
    /// of an attached file, if any.
    /// </summary>
    public class MessageModel
    {
        public int Id { get; set; }
        public string SenderName { get; set; }
        public string Content { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsIncoming { get; set; }
        public string Attachment { get; set; }
    }
}
