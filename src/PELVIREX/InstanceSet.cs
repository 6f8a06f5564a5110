/*
 * Shows or hides a setting's UI object depending on whether its parent settings hold expected
 * values. ParentCtrl must run first: it stores the SettingObj and, once Settings.Initialized is
 * set, applies the initial visibility and subscribes to each named parent's change and visibility
 * events. On any such event, ActivityCtrl recomputes visibility, reports it through
 * settings.VisibilityChanged so dependents can react, and rebuilds the parent layout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELVIREX {
    public class InstanceSet : MonoBehaviour {
        protected SettingObj settingObj;
        protected Settings settings;

        public void ParentCtrl(SettingObj settingObj) {
            this.settingObj = settingObj;
            if (settingObj.parents != null) {
                CommonManager.Coroutine(new ReturnBoolMethod(() => {
                    if (!Settings.Initialized) return true;
                    gameObject.SetActive(IsActive(settingObj));
                    foreach (SettingObj.ExpectedParent expectedParent in settingObj.parents) {
                        Settings.AddChangedEventListener(new UnityAction(ActivityCtrl), expectedParent.parentName);
                        Settings.AddVisibilityChangeEventListener(new UnityAction<bool>(ActivityCtrl), expectedParent.parentName);
                    }
                    return false;
                }));
            }
        }

        /// <summary>
        /// Queues unsubscription, removes the entry keyed by the setting name, then destroys this
        /// object.
        /// </summary>
        public void ClearAndRemove() {
            RemoveParentCtrl();
            settings.instances.Remove(settingObj.name);
            Destroy(gameObject);
        }

        public void RemoveParentCtrl() {
            if (settingObj.parents != null) {
                CommonManager.Coroutine(new ReturnBoolMethod(() => {
                    if (!Settings.Initialized) return true;
                    foreach (SettingObj.ExpectedParent expectedParent in settingObj.parents) {
                        // A new delegate over the same method and instance compares equal to the
                        // one added in ParentCtrl, so it matches for removal.
                        Settings.RemoveChangedEventListener(new UnityAction(ActivityCtrl), expectedParent.parentName);
                        Settings.RemoveVisibilityChangeEventListener(new UnityAction<bool>(ActivityCtrl), expectedParent.parentName);
                    }
                    return false;
                }));
            }
        }

        /// <summary>
        /// Matches the UnityAction&lt;bool&gt; signature; the argument is ignored because
        /// visibility is recomputed from scratch.
        /// </summary>
        private void ActivityCtrl(bool _) {
            bool boo = IsActive(settingObj);
            // Acting only on a real change avoids redundant events and layout rebuilds.
            if (gameObject.activeSelf != boo) {
                gameObject.SetActive(boo);
                settings.VisibilityChanged(settingObj.name, boo);
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
            }
        }

        private void ActivityCtrl() {
            bool boo = IsActive(settingObj);
            if (gameObject.activeSelf != boo) {
                gameObject.SetActive(boo);
                settings.VisibilityChanged(settingObj.name, boo);
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// Checks up the chain. If A needs B=1 and B needs C=on, A stays hidden when C is off, even
        /// with B=1. Entries with empty names are skipped, so a list of only empty names returns
        /// false.
        /// </summary>
        private bool IsActive(SettingObj so) {
            if (so.parents != null && so.parents.Count > 0) {
                bool boo = false;
                foreach (SettingObj.ExpectedParent expectedParent in so.parents) {
                    if (string.IsNullOrEmpty(expectedParent.parentName) == false) {
                        SettingObj newSO = Settings.GetSettingObj(expectedParent.parentName);
                        boo = boo || (newSO.CheckExpected(expectedParent.parentExpectedValues) && IsActive(newSO));
                        if (boo) return true;
                    }
                }
                return false;
            } else return true;
        }
    }
}
