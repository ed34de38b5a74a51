/*
 * Stand-in for the game's Vintagestory.API.Config: translations read from the en.json language
 * files of the asset folders the client was given, and the runtime GUI scale.
 */
using System.Text.Json;

namespace Vintagestory.API.Config;

public static class Lang
{
    private static Dictionary<string, string> _entries = new();

    /// <summary>Reads assets/&lt;domain&gt;/lang/en.json of every folder, keyed "domain:code".</summary>
    public static void Load(IEnumerable<string> folders)
    {
        _entries = new();
        foreach (string folder in folders)
        {
            string assets = Path.Combine(folder, "assets");
            if (!Directory.Exists(assets)) continue;
            foreach (string domainDir in Directory.GetDirectories(assets))
            {
                string file = Path.Combine(domainDir, "lang", "en.json");
                if (!File.Exists(file)) continue;
                var entries = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))!;
                foreach (var (code, text) in entries)
                    _entries[$"{Path.GetFileName(domainDir)}:{code}"] = text;
            }
        }
    }

    /// <summary>A key without a domain is looked up in "game"; an unknown key comes back as is.</summary>
    public static string Get(string key, params object[] args)
    {
        string full = key.Contains(':') ? key : "game:" + key;
        return _entries.TryGetValue(full, out string? text) ? string.Format(text, args) : key;
    }
}

public static class RuntimeEnv
{
    public static float GUIScale { get; set; } = 1f;
}
