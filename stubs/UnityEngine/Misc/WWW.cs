// Part of the engine stand-in: WWW, the old request object, carried by a UnityWebRequest as in the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            request = UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, new Dictionary<string, string>())
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            UploadHandler upload = postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), upload);
            foreach (KeyValuePair<string, string> header in headers)
                request.SetRequestHeader(header.Key, header.Value);
            request.SendWebRequest();
        }

        public override bool keepWaiting => !isDone;
        public string url => request.url;
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public float uploadProgress => request.uploadProgress;
        public string text => isDone ? request.downloadHandler.text ?? "" : "";
        public byte[] bytes => isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];

        public string error
        {
            get
            {
                if (!isDone || request.result == UnityWebRequest.Result.Success)
                    return null;
                if (request.result == UnityWebRequest.Result.ProtocolError)
                    return request.error.Substring("HTTP/1.1 ".Length);
                return request.error;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                if (isDone)
                    result.LoadImage(bytes);
                return result;
            }
        }

        public AudioClip GetAudioClip()
        {
            return GetAudioClip(true, false);
        }

        public AudioClip GetAudioClip(bool threeD)
        {
            return GetAudioClip(threeD, false);
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            // The stream flag is ignored, and the clip is built only from the finished bytes.
            // Unity can instead stream the clip while it downloads.
            return isDone ? AudioClip.FromWav(bytes, "") : null;
        }

        public void Dispose()
        {
            request.Dispose();
        }
    }
}
