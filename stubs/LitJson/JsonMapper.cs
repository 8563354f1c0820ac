// Stand-in replacement for LitJson written for this project: turns JSON text into a JsonData tree.
using System;
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        /// <summary>Parses JSON text into a JsonData tree. A top-level JSON null gives a null reference.</summary>
        public static JsonData ToObject(string json)
        {
            if (json == null)
                throw new ArgumentNullException(nameof(json));
            // Text assets may start with a byte order mark, which the parser does not accept.
            if (json.Length > 0 && json[0] == '\uFEFF')
                json = json.Substring(1);
            // A comment in the JSON text throws here, while LitJson's reader skips comments.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return JsonData.FromElement(document.RootElement);
            }
        }
    }
}
