// Instantiate's work: copies a GameObject tree with its components and serialized fields, pointing
// references within the tree at the copies, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        /// <summary>
        /// The root copy keeps the source's name, unlike Unity's Instantiate, which appends (Clone)
        /// to it.
        /// </summary>
        internal static GameObject Clone(GameObject src, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>();
            GameObject root = CopyTree(src, map);
            root.m_IsAsset = true;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            root.m_IsAsset = false;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.m_Active = src.m_Active;
            map[src] = go;
            if (src.transform.GetType() != go.transform.GetType())
            {
                var tr = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
                tr.m_GameObject = go;
                go.m_Components[0] = tr;
            }
            map[src.transform] = go.transform;
            go.m_IsAsset = true;
            foreach (Component c in src.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.m_IsAsset = false;
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            go.m_IsAsset = false;
            return go;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) return false;
            // Every instance field of a type from the engine or Plugins assembly is copied,
            // private ones without SerializeField included, where Unity copies only public or
            // SerializeField fields.
            if (f.DeclaringType.Assembly == s_Engine || f.DeclaringType.Assembly.GetName().Name == "Plugins") return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsSerializable(Type t) { return t.IsSerializable || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t); }

        static IEnumerable<FieldInfo> FieldsOf(Type t)
        {
            for (Type b = t; b != null && b != typeof(Component) && b != typeof(Object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (b != typeof(MonoBehaviour) && !(b == typeof(Transform) && (f.Name == "m_Parent" || f.Name == "m_Children")) && IsSerialized(f))
                        yield return f;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                object v = f.GetValue(src);
                bool engine = f.DeclaringType.Assembly == s_Engine;
                if (engine && v != null && !(v is Object) && !f.FieldType.IsValueType && !(v is string) && !(v is IList) && !IsSerializable(v.GetType())) continue;
                f.SetValue(dst, Copy(v, f.FieldType, map, 0));
            }
        }

        static object Copy(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || type.IsPrimitive || type.IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : v;
            if (depth > 8) return v;
            if (v is Array arr)
            {
                Type et = type.GetElementType() ?? arr.GetType().GetElementType();
                Array a = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(Copy(arr.GetValue(i), et, map, depth + 1), i);
                return a;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) l.Add(Copy(e, et, map, depth + 1));
                return l;
            }
            if (vt.IsValueType && vt.Assembly == s_Engine) return v;
            if (!IsSerializable(vt) && !vt.IsValueType) return null;
            if (vt.IsGenericType) return v;
            object copy = vt.IsValueType ? v : Activator.CreateInstance(vt, true);
            for (Type b = vt; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (IsSerialized(f)) f.SetValue(copy, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
