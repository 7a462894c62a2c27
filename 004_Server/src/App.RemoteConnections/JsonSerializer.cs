/*
 * Wraps Newtonsoft.Json's JsonConvert; Serialize uses default settings, so it writes no type
 * names.
 */
namespace App.RemoteConnections
{
    // The app's JSON (Newtonsoft.Json).
    public static class JsonSerializer
    {
        public static string Serialize(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json, bool includeTypeNames)
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            // When includeTypeNames is true, Auto lets a $type property in the JSON choose the
            // concrete type to create.
            settings.TypeNameHandling = includeTypeNames ? Newtonsoft.Json.TypeNameHandling.Auto : Newtonsoft.Json.TypeNameHandling.None;
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
