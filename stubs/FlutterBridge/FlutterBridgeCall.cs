// Shared by the stand-ins of the native modules the game reaches by static calls on the Java class
// in.obsario.common.flutter.FlutterBridge, method sendDataToFlutterModule (matchmaking, contacts): reads the game's
// call and answers the game's "GameNativeCallbackHandler" object (HandleBridgeCall) as a native module does (the
// gallery's stand-in answers through it too).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class FlutterBridgeCall
{
    public const string JavaClass = "in.obsario.common.flutter.FlutterBridge";
    const string Receiver = "GameNativeCallbackHandler";

    // The call's message when it is for this module (route and controller) and action, else null: other modules
    // behind the same Java class are not the caller's.
    public static JObject Read(string method, object[] args, string module, string action)
    {
        if (method != "sendDataToFlutterModule" || args == null || args.Length == 0 || !(args[0] is string text)) return null;
        JObject msg;
        try { msg = JObject.Parse(text); } catch (JsonException) { return null; }
        return (string)msg["route"] == module && (string)msg["controller"] == module && (string)msg["action"] == action ? msg : null;
    }

    // The module's answer to the game: the handle it names and its data.
    public static void Answer(string module, string handle, string data)
    {
        string payload = new JObject { { "handle", handle }, { "data", data } }.ToString(Formatting.None);
        var bridge = GameObject.Find(Receiver);
        if (bridge == null) Debug.Log(module + ": no " + Receiver + " object");
        else bridge.SendMessage("HandleBridgeCall", payload);
    }
}
