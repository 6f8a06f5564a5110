using UnityEngine;
using UnityEngine.UI;


public class MessageBreak : MonoBehaviour, IClear
{
    public Text text;

    public void Clear()
    {
        Destroy(gameObject);
    }
}
