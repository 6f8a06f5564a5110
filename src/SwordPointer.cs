/*
 * Moves a trail object with the VirtualMouse pointer in world space each frame and keeps the last
 * movement vector. It calls Slash on any ISlashable collider it enters while moving. Initalize
 * must run first to fetch the TrailRenderer and seed the last position.
 */
using UnityEngine;
using PELVIREX;

public class SwordPointer : MonoBehaviour
{
    private static SwordPointer instance = null;

    public static SwordPointer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (SwordPointer)Resources.FindObjectsOfTypeAll(typeof(SwordPointer))[0];
            }
            return instance;
        }
    }


    public Vector3 lastPointerPosition;
    [HideInInspector]
    public Vector2 direction;
    [HideInInspector]
    public Vector2 difference;

    TrailRenderer tRenderer;

    [HideInInspector]
    public bool isMooving=false;


    public void Initalize()
    {
        tRenderer = this.gameObject.GetComponent<TrailRenderer>();
        // Seeding the last position keeps the first Update from recording a jump from an unset
        // position.
        lastPointerPosition = Camera.main.ScreenToWorldPoint(VirtualMouse.Position);
    }

 
    private void Update()
    {
        // Off-screen positions are ignored; for example, x equal to Screen.width is outside, since
        // valid pixels run from 0 to width minus 1. The last position is kept, so the next
        // on-screen frame measures from it.
        if(VirtualMouse.Position.x < 0 || VirtualMouse.Position.x >= Screen.width || VirtualMouse.Position.y < 0 || VirtualMouse.Position.y >= Screen.height)
        {
            return;
        }
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(VirtualMouse.Position);


        // Converting to Vector2 drops z. The normalized direction of a zero difference is the zero
        // vector.
        difference = mousePosition - lastPointerPosition;

        direction = difference.normalized;

        // z is forced to 0 so the trail stays on the 2D plane.
        this.transform.position = Vector3.Scale(mousePosition,new Vector3(1,1,0));
        isMooving = lastPointerPosition != mousePosition;

        lastPointerPosition = mousePosition;


    }

    public void Clear()
    {
        // Relies on Initalize having set tRenderer.
        tRenderer.Clear();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        ISlashable slashable = collider.GetComponent<ISlashable>();
        if (slashable != null)
        {
            // Only a moving pointer slashes, so a collider entered without movement is left alone.
            if (isMooving)
            {
                slashable.Slash(collider.transform.position);
            }
        }
    }
   
}
