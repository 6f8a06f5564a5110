// Stand-in for the Crosstales file-browser plug-in's FileBrowser: no native dialog; APP_FILE_DIALOG names the answer, unset cancels.
using System;
using System.IO;

namespace Crosstales.FB
{
    public static class FileBrowser
    {
        const string answerVariable = "APP_FILE_DIALOG";

        public static string OpenSingleFile(string title, string directory, params ExtensionFilter[] extensions)
        {
            string[] paths = OpenFiles(title, directory, extensions);
            return paths.Length > 0 ? paths[0] : null;
        }

        public static string[] OpenFiles(string title, string directory, params ExtensionFilter[] extensions)
        {
            string answer = Environment.GetEnvironmentVariable(answerVariable);
            if (string.IsNullOrEmpty(answer))
                return new string[0];
            return answer.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string OpenSingleFolder(string title, string directory)
        {
            return OpenSingleFile(title, directory);
        }

        // A folder as the answer takes the default name, with the first filter's extension when it has none.
        public static string SaveFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string path = OpenSingleFile(title, directory);
            if (path == null || !Directory.Exists(path))
                return path;
            string name = defaultName;
            if (!Path.HasExtension(name) && extensions != null && extensions.Length > 0 && extensions[0].Extensions.Length > 0 && extensions[0].Extensions[0] != "*")
                name += "." + extensions[0].Extensions[0];
            return Path.Combine(path, name);
        }
    }
}
