/*
 * Eye control. While on, the gaze from the eye tracker moves the pointer (smoothed by
 * FilterSmoothingFactor: the share of the old position kept each frame), and resting on a
 * clickable for selectTime seconds clicks it. EyesFrame shows the frame at the gaze point when
 * the "eyesFrame" setting says so. Without a tracker nothing moves. VirtualMouse switches it.
 */
using System.Collections.Generic;
using PELVIREX;
using Tobii.Gaming;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Update does nothing while off. For each valid gaze sample it smooths the point, moves
/// VirtualMouse and the frame there, raycasts the UI under it and hands the top hit's click handler
/// to SetTarget. SetTarget is the only place target changes: it sends pointer exit and enter and
/// resets dwell and clicked. A target is therefore clicked at most once per visit, and the gaze
/// must leave it and come back for another click. Off empties the target, so the last one also gets
/// its exit.
/// </summary>
public class TobiiEyeTracker : MonoBehaviour
{
    public RectTransform frame;
    public float FilterSmoothingFactor = 0.85f;
    public float selectTime = 3;

    private static TobiiEyeTracker instance;

    public static TobiiEyeTracker Instance
    {
        get
        {
            if (instance == null)
            {
                Object[] found = Resources.FindObjectsOfTypeAll(typeof(TobiiEyeTracker));
                // When no instance exists, a new object is made, with no frame assigned.
                instance = found.Length > 0 ? found[0] as TobiiEyeTracker : new GameObject("TobiiEyeTracker").AddComponent<TobiiEyeTracker>();
            }
            return instance;
        }
    }

    bool on;
    bool hasGaze;
    Vector2 gaze;
    PointerEventData pointer;
    GameObject target;
    float dwell;
    bool clicked;

    public void On()
    {
        on = true;
        // The first sample after On is then taken as it is instead of being blended with an old
        // position.
        hasGaze = false;
        if (!TobiiAPI.IsConnected)
            Debug.Log("Eye tracker not connected");
    }

    public void Off()
    {
        on = false;
        SetTarget(null);
        if (frame != null)
            frame.gameObject.SetActive(false);
    }

    public void EyesFrame()
    {
        if (frame != null)
            frame.gameObject.SetActive(on && Settings.GetVariantsObjCurrentID("eyesFrame") == 1);
    }

    void Update()
    {
        if (!on)
            return;

        GazePoint point = TobiiAPI.GetGazePoint();
        // An invalid sample moves nothing and does not advance dwell.
        if (!point.IsValid)
            return;

        // Lerp(new, old, 0.85) keeps 85% of the old point: old x 100 and new x 200 give 115.
        gaze = hasGaze ? Vector2.Lerp(point.Screen, gaze, FilterSmoothingFactor) : point.Screen;
        hasGaze = true;
        VirtualMouse.Position = gaze;
        if (frame != null)
            frame.position = gaze;

        if (pointer == null)
            pointer = new PointerEventData(EventSystem.current);
        pointer.position = gaze;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, results);
        // GetEventHandler climbs from the hit object to the nearest object with a click handler,
        // so a hit on a button's inner image targets the button; a hit with none gives null.
        SetTarget(results.Count > 0 ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(results[0].gameObject) : null);

        if (target != null && !clicked)
        {
            dwell += Time.deltaTime;
            if (dwell >= selectTime)
            {
                ExecuteEvents.Execute<IPointerClickHandler>(target, pointer, ExecuteEvents.pointerClickHandler);
                clicked = true;
            }
        }
    }

    void SetTarget(GameObject newTarget)
    {
        if (target == newTarget)
            return;
        if (target != null)
            ExecuteEvents.Execute<IPointerExitHandler>(target, pointer, ExecuteEvents.pointerExitHandler);
        target = newTarget;
        dwell = 0;
        clicked = false;
        if (target != null)
            ExecuteEvents.Execute<IPointerEnterHandler>(target, pointer, ExecuteEvents.pointerEnterHandler);
    }
}
