// Part of the engine stand-in: AudioClip (samples in memory, WAV decoding) and AudioSource (plays in time, makes no sound).
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Clips keep their samples in memory, and AudioSource only tracks the play position against
    /// the virtual realtimeSinceStartup, so nothing is heard, unlike Unity.
    /// </summary>
    public sealed class AudioClip : Object
    {
        float[] sampleData;

        AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, sampleData = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(sampleData, start, data, 0, Math.Max(0, Math.Min(data.Length, sampleData.Length - start)));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, sampleData, start, Math.Max(0, Math.Min(data.Length, sampleData.Length - start)));
            return true;
        }

        protected internal override Object CloneAsset()
        {
            AudioClip copy = (AudioClip)base.CloneAsset();
            copy.sampleData = (float[])sampleData.Clone();
            return copy;
        }

        // Reads a RIFF/WAVE file of 8, 16, 24 or 32 bit PCM or 32 bit float samples; null when it is none.
        internal static AudioClip FromWav(byte[] bytes, string name)
        {
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
                return null;
            int format = 0, channels = 0, rate = 0, bits = 0;
            int position = 12;
            while (position + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, position, 4);
                int size = BitConverter.ToInt32(bytes, position + 4);
                position += 8;
                if (id == "fmt " && position + 16 <= bytes.Length)
                {
                    format = BitConverter.ToInt16(bytes, position);
                    channels = BitConverter.ToInt16(bytes, position + 2);
                    rate = BitConverter.ToInt32(bytes, position + 4);
                    bits = BitConverter.ToInt16(bytes, position + 14);
                }
                else if (id == "data" && channels > 0 && bits % 8 == 0 && bits > 0)
                {
                    int width = bits / 8;
                    int count = Math.Min(size < 0 ? int.MaxValue : size, bytes.Length - position) / width / channels * channels;
                    AudioClip clip = Create(name, count / channels, channels, rate, false);
                    for (int i = 0; i < count; i++)
                    {
                        int p = position + i * width;
                        clip.sampleData[i] = bits == 8 ? (bytes[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(bytes, p) / 32768f
                            : bits == 24 ? ((bytes[p] << 8 | bytes[p + 1] << 16 | bytes[p + 2] << 24) >> 8) / 8388608f
                            : format == 3 ? BitConverter.ToSingle(bytes, p)
                            : BitConverter.ToInt32(bytes, p) / 2147483648f;
                    }
                    return clip;
                }
                position += size + (size & 1);
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Volume = 1;
        [SerializeField] float m_Pitch = 1;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        bool playing;
        bool paused;
        float startTime;
        float startOffset;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }

        // Seconds played since Play, on the unscaled clock, as sound ignores Time.timeScale.
        float played => startOffset + (paused ? 0 : (Time.realtimeSinceStartup - startTime) * Math.Abs(m_Pitch));

        public bool isPlaying => playing && !paused && clip != null && (loop || played < clip.length);

        public float time
        {
            get
            {
                if (!playing || clip == null || clip.length <= 0)
                    return 0;
                return loop ? played % clip.length : Math.Min(played, clip.length);
            }
            set
            {
                startOffset = value;
                startTime = Time.realtimeSinceStartup;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            time = 0;
        }

        /// <summary>
        /// These bodies are empty here, whereas Unity plays the clip alongside whatever the source
        /// is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Pause()
        {
            if (!playing || paused)
                return;
            startOffset = played;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }
}
