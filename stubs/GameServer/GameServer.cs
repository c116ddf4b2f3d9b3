// Stands in for the game's server: reads each request as ConnectionWrapper sends it (form body `data=<json>`, or
// `msg=<base64 AES-CBC>&ts=..&e=2` decrypted with the game's own EncryptionUtil), answers the envelope {c, a, d}
// from what it has been sent (kept in the data folder), and replies {s, c, a, d, ts} the same way (encrypted with the same ts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

public partial class GameServer
{
    private readonly object _lock = new object();

    /// <summary>
    /// The privacy law that applies where this device is, as the privacy request (ip/privacy) answers it: "" when
    /// none does (the default), else the law's name (e.g. "gdpr"); a run sets it by WORDGAME_PRIVACY_LAW.
    /// </summary>
    public string PrivacyLaw { get; set; } = Environment.GetEnvironmentVariable("WORDGAME_PRIVACY_LAW") ?? "";

    /// <summary>
    /// Answers a request to one of the game's placeholder hosts (*.example) and returns true; returns false
    /// for any other host.
    /// </summary>
    public bool Handle(WebExchange exchange)
    {
        Uri uri;
        if (exchange == null || !Uri.TryCreate(exchange.url, UriKind.Absolute, out uri)
            || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        lock (_lock)
        {
            if (string.Equals(exchange.method, "POST", StringComparison.OrdinalIgnoreCase))
            {
                AnswerPost(exchange);
                Store();
            }
            else
            {
                AnswerGet(exchange, uri);
            }
        }
        return true;
    }

    private void AnswerPost(WebExchange exchange)
    {
        bool multipart = exchange.contentType != null && exchange.contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);
        string body = exchange.body == null || multipart ? "" : Encoding.UTF8.GetString(exchange.body);
        Dictionary<string, string> form = ParseForm(body);
        bool encrypted = form.ContainsKey("msg");
        if (!encrypted && !form.ContainsKey("data"))
        {
            // Uploads (WWWForm: profile photos, screenshots, stats files) are kept (GameServer.Uploads.cs).
            AnswerUpload(exchange);
            return;
        }

        long requestTs = 0;
        string json = null;
        if (encrypted)
        {
            long.TryParse(form.ContainsKey("ts") ? form["ts"] : "", out requestTs);
            try
            {
                json = EncryptionUtil.DecryptData(Convert.FromBase64String(form["msg"]), requestTs);
            }
            catch (FormatException)
            {
                json = null;
            }
        }
        else
        {
            json = form["data"];
        }

        JObject request = ParseObject(json);
        if (request == null)
        {
            Reply(exchange, 400, "");
            return;
        }

        string text = Answer(request).ToString(Formatting.None);
        if (!encrypted)
        {
            Reply(exchange, 200, text);
            return;
        }
        byte[] cipher = EncryptionUtil.Encrypt(text, requestTs);
        if (cipher == null)
        {
            Reply(exchange, 500, "");
            return;
        }
        Reply(exchange, 200, Convert.ToBase64String(cipher));
    }

    /// <summary>An HTTP answer; the transport turns a code of 400 and above into the request's HTTP error.</summary>
    private static void Reply(WebExchange exchange, long code, string text)
    {
        exchange.responseCode = code;
        exchange.responseBody = Encoding.UTF8.GetBytes(text ?? "");
    }

