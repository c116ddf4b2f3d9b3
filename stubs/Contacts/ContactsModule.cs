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
    static ContactsModule s_current;

    // The server's users by sync id (refId, syncId, name, fbId).
    readonly IDictionary<string, JObject> _users;

    ContactsModule(IDictionary<string, JObject> users) => _users = users;

    // A fresh module answers the Java class from now on, from this server's users (a second install replaces the first).
    public static void Install(IDictionary<string, JObject> users)
    {
        if (s_current != null) AndroidJavaObject.UnregisterStaticHandler(FlutterBridgeCall.JavaClass, s_current.OnStaticCall);
        s_current = new ContactsModule(users);
        AndroidJavaObject.RegisterStaticHandler(FlutterBridgeCall.JavaClass, s_current.OnStaticCall);
    }

    void OnStaticCall(string method, object[] args)
    {
        // The contacts module's other actions are not answered here.
        if (FlutterBridgeCall.Read(method, args, "contacts", "s") == null) return;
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
            FlutterBridgeCall.Answer("ContactsModule", "SaveContactsData", new JObject { { "2", friends } }.ToString(Formatting.None));
        });
    }
}
