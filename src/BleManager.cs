/*
 * The joystick paired over Bluetooth LE: while on, each packet from it goes to the handler set
 * with SetOnGetData (VirtualMouse reads the direction from it).
 */
using System;
using BLE;

public static class BleManager
{
    static Action<byte[]> onGetData;

    public static void SetOnGetData(Action<byte[]> action)
    {
        onGetData = action;
    }

    public static void On()
    {
        BleDevice.Listen(Receive);
    }

    public static void Off()
    {
        BleDevice.Stop();
    }

    static void Receive(byte[] data)
    {
        if (onGetData != null)
            onGetData(data);
    }
}
