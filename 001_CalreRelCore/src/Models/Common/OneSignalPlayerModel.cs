namespace CalreRel.Core.Models.Common
{
    /// <summary>The push-notification player id of this device, sent to /Account/SaveOneSignalPlayer.</summary>
    public class OneSignalPlayerModel
    {
        public string PlayerId { get; set; }
    }
}
