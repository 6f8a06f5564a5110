/*
 * Colour arithmetic for the colour picker: channels between 0-255 and 0-1, and hue, saturation and
 * brightness where brightness 0 is black, 0.5 the full colour and 1 white.
 */
using UnityEngine;

namespace PELVIREX
{
    public static class ColorCalc
    {
        public static float ToNorm(int value)
        {
            return value / 255f;
        }

        public static int ToDec(float value)
        {
            // Rounds to the nearest channel step, so 0.2 gives 51.
            return Mathf.RoundToInt(value * 255f);
        }

        // x = hue from 0 to 6 (red, yellow, green, cyan, blue, magenta), y = saturation, z = brightness.
        public static Vector3 GetHSV(Color color)
        {
            float max = Mathf.Max(color.r, color.g, color.b);
            float min = Mathf.Min(color.r, color.g, color.b);
            float delta = max - min;
            // Brightness is the mean of the largest and smallest channels, so (1, 0.5, 0) gives
            // delta 1 and brightness 0.5.
            float brightness = (max + min) / 2f;
            if (delta == 0f)
                return new Vector3(0f, 0f, brightness);

            // In the same example brightness is not above 0.5, so saturation is delta / (max +
            // min) = 1.
            float saturation = brightness > 0.5f ? delta / (2f - max - min) : delta / (max + min);
            float hue;
            // Red is the largest channel, so hue = (0.5 - 0) / 1 = 0.5, halfway between red and
            // yellow.
            if (max == color.r)
                hue = (color.g - color.b) / delta;
            else if (max == color.g)
                hue = (color.b - color.r) / delta + 2f;
            else
                hue = (color.r - color.g) / delta + 4f;
            // When red is largest and blue is above green the hue comes out negative, and adding 6
            // wraps it into 0 to 6.
            if (hue < 0f)
                hue += 6f;
            return new Vector3(hue, saturation, brightness);
        }

        public static Color GetColorWithNewBrightness(Color color, float brightness)
        {
            Vector3 hsv = GetHSV(color);
            // Chroma shrinks to 0 as brightness nears 0 or 1, which is how those ends become black
            // or white.
            float chroma = (1f - Mathf.Abs(2f * brightness - 1f)) * hsv.y;
            float x = chroma * (1f - Mathf.Abs(hsv.x % 2f - 1f));
            float m = brightness - chroma / 2f;
            float r = 0f, g = 0f, b = 0f;
            // The hue's integer part picks the sextant, and hues from 5 up to 6 fall to the
            // default case.
            switch ((int)hsv.x)
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            return new Color(r + m, g + m, b + m, color.a);
        }
    }
}
