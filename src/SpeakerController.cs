/*
 * Sets up text-to-speech and speaks text on request. Start runs CheckVoices, which retries
 * CheckAvaibility about once a second until TTS has voices. InitializeSpeaker then matches the
 * saved voice setting against the current voice list, stores the result in Settings and calls
 * Initialize to build the shared Wrapper. After that, the static Read, GetSpeakTime, TryToSpeak
 * and Silencio use that wrapper together with the static isReading and isReady flags. A resume
 * from background repeats the whole check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Crosstales.RTVoice;
using Crosstales.RTVoice.Model;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using Voice = Crosstales.RTVoice.Model.Voice;

public class SpeakerController : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and by the static methods. It stays null until Initialize runs with
    /// isReady set, so Read and GetSpeakTime need a successful setup first.
    /// </summary>
    private static Wrapper wrapper;
    public SpeakerSettings speakerSettings;
    public GameObject adnroidButtonPrefab;
    /// <summary>
    /// isReading is set before speech starts and is cleared by Silencio or by the OnSpeakComplete
    /// handler. isReady holds the result of the last CheckAvaibility call.
    /// </summary>
    private static bool isReading = false;
    private static bool isReady = false;

    /// <summary>
    /// Per-instance guard so the Settings change listeners are registered once, even when the voice
    /// check runs again after a resume.
    /// </summary>
    private bool isListenersInitialized = false;


    /// <summary>
    /// Retries left for CheckVoices. Starting from 5, the check runs six times about one second
    /// apart before it gives up.
    /// </summary>
    private int speakerTries = 5;

    /// <summary>
    /// Static, so the no-TTS and no-audio warnings from Read each appear at most once per session.
    /// </summary>
    private static bool showedMessageNoTTS = false;
    private static bool showeMessageNoAudio = false;

    public AudioSource aSource;
    /// <summary>
    /// The coroutine is started by name so that OnApplicationPause can stop it with the same
    /// string.
    /// </summary>
    private void Start()
    {
        speakerTries = 5;
        isReading = false;
        isReady = false;
        StartCoroutine("CheckVoices");
    }

    /// <summary>
    /// Maps a full language name to a culture code by comparing it case-insensitively with each
    /// culture's DisplayName. For example, "english" against the display name "English" returns
    /// "en". The first match in enumeration order wins, and defaultValue is returned when nothing
    /// matches.
    /// </summary>
    public static string GetShortLanguageNameFromFull(string name, string defaultValue="")
    {
        CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
        foreach(CultureInfo c in cultures)
        {
            
            if (c.DisplayName.ToLower() == name.ToLower()){
                return c.Name;
            }
            
        }
        return defaultValue;
    }

    private void InitializeSpeaker()
    {
        // Logging only: reports the total voice count, every voice name, and the pl-PL voices
        // found by VoicesForCulture.
        Extensions.Log(Speaker.Voices.Count, "Voices count: ");
        Speaker.Voices.ForEach(delegate (Voice o)
        {
            Extensions.Log(o.Name, "Voice name: ");
        });

        Extensions.Log(Speaker.VoicesForCulture("pl-PL", true).Count, "Cultures count: ");

        Speaker.VoicesForCulture("pl-PL", true).ForEach(delegate (Voice o)
        {
            Extensions.Log(o.Name, "Voice pl-PL name: ");
        });







        // isReady comes from CheckAvaibility. When it is false, the voices setting gets a single
        // placeholder entry and no handlers or listeners are set up.
        if (!isReady)
        {
            Information.Create("Uwaga", "Brak dostępnych lektorów dla modułu TTS. Odczytywanie wiadomości oraz powiadomień będzie niemożliwe.", null, Information.InfoType.Info);
            Settings.AddVariantsObj(new VariantsObj("voices", new List<string>() { "brak" }), "voiceSettings");
            return;
        }

        // These handlers keep isReading in step with the plugin's speech events, so IsReading and
        // Silencio see whether speech is running.
        Speaker.OnSpeakComplete += delegate (Wrapper a)
        {
            isReading = false;
        };

        Speaker.OnSpeakStart += delegate (Wrapper a)
        {
            isReading = true;
        };

        // Labels use the form "Name (Culture)", the same form GetVoiceIdByFullName matches, so a
        // saved label can be found again in a later voice list.
        List<string> names = new List<string>();
        foreach (Voice voice in Speaker.Voices)
        {
            names.Add(voice.Name + " (" + voice.Culture + ")");
        }
        // Reconciles the saved selection with the current voice list, whose order may differ.
        // Example: saved ["A (en-US)", "B (pl-PL)"] with current 1, and new voices [B (pl-PL), C
        // (de-DE)]. Voice 1 is now "C (de-DE)", which differs from "B (pl-PL)". The old label is
        // then found at index 0, so currentId becomes 0.
        VariantsObj voices = Settings.GetVariantsObj("voices");
        if (voices != null)
        {
            int currentId = voices.current;
            Voice currentVoice = GetVoiceById(currentId);
            if (currentVoice != null)
            {
                if (voices.variants.Count > currentId)
                {
                    string oldFullName = voices.variants[currentId];
                    string newCurrentFullName = currentVoice.Name + " (" + currentVoice.Culture + ")";

                    if (newCurrentFullName != oldFullName)
                    {
                        Extensions.Log("Database of voices changed", "");
                        int foundId = GetVoiceIdByFullName(oldFullName);
                        // The previously chosen voice no longer exists, so the choice falls back
                        // to the app language.
                        if (foundId == -1)
                        {
                            currentId = GetAutoLanguageId();
                        }
                        else
                        {
                            Extensions.Log("Voice id overided by new but with the same language", "");
                            currentId = foundId;
                        }
                    }
                }
                else
                {
                    // The saved list is shorter than the index, so there is no stored label to
                    // compare.
                    Extensions.Log("Current language id exceeded current array", "");
                    currentId = GetAutoLanguageId();
                }
            }
            else
            {
                // The saved index is at or past the end of the current voice list.
                Extensions.Log("Language on currentID is null", "");
                currentId = GetAutoLanguageId();
            }

            // The saved settings object is replaced with the fresh labels and the reconciled index
            // before Initialize reads it.
            Settings.AddVariantsObj(new VariantsObj("voices", names, currentId), "voiceSettings", true);
            SetAndroidButton();
        }
        else
        {
            // No saved voice setting exists yet, so the voice is chosen by app language.
            Settings.AddVariantsObj(new VariantsObj("voices", names, GetAutoLanguageId()), "voiceSettings", true);
            SetAndroidButton();
        }
        // Builds the wrapper from the selection just stored.
        Initialize();


        // Each listener calls Initialize, which rebuilds the wrapper whenever the voice, volume or
        // reading tempo changes.
        if (!isListenersInitialized)
        {
            Settings.AddChangedEventListener(Initialize, "voices");
            Settings.AddChangedEventListener(Initialize, "volume");
            Settings.AddChangedEventListener(Initialize, "readingTempo");
            isListenersInitialized = true;
        }


    }

    /// <summary>
    /// Matches a short code such as "en" against culture strings containing "en-", for example
    /// "en-US". A culture string without a hyphen never matches.
    /// </summary>
    private bool HasVoiceByShortName(string shortName)
    {
        foreach(Voice voice in Speaker.Voices)
        {
            if(voice.Culture.Contains(shortName + "-")){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same test as HasVoiceByShortName, but returns the index of the first matching voice, or -1
    /// when none matches.
    /// </summary>
    private int GetFirstVoiceIdByShortName(string shortName)
    {
        foreach (Voice voice in Speaker.Voices)
        {
            if (voice.Culture.Contains(shortName + "-"))
            {
                return Speaker.Voices.IndexOf(voice);
            }
        }

        return -1;
    }


    /// <summary>
    /// Returns null when id is at or past the end of Speaker.Voices. InitializeSpeaker treats that
    /// as a lost selection.
    /// </summary>
    private Voice GetVoiceById(int id)
    {
        if (Speaker.Voices.Count > id)
        {
            return Speaker.Voices[id];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Reverses the "Name (Culture)" label built in InitializeSpeaker. Returns the first matching
    /// index, or -1.
    /// </summary>
    private int GetVoiceIdByFullName(string fullName)
    {
        foreach (Voice voice in Speaker.Voices)
        {
            string name = voice.Name + " (" + voice.Culture + ")";
            if (name == fullName)
            {
                return Speaker.Voices.IndexOf(voice);
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks a voice from the app language stored under the PlayerPrefs key "Lang", defaulting to
    /// "english". Example: "english" gives "en", and the first voice whose culture contains "en-"
    /// is chosen. If there is no such voice, index 0 is used.
    /// </summary>
    private int GetAutoLanguageId()
    {
        Extensions.Log("Auto language", "");

        string appLang = "english";

        if (PlayerPrefs.HasKey("Lang"))
        {
            appLang = PlayerPrefs.GetString("Lang");
        }

        string appLangShort = GetShortLanguageNameFromFull(appLang, "");
        // Names with no matching culture come back as the empty default and are treated as
        // English.
        if(appLangShort == "")
        {
            appLangShort = "en";
        }

        if (HasVoiceByShortName(appLangShort))
        {
            return GetFirstVoiceIdByShortName(appLangShort);
        }
        else
        {
            return 0; // wróć do pierwszego dostępnego
        }
    }

    private void SetAndroidButton()
    {
    }

    private bool wasBackground = false;
    /// <summary>
    /// Unity calls this with true on going to background and with false on return. Any call other
    /// than a resume after background sets wasBackground, and nothing clears it. So every later
    /// resume resets the retries and flags and runs the voice check again.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (!isPaused && wasBackground)
        {
            speakerTries = 5;
            isReading = false;
            isReady = false;
            // Stops any pending check before starting a new one, so two retry chains never run at
            // once.
            StopCoroutine("CheckVoices");


            StartCoroutine("CheckVoices");
        }
        else
        {
            wasBackground = true;
        }
    }

    /// <summary>
    /// Waits one second, then checks TTS. On success it runs InitializeSpeaker and stops. On
    /// failure it starts a new copy of itself while retries remain, then decrements the counter.
    /// From 5, the counts checked are 5, 4, 3, 2, 1 and 0; at 0 the voices setting gets a
    /// placeholder and a warning is shown.
    /// </summary>
    private IEnumerator CheckVoices()
    {
        yield return new WaitForSeconds(1);

        if (CheckAvaibility())
        {
            InitializeSpeaker();
            yield break;
        }

        if (speakerTries > 0)
            StartCoroutine("CheckVoices");
        else
        {
            Settings.AddVariantsObj(new VariantsObj("voices", new List<string>() { "brak" }), "voiceSettings");
            SetAndroidButton();
            Information.Create("Uwaga", "Brak dostępnych lektorów dla modułu TTS. Odczytywanie wiadomości oraz powiadomień będzie niemożliwe.", null, Information.InfoType.Info);
        }

        speakerTries--;
    }



    /// <summary>
    /// Waits frame by frame until the Settings UI has an instance keyed "voices". It then places
    /// the prefab inside it, resets its scale, and insets it by 15 units left and right and 10
    /// units top and bottom.
    /// </summary>
    IEnumerator SetButtonAndroid()
    {
        do
        {
            yield return null;
        }
        while (!Settings.self.instances.ContainsKey("voices"));

        GameObject button = Instantiate(adnroidButtonPrefab);
        button.transform.SetParent(Settings.self.instances["voices"].transform);
        RectTransform rect = button.GetComponent<RectTransform>();
        rect.localScale = Vector3.one;
        rect.offsetMin = new Vector2(15, 10);
        rect.offsetMax = new Vector2(-15, -10);
    }

    /// <summary>
    /// Sets isReady and reports whether TTS can be used. The first read of isTTSAvailable is inside
    /// a try, so an exception from the plugin counts as unavailable. An available engine with zero
    /// voices also counts as not ready.
    /// </summary>
    private bool CheckAvaibility()
    {
        try
        {
            bool bIsAvailable = Speaker.isTTSAvailable;
        }
        catch (System.Exception exc)
        {

            Debug.Log("RTVoice exception: " + exc.ToString());
            isReady = false;
            return false;
        }

        if (!Speaker.isTTSAvailable)
        {
            Extensions.Log("TTS not available", "");
            isReady = false;
            return false;
        }
        else if (Speaker.Voices.Count <= 0)
        {
            Extensions.Log("Voices count 0", "");
            isReady = false;
            return false;
        }
        
        isReady = true;
        return true;
    }
    /// <summary>
    /// Called at setup and by the Settings listeners. Loads volume and tempo through
    /// speakerSettings and builds a new wrapper with the voice at the selected index. The new
    /// wrapper starts with empty Text.
    /// </summary>
    public void Initialize()
    {
        if (isReady)
        {
            speakerSettings.Initialize();
            wrapper = new Wrapper("",Speaker.Voices[PELVIREX.Settings.GetVariantsObj("voices").current],speakerSettings.rate,1,speakerSettings.volume, aSource);
        }
        else
        {
            Information.Create((Lang.Get("alert_warning")), "Brak dostępnych lektorów dla modułu TTS. Odczytywanie wiadomości oraz powiadomień będzie niemożliwe.", null, Information.InfoType.Info);
        }
    }


    public static bool IsReading()
    {
        return isReading;
    }





    /// <summary>
    /// Estimates how long the text takes to speak at the current wrapper rate; the two further
    /// arguments are fixed constants. It needs the wrapper, so it works only after Initialize has
    /// succeeded.
    /// </summary>
    public static float GetSpeakTime(string text)
    {
        return Speaker.ApproximateSpeechLength(text,wrapper.Rate, 175, 0.9f);
    }

    /// <summary>
    /// The "audio" setting chooses the output mode. Index 1, also used when the setting is missing,
    /// allows speech; any other value only shows the warning, once.
    /// </summary>
    public static void Read(string text, bool stopIfTheSame=true)
    {
        int audioId = 1;
        if (PELVIREX.Settings.GetVariantsObj("audio") != null)
        {
            audioId = PELVIREX.Settings.GetVariantsObj("audio").current;
        }

        if (audioId == 1)
        {
            if (isReady)
            {
                if (string.IsNullOrEmpty(text) == false)
                {
                    // While speaking, new text interrupts and replaces the current speech. The
                    // same text stops it when stopIfTheSame is true, so a repeated call works as a
                    // toggle.
                    if (IsReading())
                    {
                        if (text != wrapper.Text)
                        {
                            Silencio();
                            wrapper.Text = text;
                            // Set before speaking so IsReading is true at once, before the
                            // plugin's start event fires.
                            isReading = true;
                            TryToSpeak();
                        }
                        else
                        {
                            if (stopIfTheSame)
                            {
                                Silencio();
                            }
                        }
                    }
                    else
                    {
                        Silencio();
                        isReading = true;
                        wrapper.Text = text;
                        TryToSpeak();
                    }

                }
                else
                {
                    // Null or empty text produces a short notice instead of speech.
                    Toast.Create("Brak tekstu do przeczytania.", false);
                }
            }
            else
            {
                if (!showedMessageNoTTS)
                {
                    NoVoicesError();
                    showedMessageNoTTS = true;
                }
            }
        }
        else
        {
            if (!showeMessageNoAudio)
            {
                NoVoicesError();
                showeMessageNoAudio = true;
            }
        }

    }


    public static void NoVoicesError()
    {
        Information.Create((Lang.Get("alert_warning")), "Brak dostępnych lektorów dla modułu TTS. Odczytywanie wiadomości oraz powiadomień będzie niemożliwe.", null, Information.InfoType.Info);
    }

    

    /// <summary>
    /// Tries native speech first and falls back to the plugin's Speak. If both throw, a warning
    /// dialog is shown.
    /// </summary>
    static void TryToSpeak()
    {
        try
        {
            Speaker.SpeakNative(wrapper);
        }
        catch (System.Exception)
        {
            try
            {
                Speaker.Speak(wrapper);
            }
            catch (System.Exception)
            {
                Information.Create((Lang.Get("alert_warning")) + "_exception", "Lektor wyłączony - przejdź do zakładki ustawienia, aby włączyć odczytywanie komunikatów.", null, Information.InfoType.Info);
            }
        }
    }

    /// <summary>
    /// Stops speech only when the engine is ready and something is marked as reading, then clears
    /// the flag.
    /// </summary>
    public static void Silencio()
    {
        if(isReady && isReading)
            {
            Speaker.Silence();
            isReading = false;
        }
       
    }

}

/// <summary>
/// Picks volume and rate from lookup arrays by the current index of the "volume" and "readingTempo"
/// settings. Both settings must exist, and the arrays must have an entry for each index, before
/// Initialize runs. Example: readingTempo current 2 with tempos {0.5, 1, 1.5} gives a rate of 1.5.
/// </summary>
[System.Serializable]
public class SpeakerSettings
{
    [HideInInspector]
    public float rate = 1;
    [HideInInspector]
    public float volume = 1;


    [HideInInspector]
    public float[] volumes;
    [HideInInspector]
    public float[] tempos;

    public void Initialize()
    {
        volume = volumes[Settings.GetVariantsObj("volume").current];
        rate = tempos[Settings.GetVariantsObj("readingTempo").current];
    }



}
