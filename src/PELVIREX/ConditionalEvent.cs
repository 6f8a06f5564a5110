using System.Collections.Generic;

namespace PELVIREX {
    public class ConditionalEvent {

        public List<ConditionDelegate> listeners = new List<ConditionDelegate>();
        public ConditionAsyncDelegate asyncListener;

        public void AddCondition(ConditionDelegate method) {
            listeners.Add(method);
        }
        public void SetAsyncCondition(ConditionAsyncDelegate method) {
            asyncListener = method;
        }


        public delegate bool ConditionDelegate(System.Object value);
        public delegate void ConditionAsyncDelegate(System.Object value, VoidMethod method);

        bool goAhead;
        VoidMethod Callback;

        /// <summary>
        /// Check if listeners agree. Best when the explicit calls asks if you want to do something
        /// </summary>
        /// <param name="callback">Method called when all listeners agrees</param>
        /// <param name="allOrNothing">When false, if one listener agrees, OK.</param>
        public void CheckConditions(VoidMethod callback, System.Object value, bool allOrNothing = true) {
            Callback = callback;
            //All needs to be true
            if (allOrNothing) {
                goAhead = true;
                for (int i = 0; i < listeners.Count; i++) {
                    goAhead = goAhead && listeners[i](value);
                }
            }
            //One true to continue
            else {
                goAhead = false;
                for (int i = 0; i < listeners.Count; i++) {
                    goAhead = goAhead || listeners[i](value);
                }
            }

            if (goAhead) {
                if (callback != null) {
                    if (asyncListener == null) {
                        callback();
                    }
                    else {
                        asyncListener(value, callback);
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class BoolEvent : UnityEngine.Events.UnityEvent<bool> { }

}
