// Stand-in for the Firebase Unity SDK (Google): Realtime Database, kept as one JSON tree in this process. Writes change
// the tree at once; value and child listeners on a path (or an ordered/filtered query of it) are told of changes
// under it on the main thread in the engine's next frame. A new listener first gets the current data. Listeners
// belong to one run of the engine: after Engine.Reset they are dropped, the data stays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public sealed class DatabaseError
    {
        public DatabaseError(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot, DatabaseError error)
        {
            Snapshot = snapshot;
            DatabaseError = error;
        }

        public DataSnapshot Snapshot { get; }

        public DatabaseError DatabaseError { get; }
    }

    public sealed class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot, DatabaseError error)
        {
            Snapshot = snapshot;
            DatabaseError = error;
        }

        public DataSnapshot Snapshot { get; }

        public DatabaseError DatabaseError { get; }
    }

    public static class ServerValue
    {
        /// <summary>Written as a value, it becomes the time of the write in milliseconds since 1970 (UTC).</summary>
        public static readonly object Timestamp = new Dictionary<string, object> { { ".sv", "timestamp" } };
    }

    public sealed class FirebaseDatabase
    {
        private static FirebaseDatabase defaultInstance;

        private readonly List<Listener> listeners = new List<Listener>();
        private JToken root;
        private long lastPushTime;
        private readonly int[] lastPushRandom = new int[12];
        private readonly Random random = new Random();

        private FirebaseDatabase()
        {
            SdkLoop.Restarted += () => listeners.Clear();
        }

        public static FirebaseDatabase DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseDatabase()); }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(this, new string[0]); }
        }

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(this, SplitPath(path));
        }

        internal static string[] SplitPath(string path)
        {
            return (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal JToken Read(string[] path)
        {
            JToken node = root;
            foreach (string key in path)
            {
                node = (node as JObject)?[key];
                if (node == null)
                {
                    return null;
                }
            }

            return node;
        }

        /// <summary>Sets (null: removes) the value at each path, then tells the listeners what changed.</summary>
        internal Task Write(IEnumerable<KeyValuePair<string[], JToken>> writes)
        {
            var runner = SdkLoop.Runner;
            var before = listeners.Select(l => l.Query.View()).ToList();
            foreach (var write in writes)
            {
                Set(write.Key, Resolve(write.Value));
            }

            for (int index = 0; index < before.Count; index++)
            {
                listeners[index].Notify(before[index], runner);
            }

            // The returned task is already complete once the tree has changed, whereas the real
            // SDK completes it only when the server has acknowledged the write.
            return Task.CompletedTask;
        }

        internal void AddListener(Query query, ListenerKind kind, Delegate handler)
        {
            var runner = SdkLoop.Runner;
            var listener = new Listener(query, kind, handler);
            listeners.Add(listener);
            listener.Notify(null, runner);
        }

        internal void RemoveListener(Query query, ListenerKind kind, Delegate handler)
        {
            int index = listeners.FindIndex(l => l.Kind == kind && l.Query.Spec == query.Spec && Equals(l.Handler, handler));
            if (index >= 0)
            {
                listeners.RemoveAt(index);
            }
        }

        /// <summary>A key for a new child: 8 characters of write time then 12 random ones, so keys sort by time.</summary>
        internal string NewPushKey()
        {
            const string chars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            bool sameTime = now == lastPushTime;
            lastPushTime = now;
            var key = new char[20];
            for (int index = 7; index >= 0; index--)
            {
                key[index] = chars[(int)(now % 64)];
                now /= 64;
            }

            if (!sameTime)
            {
                for (int index = 0; index < 12; index++)
                {
                    lastPushRandom[index] = random.Next(64);
                }
            }
            else
            {
                int index = 11;
                for (; index >= 0 && lastPushRandom[index] == 63; index--)
                {
                    lastPushRandom[index] = 0;
                }

                if (index >= 0)
                {
                    lastPushRandom[index]++;
                }
            }

            for (int index = 0; index < 12; index++)
            {
                key[8 + index] = chars[lastPushRandom[index]];
            }

            return new string(key);
        }

        private void Set(string[] path, JToken value)
        {
            if (path.Length == 0)
            {
                root = Prune(value);
                return;
            }

            if (!(root is JObject))
            {
                root = new JObject();
            }

            var parents = new List<JObject> { (JObject)root };
            for (int index = 0; index < path.Length - 1; index++)
            {
                var parent = parents[index];
                if (!(parent[path[index]] is JObject child))
                {
                    child = new JObject();
                    parent[path[index]] = child;
                }

                parents.Add(child);
            }

            value = Prune(value);
            if (value == null)
            {
                parents[path.Length - 1].Remove(path[path.Length - 1]);
            }
            else
            {
                parents[path.Length - 1][path[path.Length - 1]] = value;
            }

            // Empty objects do not exist in the database.
            for (int index = path.Length - 1; index > 0 && !parents[index].HasValues; index--)
            {
                parents[index - 1].Remove(path[index - 1]);
            }

            if (!((JObject)root).HasValues)
            {
                root = null;
            }
        }

        /// <summary>Drops nulls and empty objects; arrays are stored as objects keyed "0", "1"...</summary>
        private static JToken Prune(JToken value)
        {
            if (value == null || value.Type == JTokenType.Null || value.Type == JTokenType.Undefined)
            {
                return null;
            }

            if (value is JArray array)
            {
                var asObject = new JObject();
                for (int index = 0; index < array.Count; index++)
                {
                    asObject[index.ToString(CultureInfo.InvariantCulture)] = array[index];
                }

                value = asObject;
            }

            if (value is JObject obj)
            {
                var result = new JObject();
                foreach (var property in obj.Properties())
                {
                    JToken child = Prune(property.Value);
                    if (child != null)
                    {
                        result[property.Name] = child;
                    }
                }

                return result.HasValues ? result : null;
            }

            return value.DeepClone();
        }

        /// <summary>Replaces {".sv": "timestamp"} by the current time in milliseconds.</summary>
        private static JToken Resolve(JToken value)
        {
            if (value is JObject obj)
            {
                if (obj.Count == 1 && (string)(obj[".sv"] as JValue) == "timestamp")
                {
                    return new JValue(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                }

                var result = new JObject();
                foreach (var property in obj.Properties())
                {
                    result[property.Name] = Resolve(property.Value);
                }

                return result;
            }

            if (value is JArray array)
            {
                return new JArray(array.Select(Resolve));
            }

            return value;
        }

        internal enum ListenerKind
        {
            Value,
            ChildAdded,
            ChildChanged,
        }

        private sealed class Listener
        {
            public Listener(Query query, ListenerKind kind, Delegate handler)
            {
                Query = query;
                Kind = kind;
                Handler = handler;
            }

            public Query Query { get; }

            public ListenerKind Kind { get; }

            public Delegate Handler { get; }

            private bool seen;

            /// <summary>Queues on the runner the events for the change from the earlier view (null: nothing seen yet).</summary>
            public void Notify(JToken before, SdkLoop runner)
            {
                JToken after = Query.View();
                var handler = Handler;
                var sender = Query;
                if (Kind == ListenerKind.Value)
                {
                    if (!seen || !JToken.DeepEquals(before, after))
                    {
                        // The event's DatabaseError is always null in this stub; the real SDK
                        // passes an error here, for example when the security rules deny a read.
                        var args = new ValueChangedEventArgs(new DataSnapshot(Query.Reference, after), null);
                        runner.Post(() => ((EventHandler<ValueChangedEventArgs>)handler)(sender, args));
                    }

                    seen = true;
                    return;
                }

                var old = Children(before);
                var now = Children(after);
                foreach (var child in now)
                {
                    bool existed = old.TryGetValue(child.Key, out JToken oldValue);
                    if ((Kind == ListenerKind.ChildAdded && !existed) || (Kind == ListenerKind.ChildChanged && existed && !JToken.DeepEquals(oldValue, child.Value)))
                    {
                        // Child events carry no error either; the real SDK also has ChildRemoved
                        // and ChildMoved events, which are never raised here.
                        var args = new ChildChangedEventArgs(new DataSnapshot(Query.Reference.Child(child.Key), child.Value), null);
                        runner.Post(() => ((EventHandler<ChildChangedEventArgs>)handler)(sender, args));
                    }
                }
            }

            private static Dictionary<string, JToken> Children(JToken node)
            {
                var result = new Dictionary<string, JToken>();
                if (node is JObject obj)
                {
                    foreach (var property in obj.Properties())
                    {
                        result[property.Name] = property.Value;
                    }
                }

                return result;
            }
        }
    }

    /// <summary>A path in the database, optionally ordered by a child and starting at one of its values.</summary>
    public class Query
    {
        internal Query(FirebaseDatabase database, string[] path, string orderByChild, JToken startAt)
        {
            Database = database;
            Path = path;
            OrderBy = orderByChild;
            Start = startAt;
        }

        public DatabaseReference Reference
        {
            get { return new DatabaseReference(Database, Path); }
        }

        internal FirebaseDatabase Database { get; }

        internal string[] Path { get; }

        internal string OrderBy { get; }

        internal JToken Start { get; }

        /// <summary>Identifies the path and filter: listeners are matched by it, not by the Query object.</summary>
        internal string Spec
        {
            get { return string.Join("/", Path) + "|" + OrderBy + "|" + Start?.ToString(Formatting.None); }
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.Value, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.Value, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.ChildAdded, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.ChildAdded, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { Database.AddListener(this, FirebaseDatabase.ListenerKind.ChildChanged, value); }
            remove { Database.RemoveListener(this, FirebaseDatabase.ListenerKind.ChildChanged, value); }
        }

        public Query OrderByChild(string path)
        {
            return new Query(Database, Path, path, Start);
        }

        public Query StartAt(double value)
        {
            return new Query(Database, Path, OrderBy, new JValue(value));
        }

        /// <summary>Local copies are not kept apart from the tree, so there is nothing to keep in sync.</summary>
        public void KeepSynced(bool keepSynced)
        {
        }

        /// <summary>The data this query covers: the node, or its children in order from the start value.</summary>
        internal JToken View()
        {
            JToken node = Database.Read(Path);
            if (OrderBy == null || !(node is JObject obj))
            {
                return node?.DeepClone();
            }

            var result = new JObject();
            var children = obj.Properties()
                .Select(p => new { p.Name, p.Value, Key = ChildValue(p.Value) })
                .Where(c => Start == null || Compare(c.Key, Start) >= 0)
                .OrderBy(c => c.Key, Comparer<JToken>.Create(Compare))
                .ThenBy(c => c.Name, StringComparer.Ordinal);
            foreach (var child in children)
            {
                result[child.Name] = child.Value.DeepClone();
            }

            return result.HasValues ? result : null;
        }

        private JToken ChildValue(JToken child)
        {
            JToken node = child;
            foreach (string key in FirebaseDatabase.SplitPath(OrderBy))
            {
                node = (node as JObject)?[key];
            }

            return node;
        }

        /// <summary>Database order: missing, false, true, numbers, strings, objects.</summary>
        private static int Compare(JToken x, JToken y)
        {
            int rankX = Rank(x), rankY = Rank(y);
            if (rankX != rankY)
            {
                return rankX.CompareTo(rankY);
            }

            switch (rankX)
            {
                case 2:
                    return ((double)x).CompareTo((double)y);
                case 3:
                    return string.CompareOrdinal((string)x, (string)y);
                default:
                    return 0;
            }
        }

        private static int Rank(JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return -1;
            }

            switch (value.Type)
            {
                case JTokenType.Boolean:
                    return (bool)value ? 1 : 0;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return 2;
                case JTokenType.String:
                    return 3;
                default:
                    return 4;
            }
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string[] path)
            : base(database, path, null, null)
        {
        }

        public DatabaseReference Child(string pathString)
        {
            // Keys are not checked in this stub; the real SDK rejects paths that contain
            // characters such as '.', '#', '$', '[' or ']'.
            return new DatabaseReference(Database, Path.Concat(FirebaseDatabase.SplitPath(pathString)).ToArray());
        }

        /// <summary>A reference to a new child whose key sorts after every key pushed before it.</summary>
        public DatabaseReference Push()
        {
            return Child(Database.NewPushKey());
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            JToken value;
            try
            {
                value = string.IsNullOrEmpty(jsonValue) ? null : JToken.Parse(jsonValue);
            }
            catch (JsonException e)
            {
                return Task.FromException(new ArgumentException("Invalid JSON: " + e.Message, nameof(jsonValue)));
            }

            return Database.Write(new[] { new KeyValuePair<string[], JToken>(Path, value) });
        }

        public Task RemoveValueAsync()
        {
            return Database.Write(new[] { new KeyValuePair<string[], JToken>(Path, null) });
        }
    }

    public sealed class DataSnapshot
    {
        private readonly JToken data;

        internal DataSnapshot(DatabaseReference reference, JToken data)
        {
            Reference = reference;
            this.data = data;
        }

        public DatabaseReference Reference { get; }

        /// <summary>
        /// The data as Dictionary&lt;string, object&gt; (or List&lt;object&gt; when the keys are 0..n), long, double,
        /// string or bool; null when there is none.
        /// </summary>
        public object Value
        {
            get { return ToPlain(data); }
        }

        private static object ToPlain(JToken token)
        {
            if (token is JObject obj)
            {
                var keys = obj.Properties().Select(p => p.Name).ToList();
                if (keys.All(k => int.TryParse(k, NumberStyles.None, CultureInfo.InvariantCulture, out int n) && n.ToString(CultureInfo.InvariantCulture) == k))
                {
                    int max = keys.Max(k => int.Parse(k, CultureInfo.InvariantCulture));
                    if (keys.Count * 2 > max + 1)
                    {
                        var list = new List<object>(new object[max + 1]);
                        foreach (var property in obj.Properties())
                        {
                            list[int.Parse(property.Name, CultureInfo.InvariantCulture)] = ToPlain(property.Value);
                        }

                        return list;
                    }
                }

                return obj.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            }

            if (token is JValue value)
            {
                switch (value.Type)
                {
                    case JTokenType.Integer:
                        return value.Value is long ? value.Value : Convert.ToInt64(value.Value, CultureInfo.InvariantCulture);
                    case JTokenType.Float:
                        return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
                    case JTokenType.Null:
                        return null;
                    default:
                        return value.Value;
                }
            }

            return null;
        }
    }
}
