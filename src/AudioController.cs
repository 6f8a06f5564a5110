/*
 * The app's interface sounds: the click of buttons and grids and the "ding" of a success.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public AudioSource click;
    public AudioSource ding;

    private static AudioController instance;

    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(AudioController))[0] as AudioController;
            }
            return instance;
        }
    }

    public void ClickSound()
    {
        click.Play();
    }
}
