// Part of the engine stand-in: UnityEngine.Events (UnityAction delegates, UnityEventBase, UnityEvent, UnityEvent<T0>).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    // One listener set in the inspector: a target object and the name of its method.
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        // Listeners added from code are not serialized, so a clone starts without them.
        [NonSerialized] private List<Delegate> m_Calls;

        private List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }
        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(c => c.Equals(call)); }
        public void RemoveAllListeners() { Calls.Clear(); }

        public int GetPersistentEventCount() { return Persistent.Count; }
        public Object GetPersistentTarget(int index) { return index >= 0 && index < Persistent.Count ? Persistent[index].m_Target : null; }
        public string GetPersistentMethodName(int index) { return index >= 0 && index < Persistent.Count ? Persistent[index].m_MethodName : ""; }

        internal void AddPersistentCall(Delegate call)
        {
            Object target = call.Target as Object;
            if (target == null)
                throw new ArgumentException("Could not register callback " + call.Method.Name + ": the target must be a UnityEngine.Object");
            Persistent.Add(new PersistentCall { m_Target = target, m_MethodName = call.Method.Name });
        }

        // Listeners of a destroyed object are skipped, as the engine does.
        private static bool AllowInvoke(object target)
        {
            Object unityObj = target as Object;
            return ReferenceEquals(unityObj, null) || unityObj != null;
        }

        protected List<Delegate> PrepareInvoke(object[] args)
        {
            foreach (PersistentCall pc in Persistent.ToArray())
            {
                if (pc.m_Target == null || string.IsNullOrEmpty(pc.m_MethodName))
                    continue;
                MethodInfo method = null;
                object[] callArgs = args;
                // Persistent calls hold only a target and a method name, with no listener mode or
                // argument types as Unity serializes, so the method is chosen at each invoke: the
                // first one of that name taking as many arguments as the event passes, from the
                // target's own type up through its base types, else a parameterless one with the
                // event's arguments dropped.
                for (Type t = pc.m_Target.GetType(); t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == pc.m_MethodName && m.GetParameters().Length == args.Length) { method = m; break; }
                if (method == null)
                {
                    method = pc.m_Target.GetType().GetMethod(pc.m_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    callArgs = new object[0];
                }
                if (method == null)
                    continue;
                try { method.Invoke(pc.m_Target, callArgs); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            List<Delegate> result = new List<Delegate>();
            foreach (Delegate d in Calls.ToArray())
                if (AllowInvoke(d.Target))
                    result.Add(d);
            return result;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (Delegate d in PrepareInvoke(new object[0]))
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in PrepareInvoke(new object[] { arg0 }))
                ((UnityAction<T0>)d)(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // Stands in for the editor's inspector wiring: adds a persistent (serialized) listener.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.AddPersistentCall(call); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.AddPersistentCall(call); }
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.AddPersistentCall(call); }
    }
}
