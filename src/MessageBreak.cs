/*
 * Marks a spawned element that destroys its own GameObject when cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;


public class MessageBreak : MonoBehaviour, IClear
{
    public Text text;

    public void Clear()
    {
        Destroy(gameObject);
    }
}
