/*
 * Drives one draggable jigsaw piece. Starting a drag marks the piece as selected on PuzzleManager,
 * moves it back into its container, breaks its link with any place and stops the other pieces from
 * catching raycasts. While dragging it follows the virtual mouse, and ending the drag asks the
 * manager to check for a win and restores raycasts. A double click within 0.5 seconds on a placed
 * piece sends it back to its starting position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PuzzlePiece : MonoBehaviour
{
    public Transform container;
    public PuzzlePlace myPlace;

    public int ID;
    public int myColumn, myRow;
    public Vector3 startPlace;

    private Animator _animator;
    [HideInInspector]
    public RectTransform _rectTransform;
    public Image background;
    public Image _image;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _rectTransform = GetComponent<RectTransform>();
        // Taken in Start, after Generate has already placed the piece at random, so GetMeBack
        // returns the piece to that random spot.
        startPlace = transform.localPosition;
    }

    public void GetMeBack()
    {
        transform.SetParent(container);
        transform.localPosition = startPlace;
        ResetParameters();
    }

    public void OnBeginDrag()
    {
        PuzzleManager.selected = true;
        // The piece's sprite is copied into the manager's markedImage field.
        PuzzleManager._this.markedImage = _image.overrideSprite;
        PuzzleManager.selectodOne = gameObject;
        PuzzleManager.selectedPiece = this;
        // Only the dragged piece is skipped here, and its own background is turned off below, so
        // no piece blocks the places under the pointer during the drag.
        PuzzleManager._this.SetRaycastOn(ID, false);
        transform.SetParent(container);
        ResetParameters();
        ClearPlace();
        background.raycastTarget = false;
        _animator.SetBool("Up", true);
        transform.SetAsLastSibling();
    }

    float lastTimeClicked = 0;
    public void OnClick()
    {
        // Two clicks less than 0.5 seconds apart in real time count as a double click; only a
        // piece that sits on a place reacts to it.
        if ((Time.realtimeSinceStartup - lastTimeClicked) < 0.5f)
        {
            if (myPlace != null)
            {
                myPlace.ClearBackground();
                ClearPlace();
                GetMeBack();
            }
        }

        lastTimeClicked = Time.realtimeSinceStartup;
    }

    public void OnDrag()
    {
        // The z component is zeroed so the piece stays on the UI plane.
        transform.position = Vector3.Scale(PELVIREX.VirtualMouse.Position, new Vector3(1, 1, 0));
    }

    public void EndDrag()
    {
        PuzzleManager._this.CheckResult();
        PuzzleManager._this.SetRaycastOn(-1, true);
        _animator.SetBool("Up", false);
        PuzzleManager.selected = false;
        PuzzleManager._this.ClearPlacesBackground();
    }

    private void ResetParameters()
    {
        _rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        _rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _rectTransform.sizeDelta = new Vector2(PuzzleManager.miniSize, PuzzleManager.miniSize);
    }

    /// <summary>
    /// Clears the link on both sides, so the place no longer counts this piece either.
    /// </summary>
    public void ClearPlace()
    {
        if (myPlace != null)
        {
            myPlace.myPiece = null;
            myPlace = null;
        }
    }
}
