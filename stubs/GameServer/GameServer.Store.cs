// Stands in for the game's server's storage: what the server holds (its users, saves, games and its other
// collections) is kept in one file, written after each request the game posts, and read back by the server of the
// next start on that file, as the game's server keeps its data between a device's sessions.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    /// <summary>The file the server keeps what it holds in; null keeps it in memory only.</summary>
    public string StorePath { get; private set; }

    /// <summary>A server that keeps what it holds in the file at path, holding what that file kept (if any).</summary>
    public static GameServer Open(string path)
    {
        var server = new GameServer { StorePath = path };
        JObject kept = File.Exists(path) ? ParseObject(File.ReadAllText(path)) : null;
        var serializer = JsonSerializer.Create(new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        foreach (var (name, holding) in server.Holdings().Where(h => kept != null && kept[h.name] != null))
        {
            using (JsonReader reader = kept[name].CreateReader())
            {
                serializer.Populate(reader, holding);
            }
        }
        return server;
    }

    /// <summary>What the server holds: each collection it has (a property it only reads), and the started games' ids.</summary>
    private IEnumerable<(string name, object holding)> Holdings()
    {
        return GetType().GetProperties().Where(p => !p.CanWrite && typeof(ICollection).IsAssignableFrom(p.PropertyType))
            .Select(p => (p.Name, p.GetValue(this))).Append(("GameIdsByTempId", (object)_gameIdsByTempId));
    }

    private void Store()
    {
        if (StorePath == null)
        {
            return;
        }
        var kept = new JObject(Holdings().Select(h => new JProperty(h.name, JToken.FromObject(h.holding))));
        File.WriteAllText(StorePath + ".new", Compact(kept));
        File.Move(StorePath + ".new", StorePath, true);
    }
}
