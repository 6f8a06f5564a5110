/*
 * Drop area that clears a dropped tile's ContainerElement and removes the tile from the sentence
 * bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class SentencePictogramDrop : DropArea
{
    public override void OnDrop(GameObject target)
    {
        base.OnDrop(target);

        if (target.GetComponent<ContainerElement>() != null)
            target.GetComponent<ContainerElement>().Clear();

        View_Main.Instance.sentenceBar.Remove(target);
    }
}
