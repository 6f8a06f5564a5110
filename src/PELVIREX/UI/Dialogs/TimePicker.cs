/*
 * Dialog (Resources "Dialogs/TimePicker") that sets a few numbers, such as an hour and a minute.
 * Each unit gets a row from unitPrefab: its first Text shows the value and its first two Buttons
 * raise and lower it, turning round from max to min. Accept hands the values to the callback in
 * the order of the units; back closes without them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class TimePicker : MonoBehaviour
    {
        public Text title;
        public Transform unitsContainer;
        public GameObject unitPrefab;

        List<TimePickerUnit> units;
        List<Text> values = new List<Text>();
        Action<List<int>> acceptCallback;

        public static void Create(List<TimePickerUnit> units, Action<List<int>> acceptCallback, string title)
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("Dialogs/TimePicker"));
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            go.GetComponent<TimePicker>().Enable(units, acceptCallback, TextTranslationModule.GetWord(title));
        }

        public void Enable(List<TimePickerUnit> units, Action<List<int>> acceptCallback, string title)
        {
            this.title.text = title;
            this.units = units;
            this.acceptCallback = acceptCallback;

            for (int i = 0; i < units.Count; i++)
            {
                GameObject row = Instantiate(unitPrefab, unitsContainer);
                row.SetActive(true);
                values.Add(row.GetComponentInChildren<Text>());
                Button[] buttons = row.GetComponentsInChildren<Button>();
                int id = i;
                buttons[0].onClick.AddListener(() => Change(id, 1));
                buttons[1].onClick.AddListener(() => Change(id, -1));
                Change(i, 0);
            }

            View_LeftMenu.Instance.SetReturnMethod(BackAction);
        }

        void Change(int id, int step)
        {
            TimePickerUnit unit = units[id];
            unit.value += step;
            if (unit.value > unit.max)
                unit.value = unit.min;
            if (unit.value < unit.min)
                unit.value = unit.max;
            values[id].text = unit.value.ToString("00");
        }

        public void AcceptAction()
        {
            acceptCallback(units.ConvertAll(u => u.value));
            Disable();
        }

        public void BackAction()
        {
            Disable();
        }

        void Disable()
        {
            AudioController.Instance.ClickSound();
            SpeakerController.Silencio();
            Destroy(gameObject);

            View_LeftMenu.Instance.SetReturnMethod(null);
        }
    }
}
