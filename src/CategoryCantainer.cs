/*
 * Add reparents the given objects under container at unit scale and hides placeholder if any
 * exist; an empty list only sets placeholder text. NetworkError re-enables placeholder with other
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoryCantainer : MonoBehaviour {

    public Transform container;
	public Text placeholder;

	public void Add(List<GameObject> gos)
    {
        placeholder.text = "Brak zasobów w tej kategorii";
		if (gos.Count > 0)
		{
			placeholder.enabled = false;
			gos.ForEach(go =>
			{
				go.transform.SetParent(container);
				go.transform.localScale = Vector3.one;
			});
		}
	}

	public void NetworkError() {

		placeholder.enabled = true;
		placeholder.text =  "Problem z siecią";
	}
}
