// Stands in for the game's server: plugs an in-process GameServer into the engine stand-in's web transport,
// so every request to the game's placeholder hosts (*.example) is answered here and nothing goes over the network.
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public static class GameServerHost
{
    /// <summary>The server answering now (null until Install).</summary>
    public static GameServer Server { get; private set; }

    /// <summary>Seconds of engine time from a request to its answer, as a device's network round trip takes.</summary>
    public static float RoundTrip = 0.2f;

    /// <summary>
    /// Starts the server on what it kept in the data folder (gameserver.json; empty on a new folder) and hands it
    /// every web request; it answers the game's hosts, and any other host is unreachable, as on a device with no
    /// route to it.
    /// </summary>
    public static void Install()
    {
        Server = GameServer.Open(Path.Combine(Application.persistentDataPath, "gameserver.json"));
        WebTransport.InProcess = exchange => { exchange.roundTrip = RoundTrip; return Server.Handle(exchange) || Unreachable(exchange); };
    }

    static bool Unreachable(WebExchange exchange)
    {
        exchange.error = "Cannot resolve destination host";
        return true;
    }
}
