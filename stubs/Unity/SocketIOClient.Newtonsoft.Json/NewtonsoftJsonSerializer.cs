// Stand-in for the SocketIOClient.Newtonsoft.Json package: SocketIOClient's IJsonSerializer over Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using SocketIOClient.JsonSerializer;

namespace SocketIOClient.Newtonsoft.Json
{
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        public JsonSerializeResult Serialize(object[] data) => new JsonSerializeResult { Json = JsonConvert.SerializeObject(data), Bytes = new List<byte[]>() };
        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        /// <summary>
        /// incomingBytes is ignored here, so binary attachments never reach the result, unlike the
        /// package's serializer.
        /// </summary>
        public T Deserialize<T>(string json, IList<byte[]> incomingBytes) => JsonConvert.DeserializeObject<T>(json);
    }
}
