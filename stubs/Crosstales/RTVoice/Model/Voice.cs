// Stand-in for the RTVoice text-to-speech plug-in's Voice model (a voice's name and culture).
namespace Crosstales.RTVoice.Model
{
    public class Voice
    {
        public string Name;
        public string Culture;

        public Voice(string name, string culture)
        {
            Name = name;
            Culture = culture;
        }
    }
}
