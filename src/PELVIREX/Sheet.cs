/*
 * Base of the panels that show one texture to work on (the composer and the crop tool). OpenSelf
 * takes a texture (a copy of it when asked, as callers may destroy theirs) or a blank white one,
 * shows it in img and fits the sheet into its parent with the texture's aspect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public abstract class Sheet : MonoBehaviourPELVIREX
    {
        public Texture2D tex;
        public RawImage img;
        public GameObject sheet;

        public Texture2D Texture
        {
            get { return tex; }
        }

        public void OpenSelf(Texture2D texture, bool copy)
        {
            Texture2D newTexture = texture;
            if (copy)
            {
                newTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
                newTexture.SetPixels32(texture.GetPixels32());
                newTexture.Apply();
            }
            Show(newTexture);
        }

        public void OpenSelf(int width, int height)
        {
            Texture2D newTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            Color32[] colors = new Color32[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color32(255, 255, 255, 255);
            newTexture.SetPixels32(colors);
            newTexture.Apply();
            Show(newTexture);
        }

        void Show(Texture2D newTexture)
        {
            if (tex != null && tex != newTexture)
                Destroy(tex);
            tex = newTexture;
            img.texture = tex;
            gameObject.SetActive(true);
            Adjust(sheet.GetComponent<RectTransform>(), sheet.transform.parent.GetComponent<RectTransform>());
        }

        public void Adjust(RectTransform sheet, RectTransform parent)
        {
            sheet.anchorMin = new Vector2(0.5f, 0.5f);
            sheet.anchorMax = new Vector2(0.5f, 0.5f);
            sheet.sizeDelta = UICalc.MatchAspectUpTo(tex.width, tex.height, parent.rect.width, parent.rect.height);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
