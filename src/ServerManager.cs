/*
 * Runs every network request as a coroutine on one instance, self, which Awake sets. Each request
 * is wrapped in a Transaction and filed under its transaction id, if it has one. Send then polls
 * the request each frame and reports progress. When the request finishes, Send runs a closure that
 * reads the result and calls the caller's callback. Download runs Send for one file after another
 * inside its own coroutine. Every static method except DisposeCollection dereferences self without
 * a check, so none can be called before Awake.
 */
using PELVIREX;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

// Every request to the server goes through here. Requests sent with a transaction id form a
// collection: DisposeCollection aborts them and their callbacks never run.
public class ServerManager : MonoBehaviour
{
    /// <summary>
    /// The last instance to run Awake is the one that all static calls use.
    /// </summary>
    public static ServerManager self;

    // Gets the progress of a download whose caller passed no progress method.
    public FloatMethod defaultProgSMStream;

    /// <summary>
    /// Given to Send only by SendForm, and only when silent is false. Downloads use their own
    /// progress method instead.
    /// </summary>
    FloatMethod uploadStatus;
    FloatMethod downloadStatus;

    /// <summary>
    /// Maps a transaction id to its running transactions. An entry is removed when its last
    /// transaction finishes in Send, or when DisposeCollection takes the whole entry.
    /// </summary>
    Dictionary<string, List<Transaction>> collections = new Dictionary<string, List<Transaction>>();

    class Transaction
    {
        public UnityWebRequest request;
        /// <summary>
        /// Set only by DisposeCollection. Send and DownloadFiles check it to stop without running
        /// their completion code.
        /// </summary>
        public bool disposed;
    }

    void Awake()
    {
        self = this;
    }

    // The first method gets the upload progress of a form, the second the download progress of its answer.
    public static void SetStatusMethods(FloatMethod upload, FloatMethod download)
    {
        self.uploadStatus = upload;
        self.downloadStatus = download;
    }

    /// <summary>
    /// Wraps one key and value in a form; the other arguments pass through unchanged.
    /// </summary>
    public static void SendField(string key, string value, string url, bool silent = false, ResponseMethod callBackFunc = null, string transactionID = null)
    {
        WWWForm form = new WWWForm();
        form.AddField(key, value);
        SendForm(form, url, silent, callBackFunc, transactionID);
    }

    // Posts the form. The callback gets true and the answer's text, or false and the error.
    // Unless silent, the status methods show the transfer. A timeout of 0 waits for ever.
    public static void SendForm(WWWForm form, string url, bool silent = false, ResponseMethod callBackFunc = null, string transactionID = null, int timeout = 30)
    {
        UnityWebRequest request = UnityWebRequest.Post(url, form);
        request.timeout = timeout;
        // The transaction is registered before the coroutine starts, so DisposeCollection can
        // abort it even before its first frame.
        Transaction t = self.AddTransaction(request, transactionID);
        self.StartCoroutine(self.Send(t, transactionID, silent ? null : self.uploadStatus, silent ? null : self.downloadStatus, () =>
        {
            // With no callback, the request is still sent and tracked; only the reporting is
            // skipped.
            if (callBackFunc == null)
                return;
            // On failure the error is replaced by "" when it is null, so the callback never
            // receives null text.
            if (request.result == UnityWebRequest.Result.Success)
                callBackFunc(true, request.downloadHandler.text);
            else
                callBackFunc(false, request.error ?? "");
        }));
    }

    public static void GetBytesFromServer(string url, BoolBytesMethod callBackFunc, FloatMethod progress = null, string transactionID = null)
    {
        // No timeout is set here, so a byte download has no time limit.
        UnityWebRequest request = UnityWebRequest.Get(url);
        Transaction t = self.AddTransaction(request, transactionID);
        // A GET reports no upload progress. Download progress goes to the caller's method, or to
        // defaultProgSMStream when the caller passes none.
        self.StartCoroutine(self.Send(t, transactionID, null, progress ?? self.defaultProgSMStream, () =>
        {
            if (request.result == UnityWebRequest.Result.Success)
                callBackFunc(true, request.downloadHandler.data);
            else
                callBackFunc(false, null);
        }));
    }

    // The texture is null when the answer is not an image.
    public static void GetTextureFromServer(string url, BoolTexture2DMethod callBackFunc, FloatMethod progress = null, string customTransactionID = null)
    {
        GetBytesFromServer(url, (success, bytes) =>
        {
            if (!success)
            {
                callBackFunc(false, null);
                return;
            }
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            // LoadImage resizes the 1x1 texture to the image. When decoding fails, the texture is
            // destroyed but success stays true, so callers must check the texture, not the flag.
            if (!texture.LoadImage(bytes))
            {
                Destroy(texture);
                texture = null;
            }
            callBackFunc(true, texture);
        }, progress, customTransactionID);
    }

