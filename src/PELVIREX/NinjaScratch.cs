/*
 * Fades a slash mark and removes it from NinjaGame's drops below alpha 0.1; the multiplier of 0.5
 * stretches a full fade to about 4.6 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class NinjaScratch : MonoBehaviour, IClearable
{
    public Image image;
    float timeMultiplier = 0.5f;

    void Update()
    {

        Color color = image.color;
        color.a = Mathf.Lerp(color.a, 0, Time.deltaTime * timeMultiplier);
        image.color = color;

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
