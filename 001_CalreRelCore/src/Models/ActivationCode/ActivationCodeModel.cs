using System;
using CalreRel.Core.Enums;
using LiteDB;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalreRel.Core.Models.ActivationCode
{
    /// <summary>
    /// An activation code the user registered, with the book, package or lesson it unlocks. Cached
    /// in LiteDB by Id for offline listing.
    /// </summary>
    public class ActivationCodeModel
    {
        [BsonId]
        public int Id { get; set; }

        /// <summary>Key of the user's registration of the code; DELETE uses it.</summary>
        public int UserACtivationId { get; set; }

        public string Code { get; set; }

        public DateTime? ExpireDate { get; set; }

        public ActivationCodeType ActivationCodeType { get; set; }

        public BookType? BookType { get; set; }

        public int EntityId { get; set; }

        public Guid EntityGuid { get; set; }

        public string EntityName { get; set; }

        /// <summary>A code with no expiry date never expires.</summary>
        [BsonIgnore, JsonIgnore]
        public bool IsExpired => ExpireDate.HasValue && ExpireDate.Value < DateTime.Now;

        [BsonIgnore, JsonIgnore]
        public string ExpireDateStr => ExpireDate.HasValue ? ExpireDate.Value.ToString("dd.MM.yyyy") : "Süresiz";

        [BsonIgnore, JsonIgnore]
        public Color BgColor => IsExpired ? Color.Red : Color.Green;
    }
}
