/*
 * Resizes a texture in place: Point takes the nearest pixel, Bilinear (and Trilinear) blends the
 * four around it.
 */
using UnityEngine;

/// <summary>
/// Reads the source pixels into one array and builds the resized pixels in another, both indexed
/// row by row as y * width + x. Only then are the texture's size and pixels replaced. Any filter
/// other than Point takes the blending path.
/// </summary>
public static class TextureScale
{
    public static void Scale(Texture2D texture, int width, int height, FilterMode filter)
    {
        Color32[] source = texture.GetPixels32();
        int sourceWidth = texture.width;
        int sourceHeight = texture.height;
        Color32[] target = new Color32[width * height];
        // For example, 100 pixels scaled to 50 give ratioX 2, so under Point target x 10 reads
        // source x 20.
        float ratioX = (float)sourceWidth / width;
        float ratioY = (float)sourceHeight / height;

        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (filter == FilterMode.Point)
                {
                    int sx = Mathf.Min((int)(x * ratioX), sourceWidth - 1);
                    int sy = Mathf.Min((int)(y * ratioY), sourceHeight - 1);
                    target[y * width + x] = source[sy * sourceWidth + sx];
                    continue;
                }
                // The centre of the target pixel in source pixels.
                float fx = Mathf.Clamp((x + 0.5f) * ratioX - 0.5f, 0f, sourceWidth - 1);
                // With ratio 2 and x 10, fx is 10.5 * 2 - 0.5 = 20.5, so x0 is 20, x1 is 21 and
                // each weighs 0.5.
                float fy = Mathf.Clamp((y + 0.5f) * ratioY - 0.5f, 0f, sourceHeight - 1);
                int x0 = (int)fx, y0 = (int)fy;
                // On the last column or row, x1 or y1 equals x0 or y0, so the blend reads the same
                // pixel twice.
                int x1 = Mathf.Min(x0 + 1, sourceWidth - 1), y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
                Color32 bottom = Color32.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], fx - x0);
                Color32 top = Color32.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], fx - x0);
                target[y * width + x] = Color32.Lerp(bottom, top, fy - y0);
            }

        // The pixels were read first because Resize leaves the texture's contents undefined.
        texture.Resize(width, height);
        texture.SetPixels32(target);
        texture.Apply();
    }
}