    private static Dictionary<string, string> ParseForm(string body)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }

    /// <summary>Routes the envelope {c, a, d} to the controller that answers it.</summary>
    private JObject Answer(JObject request)
    {
        string c = (string)request["c"] ?? "none";
        string a = (string)request["a"] ?? "none";
        JObject d = request["d"] as JObject ?? new JObject();
        JObject answer = null;
        switch (c)
        {
            case "user": answer = AnswerUser(a, d); break;
            case "ip": answer = a == "privacy" ? Ok(new JObject { ["v"] = "1", ["p"] = PrivacyLaw ?? "" }) : null; break;
            case "game": answer = AnswerGame(a, d); break;
            case "mpGame": answer = AnswerMpGame(a, d); break;
            case "exp": answer = AnswerExperiments(a, d); break;
            case "leaderboard": answer = AnswerLeaderboard(a, d); break;
            case "friends": answer = AnswerFriends(a, d); break;
            case "profileData": answer = AnswerProfiles(a, d); break;
            case "search": answer = AnswerSearch(a, d); break;
            case "chat": answer = AnswerChat(a, d); break;
            case "dailyBingoHunt": answer = AnswerDailyBingoHunt(a, d); break;
            case "inventory": answer = AnswerInventory(a, d); break;
            case "runtime": answer = a == "gur" ? AnswerUserRuntime() : null; break;
            case "support": answer = a == "SupportMailV1" ? Keep(SupportMails, d) : null; break;
            case "track": answer = a == "sync" ? AnswerTrack(d) : null; break;
            case "dau_mapping": answer = a == "sync" ? Ok(new JObject()) : null; break;
        }
        if (answer == null)
        {
            answer = Fail("unknown action " + c + "/" + a);
        }
        // The reply names the request's controller and, unless the handler chose the reply's action, its action.
        answer["c"] = c;
        if (answer["a"] == null)
        {
            answer["a"] = a;
        }
        answer["ts"] = Now();
        return answer;
    }

    private static JObject Ok(JObject d, string replyAction = null)
    {
        var answer = new JObject { ["s"] = true, ["d"] = d ?? new JObject() };
        if (replyAction != null)
        {
            answer["a"] = replyAction;
        }
        return answer;
    }

    private static JObject Fail(string why)
    {
        return new JObject { ["s"] = false, ["d"] = new JObject(), ["e"] = why };
    }

    private static JObject Keep(List<JObject> store, JObject d)
    {
        store.Add((JObject)d.DeepClone());
        return Ok(new JObject());
    }

    /// <summary>
    /// A push to a user's device: the messaging service delivers it to the token their game save registered (`pushid`);
    /// the user is named by sync id or ref id.
    /// </summary>
    private void Push(string user, Dictionary<string, string> data)
    {
        JObject save = GameSaves.FirstOrDefault(s => s.Key == user || Str(s.Value, "refId") == user).Value;
        if (save != null)
        {
            Firebase.Messaging.FirebaseMessaging.Deliver(Str(save, "pushid"), data);
        }
    }

    /// <summary>Server time in seconds since the Unix epoch; every reply carries it as `ts`.</summary>
    public static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static string Str(JObject obj, string key)
    {
        JToken token = obj == null ? null : obj[key];
        return token == null || token.Type == JTokenType.Null ? "" : token.ToString();
    }

    /// <summary>
    /// Parses a JSON object that the game may have sent stringified (quotes escaped one or more times);
    /// null when it is not one.
    /// </summary>
    private static JObject ParseObject(string text)
    {
        for (int level = 0; level < 3 && !string.IsNullOrEmpty(text); level++)
        {
            JToken token = ParseToken(text);
            if (token is JObject obj)
            {
                return obj;
            }
            if (token == null && text.Contains("\\\""))
            {
                token = ParseToken("\"" + text + "\"");
            }
            if (token == null || token.Type != JTokenType.String)
            {
                return null;
            }
            text = (string)token;
        }
        return null;
    }

    private static JToken ParseToken(string text)
    {
        try
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                // A field the game wrote twice reads as its first value, as the game's JSONObject.GetField reads it:
                // AddField appends, so the fields ConnectionWrapper adds to every request (pi, g, tr) come after the
                // request's own (track/sync's events in `tr`).
                JToken token = JToken.ReadFrom(reader, new JsonLoadSettings { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Ignore });
                return reader.Read() ? null : token;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// One level of the game's stringifying: the text as it would stand inside a JSON string. The game
    /// de-stringifies such fields once more than the reply's own JSON does.
    /// </summary>
    private static string Stringify(string json)
    {
        string quoted = JsonConvert.ToString(json);
        return quoted.Substring(1, quoted.Length - 2);
    }

    private static string Compact(JToken token)
    {
        return token.ToString(Formatting.None);
    }
}
