/*
 * Sizes and positions of UI elements: fitting a size into a box with its aspect kept, the canvas
 * an element is drawn on, and conversions between screen points and the canvas's world space.
 */
using UnityEngine;

namespace PELVIREX
{
    public static class UICalc
    {
        /// <summary>
        /// The outermost canvas above t (the one that covers the screen), or null.
        /// </summary>
        public static Canvas FindMyCanvas(Transform t)
        {
            Canvas found = null;
            for (; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                    found = canvas;
            }
            return found;
        }

        /// <summary>
        /// width by height scaled, up or down, to the largest size that fits maxWidth by
        /// maxHeight: 400 by 200 in 100 by 100 gives 100 by 50.
        /// </summary>
        public static Vector2 MatchAspectUpTo(float width, float height, float maxWidth, float maxHeight)
        {
            float scale = Mathf.Min(maxWidth / width, maxHeight / height);
            return new Vector2(width * scale, height * scale);
        }

        /// <summary>
        /// width by height scaled to maxWidth wide: 400 by 200 to 200 gives 200 by 100.
        /// </summary>
        public static Vector2 MatchAspectUpToWidth(int width, int height, int maxWidth)
        {
            float scale = (float)maxWidth / width;
            return new Vector2(maxWidth, height * scale);
        }

        /// <summary>
        /// The world point on the canvas's plane under a screen point.
        /// </summary>
        public static Vector3 ScreenToUIposition(Vector2 screenPosition, Canvas canvas)
        {
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            Vector3 world;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.GetComponent<RectTransform>(), screenPosition, cam, out world);
            return world;
        }

        /// <summary>
        /// The screen point of the element's pivot; no camera for an overlay canvas.
        /// </summary>
        public static Vector2 UItoScreenPosition(RectTransform rectTransform, Camera cam = null)
        {
            return RectTransformUtility.WorldToScreenPoint(cam, rectTransform.position);
        }

        /// <summary>
        /// The box in world space that holds the element's four corners.
        /// </summary>
        public static Bounds GetUIBounds(RectTransform rectTransform, Canvas canvas)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            Bounds bounds = new Bounds(corners[0], Vector3.zero);
            for (int i = 1; i < 4; i++)
                bounds.Encapsulate(corners[i]);
            return bounds;
        }
    }
}
