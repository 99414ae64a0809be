namespace CalreRel.Core.Models.Common
{
    /// <summary>What the in-app browser opens and how it shows its address bar.</summary>
    public class BrowserModel
    {
        public string Title { get; set; }
        public string Uri { get; set; }
        public bool HideAddressBar { get; set; }
        public bool AdressBarIsEditable { get; set; }
    }
}
