// Stand-in for System.Json (part of Mono.Android, not served here), handing on to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue
    {
        readonly JToken token;

        internal JsonValue(JToken token) => this.token = token;

        public JsonValue this[string key] => new JsonValue(token[key]);

        public static implicit operator string(JsonValue value) => (string)value.token;

        public override string ToString() => token.ToString(Formatting.None);

        /// <summary>
        /// Every document is wrapped as a JsonObject here, arrays included, unlike System.Json's
        /// Load.
        /// </summary>
        public static JsonValue Load(Stream stream) => new JsonObject(JToken.ReadFrom(new JsonTextReader(new StreamReader(stream))));
    }

    public class JsonObject : JsonValue
    {
        internal JsonObject(JToken token) : base(token)
        {
        }
    }
}
