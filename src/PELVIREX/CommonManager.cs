/*
 * The scene's service object. Its Start calls OnAppStart and then OnLateAppStart on every
 * MonoBehaviourPELVIREX, inactive ones too. Its statics run delayed or repeated calls as
 * coroutines, and its Update hands finished background work (Async) back to the main thread and
 * serves a few queued file reads (IO.AddRequest) each frame.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace PELVIREX
{
    public class CommonManager : MonoBehaviour
    {
        public static CommonManager self;

        void Awake()
        {
            self = this;
        }

        void Start()
        {
            UnityEngine.Object[] found = Resources.FindObjectsOfTypeAll(typeof(MonoBehaviourPELVIREX));
            foreach (UnityEngine.Object o in found)
                ((MonoBehaviourPELVIREX)o).OnAppStart();
            foreach (UnityEngine.Object o in found)
                ((MonoBehaviourPELVIREX)o).OnLateAppStart();
        }

        void Update()
        {
            Async.RunFinished();
            IO.DoRequests();
        }

        public static string GetUniqueString()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Runs the method after delay seconds, or on the next frame when no delay is given. The
        /// coroutine runs on host when given, so it stops with host, otherwise on this object.
        /// </summary>
        public static void Coroutine(VoidMethod method, float? delay = null, MonoBehaviour host = null)
        {
            (host != null ? host : self).StartCoroutine(Delayed(method, delay));
        }

        /// <summary>
        /// Calls the method at once and then once a frame for as long as it returns true.
        /// </summary>
        public static void Coroutine(ReturnBoolMethod method)
        {
            self.StartCoroutine(Repeated(method));
        }

        static IEnumerator Delayed(VoidMethod method, float? delay)
        {
            if (delay.HasValue)
                yield return new WaitForSeconds(delay.Value);
            else
                yield return null;
            method();
        }

        static IEnumerator Repeated(ReturnBoolMethod method)
        {
            while (method())
                yield return null;
        }

        public static void TurnOff()
        {
            Application.Quit();
        }

        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }

    public static class Async
    {
        static ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        /// <summary>
        /// Runs work(arg) on a worker thread; done gets its result on the main thread (in
        /// CommonManager's Update). If work throws, the exception is logged and passed to onError
        /// instead, when it is given.
        /// </summary>
        public static void OperationToDo(Func<object, object> work, object arg, ObjectMethod done, ObjectMethod onError = null)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                object result;
                try
                {
                    result = work(arg);
                }
                catch (Exception e)
                {
                    finished.Enqueue(() =>
                    {
                        Debug.LogError(e.ToString());
                        if (onError != null)
                            onError(e);
                    });
                    return;
                }
                finished.Enqueue(() =>
                {
                    if (done != null)
                        done(result);
                });
            });
        }

        internal static void RunFinished()
        {
            Action action;
            while (finished.TryDequeue(out action))
                action();
        }
    }
}
