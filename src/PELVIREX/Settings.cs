/*
 * Keeps named settings in typed dictionaries: choice lists, integers, floats, units and text
 * fields. It groups them into ordered categories, builds a Unity panel with one row per setting,
 * and stores everything as JSON in a file under Application.persistentDataPath. Awake sets the
 * static self instance that every static member goes through, loads the local file (or the bundled
 * Settings resource when that file reads empty) and merges in a newer resource version. Start then
 * builds the category panels and rows and marks the class initialized, after which the Add*Obj
 * methods create rows one by one. Set parses text commands, RemoveObj undoes a registration, and
 * per-setting events let other code veto or react to changes, acceptance and visibility.
 * Registration, removal and ValueChanged all call Save, which bundles bursts of changes into one
 * write.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PELVIREX.UI.Dialogs;

namespace PELVIREX {
    /// <summary>
    /// Single-instance MonoBehaviour: the static members all dereference self, so none of them may
    /// be called before Awake has run on the scene instance.
    /// </summary>
    public class Settings : MonoBehaviour {
        /// <summary>
        /// Kind of a setting, stored in each SettingsOrder so removal and UI building know which
        /// dictionary and prefab to use; NoExist is only produced by GetType for unknown names.
        /// </summary>
        public enum Type {
            Variants,
            Integer,
            Float,
            Unit,
            InputField,
            NoExist
        }
        /// <summary>
        /// Compared with the SettingsVersion key in PlayerPrefs to decide whether the bundled
        /// resource is merged in. It is also compared with each stored object's version in the
        /// Add*Obj methods to decide whether an existing value is carried into a replacement.
        /// </summary>
        public int version = 1;
        /// <summary>
        /// Definitions and current values, one dictionary per kind, keyed by setting name; GetType
        /// checks them in this order, so a name present in two of them resolves to the earlier one.
        /// </summary>
        private Dictionary<string, VariantsObj> variants = new Dictionary<string, VariantsObj>();
        private Dictionary<string, IntegerObj> integers = new Dictionary<string, IntegerObj>();
        private Dictionary<string, FloatObj> floats = new Dictionary<string, FloatObj>();
        private Dictionary<string, UnitObj> units = new Dictionary<string, UnitObj>();
        private Dictionary<string, InputFieldObj> texts = new Dictionary<string, InputFieldObj>();
        /// <summary>
        /// Category name to its ordered list of (name, type) entries; list order is the row order
        /// in the panel and is saved to JSON. The category named hidden is kept and saved but never
        /// gets a panel, button or rows.
        /// </summary>
        private Dictionary<string, SettingsCategory> categories = new Dictionary<string, SettingsCategory>();
        /// <summary>
        /// Setting name to its row GameObject; filled by the Instantiate*Set methods and walked by
        /// Cancel and SaveAndClose.
        /// </summary>
        public Dictionary<string, GameObject> instances = new Dictionary<string, GameObject>();
        /// <summary>
        /// Per-setting listener tables, created on first registration: after-change events fire
        /// from ValueChanged, before-change conditions from BeforeValueChanged, acceptance events
        /// from ValueAccepted and visibility events from VisibilityChanged.
        /// </summary>
        private Dictionary<string, UnityEvent> afterChangeEvents = new Dictionary<string, UnityEvent>();
        private Dictionary<string, ConditionalEvent> beforeChangeEvents = new Dictionary<string, ConditionalEvent>();
        private Dictionary<string, UnityEvent> acceptationEvents = new Dictionary<string, UnityEvent>();
        private Dictionary<string, BoolEvent> visibilityEvents = new Dictionary<string, BoolEvent>();

        public bool multilanguage = false;

        public GameObject settingsPanel;
        public Transform categoriesParent;
        public Transform catBtnsParent;
        public GameObject sliderSetPrefab;
        public GameObject dropdownSetPrefab;
        public GameObject switchSetPrefab;
        public GameObject inputFieldSetPrefab;
        public GameObject categoryPrefab;
        public GameObject categoryBtn;
        /// <summary>
        /// UI for each non-hidden category, created in pairs by InstantiateCategory or
        /// SetCustomCategory and indexed by name in ShowCategory.
        /// </summary>
        private Dictionary<string, CatBtn> catBtns = new Dictionary<string, CatBtn>();
        private Dictionary<string, CatPanel> catPanels = new Dictionary<string, CatPanel>();
        /// <summary>
        /// Set by PreparePath to the settings file inside the Config folder; the dump path next to
        /// it is where RemoveConfigFile moves a file that failed to build.
        /// </summary>
        private string settingsFullPath;
        public string SettingsPath {
            get {
                return settingsFullPath;
            }
        }
        private string settingsFullPathDump;
        public string SettingsPathDump {
            get {
                return settingsFullPathDump;
            }
        }
        /// <summary>
        /// Becomes true at the end of Start. Before that, Add*Obj only records entries, because
        /// Start builds every row in one pass; afterwards each Add*Obj builds its own row.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Static view of the flag; reading it before Awake throws NullReferenceException because
        /// self is still null.
        /// </summary>
        public static bool Initialized {
            get {
                return self.initialized;
            }
        }
        /// <summary>
        /// True while a scheduled SaveAction has not yet run, so repeated Save calls produce one
        /// write.
        /// </summary>
        private bool saving;

        /// <summary>
        /// Category whose panel is showing; null or empty until the first ShowCategory, and reset
        /// to null by RemoveObjSelf before switching away from a destroyed category.
        /// </summary>
        private string currentCategory;

        /// <summary>
        /// Switches the visible panel: the previous category's button is tinted with disabledColor
        /// and its panel hidden, then the new one is tinted with enabledColor and shown. An unknown
        /// name, hidden, or one never instantiated, throws KeyNotFoundException from the indexers.
        /// </summary>
        public static void ShowCategory(string categoryName) {
            if (!string.IsNullOrEmpty(self.currentCategory)) {
                self.catBtns[self.currentCategory].SetImageColor(self.disabledColor);
                self.catPanels[self.currentCategory].gameObject.SetActive(false);
            }
            self.currentCategory = categoryName;
            self.catBtns[categoryName].SetImageColor(self.enabledColor);
            self.catPanels[categoryName].gameObject.SetActive(true);
        }

        /// <summary>
        /// Classifies a name by which dictionary holds it. For example, a name held only in floats
        /// gives Float, and an unknown name gives NoExist. Being static with a string parameter, it
        /// is an overload beside object.GetType(), not a replacement.
        /// </summary>
        public static Type GetType(string name) {
            if (self.variants.ContainsKey(name)) return Type.Variants;
            if (self.integers.ContainsKey(name)) return Type.Integer;
            if (self.floats.ContainsKey(name)) return Type.Float;
            if (self.units.ContainsKey(name)) return Type.Unit;
            if (self.texts.ContainsKey(name)) return Type.InputField;

            return Type.NoExist;
        }

        /// <summary>
        /// Counts entries in one category's list, hidden included; an unknown category name throws
        /// from the dictionary indexer.
        /// </summary>
        public static int Count(string categoryName) {
            return self.categories[categoryName].list.Count;
        }

        /// <summary>
        /// Shows or hides a setting's row; a name without a row is silently ignored.
        /// </summary>
        public static void SetActiveMenuElement(string name, bool active) {
            if (self.instances.ContainsKey(name)) self.instances[name].SetActive(active);
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name; the Check* helpers below use that
        /// to skip the callback or report absence.
        /// </summary>
        public static VariantsObj GetVariantsObj(string name) {
            if (self.variants.ContainsKey(name)) {
                return self.variants[name];
            }

            return null;
        }

        /// <summary>
        /// Calls action with true only when the setting exists and its current variant text is
        /// exactly yes; a missing setting still calls action, with false.
        /// </summary>
        public static void CheckVariantYesNo(string name, UnityAction<bool> action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) action(v.GetCurrentVariant() == "yes");
            else action(false);
        }
        /// <summary>
        /// Calls action only when the setting exists and currently reads yes; otherwise nothing
        /// runs.
        /// </summary>
        public static void CheckVariantYesNo(string name, UnityAction action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) if (v.GetCurrentVariant() == "yes") action();
        }
        /// <summary>
        /// Passes the current variant index; an unknown name skips the call.
        /// </summary>
        public static void CheckVariant(string name, UnityAction<int> action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) action(v.current);
        }
        public static void CheckVariant(string name, UnityAction<string> action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) action(v.GetCurrentVariant());
        }
        /// <summary>
        /// Always calls action: the bool tells whether the setting exists, with null as the value
        /// when it does not (0 in the int overload below).
        /// </summary>
        public static void CheckVariant(string name, UnityAction<bool, string> action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) action(true, v.GetCurrentVariant());
            else action(false, null);
        }
        public static void CheckVariant(string name, UnityAction<bool, int> action) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) action(true, v.current);
            else action(false, 0);
        }
        /// <summary>
        /// -1 marks an unknown name, since valid variant indices start at 0.
        /// </summary>
        public static int GetVariantsObjCurrentID(string name) {
            VariantsObj v = GetVariantsObj(name);
            if (v != null) return v.current;
            return -1;
        }
        /// <summary>
        /// True when the name is not listed in the category, and also when the category does not
        /// exist at all, so the Add methods add an entry in both cases.
        /// </summary>
        public static bool CheckIfNotInCategory(string name, string catName) {
            if (self.categories.ContainsKey(catName)) {
                if (self.categories[catName].list.Find(x => x.name == name) != null) {
                    return false;
                }
                return true;
            }

            return true;
        }
        /// <summary>
        /// Returns the first category, in dictionary enumeration order, whose list holds the name,
        /// or null; Set and AddSettings use it to find where a setting currently lives.
        /// </summary>
        public static string FindInCategories(string name) {
            foreach (KeyValuePair<string, SettingsCategory> item in self.categories) {
                if (item.Value.list.FindIndex(x => x.name == name) >= 0) return item.Key;
            }

            return null;
        }
        /// <summary>
        /// Registers or replaces a choice setting. If the name exists and overrideIfExist is false,
        /// the new object is taken only when the stored one has an older version: the stored
        /// current index is copied into it and it gets the class version. Otherwise the method
        /// returns false and changes nothing. Unlike the other Add methods, this path adds no
        /// category entry.
        /// </summary>
        public static bool AddVariantsObj(VariantsObj obj, string categoryName = "general", bool overrideIfExist = false, int instantiateID = -1) {

            if (self.variants.ContainsKey(obj.name) && !overrideIfExist) {
                if (self.variants[obj.name].version < self.version) {
                    obj.Set(self.variants[obj.name].current);
                    obj.version = self.version;
                    } else {
                    return false;
                }
            }
            self.variants[obj.name] = obj;

            //Dodaj do kategorii

            instantiateID = self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Variants));

            // AddSettings has returned the entry's index in its category list, and the same value
            // becomes the row's sibling index, so the row sits where its entry does. No row is
            // made for hidden or before initialization, since Start builds those; the panel lookup
            // works because AddSettings has already run InstantiateCategory.
            if (categoryName != "hidden" && self.initialized) 
            self.InstantiateDropdownSet(obj.name, self.catPanels[categoryName].listPanel).transform.SetSiblingIndex(instantiateID);
            return true;
        }

        /// <summary>
        /// Static entry point to GetSettingObjSelf on the single instance.
        /// </summary>
        public static SettingObj GetSettingObj(string key) {
            return self.GetSettingObjSelf(key);
            
        }
        /// <summary>
        /// Fetches the object from whichever dictionary GetType names, typed as the common
        /// SettingObj; an unknown key logs an error and returns null.
        /// </summary>
        public SettingObj GetSettingObjSelf(string key) {
            SettingObj obj = null;
            switch (GetType(key)) {
                case Type.Variants:
                    obj = variants[key];
                    break;
                case Type.Integer:
                    obj = integers[key];
                    break;
                case Type.Float:
                    obj = floats[key];
                    break;
                case Type.Unit:
                    obj = units[key];
                    break;
                case Type.InputField:
                    obj = texts[key];
                    break;
                default:
                    Debug.LogError("There is no such key in dictionaries as " + key);
                    break;
            }

            return obj;
        }

        /// <summary>
        /// Static entry point to RemoveObjSelf; true when something was removed.
        /// </summary>
        public static bool RemoveObj(string name) {
            return self.RemoveObjSelf(name);
        }
        /// <summary>
        /// Unregisters a setting. If it is listed in a category, the type stored there picks the
        /// dictionary to remove it from and its entry is dropped. An emptied visible category then
        /// loses its panel and button, the name's event tables and row are removed, and a save is
        /// scheduled. With no category entry, the dictionaries are tried directly; if none held it,
        /// the result is false.
        /// </summary>
        private bool RemoveObjSelf(string name) {

            string categoryName = null;
            int instantiateID = 0;
            SettingsOrder set = null;

            // RemoveParentCtrl on the row's InstanceSet runs first, while the row and its entries
            // still exist.
            if (instances.ContainsKey(name)) instances[name].GetComponent<InstanceSet>().RemoveParentCtrl();

            // The search stops at the first category holding the name; instantiateID becomes the
            // entry's index in that category's list, used by RemoveAt below.
            foreach (KeyValuePair<string, SettingsCategory> cat in categories) {
                for (int i = 0; i < cat.Value.list.Count; i++) {
                    if (cat.Value.list[i].name == name) {
                        instantiateID = i;
                        set = cat.Value.list[i];
                        break;
                    }
                }
                if (set != null) {
                    switch (set.type) {
                        case Type.Float:
                            floats.Remove(name);
                            break;
                        case Type.InputField:
                            texts.Remove(name);
                            break;
                        case Type.Integer:
                            integers.Remove(name);
                            break;
                        case Type.Unit:
                            units.Remove(name);
                            break;
                        case Type.Variants:
                            variants.Remove(name);
                            break;
                    }
                    categoryName = cat.Key;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(categoryName)) {
                categories[categoryName].list.RemoveAt(instantiateID);
                // A category left empty, unless it is hidden, has its panel and button destroyed.
                if (categories[categoryName].list.Count == 0 && categoryName != "hidden") {

                    if (catPanels.ContainsKey(categoryName)) {
                        Destroy(catPanels[categoryName].gameObject);
                    }
                    if (catBtns.ContainsKey(categoryName)) {
                        Destroy(catBtns[categoryName].gameObject);
                    }
                    // Clearing currentCategory first makes ShowCategory skip the branch that would
                    // recolor and hide the destroyed button and panel. The replacement is the
                    // first other key in catPanels, and Enumerable.First throws
                    // InvalidOperationException when there is none.
                    if (currentCategory == categoryName) {
                        currentCategory = null;
                        ShowCategory(catPanels.Keys.First(k => k != categoryName));
                    }

                }

                // Only the change, condition and acceptance tables are dropped here; visibility
                // listeners registered for the name remain.
                afterChangeEvents.Remove(name);
                beforeChangeEvents.Remove(name);
                acceptationEvents.Remove(name);
                if (instances.ContainsKey(name)) {
                    Destroy(instances[name]);
                }
                instances.Remove(name);

                Save();
                return true;
            } else if (floats.Remove(name) || texts.Remove(name) || integers.Remove(name) || units.Remove(name) || variants.Remove(name)) {
                Save();
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Null for an unknown name, as with the other Get*Obj lookups.
        /// </summary>
        public static IntegerObj GetIntegerObj(string name) {
            if (self.integers.ContainsKey(name)) {
                return self.integers[name];
            }

            return null;
        }
        /// <summary>
        /// Runs action with the value only when the setting exists.
        /// </summary>
        public static void CheckInteger(string name, UnityAction<int> action) {
            IntegerObj v = GetIntegerObj(name);
            if (v != null) action(v.value);
        }
        /// <summary>
        /// Always runs action, with (false, 0) for an unknown name.
        /// </summary>
        public static void CheckInteger(string name, UnityAction<bool, int> action) {
            IntegerObj v = GetIntegerObj(name);
            if (v != null) action(true, v.value);
            else action(false, 0);
        }
        /// <summary>
        /// Same contract as AddVariantsObj, but the stored value, not an index, is carried over.
        /// When the name exists without override and is not yet listed in categoryName, an entry is
        /// added there before the version check, so that entry stays even if the method then
        /// returns false.
        /// </summary>
        public static bool AddIntegerObj(IntegerObj obj, string categoryName = "general", bool overrideIfExist = false, int instantiateID = -1) {

            if (self.integers.ContainsKey(obj.name) && !overrideIfExist) {
                // If the version check then passes, AddSettings runs again below. It finds this
                // entry, removes it and reinserts it at the same index, so the list never holds
                // the name twice.
                if (CheckIfNotInCategory(obj.name, categoryName)) {
                    self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Integer));
                }
                // For example, stored version 0 with class version 1: the stored value is copied
                // into the new object, which gets version 1 and replaces the old one. With stored
                // version 1 the call returns false.
                if (self.integers[obj.name].version < self.version) {
                    obj.Set(self.integers[obj.name].value);
                    obj.version = self.version;
                } else {
                    return false;
                }
            }
            self.integers[obj.name] = obj;

            //Dodaj do kategorii

            instantiateID = self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Integer));
            if (categoryName != "hidden" && self.initialized)
            self.InstantiateIntSliderSet(obj.name, self.catPanels[categoryName].listPanel).transform.SetSiblingIndex(instantiateID);
            return true;
        }

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public static FloatObj GetFloatObj(string name) {
            if (self.floats.ContainsKey(name)) {
                return self.floats[name];
            }

            return null;
        }
        public static void CheckFloat(string name, UnityAction<float> action) {
            FloatObj v = GetFloatObj(name);
            if (v != null) action(v.value);
        }
        /// <summary>
        /// Always runs action, with (false, 0) for an unknown name.
        /// </summary>
        public static void CheckFloat(string name, UnityAction<bool, float> action) {
            FloatObj v = GetFloatObj(name);
            if (v != null) action(true, v.value);
            else action(false, 0);
        }
        /// <summary>
        /// Same flow as AddIntegerObj, carrying over the float value and building a slider row.
        /// </summary>
        public static bool AddFloatObj(FloatObj obj, string categoryName = "general", bool overrideIfExist = false, int instantiateID = -1) {

            if (self.floats.ContainsKey(obj.name) && !overrideIfExist) {
                if (CheckIfNotInCategory(obj.name, categoryName)) {
                    self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Float));
                }
                if (self.floats[obj.name].version < self.version) {
                    obj.Set(self.floats[obj.name].value);
                    obj.version = self.version;
                } else {
                    return false;
                }
            }
            self.floats[obj.name] = obj;

            //Dodaj do kategorii

            instantiateID = self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Float));

            if (categoryName != "hidden" && self.initialized)
            self.InstantiateFloatSliderSet(obj.name, self.catPanels[categoryName].listPanel).transform.SetSiblingIndex(instantiateID);
            return true;
        }

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public static UnitObj GetUnitObj(string name) {
            if (self.units.ContainsKey(name)) {
                return self.units[name];
            }

            return null;
        }
        public static void CheckUnit(string name, UnityAction<float> action) {
            UnitObj v = GetUnitObj(name);
            if (v != null) action(v.value);
        }
        /// <summary>
        /// Always runs action, with (false, 0) for an unknown name.
        /// </summary>
        public static void CheckUnit(string name, UnityAction<bool, float> action) {
            UnitObj v = GetUnitObj(name);
            if (v != null) action(true, v.value);
            else action(false, 0);
        }
        /// <summary>
        /// Same flow as AddIntegerObj, carrying over the unit value; units also use the slider
        /// prefab.
        /// </summary>
        public static bool AddUnitObj(UnitObj obj, string categoryName = "general", bool overrideIfExist = false, int instantiateID = -1) {

            if (self.units.ContainsKey(obj.name) && !overrideIfExist) {
                if (CheckIfNotInCategory(obj.name, categoryName)) {
                    self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Unit));
                }
                if (self.units[obj.name].version < self.version) {
                    obj.Set(self.units[obj.name].value);
                    obj.version = self.version;
                } else {
                    return false;
                }
            }
            self.units[obj.name] = obj;

            //Dodaj do kategorii

            instantiateID = self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.Unit));
            if (categoryName != "hidden" && self.initialized)
            self.InstantiateUnitSliderSet(obj.name, self.catPanels[categoryName].listPanel).transform.SetSiblingIndex(instantiateID);
            return true;
        }

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public static InputFieldObj GetInputFieldObj(string name) {
            if (self.texts.ContainsKey(name)) {
                return self.texts[name];
            }

            return null;
        }
        public static void CheckInputField(string name, UnityAction<string> action) {
            InputFieldObj v = GetInputFieldObj(name);
            if (v != null) action(v.value);
        }
        /// <summary>
        /// Always runs action, with (false, null) for an unknown name.
        /// </summary>
        public static void CheckInputField(string name, UnityAction<bool, string> action) {
            InputFieldObj v = GetInputFieldObj(name);
            if (v != null) action(true, v.value);
            else action(false, null);
        }
        /// <summary>
        /// Same flow as AddIntegerObj, but the carried text goes through SetValue and the row uses
        /// the input field prefab.
        /// </summary>
        public static bool AddInputFieldObj(InputFieldObj obj, string categoryName = "general", bool overrideIfExist = false, int instantiateID = -1) {

            if (self.texts.ContainsKey(obj.name) && !overrideIfExist) {

                if (CheckIfNotInCategory(obj.name, categoryName)) {
                    self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.InputField));
                }
                if (self.texts[obj.name].version < self.version) {
                    obj.SetValue(self.texts[obj.name].value);
                    obj.version = self.version;
                } else {
                    return false;
                }
            }
            self.texts[obj.name] = obj;

            //Dodaj do kategorii

            instantiateID = self.AddSettings(instantiateID, categoryName, new SettingsOrder(obj.name, Type.InputField));
            if (categoryName != "hidden" && self.initialized)
            self.InstantiateInputFieldSet(obj.name, self.catPanels[categoryName].listPanel).transform.SetSiblingIndex(instantiateID);
            return true;
        }

        /// <summary>
        /// Removes the name's first entry from one category's list and returns the index it had, so
        /// AddSettings can put a re-added setting back in place; -1 when the category or name is
        /// missing.
        /// </summary>
        private int RemoveFromCategories(string categoryName, string objName) {
            if (self.categories.ContainsKey(categoryName)) {
                for (int i = 0; i < self.categories[categoryName].list.Count; i++) {
                    if (self.categories[categoryName].list[i].name == objName) {
                        self.categories[categoryName].list.RemoveAt(i);
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// One event per setting name, created on first use; the setting itself need not exist yet,
        /// so listeners can be registered before its Add call.
        /// </summary>
        public static void AddVisibilityChangeEventListener(UnityAction<bool> Action, string valueName) {
            if (self.visibilityEvents.ContainsKey(valueName)) {
                self.visibilityEvents[valueName].AddListener(Action);
            } else {
                BoolEvent events = new BoolEvent();
                events.AddListener(Action);
                self.visibilityEvents.Add(valueName, events);
            }
        }

        /// <summary>
        /// Removing from a name with no event does nothing.
        /// </summary>
        public static void RemoveVisibilityChangeEventListener(UnityAction<bool> Action, string valueName) {
            if (self.visibilityEvents.ContainsKey(valueName)) {
                self.visibilityEvents[valueName].RemoveListener(Action);
            }
        }

        /// <summary>
        /// After-change listeners run from ValueChanged; the event is created on first
        /// registration.
        /// </summary>
        public static void AddChangedEventListener(UnityAction Action, string valueName) {
            if (self.afterChangeEvents.ContainsKey(valueName)) {
                self.afterChangeEvents[valueName].AddListener(Action);
            } else {
                UnityEvent events = new UnityEvent();
                events.AddListener(Action);
                self.afterChangeEvents.Add(valueName, events);
            }
        }

        public static void RemoveChangedEventListener(UnityAction Action, string valueName) {
            if (self.afterChangeEvents.ContainsKey(valueName)) {
                self.afterChangeEvents[valueName].RemoveListener(Action);
            }
        }

        /// <summary>
        /// Adds a condition to the name's ConditionalEvent, creating it on first use;
        /// BeforeValueChanged hands pending changes to these conditions.
        /// </summary>
        public static void AddConditional(ConditionalEvent.ConditionDelegate Action, string valueName) {
            if (self.beforeChangeEvents.ContainsKey(valueName)) {
                self.beforeChangeEvents[valueName].AddCondition(Action);
            } else {
                ConditionalEvent events = new ConditionalEvent();
                events.AddCondition(Action);
                self.beforeChangeEvents.Add(valueName, events);
            }
        }

        /// <summary>
        /// Hands the asynchronous condition to the name's ConditionalEvent through
        /// SetAsyncCondition, creating the event if needed.
        /// </summary>
        public static void SetConditional(ConditionalEvent.ConditionAsyncDelegate Action, string valueName) {
            if (self.beforeChangeEvents.ContainsKey(valueName)) {
                self.beforeChangeEvents[valueName].SetAsyncCondition(Action);
            } else {
                ConditionalEvent events = new ConditionalEvent();
                events.SetAsyncCondition(Action);
                self.beforeChangeEvents.Add(valueName, events);
            }
        }

        /// <summary>
        /// These getters return null when nothing is registered for the name, so callers must check
        /// before invoking.
        /// </summary>
        public static UnityEvent GetChangedEventListener(string valueName) {
            if (self.afterChangeEvents.ContainsKey(valueName)) {
                return self.afterChangeEvents[valueName];
            }
            return null;
        }
        public static ConditionalEvent GetBeforeChangedEventListener(string valueName) {
            if (self.beforeChangeEvents.ContainsKey(valueName)) {
                return self.beforeChangeEvents[valueName];
            }
            return null;
        }
        public static BoolEvent GetVisibilityChangeEventListener(string valueName) {
            if (self.visibilityEvents.ContainsKey(valueName)) {
                return self.visibilityEvents[valueName];
            }
            return null;
        }

        /// <summary>
        /// Applies a text command of the form name value, for example speed 50%. Only the first two
        /// space-separated words are read, so a text value is cut at its first space and further
        /// words are ignored. The setting must be listed in some category; that category is passed
        /// back to the Add method so the entry keeps its place.
        /// </summary>
        public void Set(string parameter) {
            string[] split = parameter.Split(' ');

            if (split.Length >= 2) {
                string name = split[0];
                string value = split[1];
                // Both words must be non-empty: a double space after the name yields an empty
                // second word and is rejected.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value)) {

                    string categoryName = FindInCategories(name);

                    // A setting held in a dictionary but listed in no category cannot be changed
                    // by command.
                    if (string.IsNullOrEmpty(categoryName)) {
                        Debug.Log(string.Format("There is no such key in categories like: {0}", name));
                        return;
                    }
                    

                    switch (GetType(name)) {
                        case Type.Float:
                            FloatObj floatObj = GetFloatObj(name);
                            if (floatObj == null) {
                                Debug.Log(string.Format("There is no such key like: {0} in floats.", name));
                                return;
                            }
                            // The words max and min set the object's own bounds.
                            if (value == "max") {
                                floatObj.Set(floatObj.max);
                                // Re-adding with override true and instantiateID -1 keeps the
                                // entry's index, because AddSettings reuses the position it finds;
                                // it also rebuilds the row once initialized and schedules a save.
                                // ValueChanged then fires after-change listeners.
                                AddFloatObj(floatObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else if (value == "min") {
                                floatObj.Set(floatObj.min);
                                AddFloatObj(floatObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else if (value[value.Length - 1] == '%') {
                                value = value.Substring(0, value.Length - 1);
                                float p;
                                if (float.TryParse(value, out p)) {
                                    p = Mathf.Clamp(p, 0, 100);
                                    p *= (floatObj.max - floatObj.min) / 100f;
                                    p += floatObj.min;
                                    floatObj.Set(p);
                                    AddFloatObj(floatObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            } else {
                                float p;
                                if (float.TryParse(value, out p)) {
                                    floatObj.Set(p);
                                    AddFloatObj(floatObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            }
                            break;
                        // Same handling as floats, measured against the unit object's min and max.
                        case Type.Unit:
                            UnitObj unitObj = GetUnitObj(name);
                            if (unitObj == null) {
                                Debug.Log(string.Format("There is no such key like: {0} in floats.", name));
                                return;
                            }
                            if (value == "max") {
                                unitObj.Set(unitObj.max);
                                AddUnitObj(unitObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else if (value == "min") {
                                unitObj.Set(unitObj.min);
                                AddUnitObj(unitObj, categoryName, true, -1);
                                ValueChanged(name);
                            }else if (value[value.Length - 1] == '%') {
                                value = value.Substring(0, value.Length - 1);
                                float p;
                                if (float.TryParse(value, out p)) {
                                    p = Mathf.Clamp(p, 0, 100);
                                    p *= (unitObj.max - unitObj.min) / 100f;
                                    p += unitObj.min;
                                    unitObj.Set(p);
                                    AddUnitObj(unitObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            } else {
                                float p;
                                if (float.TryParse(value, out p)) {
                                    unitObj.Set(p);
                                    AddUnitObj(unitObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            }
                            break;
                        // Text values are stored exactly as the single word given, without
                        // parsing.
                        case Type.InputField:
                            InputFieldObj inputObj = GetInputFieldObj(name);
                            if (inputObj == null) {
                                Debug.Log(string.Format("There is no such key like: {0} in texts fields.", name));
                                return;
                            }
                            inputObj.SetValue(value);
                            AddInputFieldObj(inputObj, categoryName, true, -1);
                            ValueChanged(name);
                            break;
                        case Type.Integer:
                            IntegerObj integerObj = GetIntegerObj(name);
                            if (integerObj == null) {
                                Debug.Log(string.Format("There is no such key like: {0} in integers.", name));
                                return;
                            }
                            if (value == "max") {
                                integerObj.Set(integerObj.max);
                                AddIntegerObj(integerObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else if (value == "min") {
                                integerObj.Set(integerObj.min);
                                AddIntegerObj(integerObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else if (value[value.Length - 1] == '%') {
                                value = value.Substring(0, value.Length - 1);
                                float p;
                                if (float.TryParse(value, out p)) {
                                    p = Mathf.Clamp(p, 0, 100);
                                    p *= (integerObj.max - integerObj.min) / 100f;
                                    integerObj.Set((int)p + integerObj.min);
                                    AddIntegerObj(integerObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            } else {
                                // Without %, the value must parse as an int, so 3.5 is rejected
                                // with a log.
                                int p;
                                if (int.TryParse(value, out p)) {
                                    integerObj.Set(p);
                                    AddIntegerObj(integerObj, categoryName, true, -1);
                                    ValueChanged(name);
                                }
                                else Debug.Log("Wrong syntax!");
                            }
                            break;
                        case Type.Variants:
                            VariantsObj variantsObj = GetVariantsObj(name);
                            if (variantsObj == null) {
                                Debug.Log(string.Format("There is no such key like: {0} in variants.", name));
                                return;
                            }
                            // The word is first matched against the variant texts, so yes selects
                            // the index of yes; only when nothing matches is it read as an index
                            // and passed to Set.
                            int n = variantsObj.variants.FindIndex(x => x == value);
                            if (n >= 0) {
                                variantsObj.current = n;
                                AddVariantsObj(variantsObj, categoryName, true, -1);
                                ValueChanged(name);
                            } else {
                                int v;
                                if (int.TryParse(value, out v)) {
                                    variantsObj.Set(v);
                                    AddVariantsObj(variantsObj, categoryName, true, -1);
                                    ValueChanged(name);
                                } else Debug.Log(string.Format("Wrong syntax or no such variant in: {0}", name));
                            }
                            break;
                        default:
                            Debug.Log("Unknown type.");
                            break;
                    }
                } else {
                    Debug.Log("Wrong syntax");
                }
            } else {
                Debug.Log("Wrong syntax");
            }
        }

        /// <summary>
        /// Acceptance listeners run from ValueAccepted; the event is created on first registration.
        /// </summary>
        public static void AddAcceptedEventListener(UnityAction Action, string valueName) {
            if (self.acceptationEvents.ContainsKey(valueName)) {
                self.acceptationEvents[valueName].AddListener(Action);
            } else {
                UnityEvent events = new UnityEvent();
                events.AddListener(Action);
                self.acceptationEvents.Add(valueName, events);
            }
        }
        /// <summary>
        /// Dodaje do ustawień i zwraca ID dodanego elementu
        /// </summary>
        private int AddSettings(int instantiateID, string catName, SettingsOrder obj) { 
            // Places a setting's entry in a category and returns the index it got. The save is
            // only scheduled here and runs later, so it serializes the list after the insert
            // below.
            Save();

            //Jeżeli istniej w kategoriach
            string foundedCat = FindInCategories(obj.name);
            // A setting lives in one category at a time: any existing entry is removed first, and
            // when no index was asked for (-1) its old index is reused, keeping an updated setting
            // in place.
            if (foundedCat != null) {
                //Usuń z kat
                int foundedCatID = RemoveFromCategories(foundedCat, obj.name);
                if (instantiateID == -1 && foundedCatID >= 0) instantiateID = foundedCatID;
            }

            //Jeżeli nie istnieje taka kategoria, dodaj do słownika
            if (!categories.ContainsKey(catName)) {
                // Categories are created on demand from the name alone.
                categories.Add(catName, new SettingsCategory(catName));
            }

            //Ustaw poprawne ID
            if (instantiateID >= categories[catName].list.Count) {
                // Clamp into 0..Count: with 3 entries, 7 becomes 3 (append) and -1 becomes 0, so a
                // new setting given no index goes first.
                instantiateID = categories[catName].list.Count;
            } else if (instantiateID < 0) {
                instantiateID = 0;
            }

            //Utwórz kategorie
            InstantiateCategory(catName);

            //Dodaj do kategoirii
            categories[catName].list.Insert(instantiateID, obj);

            return instantiateID;
        }

        /// <summary>
        /// Creates the panel and button for a category once; hidden and already-known names are
        /// skipped. The panel is stretched over categoriesParent by zeroing its offsets and stays
        /// inactive until ShowCategory. The button is appended, tinted as unselected and sorted one
        /// frame later by PlaceCategoryBtnCo.
        /// </summary>
        public void InstantiateCategory(string name) {
            if (name != "hidden" && !catPanels.ContainsKey(name)) {
                // utwórz panel
                GameObject instance = Instantiate(categoryPrefab);
                CatPanel panel = instance.GetComponent<CatPanel>();
                catPanels.Add(name, panel);
                instance.transform.SetParent(categoriesParent, false);
                RectTransform rt = instance.GetComponent<RectTransform>();
                rt.offsetMax = Vector2.zero;
                rt.offsetMin = Vector2.zero;
                instance.SetActive(false);

                //utwórz listę przycisków
                instance = Instantiate(categoryBtn);
                CatBtn btn = instance.GetComponent<CatBtn>();
                btn.Init(name);
                catBtns.Add(name, btn);
                instance.transform.SetParent(catBtnsParent, false);
                instance.transform.SetAsLastSibling();

                //dodaj do listy i zaktualizuj kolor
                btn.SetImageColor(self.disabledColor);


                StartCoroutine(PlaceCategoryBtnCo(btn));
            }
        }

        /// <summary>
        /// Moves the button in front of the earliest sibling whose category text (LangGet with the
        /// original case) compares greater, keeping buttons alphabetical. For example, with Audio
        /// at 0 and Video at 1 and Graphics appended at 2, only Video compares greater, so Graphics
        /// moves to 1; with no greater sibling the button stays last.
        /// </summary>
        private void PlaceCategoryBtn(CatBtn btn) {
            // Umieść przycisk tak aby litery były w kolejności
            int siblingIndex = btn.transform.GetSiblingIndex();
            bool sortFlag = false;
            foreach (KeyValuePair<string, CatBtn> item in catBtns) {
                if (item.Value != btn) {
                    if (item.Value.category.LangGet(Lang.CaseType.original).CompareTo(
                        btn.category.LangGet(Lang.CaseType.original)) > 0) {
                        sortFlag = true;
                        int n = item.Value.transform.GetSiblingIndex();
                        if (n < siblingIndex)
                            siblingIndex = n;
                    }
                }
            }
            if (sortFlag) btn.transform.SetSiblingIndex(siblingIndex);
        }

        /// <summary>
        /// Registers an existing scene object as a category panel under its GameObject name,
        /// instead of instantiating categoryPrefab, and gives it a button that is sorted
        /// immediately. Dictionary.Add throws if that name already has a panel or button.
        /// </summary>
        public void SetCustomCategory(GameObject go) {
            string name = go.name;
            CatPanel panel = go.GetComponent<CatPanel>();
            catPanels.Add(name, panel);
            go.SetActive(false);

            //utwórz listę przycisków
            go = Instantiate(categoryBtn);
            CatBtn btn = go.GetComponent<CatBtn>();
            btn.Init(name);
            catBtns.Add(name, btn);
            go.transform.SetParent(catBtnsParent, false);
            go.transform.SetAsLastSibling();

            //dodaj do listy i zaktualizuj kolor
            btn.SetImageColor(self.disabledColor);

            PlaceCategoryBtn(btn);
        }
        /// <summary>
        /// Waits one frame, then sorts the button with PlaceCategoryBtn.
        /// </summary>
        private IEnumerator PlaceCategoryBtnCo(CatBtn btn) {
            yield return null;

            PlaceCategoryBtn(btn);
        }

        /// <summary>
        /// Asks every row to revert through ISetMenuElement.Cancel, then hides the panel without
        /// saving.
        /// </summary>
        public void Cancel() {
            foreach (KeyValuePair<string, GameObject> set in instances) {
                set.Value.GetComponent<ISetMenuElement>().Cancel();
            }

            Close();
        }
        /// <summary>
        /// Accepts every row from last to first, then writes at once with SaveSelf rather than the
        /// scheduled Save, and closes. The ToList snapshot keeps the loop valid even if an Accept
        /// handler changes instances, which would make direct enumeration of the dictionary throw.
        /// </summary>
        public void SaveAndClose() {
            List<GameObject> sets = instances.Values.ToList();
            for (int i = sets.Count - 1; i >= 0; i--) {
                sets[i].GetComponent<ISetMenuElement>().Accept();
            }

            SaveSelf();
            Close();
        }

        public void Open() {
            self.settingsPanel.SetActive(true);
        }
        public void Close() {
            self.settingsPanel.SetActive(false);
        }

        /// <summary>
        /// The instance every static member uses; assigned in Awake, so it is null before then, and
        /// if several instances exist the last Awake wins.
        /// </summary>
        public static Settings self;
        /// <summary>
        /// The order matters: paths must exist before the local file is read, and the local load
        /// must come before ActualizeFromResources so values read from disk can be carried into
        /// newer resource definitions.
        /// </summary>
        void Awake() {
            self = this;
            PreparePath();
            LoadFromLocal();
            ActualizeFromResources();
        }
        /// <summary>
        /// After one frame, builds the UI from categories: each non-empty visible category gets its
        /// panel and one row per entry, in list order. Empty ones are queued and removed after the
        /// loop, since a Dictionary cannot change while it is enumerated. Any exception while
        /// building is logged and starts the config-file recovery; then the first category is
        /// shown, initialized is set and the panel is closed two frames later.
        /// </summary>
        private IEnumerator Start() {
            yield return null;
            // First key in enumeration order, taken before empty categories are removed; this is
            // the category shown at the end.
            string firstKey = "";
            foreach (KeyValuePair<string, SettingsCategory> cat in categories) {
                firstKey = cat.Key;
                break;
            }
            Queue queue = new Queue();
            try {
                foreach (KeyValuePair<string, SettingsCategory> cat in categories) {
                    if (cat.Key != "hidden") {
                        if (cat.Value.list.Count > 0) {
                            InstantiateCategory(cat.Key);
                            // currentCategory ends as the last category built, so the ShowCategory
                            // call below retints that button and hides its panel before showing
                            // firstKey.
                            currentCategory = cat.Key;
                            Transform parent = catPanels[cat.Key].listPanel;
                            List<SettingsOrder> list = cat.Value.list;
                            for (int i = 0; i < list.Count; i++) {
                                switch (list[i].type) {
                                    case Type.Variants:
                                        InstantiateDropdownSet(list[i].name, parent);
                                        break;
                                    case Type.Integer:
                                        InstantiateIntSliderSet(list[i].name, parent);
                                        break;
                                    case Type.Float:
                                        InstantiateFloatSliderSet(list[i].name, parent);
                                        break;
                                    case Type.Unit:
                                        InstantiateUnitSliderSet(list[i].name, parent);
                                        break;
                                    case Type.InputField:
                                        InstantiateInputFieldSet(list[i].name, parent);
                                        break;
                                }
                            }
                        } else {
                            queue.Enqueue(cat.Key);
                        }
                    }
                }
            } catch (Exception e) {
                // A failure while building rows is handled as a bad settings file:
                // RemoveConfigFile asks the user, then moves the file aside and reloads the scene.
                Debug.Log(e.ToString());
                Debug.Log("Settings error. Repairing...");
                RemoveConfigFile();
            }

            while (queue.Count > 0) categories.Remove((string)queue.Dequeue());

            ShowCategory(firstKey);
            initialized = true;
            StartCoroutine(TurnOff());
        }
        /// <summary>
        /// Closes the settings panel two frames after Start has finished building.
        /// </summary>
        private IEnumerator TurnOff() {
            yield return null;
            yield return null;
            Close();
        }

        /// <summary>
        /// Builds the row for a choice setting, first clearing any existing row through its
        /// InstanceSet. Exactly two variants, yes and no, get the switch prefab and anything else
        /// the dropdown prefab; both are initialized through DropdownSet. A name missing from
        /// variants throws KeyNotFoundException.
        /// </summary>
        private GameObject InstantiateDropdownSet(string name, Transform parent) {
            if (instances.ContainsKey(name)) {
                instances[name].GetComponent<InstanceSet>().ClearAndRemove();
            }
            GameObject instantiated;
            if (variants[name].variants.Count == 2  
                && variants[name].variants.Contains("yes") 
                && variants[name].variants.Contains("no")
                ) {
                instantiated = Instantiate(switchSetPrefab);
            } else {
                instantiated = Instantiate(dropdownSetPrefab);
            }

            instantiated.transform.SetParent(parent, false);
            instantiated.GetComponent<DropdownSet>().Init(variants[name], this);
            instances[name] = instantiated;
            return instantiated;
        }
        /// <summary>
        /// Integer, float and unit rows share sliderSetPrefab and differ only in which dictionary
        /// supplies the object passed to SliderSet.Init.
        /// </summary>
        private GameObject InstantiateIntSliderSet(string name, Transform parent) {
            if (instances.ContainsKey(name)) {
                instances[name].GetComponent<InstanceSet>().ClearAndRemove();
            }
            GameObject instantiated = Instantiate(sliderSetPrefab);
            instantiated.transform.SetParent(parent, false);
            instantiated.GetComponent<SliderSet>().Init(integers[name], this);
            instances[name] = instantiated;
            return instantiated;
        }
        private GameObject InstantiateFloatSliderSet(string name, Transform parent) {
            if (instances.ContainsKey(name)) {
                instances[name].GetComponent<InstanceSet>().ClearAndRemove();
            }
            GameObject instantiated = Instantiate(sliderSetPrefab);
            instantiated.transform.SetParent(parent, false);
            instantiated.GetComponent<SliderSet>().Init(floats[name], this);
            instances[name] = instantiated;
            return instantiated;
        }
        private GameObject InstantiateUnitSliderSet(string name, Transform parent) {
            if (instances.ContainsKey(name)) {
                instances[name].GetComponent<InstanceSet>().ClearAndRemove();
            }
            GameObject instantiated = Instantiate(sliderSetPrefab);
            instantiated.transform.SetParent(parent, false);
            instantiated.GetComponent<SliderSet>().Init(units[name], this);
            instances[name] = instantiated;
            return instantiated;
        }
        /// <summary>
        /// Text rows use inputFieldSetPrefab and InputFieldSet; an existing row is cleared first,
        /// as for the other kinds.
        /// </summary>
        private GameObject InstantiateInputFieldSet(string name, Transform parent) {
            if (instances.ContainsKey(name)) {
                instances[name].GetComponent<InstanceSet>().ClearAndRemove();
            }

            GameObject instantiated = Instantiate(inputFieldSetPrefab);
            instantiated.transform.SetParent(parent, false);
            instantiated.GetComponent<InputFieldSet>().Init(texts[name], this);
            instances[name] = instantiated;
            return instantiated;
        }

        /// <summary>
        /// Builds the Config folder under Application.persistentDataPath, creating it if missing,
        /// and derives the dump path before settingsFullPath is overwritten with the settings file
        /// path.
        /// </summary>
        private void PreparePath() {
            settingsFullPath = Path.Combine(Application.persistentDataPath, "Config");
            if (!Directory.Exists(settingsFullPath)) {
                Directory.CreateDirectory(settingsFullPath);
            }
            IO.ReadFromFile(Path.Combine(settingsFullPath, "settings"));
            settingsFullPathDump = Path.Combine(settingsFullPath, "settings_dump");

            settingsFullPath = Path.Combine(settingsFullPath, "settings");
        }
        
        /// <summary>
        /// Seeds the local file from the Settings resource and loads it. The current version is
        /// written to PlayerPrefs first, so the ActualizeFromResources call that follows in Awake
        /// returns early. Always returns true.
        /// </summary>
        private bool TakeFromResources() {
            PlayerPrefs.SetInt("SettingsVersion", version);
            UnityEngine.Object obj = Resources.Load("Settings");
            IO.SaveToFile(settingsFullPath, obj.ToString());
            Load(new JSONObject(obj.ToString()));

            Resources.UnloadUnusedAssets();

            return true;
        }
        
        /// <summary>
        /// Only when the file exists, shows an information dialog whose texts go through Lang.Get.
        /// Its callback schedules, through CommonManager.Coroutine, the removal of any earlier
        /// dump, the move of the current file to the dump path and a scene reload. File.Delete does
        /// nothing when no dump exists, and the delete is needed because File.Move throws when the
        /// destination already exists.
        /// </summary>
        private void RemoveConfigFile() {  
            if (File.Exists(settingsFullPath)) {
                Information.Create(Lang.Get("warning"),
                    string.Format("{0} {1} {2}", 
                    Lang.Get("Wykryto błąd w pliku ustawień."),
                    Lang.Get("Plik zostanie odtworzony."),
                    Lang.Get("Prosimy o ponowne wprowadzenie klucza aplikacji i ustawień.")),
                    () => {
                        CommonManager.Coroutine(() => {
                            File.Delete(settingsFullPathDump);
                            File.Move(settingsFullPath, settingsFullPathDump);
                            Config_CYRORIX.ReloadScene();
                        }, 1f);
                    }, Information.InfoType.Info);


            }
        }
        /// <summary>
        /// Merges the bundled Settings resource when PlayerPrefs holds an older SettingsVersion or
        /// none. Categories are replaced by the resource's, and each definition is rebuilt from the
        /// resource while keeping the value already held under the same name. Names missing from
        /// the resource stay in their dictionaries but no longer belong to any category. Returns
        /// whether a merge happened.
        /// </summary>
        private bool ActualizeFromResources() {
            if (PlayerPrefs.HasKey("SettingsVersion")) {
                if (PlayerPrefs.GetInt("SettingsVersion") >= version) {
                    return false;
                }
            }

            PlayerPrefs.SetInt("SettingsVersion", version);
            UnityEngine.Object obj = Resources.Load("Settings");
            // Clearing first lets the resource's categories be added with Add and drops the local
            // category layout in favour of the resource's.
            categories.Clear();
            JSONObject json = new JSONObject(obj.ToString());

            

            if (json.HasField("Categories")) {
                List<JSONObject> o = json["Categories"].list;
                if (o != null)
                    foreach (var item in o) {
                        SettingsCategory cat = new SettingsCategory(item);
                        categories.Add(cat.categoryName, cat);
                    }
            }
            if (json.HasField("Variants")) {
                List<JSONObject> o = json["Variants"].list;
                if (o != null)
                    foreach (var item in o) {
                        VariantsObj variantsObj = new VariantsObj(item.ToString());
                        if (variants.ContainsKey(variantsObj.name)) variantsObj.current = variants[variantsObj.name].current;
                        // A kept index is clamped to the new list: current 4 with three variants
                        // becomes 2.
                        if (variantsObj.current > variantsObj.variants.Count - 1) variantsObj.current = variantsObj.variants.Count - 1;
                        variants[variantsObj.name] = variantsObj;
                    }
            }
            if (json.HasField("Integers")) {
                List<JSONObject> o = json["Integers"].list;
                if (o != null)
                    foreach (var item in o) {
                        IntegerObj integerObj = new IntegerObj(item.ToString());
                        // Set carries the stored value into the new definition; any bounds
                        // handling is left to IntegerObj.Set.
                        if (integers.ContainsKey(integerObj.name)) integerObj.Set(integers[integerObj.name].value);
                        integers[integerObj.name] = integerObj;
                    }
            }
            if (json.HasField("Floats")) {
                List<JSONObject> o = json["Floats"].list;
                if (o != null)
                    foreach (var item in o) {
                        FloatObj floatObj = new FloatObj(item.ToString());
                        if (floats.ContainsKey(floatObj.name)) floatObj.Set(floats[floatObj.name].value);
                        floats[floatObj.name] = floatObj;
                    }
            }
            if (json.HasField("Units")) {
                List<JSONObject> o = json["Units"].list;
                if (o != null)
                    foreach (var item in o) {
                        UnitObj unitObj = new UnitObj(item.ToString());
                        if (units.ContainsKey(unitObj.name)) unitObj.Set(units[unitObj.name].value);
                        units[unitObj.name] = unitObj;
                    }
            }
            if (json.HasField("InputFields")) {
                List<JSONObject> o = json["InputFields"].list;
                if (o != null)
                    foreach (var item in o) {
                        InputFieldObj inputFieldObj = new InputFieldObj(item.ToString());
                        // Text values are assigned directly rather than through SetValue.
                        if (texts.ContainsKey(inputFieldObj.name)) inputFieldObj.value = texts[inputFieldObj.name].value;
                        texts[inputFieldObj.name] = inputFieldObj;
                    }
            }

            
            // The merged state is scheduled to be written back, so the next run loads it from the
            // local file.
            Save();

            Resources.UnloadUnusedAssets();

            return true;
        }
        /// <summary>
        /// An empty result from IO.ReadFromFile falls back to seeding from the resource.
        /// </summary>
        private void LoadFromLocal() {
            string jsonStr = IO.ReadFromFile(settingsFullPath);
            if (string.IsNullOrEmpty(jsonStr)) {
                TakeFromResources();
            } else {
                Load(new JSONObject(jsonStr));
            }
        }

        /// <summary>
        /// Fills the dictionaries from saved JSON, skipping missing sections and sections whose
        /// list is null. Because it uses Dictionary.Add, a repeated name, or one already present,
        /// throws ArgumentException, so it suits only the empty dictionaries at Awake.
        /// </summary>
        private void Load(JSONObject json) {

            if (json.HasField("Categories")) {
                List<JSONObject> o = json["Categories"].list;
                if (o != null)
                    foreach (var item in o) {
                        SettingsCategory cat = new SettingsCategory(item);
                        categories.Add(cat.categoryName, cat);
                    }
            }
            if (json.HasField("Variants")) {
                List<JSONObject> o = json["Variants"].list;
                if (o != null)
                    foreach (var item in o) {
                        VariantsObj variantsObj = new VariantsObj(item.ToString());
                        variants.Add(variantsObj.name, variantsObj);
                    }
            }
            if (json.HasField("Integers")) {
                List<JSONObject> o = json["Integers"].list;
                if (o != null)
                    foreach (var item in o) {
                        IntegerObj integerObj = new IntegerObj(item.ToString());
                        integers.Add(integerObj.name, integerObj);
                    }
            }
            if (json.HasField("Floats")) {
                List<JSONObject> o = json["Floats"].list;
                if (o != null)
                    foreach (var item in o) {
                        FloatObj floatObj = new FloatObj(item.ToString());
                        floats.Add(floatObj.name, floatObj);
                    }
            }
            if (json.HasField("Units")) {
                List<JSONObject> o = json["Units"].list;
                if (o != null)
                    foreach (var item in o) {
                        UnitObj unitObj = new UnitObj(item.ToString());
                        units.Add(unitObj.name, unitObj);
                    }
            }
            if (json.HasField("InputFields")) {
                List<JSONObject> o = json["InputFields"].list;
                if (o != null)
                    foreach (var item in o) {
                        InputFieldObj inputFieldObj = new InputFieldObj(item.ToString());
                        texts.Add(inputFieldObj.name, inputFieldObj);
                    }
            }
        }

        /// <summary>
        /// Bundles writes: the first call hands SaveAction to CommonManager.Coroutine and raises
        /// saving, and later calls do nothing until SaveAction has written and cleared the flag.
        /// </summary>
        public static void Save() {
            if (!self.saving) {
                CommonManager.Coroutine(self.SaveAction, 1);
                self.saving = true;
            }
        }
        private void SaveAction() {
            SaveSelf();
            saving = false;
        }
        /// <summary>
        /// Calls Config_CYRORIX.MarkChanges, then writes the whole state as one JSON string,
        /// overwriting the settings file.
        /// </summary>
        private void SaveSelf() {
            Config_CYRORIX.MarkChanges();
            JSONObject json = GetJson();
            IO.SaveToFile(settingsFullPath, json.ToString());
        }
        /// <summary>
        /// Serializes each dictionary into an array under the same field names that Load and
        /// ActualizeFromResources read, so a written file can be read back; categories keep their
        /// list order and therefore the row order.
        /// </summary>
        private JSONObject GetJson() {
            JSONObject mainJson = new JSONObject();

            // jest mnóstwo list...
            JSONObject variantsJson = new JSONObject();
            foreach (KeyValuePair<string, VariantsObj> item in variants) {
                variantsJson.Add(new JSONObject(item.Value.GetJson()));
            }
            JSONObject integersJson = new JSONObject();
            foreach (KeyValuePair<string, IntegerObj> item in integers) {
                integersJson.Add(new JSONObject(item.Value.GetJson()));
            }
            JSONObject floatsJson = new JSONObject();
            foreach (KeyValuePair<string, FloatObj> item in floats) {
                floatsJson.Add(new JSONObject(item.Value.GetJson()));
            }
            JSONObject unitsJson = new JSONObject();
            foreach (KeyValuePair<string, UnitObj> item in units) {
                unitsJson.Add(new JSONObject(item.Value.GetJson()));
            }
            JSONObject inputJson = new JSONObject();
            foreach (KeyValuePair<string, InputFieldObj> item in texts) {
                inputJson.Add(new JSONObject(item.Value.GetJson()));
            }
            JSONObject categoriesJson = new JSONObject();
            foreach (KeyValuePair<string, SettingsCategory> item in categories) {
                categoriesJson.Add(item.Value.GetJsonString());
            }

            //połącz je
            mainJson.AddField("Variants", variantsJson);
            mainJson.AddField("Integers", integersJson);
            mainJson.AddField("Floats", floatsJson);
            mainJson.AddField("Units", unitsJson);
            mainJson.AddField("InputFields", inputJson);
            mainJson.AddField("Categories", categoriesJson);

            return mainJson;
        }

        

        /// <summary>
        /// Fires the name's after-change listeners, then schedules a save, so listeners run before
        /// the write is queued.
        /// </summary>
        public void ValueChanged(string valueName) {
            if (afterChangeEvents.ContainsKey(valueName)) {
                afterChangeEvents[valueName].Invoke();
            }
            Save();
        }
        /// <summary>
        /// With a ConditionalEvent for the name, the proposed value and the changes delegate go to
        /// CheckConditions, which decides whether the change runs; with none registered, changes
        /// runs immediately.
        /// </summary>
        public void BeforeValueChanged(string valueName, object value, VoidMethod changes) {
            if (beforeChangeEvents.ContainsKey(valueName)) {
                beforeChangeEvents[valueName].CheckConditions(changes, value, true);
                } else {
                changes();
            }
        }
        /// <summary>
        /// Forwards a row's visibility to listeners registered for the name; no listeners means
        /// nothing happens.
        /// </summary>
        public void VisibilityChanged(string valueName, bool isActive) {
            if (visibilityEvents.ContainsKey(valueName)) {
                visibilityEvents[valueName].Invoke(isActive);
            }
        }

        /// <summary>
        /// Fires acceptance listeners for the name, if any were registered.
        /// </summary>
        public void ValueAccepted(string valueName) {
            if (acceptationEvents.ContainsKey(valueName)) {
                acceptationEvents[valueName].Invoke();
            }
        }

        /// <summary>
        /// Button tints for the selected and unselected category, read by ShowCategory and applied
        /// when buttons are created.
        /// </summary>
        public Color enabledColor;
        public Color disabledColor;
    }
}
