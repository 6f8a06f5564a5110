/*
 * A bomb for the slicing game. It is launched a second after Initialize and removed five seconds
 * later, while a slash stops the game, shows an explosion in slow motion and ends the round as
 * lost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
public class NinjaBomb : MonoBehaviour, IClearable, ISlashable
{


    public void Initialize()
    {
        // Started by name so that AfterSlash can cancel the launch and timed removal with
        // StopCoroutine by the same name.
        StartCoroutine("StartForceAndClear");
    }

    public IEnumerator StartForceAndClear()
    {

        yield return new WaitForSeconds(1.0f);

        // The horizontal force lies between minus the local x and zero and so pushes toward the
        // centre: at x = 300 it falls in [-300, 0].
        GetComponent<Rigidbody2D>().AddForce(
            new Vector2(UnityEngine.Random.Range(
                GetComponent<RectTransform>().localPosition.x * -1.0f, 0), NinjaGame.Instance.startForce));
        GetComponent<Rigidbody2D>().AddTorque(UnityEngine.Random.Range(10.0f, 100.0f));

        yield return new WaitForSeconds(5.0f);

        Clear();
        NinjaGame.Instance.drops.Remove(gameObject);
    }

    public void Slash(Vector3 position)
    {

        NinjaGame.Instance.StopGame();

        StartCoroutine(AfterSlash());

    }

	public IEnumerator AfterSlash()
	{
        StopCoroutine("StartForceAndClear");

        GetComponent<Image>().sprite = NinjaGame.Instance.boomSprite;
        gameObject.transform.rotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one * 2f;

		Destroy(GetComponent<Rigidbody2D>());

        Time.timeScale = 0.1f;


		// WaitForSeconds uses scaled time, so at timeScale 0.1 three seconds would take thirty;
		// this waits on real time instead.
		yield return WaitForRealSeconds(3.0f);

        Time.timeScale = 1.0f;

        NinjaGame.Instance.EndGame(false);
	}


    public static IEnumerator WaitForRealSeconds(float delay)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + delay)
        {
            yield return null;
        }
    }


	public void Clear()
	{
		Destroy(gameObject);
	}
}
}
