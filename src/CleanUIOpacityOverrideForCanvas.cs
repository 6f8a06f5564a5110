/*
 * Seeds the inherited opacity override from the alpha of the attached Graphic's color at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CleanUIOpacityOverrideForCanvas : CleanUIOpacityOverride {

	protected void Start() {
		Graphic g = GetComponent<Graphic>();

		if (g != null) {
			OpacityOverride = g.color.a;
		}
	}
}
