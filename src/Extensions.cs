/*
 * Small helpers used across the app, most of them extension methods: logging, list moves and
 * swaps, GameObject lists, sprites made from textures, texture blends, scroll and layout sizes,
 * translation shortcuts and the decoding of resources received from the server.
 */
using System.Collections.Generic;
using System.Text;
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    public static void Log(this object obj, string prefix = "")
    {
        Debug.Log(prefix + obj);
    }

    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// The size in bytes of the text written as UTF-8.
    /// </summary>
    public static long GetSizeOf(this string str)
    {
        return Encoding.UTF8.GetByteCount(str);
    }

    public static string GetWord(this string str)
    {
        return TextTranslationModule.GetWord(str);
    }

    public static string Get(this string str)
    {
        return Lang.Get(str);
    }

    public static T Convert<T>(this object obj)
    {
        return (T)obj;
    }

    /// <summary>
    /// The ids joined with commas, so two lists with the same ids in the same order give the same
    /// text.
    /// </summary>
    public static string GetContent(this List<int> list)
    {
        return string.Join(",", list);
    }

    public static JSONObject GetJSON<T>(this List<T> list) where T : JSerializable
    {
        JSONObject json = new JSONObject();
        foreach (T item in list)
            json.Add(item.GetJson());
        return json;
    }

    /// <summary>
    /// Swaps the places of the two items.
    /// </summary>
    public static void Replace<T>(this List<T> list, T item1, T item2)
    {
        int index1 = list.IndexOf(item1);
        int index2 = list.IndexOf(item2);
        list[index1] = item2;
        list[index2] = item1;
    }

    /// <summary>
    /// Moves the item to index, an index taken before the item is removed from its old place.
    /// </summary>
    public static void InsertOnPlace<T>(this List<T> list, T item, int index)
    {
        list.Remove(item);
        list.Insert(index, item);
    }

    /// <summary>
    /// Destroys every GameObject of the list and empties it. With detach the objects also leave
    /// their parents at once, so layouts and child counts do not wait for the end of the frame.
    /// </summary>
    public static void CompleteClear(this List<GameObject> list, bool detach = false)
    {
        foreach (GameObject go in list)
        {
            if (go == null)
                continue;
            if (detach)
                go.transform.SetParent(null);
            Object.Destroy(go);
        }
        list.Clear();
    }

    public static void Activate(this List<GameObject> list)
    {
        foreach (GameObject go in list)
            go.SetActive(true);
    }

    public static void DeActivate(this List<GameObject> list)
    {
        foreach (GameObject go in list)
            go.SetActive(false);
    }

    /// <summary>
    /// Resources from the server arrive as UTF-8 JSON text, so the object is that text and its
    /// ToString() is the JSON.
    /// </summary>
    public static object ToObjectDeserialize(this byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    public static Sprite ToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static void CreateSprite(this Image image, Texture2D texture)
    {
        image.sprite = texture.ToSprite();
    }

    public static void DestroySprite(this Image image)
    {
        if (image.sprite != null)
        {
            Object.Destroy(image.sprite);
            image.sprite = null;
        }
    }

    /// <summary>
    /// Destroys the sprite together with its texture.
    /// </summary>
    public static void ClearSelf(this Image image)
    {
        if (image.sprite != null)
        {
            Object.Destroy(image.sprite.texture);
            Object.Destroy(image.sprite);
            image.sprite = null;
        }
    }

    /// <summary>
    /// Lays the top texture over this one (alpha over). A top texture of another size is
    /// stretched to this one.
    /// </summary>
    public static void Merge(this Texture2D texture, Texture2D top)
    {
        Color32[] bottomColors = texture.GetPixels32();
        Color32[] topColors = top.GetPixels32();
        int w = texture.width, h = texture.height;
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                Color32 t = topColors[(y * top.height / h) * top.width + x * top.width / w];
                Color32 b = bottomColors[y * w + x];
                float ta = t.a / 255f;
                float ba = b.a / 255f * (1f - ta);
                float a = ta + ba;
                if (a <= 0f)
                {
                    bottomColors[y * w + x] = new Color32(0, 0, 0, 0);
                    continue;
                }
                bottomColors[y * w + x] = new Color32(
                    (byte)Mathf.RoundToInt((t.r * ta + b.r * ba) / a),
                    (byte)Mathf.RoundToInt((t.g * ta + b.g * ba) / a),
                    (byte)Mathf.RoundToInt((t.b * ta + b.b * ba) / a),
                    (byte)Mathf.RoundToInt(a * 255f));
            }
        }
        texture.SetPixels32(bottomColors);
        texture.Apply();
    }

    /// <summary>
    /// Puts the texture over the colour, so it has no transparency left.
    /// </summary>
    public static void AlphaToColor(this Texture2D texture, Color32 color)
    {
        Color32[] colors = texture.GetPixels32();
        for (int i = 0; i < colors.Length; i++)
        {
            float a = colors[i].a / 255f;
            colors[i] = new Color32(
                (byte)Mathf.RoundToInt(colors[i].r * a + color.r * (1f - a)),
                (byte)Mathf.RoundToInt(colors[i].g * a + color.g * (1f - a)),
                (byte)Mathf.RoundToInt(colors[i].b * a + color.b * (1f - a)),
                255);
        }
        texture.SetPixels32(colors);
        texture.Apply();
    }

    /// <summary>
    /// Sizes the cells so that cols x rows of them fill the grid's rect.
    /// </summary>
    public static void SetCellSize(this GridLayoutGroup grid, int cols, int rows)
    {
        Rect rect = grid.GetComponent<RectTransform>().rect;
        float width = (rect.width - grid.padding.horizontal - grid.spacing.x * (cols - 1)) / cols;
        float height = (rect.height - grid.padding.vertical - grid.spacing.y * (rows - 1)) / rows;
        grid.cellSize = new Vector2(width, height);
    }

    /// <summary>
    /// Makes the rect a square as high as the reference.
    /// </summary>
    public static void MatchWidthToHeight(this RectTransform rectTransform, RectTransform reference)
    {
        float size = reference.rect.height;
        rectTransform.sizeDelta = new Vector2(size, size);
    }

    /// <summary>
    /// Stretches the rect over its whole parent.
    /// </summary>
    public static void ResetPositionsFit(this RectTransform rectTransform)
    {
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    public static float GetNormalizedPosX(this ScrollRect scroll)
    {
        return scroll.horizontalNormalizedPosition;
    }

    public static float GetNormalizedPosY(this ScrollRect scroll)
    {
        return scroll.verticalNormalizedPosition;
    }

    /// <summary>
    /// Moves the content by pixels (positive: to the right).
    /// </summary>
    public static void ScrollHorizontally(this ScrollRect scroll, float pixels)
    {
        float hidden = scroll.content.rect.width - ViewRect(scroll).width;
        if (hidden > 0)
            scroll.horizontalNormalizedPosition = Mathf.Clamp01(scroll.horizontalNormalizedPosition + pixels / hidden);
    }

    /// <summary>
    /// Moves the content by pixels (positive: up).
    /// </summary>
    public static void ScrollVertically(this ScrollRect scroll, float pixels)
    {
        float hidden = scroll.content.rect.height - ViewRect(scroll).height;
        if (hidden > 0)
            scroll.verticalNormalizedPosition = Mathf.Clamp01(scroll.verticalNormalizedPosition + pixels / hidden);
    }

    static Rect ViewRect(ScrollRect scroll)
    {
        return (scroll.viewport != null ? scroll.viewport : scroll.GetComponent<RectTransform>()).rect;
    }
}
