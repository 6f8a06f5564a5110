/*
 * A crop sheet used through a static singleton. self is set in OnAppStart, so Open, Close and
 * Clear need that to have run first. Open shows a texture or a blank area of the given size and
 * attaches the crop frame to the image. Accept either lets the frame cut its selection and deliver
 * it to Next, or passes the whole texture straight to Next. Next copies the pixels into a new
 * texture, destroys the source, closes the sheet and hands the copy to the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class PictogramCrop : Sheet
    {
        public FrameCtrl frame;

        public Image whiteAlphaBtn;
        protected Texture2DMethod Callback;

        private static PictogramCrop self;

        public override void OnAppStart()
        {
            self = this;
        }

        public static void Open(Texture2D texture, Texture2DMethod callback)
        {
            self.OpenSelf(texture, true);
            self.Callback = callback;
            self.frame.Select(self.img.GetComponent<RectTransform>());
        }

        public static void Open(int width, int height, Texture2DMethod callback)
        {
            self.OpenSelf(width, height);
            self.Callback = callback;
            self.frame.Select(self.img.GetComponent<RectTransform>());
        }

        public void Accept()
        {
            // When the frame has been used, the cut result arrives asynchronously through
            // frame.Callback.
            if (frame.Used)
            {
                frame.Callback = Next;
                frame.Cut();
            }
            else
                Next(tex);
        }

        private void Next(Texture2D tex)
        {
            // The pixels are copied into a new Texture2D so the callback receives a texture
            // separate from the one destroyed just below.
            Color32[] colors = tex.GetPixels32();
            Texture2D newTexture = new Texture2D(tex.width, tex.height);
            newTexture.SetPixels32(colors);
            newTexture.Apply();

            Destroy(tex);
            frame.Close();
            gameObject.SetActive(false);

            if (Callback != null)
                Callback(newTexture);
        }

        /// <summary>
        /// The new keyword hides the Sheet's Close, so callers can close the singleton statically.
        /// </summary>
        public static new void Close()
        {
            self.gameObject.SetActive(false);
            self.frame.Close();
            Clear();
        }

        public static void Clear()
        {
            if (self.tex != null)
                Destroy(self.tex);
        }
    }
}
