// Stand-in for MvvmCross (IMvxJsonConverter) and its Json plugin (MvxJsonConverter), not served by
// any registry here: JSON through Newtonsoft.Json, as RestClient and the models use it.
using MvvmCross.Base;
using Newtonsoft.Json;

namespace MvvmCross.Base
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);
        T DeserializeObject<T>(string inputText);
    }
}

namespace MvvmCross.Plugin.Json
{
    public class MvxJsonConverter : IMvxJsonConverter
    {
        // Object graphs with back references (parent <-> child models) are written once, not looped.
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise, Settings);

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText, Settings);
    }
}
