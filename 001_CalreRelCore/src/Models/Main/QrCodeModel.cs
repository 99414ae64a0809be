using System;
using LiteDB;
using Newtonsoft.Json;

namespace CalreRel.Core.Models.Main
{
    /// <summary>
    /// What a scanned QR code points at. Entity is the target object, whose shape depends on
    /// QrCodeType (a test, book, news item, id ...); exam codes carry their target in Guid and
    /// EnumBookLetType instead. Cached in LiteDB by the scanned Code.
    /// </summary>
    public class QrCodeModel
    {
        [BsonId]
        public string Code { get; set; }

        public QrCodeType QrCodeType { get; set; }

        public int EntityId { get; set; }

        public Guid Guid { get; set; }

        public int? EnumBookLetType { get; set; }

        [BsonIgnore]
        public object Entity { get; set; }

        /// <summary>Entity as JSON, so the LiteDB cache can keep an object of any shape.</summary>
        [JsonIgnore]
        public string EntityJson
        {
            get => Entity == null ? null : JsonConvert.SerializeObject(Entity);
            set => Entity = value == null ? null : JsonConvert.DeserializeObject(value);
        }
    }
}
