/*
 * The scene's pictogram tile prefabs (with and without text), the sprites standing for a book, a
 * table and editing, and the animator controller that pulses a tile.
 */
using UnityEngine;

public class PictogramTypes : MonoBehaviour
{
    public GameObject imageText;
    public GameObject onlyImage;

    public Sprite bookSprite;
    public Sprite penSprite;
    public Sprite tableSprite;

    public RuntimeAnimatorController pulseEnable;

    private static PictogramTypes instance;

    public static PictogramTypes Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(PictogramTypes))[0] as PictogramTypes;
            }
            return instance;
        }
    }
}
