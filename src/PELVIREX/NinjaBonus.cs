/*
 * Shows a score text that fades each frame and destroys itself once alpha drops below 0.1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class NinjaBonus : MonoBehaviour, IClearable
{

    Text _text;

    public void Initialize(string t)
    {
        _text = GetComponent<Text>();
        _text.text = t;


    }

    void Update()
    {
        Color color = _text.color;
        // Lerping by deltaTime loses about that fraction of alpha each frame, so alpha falls from
        // 1 to below 0.1 in roughly 2.3 seconds.
        color.a = Mathf.Lerp(color.a, 0, Time.deltaTime);
        _text.color = color;

        if (color.a < 0.1f)
        {
            Destroy(gameObject);
            NinjaGame.Instance.drops.Remove(gameObject);
        }

    }

    public void Clear()
    {
        Destroy(gameObject);
    }
}
}
