// Part of the engine stand-in: WebCamTexture and WebCamDevice; no camera unless the host plugs one in with a still frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal WebCamDevice(string name)
        {
            this.name = name;
            isFrontFacing = false;
        }

        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public sealed class WebCamTexture : Texture
    {
        // Host hook: the plugged-in cameras, each showing one still frame (none by default).
        public static List<(string name, Texture2D frame)> HostDevices { get; set; } = new List<(string name, Texture2D frame)>();

        bool playing;

        public WebCamTexture()
            : this("")
        {
        }

        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
        }

        public static WebCamDevice[] devices => HostDevices.Select(d => new WebCamDevice(d.name)).ToArray();

        public string deviceName { get; set; }
        public bool isPlaying => playing;

        // Before a frame arrives the engine reports 16x16.
        public override int width { get => Frame()?.width ?? 16; set { } }
        public override int height { get => Frame()?.height ?? 16; set { } }

        public void Play()
        {
            if (Device() == null)
                Debug.LogError("Cannot start the web camera: no device " + deviceName);
            else
                playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public Color32[] GetPixels32()
        {
            Texture2D frame = Frame();
            return frame != null ? frame.GetPixels32() : new Color32[width * height];
        }

        Texture2D Frame()
        {
            return playing ? Device()?.frame : null;
        }

        (string name, Texture2D frame)? Device()
        {
            foreach ((string name, Texture2D frame) device in HostDevices)
                if (string.IsNullOrEmpty(deviceName) || device.name == deviceName)
                    return device;
            return null;
        }
    }
}
