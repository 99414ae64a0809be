namespace CalreRel.Core.Models.Contact
{
    /// <summary>
    /// The publisher's contact card. Latitude and Longitude are decimal strings with a dot, read
    /// with the invariant culture.
    /// </summary>
    public class ContactModel
    {
        public string Title { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
