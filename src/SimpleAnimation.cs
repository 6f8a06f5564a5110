/*
 * Slides a UI element into its place from the left or from the right, optionally fading it in.
 * Arguments of -1 keep the component's own time, distance and delay. The place is the position
 * the element had when it was first animated, so repeated calls never drift.
 */
using System.Collections;
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    public enum AnimationType { LeftToRight, RightToLeft }

    public float time = 0.3f;
    public float distance = 100f;
    public float delay = 0f;

    RectTransform rectTransform;
    Vector2 place;
    Coroutine running;

    public void Initialize(AnimationType type, float time = -1, float distance = -1, float delay = -1, bool fade = false)
    {
        if (!isActiveAndEnabled)
            return;

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
            place = rectTransform.anchoredPosition;
        }

        if (running != null)
            StopCoroutine(running);

        running = StartCoroutine(Animate(type, time < 0 ? this.time : time, distance < 0 ? this.distance : distance, delay < 0 ? this.delay : delay, fade));
    }

    IEnumerator Animate(AnimationType type, float time, float distance, float delay, bool fade)
    {
        Vector2 from = place + (type == AnimationType.LeftToRight ? Vector2.left : Vector2.right) * distance;
        CanvasGroup group = null;
        if (fade)
        {
            group = GetComponent<CanvasGroup>();
            if (group == null)
                group = gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0;
        }

        rectTransform.anchoredPosition = from;
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        float elapsed = 0;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            float k = Mathf.Clamp01(elapsed / time);
            rectTransform.anchoredPosition = Vector2.Lerp(from, place, k);
            if (group != null)
                group.alpha = k;
            yield return null;
        }

        rectTransform.anchoredPosition = place;
        if (group != null)
            group.alpha = 1;
        running = null;
    }
}
