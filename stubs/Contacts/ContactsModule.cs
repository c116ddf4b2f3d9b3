// Stand-in for the native contacts module (the Android module the game reaches by static calls on the Java class
// in.obsario.common.flutter.FlutterBridge, method sendDataToFlutterModule, route and controller "contacts"): for the
// game's friends request (action s) it asks Facebook for the signed-in account's friends (the Graph API's me/friends,
// answered by the Facebook stand-in, whose login the device's modules share) and answers those of them who have an
// account on the game server (a user their Facebook id, fbId, is kept on) as the module does:
// {"2": [{"2": refId, "3": syncId, "4": name, "6": 1 (the network, Facebook)}]} sent to the game's
// "GameNativeCallbackHandler" object (HandleBridgeCall, handle SaveContactsData). With nobody signed in to Facebook
// it answers nothing.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public sealed class ContactsModule
{
    const string JavaClass = "in.obsario.common.flutter.FlutterBridge";
    const string JavaMethod = "sendDataToFlutterModule";
    const string Receiver = "GameNativeCallbackHandler";

    static ContactsModule s_current;

    // The server's users by sync id (refId, syncId, name, fbId).
    readonly IDictionary<string, JObject> _users;

    ContactsModule(IDictionary<string, JObject> users) => _users = users;

    // A fresh module answers the Java class from now on, from this server's users (a second install replaces the first).
    public static void Install(IDictionary<string, JObject> users)
    {
        if (s_current != null) AndroidJavaObject.UnregisterStaticHandler(JavaClass, s_current.OnStaticCall);
        s_current = new ContactsModule(users);
        AndroidJavaObject.RegisterStaticHandler(JavaClass, s_current.OnStaticCall);
    }

    void OnStaticCall(string method, object[] args)
    {
        if (method != JavaMethod || args == null || args.Length == 0 || !(args[0] is string text)) return;
        JObject msg;
        try { msg = JObject.Parse(text); } catch (JsonException) { return; }
        // Other modules behind the same Java class (quests, matchmaking) and the contacts module's other actions are not answered here.
        if ((string)msg["route"] != "contacts" || (string)msg["controller"] != "contacts" || (string)msg["action"] != "s") return;
        FB.API("me/friends", HttpMethod.GET, result =>
        {
            if (result.Error != null)
            {
                Debug.Log("ContactsModule: no Facebook friends: " + result.Error);
                return;
            }
            var ids = JObject.Parse(result.RawResult)["data"].Select(f => (string)f["id"]).ToList();
            var friends = new JArray(_users.Values.Where(u => ids.Contains((string)u["fbId"]))
                .Select(u => new JObject { { "2", u["refId"] }, { "3", u["syncId"] }, { "4", u["name"] }, { "6", 1 } }));
            Debug.Log("ContactsModule: " + friends.Count + " of " + ids.Count + " Facebook friends play");
            string payload = new JObject { { "handle", "SaveContactsData" }, { "data", new JObject { { "2", friends } }.ToString(Formatting.None) } }.ToString(Formatting.None);
            var bridge = GameObject.Find(Receiver);
            if (bridge == null) Debug.Log("ContactsModule: no " + Receiver + " object");
            else bridge.SendMessage("HandleBridgeCall", payload);
        });
    }
}
