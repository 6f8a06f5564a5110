/*
 * Android storage helpers: the user's storage and Downloads folders, and the storage permission.
 * Off Android there is no permission to ask for, and the storage is the user's home folder.
 */
using System;
using System.IO;

public static class AndroidJavaUti
{
    public static string ExternalStorage
    {
        get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
    }

    public static string DownloadsStorage
    {
        get { return Path.Combine(ExternalStorage, "Downloads"); }
    }

    public static class URL
    {
        public static void GetUrlPermission(string path)
        {
        }
    }
}
