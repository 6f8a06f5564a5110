/*
 * The painting panel. Open paints on a copy of a texture, or on a blank white one, shown in img:
 * the brush draws round strokes of brushSize under the pointer, the fill tool floods the touched
 * area (FloodFill), and ChooseColor opens the ColorPicker. Accept hands the painted texture to the
 * callback, which then owns it; Cancel hands it null. The statics go through the instance set in
 * OnAppStart.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class Painter : MonoBehaviourPELVIREX
    {
        public RawImage img;
        public Image colorSample;
        public GameObject colorPickerPrefab;
        public Color color = Color.black;
        public int brushSize = 10;
        public bool fill;

        /// <summary>
        /// Set in OnAppStart; the static methods go through it, so they must not run before app
        /// start.
        /// </summary>
        static Painter self;
        /// <summary>
        /// The painted texture, owned by the panel until Accept hands it over; Clear destroys it.
        /// </summary>
        Texture2D tex;
        Texture2DMethod callback;
        /// <summary>
        /// The last brush point of the current stroke, null between strokes; PointerDrag draws only
        /// while it is set.
        /// </summary>
        Vector2? lastPoint;

        public override void OnAppStart()
        {
            self = this;
        }

        public static void Open(Texture2D texture, Texture2DMethod callback)
        {
            // Painting happens on a copy, so the caller's texture stays unchanged and remains the
            // caller's.
            Texture2D copy = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
            copy.SetPixels32(texture.GetPixels32());
            copy.Apply();
            self.OpenSelf(copy, callback);
        }

        public static void Open(int width, int height, Texture2DMethod callback)
        {
            Texture2D blank = new Texture2D(width, height, TextureFormat.RGBA32, false);
            // Opaque white, one Color32 per pixel: 200 by 100 gives 20000 entries.
            Color32[] colors = new Color32[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color32(255, 255, 255, 255);
            blank.SetPixels32(colors);
            blank.Apply();
            self.OpenSelf(blank, callback);
        }

        void OpenSelf(Texture2D texture, Texture2DMethod callback)
        {
            // Clear destroys a texture left from an earlier session and drops its callback without
            // calling it.
            Clear();
            tex = texture;
            this.callback = callback;
            img.texture = tex;
            colorSample.color = color;
            gameObject.SetActive(true);
        }

        public static void Close()
        {
            self.lastPoint = null;
            self.gameObject.SetActive(false);
        }

        public static void Clear()
        {
            if (self.tex != null)
                Destroy(self.tex);
            self.tex = null;
            self.callback = null;
        }

        public void Accept()
        {
            Texture2D result = tex;
            Texture2DMethod cb = callback;
            // tex is nulled before Clear so that Clear does not destroy the texture being handed
            // to the callback.
            tex = null;
            Close();
            Clear();
            // The callback runs last, after the panel is closed and reset, so it may open the
            // painter again.
            if (cb != null)
                cb(result);
        }

        public void Cancel()
        {
            Texture2DMethod cb = callback;
            Close();
            // Here Clear destroys the painted texture; the callback learns of the cancel only
            // through null.
            Clear();
            if (cb != null)
                cb(null);
        }

        public void SetBrush()
        {
            fill = false;
        }

        public void SetFill()
        {
            fill = true;
        }

        public void ChooseColor()
        {
            ColorPicker picker = Instantiate(colorPickerPrefab, transform).GetComponent<ColorPicker>();
            picker.Run(color, UICalc.FindMyCanvas(transform), SetColor);
        }

        void SetColor(Color newColor)
        {
            color = newColor;
            colorSample.color = newColor;
        }

        public void PointerDown()
        {
            Vector2 point;
            if (!TexturePoint(out point))
                return;
            if (fill)
            {
                // The fill changes nothing here: FillDone writes the returned colours into the
                // texture. No stroke starts, so a drag after it draws nothing.
                FloodFill.Execute(tex, point, color, FillDone);
            }
            else
            {
                Paint(point, point);
                lastPoint = point;
            }
        }

        public void PointerDrag()
        {
            Vector2 point;
            if (fill || lastPoint == null || !TexturePoint(out point))
                return;
            // Joins the last point to this one, so fast drags leave a continuous line rather than
            // separate dots.
            Paint(lastPoint.Value, point);
            lastPoint = point;
        }

        public void PointerUp()
        {
            lastPoint = null;
        }

        void FillDone(Color32[] colors)
        {
            // Colours that arrive after the texture was handed off or cleared are dropped.
            if (tex == null)
                return;
            tex.SetPixels32(colors);
            tex.Apply();
        }

        // The texture pixel under the pointer; false outside the picture.
        bool TexturePoint(out Vector2 point)
        {
            RectTransform rt = img.rectTransform;
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, VirtualMouse.Position, null, out local);
            Rect r = rt.rect;
            // Maps rect-local coordinates to pixels. Example: rect x -100, width 200, a texture
            // 400 wide and local x 50 give (50+100)/200*400 = 300.
            point = new Vector2((local.x - r.x) / r.width * tex.width, (local.y - r.y) / r.height * tex.height);
            return point.x >= 0 && point.y >= 0 && point.x < tex.width && point.y < tex.height;
        }

        // Round stamps of brushSize along the stroke from one point to the next.
        void Paint(Vector2 from, Vector2 to)
        {
            // Example: brushSize 10 gives radius 5, an 11-pixel-wide disc; brushSize 1 gives 0,
            // which is raised to 1.
            int radius = Mathf.Max(1, brushSize / 2);
            // One step per pixel of distance: a 3.7 pixel move gives 3 steps, with stamps at t =
            // 0, 1/3, 2/3 and 1. A zero move stamps twice on the same spot.
            int steps = Mathf.Max(1, (int)Vector2.Distance(from, to));
            for (int s = 0; s <= steps; s++)
            {
                Vector2 p = Vector2.Lerp(from, to, (float)s / steps);
                for (int y = -radius; y <= radius; y++)
                    for (int x = -radius; x <= radius; x++)
                    {
                        int px = (int)p.x + x, py = (int)p.y + y;
                        // Pixels outside the disc or the texture are skipped, so strokes near an
                        // edge are clipped.
                        if (x * x + y * y <= radius * radius && px >= 0 && py >= 0 && px < tex.width && py < tex.height)
                            tex.SetPixel(px, py, color);
                    }
            }
            tex.Apply();
        }
    }
}
