/*
 * A settings category panel; its rows are placed under listPanel.
 */
using UnityEngine;

namespace PELVIREX {
    public class CatPanel : MonoBehaviour {
        public Transform listPanel;
    }
}
