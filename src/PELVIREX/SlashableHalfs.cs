/*
 * Splits a pre-cut picture when slashed: it adds two points, makes both halves in images dynamic
 * with a push along the sword direction and some spin, and then removes the collider so it can't
 * be slashed twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class SlashableHalfs : MonoBehaviour, ISlashable
{


    public Image[] images;

    public void Slash(Vector3 position)
    {

        NinjaGame.Instance.AddPoints(2, false);

        NinjaDrop.EnableRigidbody2D(images[0].GetComponent<Rigidbody2D>(), false);
        NinjaDrop.EnableRigidbody2D(images[1].GetComponent<Rigidbody2D>(), true);

        images[0].GetComponent<Rigidbody2D>().AddTorque(Random.Range(10.0f, 20.0f));


        images[1].GetComponent<Rigidbody2D>().AddTorque(Random.Range(10.0f, 20.0f));


        Destroy(gameObject.GetComponent<CircleCollider2D>());

    }

    

}
}
