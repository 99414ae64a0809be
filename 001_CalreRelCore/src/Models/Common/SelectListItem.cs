namespace CalreRel.Core.Models.Common
{
    /// <summary>
    /// A picker/list entry as the server's select lists send it (Text, Value, Selected). Definition
    /// and ExtraData are filled in by the app for display and for carrying the picked object.
    /// </summary>
    public class SelectListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
        public string Definition { get; set; }
        public object ExtraData { get; set; }

        /// <summary>Value read as a number; 0 when it is empty or not a number.</summary>
        public int IntValue => int.TryParse(Value, out var value) ? value : 0;

        public override string ToString() => Text;
    }
}
