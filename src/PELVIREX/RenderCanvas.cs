/*
 * Renders a piece of UI offscreen to a texture. The prefab holds an orthographic camera (cam) that
 * looks at the centre of a world-space canvas (canvasTransform). Render with a RectTransform puts
 * the element (or a copy) in the canvas's centre at its own size, hides the children that the
 * options name and those tagged RenderIgnore, and at the end of the frame renders it at the asked
 * size, hands the texture to the callback and destroys the renderer with its content. Render with
 * a Rect renders what the caller put on the canvas, screen shaped, cuts the rect out and keeps the
 * renderer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class RenderCanvas : MonoBehaviour
    {
        public enum Dimension { Height, Width }
        public enum Content { Destroy, Duplicate }

        public Camera cam;
        public Transform canvasTransform;

        public void Render(Dimension dimension, int pixels, Texture2DMethod callback, Rect crop, bool renderWhite)
        {
            float aspect = (float)Screen.width / Screen.height;
            int width = dimension == Dimension.Height ? Mathf.RoundToInt(pixels * aspect) : pixels;
            int height = dimension == Dimension.Height ? pixels : Mathf.RoundToInt(pixels / aspect);
            StartCoroutine(RenderAtEndOfFrame(width, height, crop, renderWhite, callback, false));
        }

        public void Render(Dimension dimension, int pixels, Texture2DMethod callback, RectTransform rectTransform)
        {
            Render(dimension, pixels, callback, rectTransform, false, Content.Destroy);
        }

        public void Render(Dimension dimension, int pixels, Texture2DMethod callback, RectTransform rectTransform, bool renderWhite, Content content, params RenderCanvasOption[] options)
        {
            Vector2 size = rectTransform.rect.size;
            int width = dimension == Dimension.Height ? Mathf.RoundToInt(pixels * size.x / size.y) : pixels;
            int height = dimension == Dimension.Height ? pixels : Mathf.RoundToInt(pixels * size.y / size.x);
            RenderElement(width, height, callback, rectTransform, renderWhite, content, options);
        }

        public void Render(int width, int height, Texture2DMethod callback, RectTransform rectTransform, bool renderWhite, Content content)
        {
            RenderElement(width, height, callback, rectTransform, renderWhite, content, new RenderCanvasOption[0]);
        }

        void RenderElement(int width, int height, Texture2DMethod callback, RectTransform rectTransform, bool renderWhite, Content content, RenderCanvasOption[] options)
        {
            Vector2 size = rectTransform.rect.size;
            RectTransform target = content == Content.Duplicate ? Instantiate(rectTransform.gameObject).GetComponent<RectTransform>() : rectTransform;
            target.gameObject.SetActive(true);
            target.SetParent(canvasTransform, false);
            target.anchorMin = new Vector2(0.5f, 0.5f);
            target.anchorMax = new Vector2(0.5f, 0.5f);
            target.pivot = new Vector2(0.5f, 0.5f);
            target.sizeDelta = size;
            target.localPosition = Vector3.zero;
            target.localRotation = Quaternion.identity;
            target.localScale = Vector3.one;

            RectTransformChildrenOptions(target, options);
            foreach (RendererTag tag in target.GetComponentsInChildren<RendererTag>(true))
                if (tag.option == RendererTag.TagOption.RenderIgnore)
                    tag.gameObject.SetActive(false);

            cam.orthographic = true;
            cam.orthographicSize = size.y * target.lossyScale.y / 2f;
            StartCoroutine(RenderAtEndOfFrame(width, height, new Rect(0, 0, width, height), renderWhite, callback, true));
        }

        IEnumerator RenderAtEndOfFrame(int width, int height, Rect crop, bool renderWhite, Texture2DMethod callback, bool destroy)
        {
            yield return new WaitForEndOfFrame();

            // renderWhite renders on the camera's background colour (white unless the caller set
            // another), otherwise on a transparent one.
            Color background = cam.backgroundColor;
            background.a = renderWhite ? 1f : 0f;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = background;
            RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24);
            cam.aspect = (float)width / height;
            cam.targetTexture = renderTexture;
            cam.Render();

            RenderTexture.active = renderTexture;
            Texture2D texture = new Texture2D((int)crop.width, (int)crop.height, TextureFormat.RGBA32, false);
            texture.ReadPixels(crop, 0, 0);
            texture.Apply();
            RenderTexture.active = null;
            cam.targetTexture = null;
            RenderTexture.ReleaseTemporary(renderTexture);

            if (destroy)
                Destroy(gameObject);
            callback(texture);
        }

        // An empty copy of the element: its name, size and pivot, not yet placed anywhere.
        public RectTransform CopyRectTransformNoChildren(RectTransform source)
        {
            RectTransform copy = new GameObject(source.name, typeof(RectTransform)).GetComponent<RectTransform>();
            copy.pivot = source.pivot;
            copy.sizeDelta = source.rect.size;
            return copy;
        }

        // A full copy of the element in parent at its own size, offset (in world units) from the parent's pivot.
        public RectTransform CopyRectTransform(RectTransform source, RectTransform parent, Vector3 offset)
        {
            Vector3 scale = source.lossyScale;
            RectTransform copy = Instantiate(source.gameObject, parent, false).GetComponent<RectTransform>();
            copy.anchorMin = new Vector2(0.5f, 0.5f);
            copy.anchorMax = new Vector2(0.5f, 0.5f);
            copy.sizeDelta = source.rect.size;
            copy.localScale = Vector3.one;
            copy.localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, 0f);
            return copy;
        }

        public void RectTransformChildrenOptions(RectTransform rectTransform, params RenderCanvasOption[] options)
        {
            foreach (Transform child in rectTransform.GetComponentsInChildren<Transform>(true))
                foreach (RenderCanvasOption option in options)
                    if (child != rectTransform && child.name == option.childName)
                        option.Apply(child.gameObject);
        }
    }

    public class RenderCanvasOption
    {
        public enum Option { existNewBackground, existCaptureBackground, destroyGameObject }

        public string childName;
        public Option option;

        public RenderCanvasOption(string childName, Option option)
        {
            this.childName = childName;
            this.option = option;
        }

        // A new background is the child shown plain white; a captured one is the child shown as it is.
        public void Apply(GameObject child)
        {
            if (option == Option.destroyGameObject)
            {
                child.SetActive(false);
                Object.Destroy(child);
                return;
            }
            child.SetActive(true);
            Graphic graphic = child.GetComponent<Graphic>();
            if (option == Option.existNewBackground && graphic != null)
                graphic.color = Color.white;
        }
    }
}
