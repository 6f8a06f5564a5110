using PELVIREX;
using UnityEngine;

/// <summary>
/// A class responsibility to share an image with all content of sentence bar. Whole operation is possible in Android version.
/// </summary>
public class ShareSentence : DropArea
{
	public RectTransform content;
	
	public void Share()
	{
		PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("information"),"Funkcja dostępna w systemie Android.",_acceptCallback: null, type: PELVIREX.UI.Dialogs.Information.InfoType.Info);
		return;
	}
	void ShareReady(Texture2D tex)
	{
		PELVIREX.Native.Share.Image(tex, View_Main.Instance.sentenceBar.GetSentence(), MyExtensions.LangGet("sharing"), () =>
		{
			Destroy(tex);
		});
	}
	public override void OnDrop(GameObject target)
	{
		base.OnDrop(target);
		View_Main.Instance.sentenceBar.MoveToEnd(target);
	}
}
