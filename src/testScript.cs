/*
 * Shows an exponentially smoothed frames-per-second value, with vsync disabled so the rate is not
 * capped.
 */
using UnityEngine;
using UnityEngine.UI;

public class testScript : MonoBehaviour
{
    public Text fps;
    float deltaTime = 0.0f;

    void Start()
    {
        QualitySettings.vSyncCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        fps.text = (1.0f / deltaTime).ToString();
    }
}
