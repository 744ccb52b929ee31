// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// the phone's storage for Application.Properties, kept as JSON in <dataDir>/properties.json.
// Each value keeps its type (string, bool, int) across runs.
// The host provisions the app's API base address: "UrlApi" always holds the api URL given to the Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Host
{
    internal sealed class PropertiesStore : IDeserializer
    {
        public const string ApiUrlKey = "UrlApi";
        public const string FileName = "properties.json";

        readonly string _path;
        readonly string _apiUrl;

        public PropertiesStore(string dataDir, string apiUrl)
        {
            _path = Path.Combine(dataDir, FileName);
            _apiUrl = apiUrl;
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = Load(_path);
            // On every load, the address the host was given replaces any value saved under UrlApi,
            // so the app always reads that address; a phone's own store gives back only what the
            // app saved.
            properties[ApiUrlKey] = _apiUrl;
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var root = new JsonObject();
            foreach (var pair in properties)
            {
                var entry = ToEntry(pair.Value);
                if (entry == null)
                {
                    Console.WriteLine($"WARNING: Application.Properties[\"{pair.Key}\"] holds a {pair.Value.GetType().Name}, which a phone does not persist; skipped");
                    continue;
                }
                root[pair.Key] = entry;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temp = _path + ".tmp";
            File.WriteAllText(temp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, _path, overwrite: true);
            return Task.CompletedTask;
        }

        static Dictionary<string, object> Load(string path)
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(path))
                return result;
            try
            {
                var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
                if (root == null)
                    return result;
                foreach (var pair in root)
                {
                    if (pair.Value is JsonObject entry && TryFromEntry(entry, out var value))
                        result[pair.Key] = value;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"WARNING: {path} could not be read ({ex.Message}); starting with empty properties");
            }
            return result;
        }

        static JsonObject ToEntry(object value)
        {
            string type;
            JsonNode node;
            switch (value)
            {
                case null: type = "null"; node = null; break;
                case string s: type = "string"; node = JsonValue.Create(s); break;
                case bool b: type = "bool"; node = JsonValue.Create(b); break;
                case int i: type = "int"; node = JsonValue.Create(i); break;
                default: return null;
            }
            return new JsonObject { ["type"] = type, ["value"] = node };
        }

        static bool TryFromEntry(JsonObject entry, out object value)
        {
            value = null;
            var type = (string)entry["type"];
            var node = entry["value"];
            switch (type)
            {
                case "null": value = null; return true;
                case "string": value = (string)node; return true;
                case "bool": value = (bool)node; return true;
                case "int": value = (int)node; return true;
                default: return false;
            }
        }
    }
}
