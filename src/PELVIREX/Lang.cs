/*
 * Lang is a scene singleton that keeps every language table by name and serves translated text.
 * Awake either copies the bundled tables into a Languages folder under persistent storage, when
 * the saved table version is older or the folder is empty, or reads that folder back. One frame
 * later LateInit picks the current language from the saved choice, the device language or the
 * first table, then reloads registered text units, updates the settings entry and fires listeners.
 * The static methods all go through self, so they only work once Awake has run. Language wraps one
 * key-to-text dictionary that can be loaded from and saved to JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELVIREX
{
    public class Lang : MonoBehaviour
    {

        /// <summary>
        /// Selects the case change that Get and GetFromOldDictionary apply after lookup.
        /// </summary>
        public enum CaseType
        {
            original,
            UPPERCASE,
            Firstletter,
            lowercase
        };

        /// <summary>
        /// Compared with the saved LangVersion; raising it makes the next start replace the stored
        /// tables with the bundled ones.
        /// </summary>
        public int version = 1;

        /// <summary>
        /// Registered text units; entries destroyed by Unity compare equal to null and are dropped
        /// on the next reload.
        /// </summary>
        List<LanguageTextUnit> UITexts = new List<LanguageTextUnit>();

        /// <summary>
        /// Tables keyed by file or asset name, which is also the name stored as the language
        /// choice.
        /// </summary>
        private Dictionary<string, Language> languages = new Dictionary<string, Language>();

        private string currentLang;
        UnityEvent listeners = new UnityEvent();

        private string langsPath;

        /// <summary>
        /// Set when LateInit runs, so that units registered after that reload at once rather than
        /// waiting for the first reload.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Waiting one frame lets other objects run their Awake and Start first, so the Settings
        /// instance exists and text units have registered before the first reload.
        /// </summary>
        IEnumerator LateInit()
        {
            yield return null;

            // This is set before any early exit, so even when no language could be chosen, later
            // units still call Reload straight away.
            started = true;
            if (PlayerPrefs.HasKey("Lang"))
            {
                currentLang = PlayerPrefs.GetString("Lang");
                Debug.Log("currentLang from PlayerPrefs :" + currentLang);
            }
            else if (languages.Count > 0)
            {
                // The device language is matched through its enum name, e.g.
                // SystemLanguage.English gives "English", which must equal a table name.
                if (languages.ContainsKey(Application.systemLanguage.ToString()))
                {
                    currentLang = Application.systemLanguage.ToString();
                    Debug.Log("currentLang from systemLanguage :" + currentLang);
                }
                else
                    foreach (KeyValuePair<string, Language> item in languages)
                    {
                        currentLang = item.Key;
                        break;
                    }
                // The choice is stored only when it was derived, so later starts read it back from
                // PlayerPrefs.
                PlayerPrefs.SetString("Lang", currentLang);
            }
            else
            {
                Debug.LogError("No languages detected!");
                yield break;
            }
            // A saved name can point to a table that no longer exists; initialisation then stops
            // without reloading texts or firing listeners.
            if (!languages.ContainsKey(currentLang))
            {
                Debug.LogError("Language set in player prefs does not exist!");
                yield break;
            }

            ReloadUITexts();

            // With multilanguage on, the settings get a variant list of table names whose starting
            // index is the current language's position, or 0 when it is not found.
            if (Settings.self.multilanguage)
            {
                int index = 0;
                List<string> langs = GetAvailableLanguages();
                for (int i = 0; i < langs.Count; i++)
                {
                    if (currentLang == langs[i])
                    {
                        index = i;
                        break;
                    }
                }
                Settings.AddVariantsObj(new VariantsObj("language", langs, index), "general", true);

                Settings.AddChangedEventListener(OnLangChange, "language");
            }
            else
            {
                Settings.RemoveObj("language");
            }



            listeners.Invoke();
        }

        void OnLangChange()
        {
            // The chosen variant string is used directly as a table name.
            SetLanguage(Settings.GetVariantsObj("language").GetCurrentVariant());
        }

        public static Lang self;

        /// <summary>
        /// self must be set before any other object calls the static methods.
        /// </summary>
        void Awake()
        {
            self = this;
            PreparePath();

            // The bundled copy already fills the dictionary, so the disk is only read when the
            // copy is skipped.
            if (!TakeFromResources())
            {
                LoadLanguages();
            }
            StartCoroutine(LateInit());
        }

        void PreparePath()
        {
            langsPath = Path.Combine(Application.persistentDataPath, "Languages");
            if (!Directory.Exists(langsPath))
            {
                Directory.CreateDirectory(langsPath);
            }
        }

        /// <summary>
        /// Returns false, meaning the disk copy is used, only when the saved version is at least
        /// version and the folder holds files. For example, with version 1 and a saved value of 1
        /// the disk is read; with no saved value the bundle is copied. A saved version below 84
        /// also clears the saved language so LateInit picks it again.
        /// </summary>
        bool TakeFromResources()
        {
            if (PlayerPrefs.HasKey("LangVersion"))
            {
                int savedVersion = PlayerPrefs.GetInt("LangVersion");
                if (savedVersion >= version && new DirectoryInfo(langsPath).GetFiles().Length > 0)
                {
                    return false;
                }
                if (savedVersion < 84)
                {
                    PlayerPrefs.DeleteKey("Lang");
                }
            }

            PlayerPrefs.SetInt("LangVersion", version);

            // The folder is wiped first so tables that left the bundle do not come back on the
            // next disk load.
            RemoveOldLangFiles();

            UnityEngine.Object[] objs = Resources.LoadAll("Languages");

            foreach (var item in objs)
            {
                Language lang = new Language(new JSONObject(item.ToString()));
                // Each file is written under the asset name, so a later LoadLanguages, which keys
                // by file name, yields the same keys.
                lang.Save(Path.Combine(langsPath, item.name));
                // Add throws if two assets share a name.
                languages.Add(item.name, lang);
            }
            Resources.UnloadUnusedAssets();

            return true;
        }

        void ReloadUITexts()
        {
            // The index advances only when nothing was removed, so the element that slides into a
            // removed slot is still visited.
            for (int i = 0; i < UITexts.Count;)
            {
                if (UITexts[i] == null)
                {
                    UITexts.RemoveAt(i);
                }
                else
                {
                    UITexts[i].Reload();
                    i++;
                }
            }
        }

        void LoadLanguages()
        {
            DirectoryInfo di = new DirectoryInfo(langsPath);
            foreach (var file in di.GetFiles())
            {
                languages.Add(file.Name, new Language(Path.Combine(langsPath, file.Name)));
            }
        }

        void RemoveOldLangFiles()
        {
            DirectoryInfo di = new DirectoryInfo(langsPath);
            foreach (var file in di.GetFiles())
            {
                File.Delete(file.FullName);
            }
        }

        /// <summary>
        /// Rebuilds only the dictionary from disk; the current language, registered texts and
        /// listeners are left as they were.
        /// </summary>
        public static void ForceReloadLanguages()
        {
            self.languages.Clear();
            DirectoryInfo di = new DirectoryInfo(self.langsPath);
            foreach (var file in di.GetFiles())
            {
                self.languages.Add(file.Name, new Language(Path.Combine(self.langsPath, file.Name)));
            }
        }

        public static List<string> GetAvailableLanguages()
        {
            List<string> langs = new List<string>();
            foreach (KeyValuePair<string, Language> item in self.languages)
            {
                langs.Add(item.Key);
            }
            return langs;
        }

        /// <summary>
        /// Listeners are notified before the registered texts reload. Unknown names only log an
        /// error and keep the previous language.
        /// </summary>
        public static void SetLanguage(string language)
        {
            language.Log("Set language: ");
            if (self.languages.ContainsKey(language))
            {
                self.currentLang = language;
                PlayerPrefs.SetString("Lang", language);
                self.listeners.Invoke();
                self.ReloadUITexts();
            }
            else
            {
                Debug.LogError("There is no language named " + language + "!");
            }
        }

        public static void AddListener(UnityAction Action)
        {
            self.listeners.AddListener(Action);
        }

        /// <summary>
        /// Looks the name up directly in the chosen table, or in the current one when languageKey
        /// is empty. An unknown table returns the name unchanged, and a missing key returns the key
        /// itself through Language.Get.
        /// </summary>
        public static string GetFromOldDictionary(string name, CaseType caseType = CaseType.original, string languageKey = null)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            if (string.IsNullOrEmpty(languageKey))
                languageKey = self.currentLang;

            string str;
            if (self.languages.ContainsKey(languageKey))
                str = self.languages[languageKey].Get(name);
            else
            {
                Debug.LogError("No " + languageKey + " language in languages dictionary!");
                return name;
            }



            // Texts of one character or fewer are never recased; Firstletter changes only the
            // first character, so "hello world" becomes "Hello world".
            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                switch (caseType)
                {
                    case CaseType.original:
                        break;
                    case CaseType.UPPERCASE:
                        str = str.ToUpper();
                        break;
                    case CaseType.Firstletter:
                        char first = str.First();
                        str = first.ToString().ToUpper() + str.Substring(1);
                        break;
                    case CaseType.lowercase:
                        str = str.ToLower();
                        break;
                    default:
                        break;
                }
            }
            return str;
        }

        /// <summary>
        /// The current or given key is checked for existence, but the text is read from the table
        /// stored under "Polish" and passed to TextTranslationModule, with the given key in the
        /// second case. An empty name comes back unchanged.
        /// </summary>
        public static string Get(string name, CaseType caseType = CaseType.original, string languageKey = null)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            string str;
            if (string.IsNullOrEmpty(languageKey))
            {
                languageKey = self.currentLang;
                if (self.languages.ContainsKey(languageKey))
                    str = TextTranslationModule.GetWord(self.languages["Polish"].Get(name));
                else
                {
                    Debug.LogError("No " + languageKey + " language in languages dictionary!");
                    return name;
                }
            }
            else
            {
                if (self.languages.ContainsKey(languageKey))
                    str = TextTranslationModule.GetWordInLanguage(self.languages["Polish"].Get(name), languageKey);
                else
                {
                    Debug.LogError("No " + languageKey + " language in languages dictionary!");
                    return name;
                }
            }


            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                switch (caseType)
                {
                    case CaseType.original:
                        break;
                    case CaseType.UPPERCASE:
                        str = str.ToUpper();
                        break;
                    case CaseType.Firstletter:
                        char first = str.First();
                        str = first.ToString().ToUpper() + str.Substring(1);
                        break;
                    case CaseType.lowercase:
                        str = str.ToLower();
                        break;
                    default:
                        break;
                }
            }
            return str;
        }

        /// <summary>
        /// An instance shortcut for the static Get with the original case and the current language.
        /// </summary>
        public string this[string key]
        {
            get
            {
                return Get(key);
            }
        }

        /// <summary>
        /// Checks every table and logs each one that lacks the key; it returns true when none is
        /// missing, including when there are no tables.
        /// </summary>
        public static bool HasKey(string name)
        {
            bool correct = true;
            foreach (var item in self.languages)
            {
                if (!item.Value.HasKey(name))
                {
                    Debug.LogWarning("Language " + item.Key + " has not key named " + name);
                    correct = false;
                }
            }
            return correct;
        }

        public static bool HasValue(string value)
        {
            bool correct = true;
            foreach (var item in self.languages)
            {
                if (!item.Value.HasValue(value))
                {
                    Debug.LogWarning("Language " + item.Key + " has not value " + value);
                    correct = false;
                }
            }
            return correct;
        }

        /// <summary>
        /// Returns true when at least one name is absent from some table; each missing name is
        /// logged with the tables that lack it.
        /// </summary>
        public static bool Check(params string[] names)
        {
            bool error = false;
            for (int i = 0; i < names.Length; i++)
            {
                string missingIn = "";
                foreach (KeyValuePair<string, Language> item in self.languages)
                {
                    if (!item.Value.HasKey(names[i]))
                        missingIn += " " + item.Key;
                }
                if (!string.IsNullOrEmpty(missingIn))
                {
                    error = true;
                    Debug.LogError("There is no " + names[i] + " in dictionaries:" + missingIn);
                }
            }
            return error;
        }

        /// <summary>
        /// Units added before LateInit are reloaded by its ReloadUITexts, and later ones are
        /// reloaded here right away.
        /// </summary>
        public static void AddUIText(LanguageTextUnit du)
        {
            self.UITexts.Add(du);
            if (self.started)
                du.Reload();
        }

        public static string GetCurrentLanguage()
        {
            return self.currentLang;
        }
    }

    public class Language
    {
        /// <summary>
        /// Maps a text key to its sentence in one language.
        /// </summary>
        private Dictionary<string, string> sentences;

        public Language()
        {
            sentences = new Dictionary<string, string>();
        }

        /// <summary>
        /// Reads the file at path as JSON and turns it into the key-to-sentence map.
        /// </summary>
        public Language(string path)
        {
            JSONObject json = new JSONObject(IO.ReadFromFile(path));
            sentences = json.ToDictionary();
        }

        public Language(JSONObject json)
        {
            sentences = json.ToDictionary();
        }

        public Language(Dictionary<string, string> sentences)
        {
            this.sentences = sentences;
        }

        /// <summary>
        /// Returns 0 on success, 1 if oldKey is missing and 2 if newKey is already taken; the
        /// dictionary is changed only on 0.
        /// </summary>
        public int ChangeKey(string oldKey, string newKey)
        {
            if (!sentences.ContainsKey(oldKey))
            {
                Debug.LogError(oldKey + " key no exist in dictionary!");
                return 1;
            }
            if (sentences.ContainsKey(newKey))
            {
                Debug.LogError("Key " + newKey + " already exist in dictionary!");
                return 2;
            }
            sentences.Add(newKey, sentences[oldKey]);
            sentences.Remove(oldKey);
            return 0;
        }

        public void Set(string name, string sentence)
        {
            if (sentences.ContainsKey(name))
                sentences[name] = sentence;
            else
                sentences.Add(name, sentence);
        }

        /// <summary>
        /// Keeps the given dictionary itself, so later changes through either reference affect
        /// both.
        /// </summary>
        public void Set(Dictionary<string, string> sentences)
        {
            this.sentences = sentences;
        }

        /// <summary>
        /// A missing key returns the key itself, so untranslated text shows its key and never null.
        /// </summary>
        public string Get(string name)
        {
            if (sentences.ContainsKey(name))
                return sentences[name];
            return name;
        }

        public bool HasKey(string key)
        {
            return sentences.ContainsKey(key);
        }

        public bool HasValue(string value)
        {
            return sentences.ContainsValue(value);
        }

        public void RemoveSentence(string key)
        {
            if (sentences.ContainsKey(key))
                sentences.Remove(key);
            else
                Debug.LogWarning("No key " + key + " in this dictionary");
        }

        /// <summary>
        /// Copies the entries in ascending key order into a new dictionary, so edits to the result
        /// do not reach this table.
        /// </summary>
        public Dictionary<string, string> GetAll()
        {
            Dictionary<string, string> sorted = new Dictionary<string, string>();
            var ord = from kvp in sentences orderby kvp.Key select kvp;
            foreach (KeyValuePair<string, string> item in ord)
            {
                sorted.Add(item.Key, item.Value);
            }
            return sorted;
        }

        /// <summary>
        /// Serialises the whole map as JSON to the given path.
        /// </summary>
        public void Save(string path)
        {
            var json = new JSONObject(sentences);
            IO.SaveToFile(path, json.ToString());
        }
    }
}
