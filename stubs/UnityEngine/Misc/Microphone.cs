// Part of the engine stand-in: Microphone; no device unless the host plugs one in, and a device records silence.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Microphone
    {
        // Host hook: the names of the plugged-in devices (none by default).
        public static List<string> HostDevices { get; set; } = new List<string>();

        class Recording
        {
            public AudioClip clip;
            public bool loop;
            public float start;
        }

        static readonly Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();

        public static string[] devices => HostDevices.ToArray();

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string device = Find(deviceName);
            if (device == null)
            {
                Debug.LogError("Starting Microphone failed. No such device: " + deviceName);
                return null;
            }
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recordings[device] = new Recording { clip = clip, loop = loop, start = Time.realtimeSinceStartup };
            return clip;
        }

        public static void End(string deviceName)
        {
            string device = Find(deviceName);
            if (device != null)
                recordings.Remove(device);
        }

        public static bool IsRecording(string deviceName)
        {
            Recording recording = Get(deviceName);
            return recording != null && (recording.loop || Time.realtimeSinceStartup - recording.start < recording.clip.length);
        }

        public static int GetPosition(string deviceName)
        {
            Recording recording = Get(deviceName);
            if (recording == null || recording.clip.samples == 0)
                return 0;
            // The position follows wall-clock time since Start, not samples actually captured as
            // in Unity. For example, 2 s after Start at 44100 Hz gives 88200, wrapped by the clip
            // length when looping and capped at it otherwise.
            int position = (int)((Time.realtimeSinceStartup - recording.start) * recording.clip.frequency);
            return recording.loop ? position % recording.clip.samples : Math.Min(position, recording.clip.samples);
        }

        static Recording Get(string deviceName)
        {
            string device = Find(deviceName);
            return device != null && recordings.TryGetValue(device, out Recording recording) ? recording : null;
        }

        // An empty name means the default (first) device, as in the engine.
        static string Find(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
                return HostDevices.Count > 0 ? HostDevices[0] : null;
            return HostDevices.Contains(deviceName) ? deviceName : null;
        }
    }
}
