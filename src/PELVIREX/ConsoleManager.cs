/*
 * The in-app console: the log is shown as lines of "<type> <message>", and a line typed into the
 * input runs the ConsoleCommand whose key is its first word, with the rest of the line as the
 * argument (for example "set volume 50" runs the command "set" with "volume 50").
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class ConsoleManager : MonoBehaviour
    {
        /// <summary>
        /// While true, typed commands are not run.
        /// </summary>
        public static bool Blocking;

        static ConsoleManager self;

        public List<ConsoleCommand> commands = new List<ConsoleCommand>();
        public InputField input;
        public Transform linesContainer;
        public Text linePrefab;

        void Awake()
        {
            self = this;
            Application.logMessageReceived += OnLog;
            if (input != null)
                input.onEndEdit.AddListener(Execute);
        }

        /// <summary>
        /// Stops showing the log; called before the scene is reloaded, because the log event
        /// outlives the scene.
        /// </summary>
        public static void RemoveFromListener()
        {
            if (self != null)
                Application.logMessageReceived -= self.OnLog;
        }

        public static void InsertTextToConsole(string text)
        {
            if (self != null && self.input != null)
                self.input.text = text;
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            if (linePrefab == null || linesContainer == null)
                return;
            Text line = Instantiate(linePrefab, linesContainer);
            line.gameObject.SetActive(true);
            line.text = type + " " + message;
        }

        public void Execute(string line)
        {
            if (Blocking || string.IsNullOrEmpty(line))
                return;
            int space = line.IndexOf(' ');
            string key = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1);
            ConsoleCommand command = commands.Find(c => c.key == key);
            if (command == null)
            {
                Debug.Log("Unknown command: " + key);
                return;
            }
            command.unityevent.Invoke(argument);
        }
    }
}
