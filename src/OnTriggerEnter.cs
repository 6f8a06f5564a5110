/*
 * A component holding an ObjectMethod field, with a 2D trigger-enter handler whose body is empty.
 */
using PELVIREX;
using UnityEngine;

public class OnTriggerEnter : MonoBehaviour
{
    public ObjectMethod method;

    private void OnTriggerEnter2D(Collider2D other)
    {
    }
}
