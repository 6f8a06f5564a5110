// Stand-in for the RTVoice text-to-speech plug-in's Speaker: a voice list, and speech that is recorded, not voiced, with its start and end raised on later frames.
using System;
using System.Collections.Generic;
using Crosstales.RTVoice.Model;
using UnityEngine;

namespace Crosstales.RTVoice
{
    public delegate void SpeakStart(Wrapper wrapper);
    public delegate void SpeakComplete(Wrapper wrapper);

    public static class Speaker
    {
        // The device's voices; a host may change the list to stand for another device.
        public static List<Voice> Voices { get; } = new List<Voice>() { new Voice("Polski", "pl-PL"), new Voice("English", "en-US") };

        // For tests: each spoken wrapper as it was when handed over, in order.
        public static readonly List<Wrapper> Spoken = new List<Wrapper>();

        public static event SpeakStart OnSpeakStart;
        public static event SpeakComplete OnSpeakComplete;

        class Utterance
        {
            public Wrapper wrapper;
            public float length;
            public bool started;
            public float end;
        }

        // Raises the events in the frame loop, one utterance after another.
        class Runner : MonoBehaviour
        {
            void Update()
            {
                if (queue.Count == 0)
                    return;
                Utterance u = queue[0];
                if (!u.started)
                {
                    u.started = true;
                    u.end = Time.time + u.length;
                    OnSpeakStart?.Invoke(u.wrapper);
                }
                else if (Time.time >= u.end)
                {
                    queue.RemoveAt(0);
                    OnSpeakComplete?.Invoke(u.wrapper);
                }
            }
        }

        static readonly List<Utterance> queue = new List<Utterance>();
        static Runner runner;

        public static bool isTTSAvailable { get { return Voices.Count > 0; } }

        public static List<Voice> VoicesForCulture(string culture, bool isFuzzy = false)
        {
            string wanted = culture.Replace('_', '-').ToLowerInvariant();
            return Voices.FindAll(v => isFuzzy ? v.Culture.Replace('_', '-').ToLowerInvariant().StartsWith(wanted) : v.Culture == culture);
        }

        public static void SpeakNative(Wrapper wrapper)
        {
            Speak(wrapper);
        }

        public static void Speak(Wrapper wrapper)
        {
            if (runner == null)
            {
                queue.Clear();
                GameObject go = new GameObject("RTVoice");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            Spoken.Add(new Wrapper(wrapper.Text, wrapper.Voice, wrapper.Rate, 1, wrapper.Volume, null));
            queue.Add(new Utterance() { wrapper = wrapper, length = ApproximateSpeechLength(wrapper.Text, wrapper.Rate) });
        }

        // Stops what is spoken and drops what waits; no completion is raised for them.
        public static void Silence()
        {
            queue.Clear();
        }

        // Seconds: the words at wordsPerMinute, faster by rate, times timeFactor.
        public static float ApproximateSpeechLength(string text, float rate = 1f, float wordsPerMinute = 175f, float timeFactor = 0.9f)
        {
            int words = string.IsNullOrEmpty(text) ? 0 : text.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Length;
            return words * 60f / (wordsPerMinute * rate) * timeFactor;
        }
    }
}
