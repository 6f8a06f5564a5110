/*
 * A global loading indicator, driven by static calls on the instance registered in OnAppStart. Run
 * shows it, disables the left menu and pushes a message onto an operations list. Stop removes one
 * message, or all of them, and then shows the newest one left. It hides the bar only when no
 * CancelAction is set. Update turns the spinner in steps and cycles trailing dots after the
 * translated current message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadBar : PELVIREX.MonoBehaviourPELVIREX {


    public float spinnerSpeed = 1, dotsSpeed = 1;
    public int spinnerStep = 45;
    //Spinner code
    public Transform spinner;
    //dots code    
    public Text msgTxt;

    private List<string> operations = new List<string>();

    private string[] dots = new string[] { ".", "..", "..." };
    string currentOperation;
    float spinnerTimeCounter = 0, dotsTimeCounter = 0;
    int dotsID = 0;

    /// <summary>
    /// Every static method dereferences self, so none of them may run before OnAppStart.
    /// </summary>
    private static LoadBar self;

    /// <summary>
    /// While this is set, Escape invokes it and Stop leaves the bar visible.
    /// </summary>
    public static UnityAction<UnityAction> CancelAction;
    bool cancelActionDisplayed = false;

    public override void OnAppStart()
    {
        self = this;
    }

    public static void Run(string msg)
    {
        self.gameObject.SetActive(true);
        View_LeftMenu.Instance.enabled = false;
        // A bar that is already running keeps its animation timing; a fresh start resets the
        // counters and the dot index first.
        if (self.enabled)
        {
            LogOperation(msg);
        }
        else
        {
            self.spinnerTimeCounter = 0; self.dotsTimeCounter = 0; self.dotsID = 0;
            self.enabled = true;
            LogOperation(msg);
        }
    }

    public static bool IsActive()
    {
        return self.enabled;
    }

    public static void LogOperation(string msg)
    {
        SetCurrentOperation(msg);
        self.operations.Add(msg);
    }
    private static void SetCurrentOperation(string msg)
    {
        self.currentOperation = TextTranslationModule.GetWord(msg);
    }
    public static void Stop(string msg = null)
    {
        if (msg == null)
        {
            self.operations.Clear();
        }
        else
        {
            // Removes every entry equal to msg, duplicates included. With [A,B,A], Stop("A")
            // leaves [B] and shows B. If nothing remains, it falls through to hiding.
            self.operations.RemoveAll(x => x == msg);
            if(self.operations.Count > 0)
            {
                SetCurrentOperation(self.operations[self.operations.Count - 1]);
                return;
            }
        }
        if (CancelAction == null)
        {
            self.gameObject.SetActive(false);
            self.enabled = false;
            View_LeftMenu.Instance.enabled = true;
        }
    }

    private void Update()
    {
        if(CancelAction != null)
        {
            if (!cancelActionDisplayed)
            {
                if (Input.GetKey(KeyCode.Escape))
                {
                    cancelActionDisplayed = true;
                    // cancelActionDisplayed blocks repeated calls while Escape is held; the
                    // callback passed in clears it so the action can fire again.
                    CancelAction.Invoke(() => { cancelActionDisplayed = false; });
                }
            }
        }
        spinnerTimeCounter += Time.deltaTime;
        if(spinnerTimeCounter > spinnerSpeed)
        {
            spinner.localEulerAngles = new Vector3(spinner.localEulerAngles.x, spinner.localEulerAngles.y, spinner.localEulerAngles.z + spinnerStep);
            // Subtracting keeps the overshoot. With speed 1, a counter of 1.02 turns the spinner
            // one step and leaves 0.02. At most one step happens per frame.
            spinnerTimeCounter -= spinnerSpeed;
        }

        dotsTimeCounter += Time.deltaTime;
        if (dotsTimeCounter > dotsSpeed)
        {
            dotsID++;
            if (dotsID >= dots.Length)
            {
                dotsID = 0;
            }
            dotsTimeCounter -= dotsSpeed;
        }
        msgTxt.text = string.Format("{0} {1}", currentOperation, dots[dotsID]);
    }
}
