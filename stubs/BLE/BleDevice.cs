// Stand-in for the Bluetooth LE radio with the joystick paired: no device sends anything unless the host hands it a packet.
using System;

namespace BLE
{
    public static class BleDevice
    {
        static Action<byte[]> receiver;

        public static bool IsListening { get { return receiver != null; } }

        public static void Listen(Action<byte[]> onData)
        {
            receiver = onData;
        }

        public static void Stop()
        {
            receiver = null;
        }

        // Host hook: a packet arrives from the device; nobody gets it while nothing listens.
        public static void HostReceive(byte[] packet)
        {
            if (receiver != null)
                receiver(packet);
        }
    }
}
