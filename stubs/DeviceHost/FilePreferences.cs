// Part of the device stand-in: the phone's stored preferences, kept in one JSON file so that a
// second start finds the stored session. The app uses no shared containers, so sharedName is not kept apart.
using System.Globalization;
using System.Text.Json;

namespace DeviceHost
{
    public class FilePreferences : IPreferences
    {
        private readonly string path;
        private readonly Dictionary<string, string> values;

        public FilePreferences(string path)
        {
            this.path = path;
            values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new() : new();
        }

        public bool ContainsKey(string key, string? sharedName = null)
        {
            lock (values) return values.ContainsKey(key);
        }

        public void Remove(string key, string? sharedName = null)
        {
            lock (values) { values.Remove(key); Save(); }
        }

        public void Clear(string? sharedName = null)
        {
            lock (values) { values.Clear(); Save(); }
        }

        public void Set<T>(string key, T value, string? sharedName = null)
        {
            lock (values)
            {
                if (value == null) values.Remove(key);
                else values[key] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out string? text)) return defaultValue;
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        private void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));
    }
}
