/*
 * A standalone copy of LoadBar's animation, without messages or operations. Start resets the
 * counters and enables the component. Update turns the spinner by spinnerStep every spinnerSpeed
 * seconds and cycles one to three dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBarDots : MonoBehaviour {


    public float spinnerSpeed = 1, dotsSpeed = 1;
    public int spinnerStep = 45;
    //Spinner code
    public Transform spinner;
    //dots code    
    public Text msgTxt;
    string[] dots = new string[] { ".", "..", "..." };
    float spinnerTimeCounter, dotsTimeCounter;
    int dotsID;

    void Start()
    {
        gameObject.SetActive(true);
        spinnerTimeCounter = 0; dotsTimeCounter = 0; dotsID = 0;
        enabled = true;
    }


    private void Update()
    {
        spinnerTimeCounter += Time.deltaTime;
        if (spinnerTimeCounter > spinnerSpeed)
        {
            spinner.localEulerAngles = new Vector3(spinner.localEulerAngles.x, spinner.localEulerAngles.y, spinner.localEulerAngles.z + spinnerStep);
            spinnerTimeCounter -= spinnerSpeed;
        }

        dotsTimeCounter += Time.deltaTime;
        // Same timing as the spinner; dotsID wraps after the third string, so the text runs ".",
        // "..", "...", "." again.
        if (dotsTimeCounter > dotsSpeed)
        {
            dotsID++;
            if (dotsID >= dots.Length)
            {
                dotsID = 0;
            }
            dotsTimeCounter -= dotsSpeed;
        }
        msgTxt.text = string.Format("{0}", dots[dotsID]);
    }
}
