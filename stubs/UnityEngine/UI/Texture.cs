// Part of the engine stand-in: Texture, Texture2D (RGBA32 pixel store, y = 0 is the bottom row), RenderTexture, ImageConversion.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, R8 = 63 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public virtual bool isReadable { get { return false; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color32[] m_Pixels;
        private bool m_Readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// The linear flag is ignored, and a mip chain is recorded as a fixed count of 2 rather
        /// than the full chain down to 1x1 that Unity builds.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            mipmapCount = mipChain ? 2 : 1;
            Init(width, height);
        }

        public override int width { get { return m_Width; } set { throw new NotSupportedException("Texture2D width cannot be set"); } }
        public override int height { get { return m_Height; } set { throw new NotSupportedException("Texture2D height cannot be set"); } }
        public override bool isReadable { get { return m_Readable; } }
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        private void Init(int w, int h)
        {
            m_Width = Math.Max(w, 0);
            m_Height = Math.Max(h, 0);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        /// <summary>
        /// Every format is held as 8-bit RGBA: the formats named here only get alpha forced to 255
        /// on store, and no format loses precision or channels, whereas Unity keeps R8, RGB565,
        /// Alpha8 and the others in their own layouts.
        /// </summary>
        private bool HasAlpha { get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.R16 && format != TextureFormat.R8 && format != TextureFormat.DXT1; } }

        private Color32 Store(Color32 c)
        {
            if (!HasAlpha)
                c.a = 255;
            return c;
        }

        private static int Wrap(int v, int size, TextureWrapMode mode)
        {
            if (size <= 0)
                return 0;
            if (mode == TextureWrapMode.Clamp || mode == TextureWrapMode.MirrorOnce)
                return Math.Min(Math.Max(v, 0), size - 1);
            int m = ((v % size) + size) % size;
            if (mode == TextureWrapMode.Mirror && (((v < 0 ? -v - 1 : v) / size) % 2) == 1)
                return size - 1 - m;
            return m;
        }

        private int Index(int x, int y) { return Wrap(y, m_Height, wrapMode) * m_Width + Wrap(x, m_Width, wrapMode); }

        public Color GetPixel(int x, int y) { return m_Pixels.Length == 0 ? new Color(0, 0, 0, 0) : (Color)m_Pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                m_Pixels[y * m_Width + x] = Store(color);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = Store(colors[i]);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Apply uploads nothing; making the texture non-readable only flips isReadable, and pixel
        /// reads and writes keep working, where Unity would throw for a texture that is not
        /// readable.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) m_Readable = false; }

        public bool Resize(int width, int height) { Init(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; Init(width, height); return true; }

        // Rendering is not rebuilt: the screen (or the active RenderTexture) reads as blank pixels.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, new Color(0, 0, 0, 1));
        }

        protected internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }

        // Image files keep the top row first; the pixel store keeps the bottom row first.
        internal bool Load(byte[] data, bool markNonReadable)
        {
            StbImageSharp.ImageResult image = null;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { }
            if (image == null || image.Width <= 0 || image.Height <= 0)
            {
                Init(8, 8);
                for (int i = 0; i < m_Pixels.Length; i++)
                    m_Pixels[i] = new Color32(255, 0, 255, 255);
                return false;
            }
            bool jpg = data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8;
            format = jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            Init(image.Width, image.Height);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    int s = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = Store(new Color32(image.Data[s], image.Data[s + 1], image.Data[s + 2], image.Data[s + 3]));
                }
            m_Readable = !markNonReadable;
            return true;
        }

        internal byte[] Encode(bool jpg, int quality)
        {
            bool alpha = HasAlpha && !jpg;
            int comp = alpha ? 4 : 3;
            byte[] data = new byte[m_Width * m_Height * comp];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int d = ((m_Height - 1 - y) * m_Width + x) * comp;
                    data[d] = c.r;
                    data[d + 1] = c.g;
                    data[d + 2] = c.b;
                    if (alpha)
                        data[d + 3] = c.a;
                }
            StbImageWriteSharp.ColorComponents components = alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue;
            using (MemoryStream stream = new MemoryStream())
            {
                StbImageWriteSharp.ImageWriter writer = new StbImageWriteSharp.ImageWriter();
                if (jpg)
                    writer.WriteJpg(data, m_Width, m_Height, components, stream, Math.Min(Math.Max(quality, 1), 100));
                else
                    writer.WritePng(data, m_Width, m_Height, components, stream);
                return stream.ToArray();
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) { return tex.Load(data, false); }
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) { return tex.Load(data, markNonReadable); }
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex.Encode(false, 100); }
        public static byte[] EncodeToJPG(this Texture2D tex) { return tex.Encode(true, 75); }
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) { return tex.Encode(true, quality); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public override bool isReadable { get { return true; } }

        /// <summary>
        /// Each call builds a new RenderTexture and ReleaseTemporary does nothing, so no pool is
        /// kept as in Unity.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() { return true; }
        public void Release() { }
    }
}
