/*
 * Holds the one pictogram reference being edited. Enable stores it, shows the panel and fills the
 * view, and AcceptButton writes the edited values back into it, then returns to the main view and
 * hides the panel. Enable must run first, since it is the only place that sets currentReference.
 */
using UnityEngine;

public class Controller_PictogramReferenceEditor : MonoBehaviour {
	private static Controller_PictogramReferenceEditor instance;
	private PictogramReference currentReference;
	public View_PictogramReferenceEditor view;

	public static Controller_PictogramReferenceEditor Instance{
		get{
			if(instance == null) {
				// FindObjectsOfTypeAll also finds inactive objects, so this works while the panel
				// is hidden. It throws if no instance exists.
				instance = Resources.FindObjectsOfTypeAll(typeof(Controller_PictogramReferenceEditor))[0] as Controller_PictogramReferenceEditor;
			}
			return instance;		
		}
	}

	public void AcceptButton(string name,int currentBackgroundColorID, int currentFontColorID, string extraString, bool isVisible){
		// Writes into the reference stored by Enable rather than a copy, so changes take effect
		// directly.
		currentReference.Rename (name);
		currentReference.extraString = extraString;
		currentReference.bgColor = currentBackgroundColorID;
		currentReference.fontColor = currentFontColorID;
		currentReference.visible = isVisible;
		View_Main.Instance.BackFromReferenceEdit();
		Disable();
	}


	public void Enable(PictogramReference pr) {
		
		currentReference = pr;
		gameObject.SetActive (true);
		view.Initialize (pr);
	}

	public void Disable() {
		gameObject.SetActive (false);
	}
}