    // Downloads baseUrl + name of each name into localDir, one after another. Files already there are
    // kept unless overwrite. The callback gets true when every file is there.
    public static void Download(List<string> names, string baseUrl, string localDir, BoolMethod callBackFunc, FilesProgressMethod progress = null, bool overwrite = false, string transactionID = null)
    {
        // The list is copied, so later changes to the caller's list do not affect the loop.
        self.StartCoroutine(self.DownloadFiles(new List<string>(names), baseUrl, localDir, callBackFunc, progress, overwrite, transactionID));
    }

    IEnumerator DownloadFiles(List<string> names, string baseUrl, string localDir, BoolMethod callBackFunc, FilesProgressMethod progress, bool overwrite, string transactionID)
    {
        Directory.CreateDirectory(localDir);
        // Stays true when every file is skipped or the list is empty, so the callback then gets
        // true.
        bool all = true;
        for (int i = 0; i < names.Count; i++)
        {
            string path = Path.Combine(localDir, names[i]);
            if (overwrite || !File.Exists(path))
            {
                // Captures this pass's index for the progress lambda, which runs on later frames.
                int counter = i;
                UnityWebRequest request = UnityWebRequest.Get(baseUrl + names[i]);
                Transaction t = AddTransaction(request, transactionID);
                bool ok = false;
                // Yielding the Send coroutine waits for this file before the next starts.
                yield return Send(t, transactionID, null, (p) =>
                {
                    // Overall progress is the finished files plus this file's fraction: file index
                    // 1 of 4 at half gives (1 + 0.5) / 4 = 0.375.
                    if (progress != null)
                        progress((counter + p) / names.Count, counter, names.Count);
                    else if (defaultProgSMStream != null)
                        defaultProgSMStream((counter + p) / names.Count);
                }, () =>
                {
                    // A failed file is not written. The loop goes on with the next file, and all
                    // becomes false.
                    ok = request.result == UnityWebRequest.Result.Success;
                    if (ok)
                        File.WriteAllBytes(path, request.downloadHandler.data);
                });
                // After DisposeCollection, the loop stops and the callback never runs.
                if (t.disposed)
                    yield break;
                all &= ok;
            }
            // Reported for skipped files too: after index 0 of 4 it reports 0.25, 1, 4.
            if (progress != null)
                progress((i + 1f) / names.Count, i + 1, names.Count);
        }
        if (callBackFunc != null)
            callBackFunc(all);
    }

    // Aborts every request of the collection; their callbacks do not run.
    public static void DisposeCollection(string id)
    {
        List<Transaction> list;
        if (self == null || !self.collections.TryGetValue(id, out list))
            return;
        // The entry is removed before the aborts, so the loop in Send finds no list for these
        // transactions.
        self.collections.Remove(id);
        foreach (Transaction t in list)
        {
            t.disposed = true;
            // Abort ends the request. Send then sees disposed, leaves the loop and skips done.
            t.request.Abort();
        }
    }

    Transaction AddTransaction(UnityWebRequest request, string transactionID)
    {
        Transaction t = new Transaction() { request = request };
        // A null id leaves the transaction untracked, so nothing can dispose it.
        if (transactionID != null)
        {
            if (!collections.ContainsKey(transactionID))
                collections.Add(transactionID, new List<Transaction>());
            collections[transactionID].Add(t);
        }
        return t;
    }

    IEnumerator Send(Transaction t, string transactionID, FloatMethod upload, FloatMethod download, VoidMethod done)
    {
        UnityWebRequest request = t.request;
        request.SendWebRequest();
        // Each frame reports upload progress while the upload is below 1, then download progress.
        // At most one method is called per frame.
        while (!request.isDone && !t.disposed)
        {
            if (upload != null && request.uploadProgress < 1f)
                upload(request.uploadProgress);
            else if (download != null)
                download(request.downloadProgress);
            yield return null;
        }

        if (!t.disposed)
        {
            // Both methods end at 1, even if polling never got there.
            if (upload != null) upload(1f);
            if (download != null) download(1f);
            if (transactionID != null && collections.ContainsKey(transactionID))
            {
                collections[transactionID].Remove(t);
                if (collections[transactionID].Count == 0)
                    collections.Remove(transactionID);
            }
            // Runs before Dispose, so callbacks can still read the result, text and data.
            done();
        }
        request.Dispose();
    }
}
