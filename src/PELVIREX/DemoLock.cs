/*
 * Holds the demo edition's locking data: plain locked buttons, buttons behind a condition, overlay
 * objects and the shop address. Open shows a translated yes/no notice and opens shopUrl when the
 * user agrees. It is virtual, so a subclass can replace this reaction. InvokeID lets a conditioned
 * button's listeners decide, through a callback, whether its real click runs or the demo notice
 * appears.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PELVIREX
{
    public class DemoLock : MonoBehaviour {

        [Serializable]
        public class LockedButton
        {
            public string description;
            public Button button;
        }
        [Serializable]
        public class ConditionedButton : LockedButton
        {
            public LockEvent condition;
        }
        [Serializable]
        public class LockEvent : UnityEvent<BoolMethod>
        {
        }

        [HideInInspector]
        public bool demo = false;

        public string shopUrl = "https://www.shop.example/sklep/";
        public List<LockedButton> lockedButtons = new List<LockedButton>();
        public List<ConditionedButton> conditionedButtons = new List<ConditionedButton>();
        public GameObject lockOverlay;
        public GameObject conditionOverlay;

        public virtual void Open(string description)
        {
            description.Log("Open virtual: ");
            PELVIREX.UI.Dialogs.PopUpYesNo.Create(
                TextTranslationModule.GetWord("Korzystasz z wersji demonstracyjnej.") + "\n" + TextTranslationModule.GetWord("Funkcja niedostępna.") + "\n" + TextTranslationModule.GetWord("Przejść do strony aplikacji?"),
                null,
                delegate {
                    CommonManager.self.OpenURL( shopUrl );
                }
            );
        }

        public void InvokeID(int ID)
        {
            // ID indexes conditionedButtons directly, so an out-of-range value throws. The
            // callback re-reads the list entry when it runs, which may happen after this call has
            // returned.
            conditionedButtons[ID].condition.Invoke( delegate(bool active){
                if(active)
                {
                    // A true verdict replays the button's own onClick listeners, so the locked
                    // feature runs as if clicked normally.
                    conditionedButtons[ID].button.onClick.Invoke();
                }
                else
                {
                    Debug.Log( conditionedButtons[ID].description );
                    Open( conditionedButtons[ID].description );
                }
            });
        }
    }
}
