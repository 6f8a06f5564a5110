/*
 * Fades a tinted splash, picked from NinjaGame's spots, at a random speed and removes it once
 * alpha drops below 0.1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class NinjaSpot : MonoBehaviour,IClearable
{
    float timeMultiplier;

    Image _image;


    public void Initialize(Color c)
    {
        _image = GetComponent<Image>();
        _image.color = c;
        // A multiplier of 0.8 to 1.2 makes a full-alpha splash vanish after about 1.9 to 2.9
        // seconds.
        timeMultiplier = Random.Range(0.8f, 1.2f);
        _image.sprite = NinjaGame.Instance.spots[UnityEngine.Random.Range(0, NinjaGame.Instance.spots.Length)];
    }

    public void Initalize()
    {
        _image = GetComponent<Image>();
    }



    void Update()
    {
        Color color = _image.color;
        color.a = Mathf.Lerp(color.a, 0, Time.deltaTime * timeMultiplier);
        _image.color = color;

        if (color.a < 0.1f)
        {

            NinjaGame.Instance.drops.Remove(gameObject);
            Destroy(gameObject);
        }
    }

	public void Clear()
	{
		Destroy(gameObject);
	}
}
}
