/// <summary>
/// Names two input devices, Keyboard and XBox, valued 0 and 1.
/// </summary>
public enum InputDevice
{
    Keyboard,
    XBox
}
