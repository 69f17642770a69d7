// Stand-in for UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T0> with runtime listeners, and
// persistent calls (what a scene file wires: a target object's public method by name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        internal readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// This stub adds persistent calls at runtime through this public method; in Unity they
        /// come from the serialized scene, or from UnityEventTools in the editor, and
        /// UnityEventBase has no such method.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) => persistent.Add((target, methodName, argument));
        public void RemoveAllListeners() => listeners.Clear();

        internal void CopyPersistentTo(UnityEventBase copy, Func<Object, Object> remap)
        {
            foreach (var (t, m, a) in persistent) copy.persistent.Add((remap(t), m, a is Object o ? remap(o) : a));
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, name, argument) in persistent.ToArray())
            {
                if (target == null) continue;
                var ms = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name == name).ToArray();
                var call = argument != null ? new[] { argument } : args;
                var m = ms.FirstOrDefault(x => Fits(x, call));
                if (m == null && argument == null) m = ms.FirstOrDefault(x => Fits(x, call = Array.Empty<object>()));
                if (m == null) throw new MissingMethodException(target.GetType().Name, name);
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, call, null);
            }
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            return ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(b => b);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(d => d.Equals(call));

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.RemoveAll(d => d.Equals(call));

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
        }
    }
}
