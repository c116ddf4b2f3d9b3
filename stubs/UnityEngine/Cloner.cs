// Stand-in for Unity's serializer (Unity engine): Instantiate copies, serialized-field defaults, blank fill of unwired references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Assembly s_engine = typeof(Object).Assembly;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        // Fields Unity would serialize on the game's own types: public or [SerializeField], not readonly/const/[NonSerialized].
        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                if (t.Assembly == s_engine) continue;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        // Every field of stand-in (stubs) types below the engine bases: their plain state (colors, sprites, texts).
        internal static IEnumerable<FieldInfo> StubState(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                if (t.Assembly == s_engine)
                    foreach (var f in t.GetFields(Flags))
                        if (!f.IsInitOnly && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsPlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsSerializable &&
            !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        // As Unity's serializer leaves them: no null strings, arrays, lists, events or [Serializable] class fields.
        internal static void FillDefaults(object obj) => FillDefaults(obj, 0);
        static void FillDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Serialized(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) v = Activator.CreateInstance(ft);
                else if (IsPlainSerializable(ft) && ft != obj.GetType()) { v = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft); FillDefaults(v, depth + 1); }
                if (v != null) f.SetValue(obj, v);
            }
        }

        internal const int MaxFillDepth = 2;

        // Art fields get a blank placeholder; Component/GameObject fields a blank child holding that component.
        internal static void FillReferences(Component c, int depth)
        {
            if (c == null || depth > MaxFillDepth) return;
            foreach (var f in Serialized(c.GetType()))
            {
                var ft = f.FieldType;
                var cur = f.GetValue(c) as Object;
                if ((object)cur != null) continue;
                object v = null;
                if (ft == typeof(GameObject)) v = BlankChild(c, f.Name).gameObject;
                else if (typeof(Transform).IsAssignableFrom(ft)) v = BlankChild(c, f.Name);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsInterface)
                {
                    var child = BlankChild(c, f.Name);
                    var added = child.gameObject.AddComponent(ft);
                    // A mesh effect decorates a graphic on its object: the blank one gets a blank image.
                    if (added is UI.BaseMeshEffect && child.gameObject.GetComponent<UI.Graphic>() == null) child.gameObject.AddComponent<UI.Image>();
                    FillReferences(added, depth + 1);
                    v = added;
                }
                else v = Placeholder(ft, f.Name);
                if (v != null) f.SetValue(c, v);
            }
        }

        static Transform BlankChild(Component owner, string name)
        {
            var go = new GameObject(name, owner.m_gameObject.m_isAsset);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }

        // A blank stand-in for an art asset type (never for the game's own data objects).
        internal static Object Placeholder(Type t, string name)
        {
            if (t == typeof(Sprite)) return Sprite.Blank(name);
            if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(Font)) return new Font(name);
            if (t == typeof(Material)) return new Material((Shader)null) { name = name };
            if (typeof(Object).IsAssignableFrom(t) && t.Assembly == s_engine && !t.IsAbstract &&
                !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(TextAsset) && t != typeof(Object))
            {
                var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            return null;
        }
    }

    internal static class Cloner
    {
        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name);
                if (t != null) return t;
            }
            return null;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if ((object)original == null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, worldPositionStays);
            if (original is Component comp)
            {
                var map = new Dictionary<Object, Object>();
                CloneGameObject(comp.m_gameObject, parent, worldPositionStays, map);
                return map[comp];
            }
            var copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldPositionStays, Dictionary<Object, Object> map = null)
        {
            map ??= new Dictionary<Object, Object>();
            var root = CopyTree(src, map);
            root.m_name = src.m_name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            var all = root.SelfAndDescendants(true).ToList();
            // Unity leaves unassigned references null in a clone; here clones of an asset get
            // blank children and placeholders in every null reference field, down to MaxFillDepth
            // levels.
            if (src.m_isAsset)
                foreach (var g in all) foreach (var c in g.m_components.ToList()) if (!(c is Transform)) SerializedFields.FillReferences(c, 0);
            all = root.SelfAndDescendants(true).ToList();
            foreach (var g in all) g.m_isAsset = false;
            var rt = root.transform;
            Vector3 wp = src.transform.position; Quaternion wr = src.transform.rotation;
            if (parent != null) { rt.m_parent = parent; parent.m_children.Add(rt); } else Engine.AddRoot(root);
            if (worldPositionStays && parent != null) { rt.position = wp; rt.rotation = wr; }
            Engine.HierarchyActivationChanged(root, false);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.m_name, true) { tag = src.tag, layer = src.layer };
            dst.m_activeSelf = src.m_activeSelf;
            var s = (RectTransform)src.transform; var d = (RectTransform)dst.transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            d.m_anchorMin = s.m_anchorMin; d.m_anchorMax = s.m_anchorMax; d.m_pivot = s.m_pivot;
            d.m_anchoredPosition = s.m_anchoredPosition; d.m_sizeDelta = s.m_sizeDelta;
            map[src] = dst; map[s] = d;
            foreach (var c in src.m_components.Skip(1).Where(c => !c.m_destroyed))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                dst.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in s.m_children)
            {
                var cd = CopyTree(ch.m_gameObject, map);
                cd.transform.m_parent = d;
                d.m_children.Add(cd.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields.Serialized(src.GetType()).Concat(SerializedFields.StubState(src.GetType())))
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                case null: return true;
                case Object o: result = map.TryGetValue(o, out var m) ? m : o; return true;
                case string _: return true;
                // Each event becomes a fresh empty instance, so listeners set up on the original
                // are not carried over, whereas Unity's Instantiate copies an event's persistent
                // listeners.
                case UnityEventBase _: result = Activator.CreateInstance(value.GetType()); return true;
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), null, map, depth + 1, out var e)) na.SetValue(e, i);
                    result = na; return true;
            }
            var t = value.GetType();
            if (t.IsValueType) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)value) nl.Add(TryCopy(e, null, map, depth + 1, out var ce) ? ce : null);
                result = nl; return true;
            }
            if (t.IsSerializable && depth < 8 && !typeof(IEnumerable).IsAssignableFrom(t))
            {
                // Unity's serializer builds [Serializable] objects without running a constructor.
                var n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, n, map, depth + 1);
                result = n; return true;
            }
            return false;
        }
    }
}
