/*
 * Gives scene-wide access to shared UI references, such as canvases, camera, font, loaders, logo
 * sprites and dialog prefabs, through a lazily found singleton read via StaticElements.Instance.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StaticElements : MonoBehaviour
{
    public UnityEvent initializators;
    public GameObject listVerticalPrefab;
    [Space(10)]
    public BoxGame boxGame;
    public Canvas mainCanvas;
    public Canvas ninjaCanvas;
    public Transform canvasContainer;
    public Camera ninjaCamera;
    public Font defaultFont;
    public GameObject loader;
    public GameObject cornerLoader;
    [Header("Logos")]
    public Sprite cyrorixLogo;
    public Sprite tablicaSprite;
    public Sprite strukturaSprite;
    public Sprite taskSprite;
    public Sprite pictogramSprite;
 
    [Space(10), Header("Interfaces")]
    public GameObject fileBrowser;
    public GameObject deleteCover;

    static StaticElements instance = null;

    public static StaticElements Instance
    {
        get
        {
            if (instance == null)
            {
                // FindObjectsOfTypeAll also returns inactive objects, so a disabled instance is
                // still found. The first result is cached, and if there is none the [0] index
                // throws.
                instance = (StaticElements)Resources.FindObjectsOfTypeAll(typeof(StaticElements))[0];
            }
            return instance;
        }
    }

}
