// The stand-in's plain prefab form (see README): one line an item, children indented under their parent.
//   name [inactive]            an object (the first is the root)
//   + TypeName                 a component on the object above
//   field = value              a serialized field or settable property of the component above:
//                              numbers, text, true/false, enum names, "x, y[, z[, w]]" vectors and colours,
//                              [a; b; c] lists, *N for N blank elements, @path/in/prefab[:Type] for a reference
//                              ("@" alone is the root), a bare name for an art asset; dotted paths (a.b, a[1].b) reach into
//                              [Serializable] values; "null" keeps an Object field empty.
//   onClick = @path:Type.Method [arg]   on a UnityEvent field (Button.onClick, Toggle.onValueChanged...): a call
//                              wired as the inspector does; more lines add more calls.
//   event = KEY SECONDS Message [arg]   on an Animator: when state or trigger KEY starts, after SECONDS,
//                              the message is sent to the object, as the clip's animation event would.
// A serialized field of an Object type that the file leaves unset gets a fresh blank child carrying that type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Prefab
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type t)) return t;
            var context = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly);
            foreach (var asm in context.Assemblies.Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return s_Types[name] = t;
        }

        public static GameObject Parse(string text, string label)
        {
            var objects = new List<(int indent, GameObject go)>();
            var pending = new List<(Component c, string field, string value, int line)>();
            Component current = null;
            int ln = 0;
            GameObject root = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                ln++;
                string line = raw.TrimEnd();
                string trimmed = line.TrimStart();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                int indent = line.Length - trimmed.Length;
                if (trimmed.StartsWith("+ "))
                {
                    GameObject owner = objects.Last(o => o.indent < indent).go;
                    Type t = FindType(trimmed.Substring(2).Trim());
                    if (t == null) throw new FormatException(label + ":" + ln + ": unknown component " + trimmed);
                    current = typeof(Transform).IsAssignableFrom(t) ? owner.transform : owner.AddComponent(t);
                }
                else if (trimmed.Contains(" = "))
                {
                    int eq = trimmed.IndexOf(" = ");
                    pending.Add((current, trimmed.Substring(0, eq).Trim(), trimmed.Substring(eq + 3).Trim(), ln));
                }
                else
                {
                    bool inactive = trimmed.EndsWith(" [inactive]");
                    string name = inactive ? trimmed.Substring(0, trimmed.Length - 11) : trimmed;
                    var go = new GameObject(name, typeof(RectTransform));
                    if (root == null) { root = go; go.m_IsAsset = true; }
                    else go.transform.SetParent(objects.Last(o => o.indent < indent).go.transform, false);
                    go.m_Active = !inactive;
                    objects.RemoveAll(o => o.indent >= indent);
                    objects.Add((indent, go));
                    current = null;
                }
            }
            if (root == null) throw new FormatException(label + ": empty prefab");
            var explicitNull = new HashSet<(Component, string)>();
            foreach (var p in pending)
            {
                if (p.value == "null") explicitNull.Add((p.c, p.field));
                try { Assign(p.c, p.field, p.value, root); }
                catch (Exception e) { throw new FormatException(label + ":" + p.line + ": " + p.field + ": " + e.Message, e); }
            }
            foreach (Component c in root.GetComponentsInChildren<Component>(true)) FillBlankFields(c, 0, explicitNull);
            return root;
        }

        static void Assign(Component c, string path, string value, GameObject root)
        {
            if (c == null) throw new FormatException("a field line needs a component above it");
            if (c is Animator anim && path == "event") { anim.AddEvent(value); return; }
            if (value.StartsWith("@") && value.Contains(".") && Member(c, path).Item1.IsSubclassOf(typeof(UnityEngine.Events.UnityEventBase)))
            {
                string[] call = value.Split(new[] { ' ' }, 2);
                int dot = call[0].LastIndexOf('.');
                var callee = (Object)Convert(call[0].Substring(0, dot), typeof(Object), root, c);
                ((UnityEngine.Events.UnityEventBase)Member(c, path).Item2()).AddPersistentCall(callee, call[0].Substring(dot + 1), call.Length > 1 ? call[1] : null);
                return;
            }
            object target = c;
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                int index = -1;
                if (part.EndsWith("]")) { int b = part.IndexOf('['); index = int.Parse(part.Substring(b + 1, part.Length - b - 2)); part = part.Substring(0, b); }
                (Type type, Func<object> get, Action<object> set) m = Member(target, part);
                bool last = i == parts.Length - 1;
                if (index >= 0)
                {
                    var list = (IList)m.get();
                    Type et = ElementType(m.type);
                    if (last) { list[index] = Convert(value, et, root, c); return; }
                    if (list[index] == null) list[index] = Activator.CreateInstance(et, true);
                    target = list[index];
                }
                else if (last) m.set(Convert(value, m.type, root, c));
                else
                {
                    object v = m.get();
                    if (v == null) { v = Activator.CreateInstance(m.type, true); m.set(v); }
                    if (m.type.IsValueType) throw new FormatException("set the whole value of " + part);
                    target = v;
                }
            }
        }

        static (Type, Func<object>, Action<object>) Member(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Inst | BindingFlags.DeclaredOnly);
                if (f != null) return (f.FieldType, () => f.GetValue(target), v => f.SetValue(target, v));
                PropertyInfo p = t.GetProperty(name, Inst | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) return (p.PropertyType, () => p.GetValue(target), v => p.SetValue(target, v));
            }
            throw new FormatException("no field " + name + " on " + target.GetType().Name);
        }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static object Convert(string value, Type type, GameObject root, Component owner)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = ElementType(type);
                List<object> items;
                if (value.StartsWith("*"))
                    items = Enumerable.Range(0, int.Parse(value.Substring(1))).Select(i => typeof(Object).IsAssignableFrom(et) ? (object)Blank(et, owner, "Element" + i, 0) : Default(et)).ToList();
                else
                {
                    string inner = value.Trim().TrimStart('[').TrimEnd(']');
                    items = inner.Trim().Length == 0 ? new List<object>() : SplitList(inner).Select(s => Convert(s, et, root, owner)).ToList();
                }
                if (type.IsArray) { Array a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(type);
                foreach (object o in items) l.Add(o);
                return l;
            }
            if (value.StartsWith("@"))
            {
                string p = value.Substring(1);
                string typeName = null;
                int colon = p.IndexOf(':');
                if (colon >= 0) { typeName = p.Substring(colon + 1); p = p.Substring(0, colon); }
                Transform t = p.Length == 0 ? root.transform : root.transform.Find(p);
                if (t == null) throw new FormatException("no object " + p + " in the prefab");
                if (typeName != null) return t.gameObject.GetComponent(FindType(typeName));
                if (type == typeof(GameObject)) return t.gameObject;
                if (type == typeof(Object)) return t.gameObject;
                Component comp = t.gameObject.GetComponent(type);
                if (comp == null) throw new FormatException(p + " has no " + type.Name);
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value == "null") return null;
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = value;
                return asset;
            }
            if (type == typeof(string)) return value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"") ? value.Substring(1, value.Length - 2).Replace("\\n", "\n") : value;
            if (type.IsEnum) return Enum.Parse(type, value.Replace('|', ','));
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsPrimitive) return System.Convert.ChangeType(double.Parse(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            float[] n = value.Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            float Get(int i) => i < n.Length ? n[i] : (type == typeof(Color) && i == 3 ? 1f : 0f);
            if (type == typeof(Vector2)) return new Vector2(Get(0), Get(1));
            if (type == typeof(Vector3)) return new Vector3(Get(0), Get(1), Get(2));
            if (type == typeof(Vector4)) return new Vector4(Get(0), Get(1), Get(2), Get(3));
            if (type == typeof(Color)) return new Color(Get(0), Get(1), Get(2), Get(3));
            if (type == typeof(Rect)) return new Rect(Get(0), Get(1), Get(2), Get(3));
            throw new FormatException("cannot read " + value + " as " + type.Name);
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : Activator.CreateInstance(t, true)); }

        static IEnumerable<string> SplitList(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(' || s[i] == '[') depth++;
                else if (s[i] == ')' || s[i] == ']') depth--;
                else if (s[i] == ';' && depth == 0) { yield return s.Substring(start, i - start).Trim(); start = i + 1; }
            }
            yield return s.Substring(start).Trim();
        }

        static bool IsGameType(Type t) { return t.Assembly != typeof(Object).Assembly; }

        // Unset serialized fields of an Object type get a blank child (or a blank art asset) of that type.
        public static void FillBlankFields(Component c, int depth, HashSet<(Component, string)> keepNull = null)
        {
            // Unity leaves an unassigned serialized reference field null; this stub fills it
            // instead, down to a nesting depth of 3, and only for fields declared in game types,
            // not in this stub's own assembly.
            if (c == null || !IsGameType(c.GetType()) || depth > 3) return;
            for (Type t = c.GetType(); t != null && IsGameType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Inst | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f) || !typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
                    if (f.GetValue(c) as Object != null || keepNull != null && keepNull.Contains((c, f.Name))) continue;
                    f.SetValue(c, Blank(f.FieldType, c, f.Name, depth));
                }
        }

        static Object Blank(Type type, Component owner, string name, int depth)
        {
            if (type == typeof(Object) || type.IsAbstract) return null;
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            Component comp = go.AddComponent(type);
            FillBlankFields(comp, depth + 1);
            return comp;
        }
    }
}
