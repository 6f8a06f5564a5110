/*
 * Anchors (min x, min y, max x, max y) of a pictogram's text and picture for each
 * "pictogram_display" variant: text below, text above, no text.
 */
using UnityEngine;

public static class PictogramSettings
{
    public static readonly Vector4 textBottomAnchors = new Vector4(0f, 0f, 1f, 0.2f);
    public static readonly Vector4 imageToTopAnchors = new Vector4(0f, 0.2f, 1f, 1f);

    public static readonly Vector4 textTopAnchors = new Vector4(0f, 0.8f, 1f, 1f);
    public static readonly Vector4 imageToBottomAnchors = new Vector4(0f, 0f, 1f, 0.8f);

    public static readonly Vector4 imageFullAnchors = new Vector4(0f, 0f, 1f, 1f);
}
