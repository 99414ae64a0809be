using LiteDB;

namespace CalreRel.Core.Models.Common
{
    /// <summary>A server-side translation, cached in LiteDB by its key.</summary>
    public class Translate
    {
        public Translate()
        {
        }

        public Translate(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [BsonId]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
