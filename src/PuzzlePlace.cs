/*
 * Handles drops and hover highlighting for one board slot, taking the piece from PuzzleManager's
 * static selection and linking slot and piece both ways. Start caches the Image that the highlight
 * methods need.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PuzzlePlace : MonoBehaviour
{
    public int ID;
    public PuzzlePiece myPiece;
    public int myColumn;
    public int myRow;

    Image _image;

    void Start()
    {
        _image = GetComponent<Image>();
    }

    public void OnDrop()
    {
        if (myPiece == null)
        {
            if (PuzzleManager.selectodOne != null)
            {
                myPiece = PuzzleManager.selectodOne.GetComponent<PuzzlePiece>();
                myPiece.myPlace = this;

                PuzzleManager.selectodOne.transform.SetParent(this.transform);
                PuzzleManager.selectodOne.transform.localPosition = Vector3.zero;
                PuzzleManager.selectodOne.transform.localRotation = Quaternion.identity;

                // Anchors spanning 0 to 1 with zero sizeDelta make the piece's rect exactly fill
                // the slot.
                myPiece._rectTransform.anchorMax = Vector2.one;
                myPiece._rectTransform.anchorMin = Vector2.zero;
                myPiece._rectTransform.sizeDelta = Vector2.zero;

                PuzzleManager._this.RebuildContainers();
            }
        }
        else
        {
            // The old piece is sent back and unlinked, then OnDrop runs again with myPiece null,
            // so this recursion goes only one level deep.
            myPiece.GetMeBack();
            myPiece.ClearPlace();
            myPiece = null;
            OnDrop();
        }
    }

    public void ClearBackground()
    {
        _image.sprite = PuzzleManager._this.unmarkedImage;
    }

    public void PointerEnter()
    {
        // The slot is only highlighted while a piece is selected.
        if(PuzzleManager.selected)
        {
            _image.sprite = PuzzleManager._this.markedImage;
        }
    }

    public void PointerExit()
    {
        if(PuzzleManager.selected)
        {
            ClearBackground();
        }
    }
}
