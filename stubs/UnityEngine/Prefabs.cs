// Stand-in for the Unity engine's prefab serialization: Instantiate's copy of an object tree (the
// serialized fields of scripts, references inside the tree pointing at the copy), and the loader
// of the host's plain-text .prefab files (format in README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Prefabs
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneShallow();
                copy.ResetIdentity();
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> p in map.ToList())
                if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, map);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Awaken(clone);
            return go != null ? (Object)clone : map[comp];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.activeSelf = src.activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.SetParentRaw(parent);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = Runtime.CreateComponent(c.GetType());
                dst.AddClonedComponent(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children.ToArray())
                if (!child.destroyed) CopyTree(child.gameObject, dst.transform, map);
            return dst;
        }

        private static void Awaken(GameObject go)
        {
            if (go.activeSelf)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Runtime.Activate((MonoBehaviour)c);
            foreach (Transform child in go.transform.Children) Awaken(child.gameObject);
        }

        private static bool BuiltIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>Scripts: their serialized fields (public, or marked SerializeField, and not
        /// NonSerialized). Built-in components: all their state.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsInitOnly && !BuiltIn(t) || f.IsNotSerialized) continue;
                    if (BuiltIn(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(MonoBehaviour) || f.Name == "awoken" || f.Name == "started") continue;
                object value = f.GetValue(src);
                if (!BuiltIn(f.DeclaringType) && !Serializable(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(value, map));
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested collections, such as an array of arrays or a list of lists, pass this check;
            // Unity does not serialize them.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here. Unity serializes a custom struct only when
            // it is marked Serializable, apart from its own built-in value types.
            if (t.IsValueType) return true;
            return t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field of a serializable class type stays null in the copy. Unity's serializer
            // does not keep null for such fields and gives the copy a new instance instead.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                if (map.TryGetValue(uo, out mapped)) return mapped;
                // A material referenced from outside the copied tree gets its own copy here;
                // Unity's Instantiate keeps such a reference pointing at the same material.
                if (uo is Material) { Object m = uo.CloneShallow(); m.ResetIdentity(); return m; }
                return value;
            }
            Type t = value.GetType();
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList && t.IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)value) n.Add(CopyValue(o, map));
                return n;
            }
            if (t.IsValueType) return value;
            if (value is Delegate) return null;
            // Every instance field of a nested class is copied unless it is marked NonSerialized,
            // so private and readonly fields are copied too. Unity applies the same rules to
            // nested classes as to script fields, so it copies only public or SerializeField ones.
            object copy = Activator.CreateInstance(t, true);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(All))
                    if (!f.IsStatic && !f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }

        // ---- .prefab files ----

        private class Line
        {
            public int indent;
            public string text;
            public int number;
        }

        /// <summary>Reads a prefab file into a template object tree (not in the scene).</summary>
        internal static GameObject Load(string file)
        {
            List<Line> lines = new List<Line>();
            int n = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                n++;
                string t = raw.TrimEnd();
                if (t.Trim().Length == 0 || t.TrimStart().StartsWith("#")) continue;
                lines.Add(new Line { indent = t.Length - t.TrimStart().Length, text = t.Trim(), number = n });
            }
            if (lines.Count == 0) throw new FormatException(file + ": empty prefab");
            int pos = 0;
            List<KeyValuePair<Component, Line>> deferred = new List<KeyValuePair<Component, Line>>();
            GameObject root = ReadObject(lines, ref pos, null, deferred, file);
            foreach (KeyValuePair<Component, Line> d in deferred) SetMember(d.Key, d.Value.text, root, file + ":" + d.Value.number);
            return root;
        }

        private static GameObject ReadObject(List<Line> lines, ref int pos, Transform parent, List<KeyValuePair<Component, Line>> deferred, string file)
        {
            Line head = lines[pos++];
            GameObject go = new GameObject(head.text, true);
            go.transform.SetParentRaw(parent);
            while (pos < lines.Count && lines[pos].indent > head.indent)
            {
                Line l = lines[pos];
                if (l.text.StartsWith("[") && l.text.EndsWith("]"))
                {
                    pos++;
                    Component c = go.AddComponent(Runtime.FindType(l.text.Substring(1, l.text.Length - 2).Trim()));
                    while (pos < lines.Count && lines[pos].indent > l.indent) deferred.Add(new KeyValuePair<Component, Line>(c, lines[pos++]));
                }
                else if (l.text.Contains(":"))
                {
                    pos++;
                    SetObjectProperty(go, l.text, file + ":" + l.number);
                }
                else ReadObject(lines, ref pos, go.transform, deferred, file);
            }
            return go;
        }

        private static void Split(string text, out string key, out string value)
        {
            int i = text.IndexOf(':');
            key = text.Substring(0, i).Trim();
            value = text.Substring(i + 1).Trim();
        }

        private static void SetObjectProperty(GameObject go, string text, string where)
        {
            string key, value;
            Split(text, out key, out value);
            switch (key)
            {
                case "position": go.transform.localPosition = (Vector3)Parse(typeof(Vector3), value, null, where); break;
                case "scale": go.transform.localScale = (Vector3)Parse(typeof(Vector3), value, null, where); break;
                case "rotation": go.transform.localRotation = Quaternion.Euler((Vector3)Parse(typeof(Vector3), value, null, where)); break;
                case "tag": go.tag = value; break;
                case "active": go.activeSelf = bool.Parse(value); break;
                default: throw new FormatException(where + ": unknown object property " + key);
            }
        }

        private static void SetMember(Component c, string text, GameObject root, string where)
        {
            string key, value;
            Split(text, out key, out value);
            bool append = key.EndsWith("[]");
            if (append) key = key.Substring(0, key.Length - 2);
            if (c is Animation && key == "clips")
            {
                foreach (string item in value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    string[] p = item.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    AnimationClip clip = new AnimationClip { name = p[0], length = p.Length > 1 ? F(p[1]) : 1f };
                    if (p.Length > 2) clip.wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), p[2]);
                    clip.positions = p.Skip(3).Select(v => (Vector3)Parse(typeof(Vector3), v.Replace(';', ' '), root, where)).ToArray();
                    ((Animation)c).AddClip(clip, p[0]);
                }
                return;
            }
            Type type;
            Func<object> get;
            Action<object> set;
            if (!FindMember(c, key, out type, out get, out set)) throw new FormatException(where + ": " + c.GetType().Name + " has no member " + key);
            if (append)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                object item = ParseElement(element, value, root, where);
                if (type.IsArray)
                {
                    Array old = (Array)get() ?? Array.CreateInstance(element, 0);
                    Array grown = Array.CreateInstance(element, old.Length + 1);
                    Array.Copy(old, grown, old.Length);
                    grown.SetValue(item, old.Length);
                    set(grown);
                }
                else
                {
                    IList list = (IList)get() ?? (IList)Activator.CreateInstance(type);
                    list.Add(item);
                    set(list);
                }
                return;
            }
            set(Parse(type, value, root, where));
        }

        private static bool FindMember(object target, string key, out Type type, out Func<object> get, out Action<object> set)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, All);
                if (f != null && !f.IsStatic)
                {
                    type = f.FieldType; get = () => f.GetValue(target); set = v => f.SetValue(target, v);
                    return true;
                }
                PropertyInfo p = t.GetProperty(key, All);
                if (p != null && p.CanWrite)
                {
                    type = p.PropertyType; get = () => p.GetValue(target, null); set = v => p.SetValue(target, v, null);
                    return true;
                }
            }
            type = null; get = null; set = null;
            return false;
        }

        /// <summary>An element of a list field: a plain value, or key=value pairs for a class.</summary>
        private static object ParseElement(Type element, string value, GameObject root, string where)
        {
            if (!element.IsClass || element == typeof(string) || typeof(Object).IsAssignableFrom(element)) return Parse(element, value, root, where);
            object item = Activator.CreateInstance(element, true);
            foreach (string pair in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                Type type; Func<object> get; Action<object> set;
                if (eq < 0 || !FindMember(item, pair.Substring(0, eq), out type, out get, out set))
                    throw new FormatException(where + ": bad element part " + pair);
                set(Parse(type, pair.Substring(eq + 1), root, where));
            }
            return item;
        }

        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        internal static object Parse(Type type, string value, GameObject root, string where)
        {
            string[] nums = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (type == typeof(string)) return value.Replace("\\n", "\n");
            if (type == typeof(int)) return int.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return F(value);
            if (type == typeof(double)) return double.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value.Replace('|', ','));
            if (type == typeof(Vector3)) return new Vector3(F(nums[0]), F(nums[1]), nums.Length > 2 ? F(nums[2]) : 0f);
            if (type == typeof(Vector2)) return new Vector2(F(nums[0]), F(nums[1]));
            if (type == typeof(Color)) return new Color(F(nums[0]), F(nums[1]), F(nums[2]), nums.Length > 3 ? F(nums[3]) : 1f);
            if (type == typeof(Rect)) return new Rect(F(nums[0]), F(nums[1]), F(nums[2]), F(nums[3]));
            if (type == typeof(Quaternion)) return Quaternion.Euler(F(nums[0]), F(nums[1]), F(nums[2]));
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] parts = value.Length == 0 ? new string[0] : value.Split(',').Select(s => s.Trim()).ToArray();
                Array a = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++) a.SetValue(ParseElement(element, parts[i], root, where), i);
                if (type.IsArray) return a;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in a) list.Add(o);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value == "null" || value.Length == 0) return null;
                Object found;
                if (value.StartsWith("@"))
                {
                    found = Resources.Load(value.Substring(1));
                    if (found == null) throw new FormatException(where + ": no resource " + value);
                }
                else if (value.StartsWith("#"))
                {
                    string path = value.Substring(1).Trim('/');
                    Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
                    if (t == null) throw new FormatException(where + ": no object " + value + " in the prefab");
                    found = t.gameObject;
                }
                else throw new FormatException(where + ": a reference starts with @ (resource) or # (object in this prefab): " + value);
                if (type.IsInstanceOfType(found)) return found;
                GameObject go = found as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                throw new FormatException(where + ": " + value + " is no " + type.Name);
            }
            throw new FormatException(where + ": cannot read a " + type.Name + " from text");
        }
    }
}
