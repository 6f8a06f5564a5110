// Stand-in for the RTVoice text-to-speech plug-in's Wrapper model (a text with the voice, rate and volume to speak it with).
using UnityEngine;

namespace Crosstales.RTVoice.Model
{
    public class Wrapper
    {
        public string Text { get; set; }
        public Voice Voice { get; set; }
        public float Rate { get; set; }
        public float Volume { get; set; }

        public Wrapper(string text, Voice voice, float rate, float pitch, float volume, AudioSource source)
        {
            Text = text;
            Voice = voice;
            Rate = rate;
            Volume = volume;
        }
    }
}
