/*
 * On drop, calls GetMeBack on PuzzleManager's selected piece when one is set.
 */
using UnityEngine;

public class DropCollector : MonoBehaviour
{
	public void OnDrop ()
	{
		if (PuzzleManager.selectedPiece != null)
			PuzzleManager.selectedPiece.GetMeBack();
	}
}
