/*
 * One wheel of a TimePicker: the value it starts from and the range it turns within.
 */
namespace PELVIREX.UI.Dialogs
{
    public class TimePickerUnit
    {
        public int value;
        public int min;
        public int max;

        public TimePickerUnit(int value, int min, int max)
        {
            this.value = value;
            this.min = min;
            this.max = max;
        }
    }
}
