// Part of the engine stand-in: the object life cycle behind EngineHost (messages, activation, coroutines, Invoke, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private class InvokeTimer
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float rate;
            public int frame;
        }

        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_TimedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        private static readonly ManualResetEventSlim s_OperationSignal = new ManualResetEventSlim(false);
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            if (go.m_IsAsset)
                return;
            s_GameObjects.Add(go);
            if (s_DeferDepth > 0)
                s_Created.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb && !c.m_GameObject.m_IsAsset)
                s_Scripts.Add(mb);
        }

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            bool gameObjects = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in s_GameObjects)
            {
                if (!go || (!includeInactive && !go.activeInHierarchy))
                    continue;
                if (gameObjects)
                    found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
            }
            Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++)
                result.SetValue(found[i], i);
            return (Object[])result;
        }

        // Messages: a method of that name without parameters, on the type or a base, of any visibility.
        private static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                found = t.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
            s_Messages[(type, name)] = found;
            return found;
        }

        // By-name calls (SendMessage, StartCoroutine(string), Invoke): with one parameter taking the value, or none.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && none == null)
                        none = m;
                    else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        one = m;
                }
            return value != null ? one ?? none : none ?? one;
        }

        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static void Send(Component c, string message)
        {
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null)
                return;
            object result = Call(c, method, null);
            if (result is IEnumerator routine && c is MonoBehaviour mb && c)
                StartCoroutine(mb, routine, null);
        }

        // Awake the first time the object is active (deferred while a scene is being built), then OnEnable.
        internal static void Wake(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go.m_IsAsset || !c || !go.activeInHierarchy)
                return;
            if (!c.m_Awoken)
            {
                if (s_DeferDepth > 0)
                    return;
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Enabled && !b.m_EnabledCalled && b && go.activeInHierarchy)
            {
                b.m_EnabledCalled = true;
                if (b is MonoBehaviour mb && !mb.m_Started && !s_PendingStarts.Contains(mb))
                    s_PendingStarts.Add(mb);
                Send(b, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (c is Behaviour b && b.m_EnabledCalled)
            {
                b.m_EnabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active)
                    Wake(c);
                else
                {
                    Sleep(c);
                    if (c is MonoBehaviour mb)
                        StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf)
                    ActiveChanged(child.m_GameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Enabled)
                Wake(b);
            else
                Sleep(b);
        }

        private static void RunStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                    if (mb && !mb.m_Started && mb.m_EnabledCalled)
                    {
                        mb.m_Started = true;
                        Send(mb, "Start");
                    }
            }
        }

        private static void SendToScripts(string message)
        {
            foreach (MonoBehaviour mb in s_Scripts.ToArray())
                if (mb.m_Started && mb.m_EnabledCalled && mb && FindMessage(mb.GetType(), message) != null)
                    Send(mb, message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (CustomYieldInstruction too) runs nested in place.
        private static void Resume(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                    return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        co.m_Done = true;
                        foreach (Coroutine waiting in s_Coroutines.ToArray())
                            if (waiting.m_Wait == co && !waiting.m_Done)
                                Resume(waiting);
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = yielded;
                co.m_WaitFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                    co.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                return;
            }
        }

        // Phase 0: after FixedUpdate, 1: after Update, 2: end of frame.
        private static bool Ready(Coroutine co, int phase)
        {
            object wait = co.m_Wait;
            if (wait is WaitForFixedUpdate)
                return phase == 0 && Time.frameCount > co.m_WaitFrame;
            if (wait is WaitForEndOfFrame)
                return phase == 2;
            if (phase != 1)
                return false;
            if (wait is WaitForSeconds)
                return Time.frameCount > co.m_WaitFrame && Time.s_Time >= co.m_WaitUntil - 1e-6;
            if (wait is Coroutine other)
                return other.m_Done;
            if (wait is AsyncOperation operation)
                return operation.isDone;
            return Time.frameCount > co.m_WaitFrame;
        }

        private static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && !co.m_Owner)
                    co.m_Done = true;
                if (!co.m_Done && Ready(co, phase))
                    Resume(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner && match(co))
                    co.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
        {
            s_Invokes.Add(new InvokeTimer { owner = owner, methodName = methodName, due = Time.s_Time + time, rate = rate, frame = Time.frameCount });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            s_Invokes.RemoveAll(t => t.owner == (object)owner && (methodName == null || t.methodName == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_Invokes.Exists(t => t.owner == (object)owner && (methodName == null || t.methodName == methodName));
        }

        private static void RunInvokes()
        {
            foreach (InvokeTimer timer in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(timer))
                    continue;
                if (!timer.owner)
                {
                    s_Invokes.Remove(timer);
                    continue;
                }
                if (timer.frame >= Time.frameCount || timer.due > Time.s_Time + 1e-6)
                    continue;
                if (timer.rate > 0f)
                    timer.due += timer.rate;
                else
                    s_Invokes.Remove(timer);
                MethodInfo method = FindMethod(timer.owner.GetType(), timer.methodName, null);
                if (method == null || method.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + timer.owner.GetType().Name + "." + timer.methodName + " couldn't be called.");
                else
                    Call(timer.owner, method, null);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
                s_TimedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            else if (!s_DestroyQueue.Contains(obj))
                s_DestroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
                if (s_TimedDestroys[i].Value <= Time.s_Time + 1e-6)
                {
                    QueueDestroy(s_TimedDestroys[i].Key, 0f);
                    s_TimedDestroys.RemoveAt(i);
                }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                ForEachComponent(go, Sleep);
                ForEachComponent(go, c =>
                {
                    if (c.m_Awoken)
                        Send(c, "OnDestroy");
                });
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null)
                    parent.m_Children.Remove(go.m_Transform);
                Kill(go);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                Sleep(c);
                if (c.m_Awoken)
                    Send(c, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                Kill(c);
            }
            else
                obj.m_Destroyed = true;
        }

        private static void ForEachComponent(GameObject go, Action<Component> action)
        {
            foreach (Component c in go.m_Components.ToArray())
                action(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                ForEachComponent(child.m_GameObject, action);
        }

        private static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components)
                Kill(c);
            foreach (Transform child in go.m_Transform.m_Children)
                Kill(child.m_GameObject);
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        private static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_Scripts.Remove(mb);
                s_PendingStarts.Remove(mb);
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        internal static void AddOperation(AsyncOperation operation)
        {
            lock (s_Operations)
                s_Operations.Add(operation);
        }

        internal static void OperationDone() { s_OperationSignal.Set(); }

        private static bool AnyOperationDone()
        {
            lock (s_Operations)
                return s_Operations.Exists(o => o.isDone);
        }

        // While work is in flight and none is done, a frame waits up to its own length in real time,
        // so virtual time does not run ahead of the requests.
        private static void WaitForOperations()
        {
            lock (s_Operations)
                if (s_Operations.Count == 0)
                    return;
            if (AnyOperationDone())
                return;
            s_OperationSignal.Reset();
            if (!AnyOperationDone())
                s_OperationSignal.Wait(TimeSpan.FromSeconds(DeltaTime));
        }

        private static void RaiseCompletedOperations()
        {
            List<AsyncOperation> done = new List<AsyncOperation>();
            lock (s_Operations)
                for (int i = 0; i < s_Operations.Count; i++)
                    if (s_Operations[i].isDone)
                    {
                        done.Add(s_Operations[i]);
                        s_Operations.RemoveAt(i--);
                    }
            foreach (AsyncOperation operation in done)
            {
                try
                {
                    operation.RaiseCompleted();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
