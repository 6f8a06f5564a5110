/*
 * A sliceable picture for the game. Initialize cuts a texture into four quarter sprites, samples
 * its centre colour and starts a timed launch, and the drop removes itself after six seconds
 * unless it is slashed first. A slash scores two points, frees the left and right containers as
 * separate dynamic bodies flung opposite ways along the sword direction, and leaves a scratch and
 * usually a coloured splash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class NinjaDrop : MonoBehaviour, ISlashable, IClearable
    {

        public Transform lContainer;
        public Transform rContainer;
        public Image[] images;

        Color mainColor;

        public void Initialize(Texture2D tex)
        {
            // The texture origin is bottom-left, so images[3] and [2] take the lower half and [0]
            // and [1] the upper half. For 256x256 each quarter is 128x128 and images[1] starts at
            // (128, 128); odd sizes lose a row or column to integer division.
            images[3].sprite = Sprite.Create(tex, new Rect(0, 0, tex.width / 2, tex.height / 2),
                new Vector2(0.5f, 0.5f));

            images[2].sprite = Sprite.Create(tex, new Rect(tex.width / 2, 0, tex.width / 2, tex.height / 2),
                new Vector2(0.5f, 0.5f));

            images[0].sprite = Sprite.Create(tex, new Rect(0, tex.height / 2, tex.width / 2, tex.height / 2),
                new Vector2(0.5f, 0.5f));

            images[1].sprite = Sprite.Create(tex, new Rect(tex.width / 2, tex.height / 2, tex.width / 2, tex.height / 2),
                new Vector2(0.5f, 0.5f));

            // The centre pixel's colour tints the splash left by a slash, and GetPixel needs a
            // readable texture.
            mainColor = tex.GetPixel(tex.width / 2, tex.height / 2);

            StartCoroutine(StartForceAndClear());
        }

        public IEnumerator StartForceAndClear()
        {

            yield return new WaitForSeconds(1.0f);

            GetComponent<Rigidbody2D>().AddForce(
                new Vector2(UnityEngine.Random.Range(
                    GetComponent<RectTransform>().localPosition.x * -1.0f, 0), NinjaGame.Instance.startForce));
            GetComponent<Rigidbody2D>().AddTorque(UnityEngine.Random.Range(10.0f, 100.0f));

            yield return new WaitForSeconds(5.0f);

            Clear();
            NinjaGame.Instance.drops.Remove(gameObject);
        }

		public void Clear()
		{
            // Sprites made with Sprite.Create aren't freed with the GameObject, so they are
            // destroyed explicitly here.
            Destroy(images[0].sprite);
            Destroy(images[1].sprite);
            Destroy(images[2].sprite);
            Destroy(images[3].sprite);

            Destroy(gameObject);
		}

		public void Slash(Vector3 position)
		{
            NinjaGame.Instance.AddPoints(2, true);
            // Removing the collider first stops the same drop from being slashed again.
            Destroy(gameObject.GetComponent<CircleCollider2D>());



            // A multiplier of 2 makes each half's push between 200 and 300.
            EnableRigidbody2D(lContainer.GetComponent<Rigidbody2D>(), false, 2);

            lContainer.gameObject.AddComponent<CircleCollider2D>().radius = 25.0f;

            lContainer.GetComponent<Rigidbody2D>().AddTorque(
                UnityEngine.Random.Range(10.0f, 20.0f)
            );

            EnableRigidbody2D(rContainer.GetComponent<Rigidbody2D>(), true, 2);

            rContainer.gameObject.AddComponent<CircleCollider2D>().radius = 25.0f;

            rContainer.GetComponent<Rigidbody2D>().AddTorque(
              UnityEngine.Random.Range(10.0f, 20.0f)
          );


            // Integer Random.Range excludes 100, so values 11 to 99 pass, which gives an 89
            // percent chance of a splash.
            if (UnityEngine.Random.Range(0, 100) > 10) NinjaGame.Instance.GenerateSpot(position, mainColor);

            NinjaGame.Instance.GenerateScratch(position);
        }

        public static void EnableRigidbody2D(Rigidbody2D rig, bool reverse = false, float forceMultipier = 1)
        {

            float minForce = 100, maxForce = 150;

            // Setting the body to Dynamic lets gravity and the added force move it.
            rig.bodyType = RigidbodyType2D.Dynamic;

            if (reverse) rig.AddForce(-SwordPointer.Instance.direction.normalized * UnityEngine.Random.Range(minForce, maxForce) * forceMultipier, ForceMode2D.Force);
            else
                rig.AddForce(SwordPointer.Instance.direction.normalized * UnityEngine.Random.Range(minForce, maxForce) * forceMultipier, ForceMode2D.Force);
        }

        static Vector2 GetRandom(float min, float max)
        {
            return new Vector2(Random.Range(min, max), Random.Range(min, max));
        }
    }
}
