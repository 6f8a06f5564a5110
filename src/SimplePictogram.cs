/*
 * Holds an image and a text label for a pictogram view.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimplePictogram : MonoBehaviour
{
    public Image image;
    public Text text;
}
