/*
 * Describes a file read to run later: Do loads the named file's bytes and passes them with the
 * stored object to the callback, while Cancel passes null bytes instead, so every callback must
 * accept null.
 */
using UnityEngine;
using System;

namespace PELVIREX
{
    public class Request
    {
        string name;
        object obj;
        BytesObjMethod method;
        public object MyObject { get { return obj; } }

        /// <summary>
        /// A missing callback is rejected at once, but an empty name is only logged and fails
        /// later, inside Do.
        /// </summary>
        public Request(string name, BytesObjMethod method, object obj)
        {
            if (method == null) throw new Exception("No method in request");
            if (string.IsNullOrEmpty(name)) Debug.Log("The name is null or empty");
            this.obj = obj;
            this.name = name;
            this.method = method;
        }

        public void Cancel()
        {
            if (method != null)
                method(null, obj);
        }
        public void Do()
        {
            // Exceptions from the read or from the callback are caught and logged; after a failed
            // read the callback gets null bytes, as after Cancel.
            bool read = false;
            try
            {
                if (method != null)
                {
                    byte[] bytes = IO.BytesFromFile(name);
                    read = true;
                    method(bytes, obj);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Requested object is null! " + e);
                if (!read)
                    Cancel();
            }
        }
    }
}
