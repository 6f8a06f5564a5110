/*
 * Two-state switch built on the dropdown set, mapping on and off to variant indices 0 and 1.
 * OnInit must run first: it checks whether the current variant is "no" and records which index
 * means yes and which means no. OnClick then flips between them, moves the clicker, recolors the
 * image and reports the new index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELVIREX {

    ///<summary>
    ///A switch scrip.
    /// </summary>
    public class SwitchSet : DropdownSet {
        //SWITCH//
        /// <summary>
        /// The object that needs to be moved.
        /// </summary>
        public RectTransform clicker;
        /// <summary>
        /// The final image.
        /// </summary>
        public Image switchImg;
        public Color onColor;
        public Color offColor;

        private int yesID;
        private int noID;

        public float offset;


        public void OnClick() {
            if (currentValue == noID) {
                On();
                OnValueChange(yesID);
            }
            else {
                Off();
                OnValueChange(noID);
            }
        }

        public override void OnInit() {
            if (variants[currentValue] == "no") {
                Off();
                noID = currentValue;
                // For variants ["yes", "no"] with currentValue 1, noID is 1 and yesID is 0.
                yesID = (currentValue == 0) ? 1 : 0;
            }
            else {
                On();
                yesID = currentValue;
                noID = (currentValue == 0) ? 1 : 0;
            }
        }

        private void On() {
            // With offset 0.3 the clicker spans the right 30 percent, x anchors 0.7 to 1; the
            // zeroed offsets make it fill those anchors exactly.
            clicker.anchorMin = new Vector2(1 - offset, 0);
            clicker.anchorMax = new Vector2(1, 1);
            clicker.offsetMin = Vector2.zero;
            clicker.offsetMax = Vector2.zero;
            switchImg.color = onColor;
        }

        private void Off() {
            clicker.anchorMin = new Vector2(0, 0);
            clicker.anchorMax = new Vector2(offset, 1);
            clicker.offsetMin = Vector2.zero;
            clicker.offsetMax = Vector2.zero;
            switchImg.color = offColor;
        }
    }
}
