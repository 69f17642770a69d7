// Stand-in for UnityEngine.Object: names, "== null" for destroyed objects, Instantiate (a deep copy of the
// serialized fields with references inside the copied tree remapped), Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        Object Owner => this is Component c && c.gameObject != null ? c.gameObject : this;
        public string name { get => Owner.m_Name; set => Owner.m_Name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            // Only a GameObject or a Component can be cloned here, since anything else fails the
            // cast, while Unity's Instantiate also copies other Object types such as
            // ScriptableObject.
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var copy = CloneTree(src, null, map, pairs);
            copy.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, s.GetType(), map, 0);
            if (copy.activeInHierarchy) EngineHost.Activate(copy);
            return map[original];
        }

        /// <summary>
        /// A plain Object that is neither a GameObject nor a Component is marked destroyed at once
        /// here, while Unity delays destruction until after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g) EngineHost.Destroy(g);
            else if (obj is Transform t) EngineHost.Destroy(t.gameObject);
            else if (obj is Component c) EngineHost.DestroyComponent(c);
            else if ((object)obj != null) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the object's tree is marked here, whereas Unity applies
            // DontDestroyOnLoad only to root objects and warns for a child.
            if (g != null) g.transform.root.gameObject.ddol = true;
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(s.name) { self = s.self };
            g.transform.CopyFrom(s.transform);
            if (parent != null) g.transform.Attach(parent);
            map[s] = g;
            map[s.transform] = g.transform;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = Component.Create(c.GetType(), g);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var t in s.transform.children) CloneTree(t.gameObject, g.transform, map, pairs);
            return g;
        }

        static readonly object Skip = new object();

        static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
        {
            for (; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    var v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object CopyValue(object v, Type ft, Dictionary<Object, Object> map, int depth)
        {
            if (depth > 7 || !Serialized(ft)) return Skip;
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e:
                    var ev = (UnityEventBase)New(v.GetType());
                    e.CopyPersistentTo(ev, x => (object)x != null && map.TryGetValue(x, out var y) ? y : x);
                    return ev;
                case Array a:
                    var et = ft.GetElementType();
                    var arr = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                    return arr;
                case IList l:
                    var list = (IList)New(ft);
                    foreach (var x in l) list.Add(CopyValue(x, ft.GetGenericArguments()[0], map, depth + 1));
                    return list;
            }
            if (ft.IsValueType) return v;
            var n = New(v.GetType());
            CopyFields(v, n, v.GetType(), map, depth + 1);
            return n;
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serialized(t.GetElementType());
            // Unlike Unity, which serializes no list of lists, this accepts a List whose element
            // is itself a List.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }
}
