/*
 * Drives an on-screen cursor from WASD keys or BLE packets and replays Unity UI pointer events
 * (enter, exit, down, up, click, drag) on whatever it sits over, so UI can be used without a real
 * mouse. OnAppStart registers the control settings, picks one of four control modes and listens
 * for setting changes, which re-run the matching Change handlers. While the pointer mode is on,
 * Update moves the cursor inside the bounds, fires direction and edge events, raycasts under it
 * and manages dwell-clicking, snapping toward nearby clickables and returning to a start point. A
 * held joystick button (or Alpha1) acts as the mouse button for press, click and drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace PELVIREX
{
    public class VirtualMouse : MonoBehaviourPELVIREX
    {
        /// <summary>
        /// Singleton set in OnAppStart; every static member reads it, so none of them may be called
        /// before OnAppStart has run.
        /// </summary>
        public static VirtualMouse self;

        public Canvas canvas;

        public RectTransform workspace;
        /// <summary>
        /// Rectangle the cursor is clamped into, in the UI coordinates that rectTransform.position
        /// uses; set once in OnAppStart, so later changes to the workspace or screen size are not
        /// picked up.
        /// </summary>
        Bounds bounds;

        public bool autoReturn;
        public float autoReturnTime = 5;
        /// <summary>
        /// Seconds without movement; auto-return starts once this passes autoReturnTime and no
        /// dwell-select is in progress.
        /// </summary>
        float returnTimer;
        /// <summary>
        /// True while the cursor is being pulled back to startPosition; it blocks dwell-selection
        /// until movement or a click resets it.
        /// </summary>
        bool returning;
        Vector3 startPosition;

        public bool autoCorrect = true;
        public float autoCorrectTime = 0.5f;
        /// <summary>
        /// Seconds without movement before snapping toward the nearest clickable begins.
        /// </summary>
        float correctTimer;
        bool correcting;
        /// <summary>
        /// Set when GetClosest found nothing, or right after a dwell-click, to stop further
        /// snapping until the cursor is moved again.
        /// </summary>
        bool nothingToCorrect;
        /// <summary>
        /// Screen position of the clickable found by GetClosest; the cursor moves toward it only on
        /// the idle frames after the frame that looked it up.
        /// </summary>
        Vector3 correctPosition;

        public float speed = 500;
        /// <summary>
        /// Dead zone for the key input; it is applied before the BLE offsets are added, so those
        /// offsets are never filtered.
        /// </summary>
        public float minValue = 0.05f;

        /// <summary>
        /// Direction from the latest BLE packet (-1, 0 or 1), held until the next packet changes it
        /// and added to the key input every frame.
        /// </summary>
        float verAdd;
        float horAdd;

        public Image fillImage0;
        public Image fillImage1;
        /// <summary>
        /// Starts true, so the first dwell-click only becomes possible after the cursor has moved
        /// once; it is cleared only by movement.
        /// </summary>
        public bool timeSelected = true;
        public bool timeSelect;
        public float selectTime = 5;
        /// <summary>
        /// Seconds the cursor has rested on a clickable target; a nonzero value also pauses
        /// auto-correct and auto-return.
        /// </summary>
        float selectTimer;

        /// <summary>
        /// Index into the mouseRotation setting (0 to 3) that picks how input axes map onto screen
        /// axes in Update.
        /// </summary>
        int rotationID = 0;

        /// <summary>
        /// When true, WASD keys move the cursor; ChangeCtrl sets it only for the pointer mode with
        /// the joystick option chosen.
        /// </summary>
        bool joyUsbCtrl = true;

        public static float SelectTime { get { return self.selectTime; } }

        private RectTransform rectTransform;
        /// <summary>
        /// Cursor position in UI space, as opposed to Position, which gives the screen position
        /// stored on the pointer event data.
        /// </summary>
        public static Vector3 VirtualPosition { get { return self.rectTransform.position; } }

        public static bool IsTargetClickable { get { return self.clickableTarget; } }

        /// <summary>
        /// A held left mouse button wins over the virtual pointer, so real mouse use always reports
        /// the real cursor.
        /// </summary>
        public static Vector3 Position
        {
            get
            {
                if (Input.GetMouseButton(0))
                    return Input.mousePosition;

                if (self.pointer != null)
                    return self.pointer.position;

                return Input.mousePosition;
            }
            set
            {
                // The setter creates the pointer data on first use, so Position can be written
                // before the pointer mode is switched on.
                if (self.pointer == null)
                {
                    self.pointer = new PointerEventData(EventSystem.current);
                    self.pointer.position = value;
                }

                self.pointer.position = value;
            }
        }

        public static bool IsReady()
        {
            // The pointer exists only between On() and Off(), so this reads as "pointer mode is
            // active".
            return self != null && self.pointer != null;
        }

        public UnityEvent OnBoundUp;
        public UnityEvent OnBoundDown;
        public UnityEvent OnBoundLeft;
        public UnityEvent OnBoundRight;

        public UnityEvent OnUp;
        public UnityEvent OnUpStart;
        public UnityEvent OnUpStop;
        public UnityEvent OnDown;
        public UnityEvent OnDownStart;
        public UnityEvent OnDownStop;
        public UnityEvent OnLeft;
        public UnityEvent OnLeftStart;
        public UnityEvent OnLeftStop;
        public UnityEvent OnRight;
        public UnityEvent OnRightStart;
        public UnityEvent OnRightStop;

        public UnityEvent OnAnyKey;
        public UnityEvent OnKeyStart;
        public UnityEvent OnKeyStop;



        /// <summary>
        /// Movement of the previous frame on each axis, in screen-space units after rotation;
        /// compared with the current frame to tell start, continue, reverse and stop apart.
        /// </summary>
        float lastVertical = 0;
        float lastHorizontal = 0;

        /// <summary>
        /// Order matters: rectTransform, bounds and self must be set before Set(), because Set ends
        /// in SetChanges, which can call On, PointerInit and ChangeAutoReturn, and these use all
        /// three.
        /// </summary>
        public override void OnAppStart()
        {
            rectTransform = GetComponent<RectTransform>();

            // Without a workspace the bounds run from the origin to the full screen size converted
            // into UI coordinates.
            if (workspace != null)
                bounds = UICalc.GetUIBounds(workspace, canvas);
            else
                bounds.SetMinMax(Vector3.zero, UICalc.ScreenToUIposition(new Vector2(Screen.width, Screen.height), canvas));

            self = this;
            Set();

            // Listeners are added after Set(), so the initial values are applied once by
            // SetChanges and not again by these callbacks.
            Settings.AddChangedEventListener(ChangeSens, "mouseSense");
            Settings.AddChangedEventListener(ChangeSelectTime, "mouseSelectTime");
            Settings.AddChangedEventListener(ChangeAutoReturnTime, "mouseAutoReturnTime");

            Settings.AddChangedEventListener(SetChanges, "virtualMouse");
            Settings.AddChangedEventListener(ChangeSelectTimeEnabled, "mouseSTenabled");
            Settings.AddChangedEventListener(ChangeAutoReturn, "mouseAutoReturn");
            Settings.AddChangedEventListener(ChangeRotation, "mouseRotation");
            Settings.AddChangedEventListener(ChangeCtrl, "ctrlWith");

            Settings.AddChangedEventListener(EyesFrame, "eyesFrame");
            Settings.AddChangedEventListener(EyesCtrlFilter, "eyesCtrlFilter");
            Settings.AddChangedEventListener(EyesCtrlSelectTime, "eyesCtrlSelectTime");

            // BLE packets feed OnReadBLE whatever the mode; ChangeCtrl decides whether BleManager
            // is turned on to deliver them.
            BleManager.SetOnGetData(OnReadBLE);
            Config_CYRORIX.OnReload.AddListener(BleManager.Off);
        }

        /// <summary>
        /// The IfTouch, IfPointer, IfSwitch and IfEyes checks compare the current virtualMouse
        /// index with 0, 1, 2 and 3, and return false when the setting is not registered yet.
        /// </summary>
        public static bool IfTouch()
        {
            VariantsObj obj = Settings.GetVariantsObj("virtualMouse");

            if (obj == null)
                return false;

            return obj.current == 0;
        }

        public static bool IfPointer()
        {
            VariantsObj obj = Settings.GetVariantsObj("virtualMouse");

            if (obj == null)
                return false;

            return obj.current == 1;
        }

        public static bool IfSwitch()
        {
            VariantsObj obj = Settings.GetVariantsObj("virtualMouse");

            if (obj == null)
                return false;

            return obj.current == 2;
        }

        public static bool IfEyes()
        {
            VariantsObj obj = Settings.GetVariantsObj("virtualMouse");

            if (obj == null)
                return false;

            return obj.current == 3;
        }

        /// <summary>
        /// Modes 2 and 3 (switch and eyes) count as pagination-only.
        /// </summary>
        public static bool IsPaginationOnly()
        {
            int curr = Settings.GetVariantsObjCurrentID("virtualMouse");
            return curr == 2 || curr == 3;
        }

        /// <summary>
        /// Registers every control setting along with its parent setting and the variant values it
        /// depends on, then applies the chosen mode.
        /// </summary>
        void Set()
        {
            List<string> vm = new List<string>();
            vm.Add("touch");
            vm.Add("pointerCtrl");
            vm.Add("switchCtrl");
            vm.Add("eyesCtrl");

            VariantsObj vmObj = new VariantsObj("virtualMouse", vm, 0);

            VariantsObj oldObj = Settings.GetVariantsObj("virtualMouse");

            // When the stored setting has exactly two variants, its index is inverted (0 becomes
            // 1, anything else becomes 0); otherwise the stored index is carried over unchanged.
            if (oldObj != null)
            {
                if (oldObj.variants.Count == 2)
                {
                    if (oldObj.current == 0)
                        vmObj.current = 1;
                    else
                        vmObj.current = 0;
                }
                else
                    vmObj.current = oldObj.current;
            }

            Settings.AddVariantsObj(vmObj, "control", true, 0);
            Settings.AddFloatObj(new FloatObj("mouseSense", 1, 10, 5, "0.00", "virtualMouse", new[] { "pointerCtrl" }), "control", false, 1);

            List<string> ys = new List<string>();
            ys.Add("yes");
            ys.Add("no");
            Settings.AddVariantsObj(new VariantsObj("mouseSTenabled", ys, 0, "virtualMouse", new[] { "pointerCtrl" }), "control", false, 2);
            Settings.AddUnitObj(new UnitObj("mouseSelectTime", 1, 6, 5, "0.00", "s", "mouseSTenabled", new[] { "yes" }), "control", false, 3);

            List<string> ars = new List<string>();
            ars.Add("none");
            ars.Add("center");
            ars.Add("down");
            Settings.AddVariantsObj(new VariantsObj("mouseAutoReturn", ars, 0, "virtualMouse", new[] { "pointerCtrl" }), "control", false, 4);
            Settings.AddUnitObj(new UnitObj("mouseAutoReturnTime", 0, 10, 5, "0.00", "s", new SettingObj.ExpectedParent("mouseAutoReturn", new[] { "center", "down" })), "control", false, 5);

            List<string> vmr = new List<string>();
            vmr.Add("0°");
            vmr.Add("90°");
            vmr.Add("180°");
            vmr.Add("270°");
            Settings.AddVariantsObj(new VariantsObj("mouseRotation", vmr, 0, "virtualMouse", new[] { "pointerCtrl" }), "control", false, 6);

            List<string> vmc = new List<string>();
            vmc.Add("joystick");
            vmc.Add("ble");
            Settings.AddVariantsObj(new VariantsObj("ctrlWith", vmc, 0, "virtualMouse", new[] { "pointerCtrl" }), "control", false, 2);

            // Removes these setting objects from Settings while the control settings are being
            // registered.
            Settings.RemoveObj("markerVertSense");
            Settings.RemoveObj("flipCameraHorizontal");
            Settings.RemoveObj("flipCameraVertical");
            Settings.RemoveObj("markerAcMoEdHor");
            Settings.RemoveObj("markerAcMoEdVer");

            Settings.AddVariantsObj(new VariantsObj(
                "cyrorixKeyboard", ys, 1), "control", false, 22);

            // Applied once now; the listener below re-applies it whenever cyrorixKeyboard changes.
            Cyrorix.KeyboardField.UseSettings();

            Settings.AddChangedEventListener(() => {
                Cyrorix.KeyboardField.UseSettings();
            }, "cyrorixKeyboard");


            List<string> ef = new List<string>();
            ef.Add("no");
            ef.Add("yes");
            Settings.AddVariantsObj(new VariantsObj("eyesFrame", ef, 0, "virtualMouse", new[] { "eyesCtrl" }), "control", false, 22);
            Settings.AddFloatObj(new FloatObj("eyesCtrlFilter", 0.1f, 1f, 0.85f, "0.00", "virtualMouse", new[] { "eyesCtrl" }), "control", false, 22);
            Settings.AddUnitObj(new UnitObj("eyesCtrlSelectTime", 1, 6, 3, "0.00", "s", "virtualMouse", new[] { "eyesCtrl" }), "control", false, 23);

            SetChanges();
        }

        void EyesFrame()
        {
            TobiiEyeTracker.Instance.EyesFrame();
        }

        void EyesCtrlFilter()
        {
            TobiiEyeTracker.Instance.FilterSmoothingFactor = Settings.GetFloatObj("eyesCtrlFilter").value;
        }

        void EyesCtrlSelectTime()
        {
            TobiiEyeTracker.Instance.selectTime = Settings.GetUnitObj("eyesCtrlSelectTime").value;
        }

        /// <summary>
        /// Turns the eye tracker and this cursor on or off for the current mode; only mode 1
        /// activates this object.
        /// </summary>
        void SetChanges()
        {
            switch (Settings.GetVariantsObj("virtualMouse").current)
            {

                case 0:
                    TobiiEyeTracker.Instance.Off();
                    Off();
                    break;

                case 1:
                    TobiiEyeTracker.Instance.Off();
                    On();
                    // ChangeAutoReturn must run before the position is reset below, since it
                    // computes startPosition.
                    ChangeCtrl();
                    ChangeAutoReturn();
                    ChangeAutoReturnTime();
                    ChangeSens();
                    ChangeSelectTime();
                    ChangeRotation();
                    ChangeSelectTimeEnabled();
                    // Entering pointer mode always places the cursor at the auto-return start
                    // point, even when auto-return is off (top-left corner).
                    rectTransform.position = startPosition;
                    break;

                case 2:
                    TobiiEyeTracker.Instance.Off();
                    Off();
                    break;

                case 3:
                    TobiiEyeTracker.Instance.On();
                    EyesFrame();
                    EyesCtrlFilter();
                    EyesCtrlSelectTime();
                    Off();
                    break;

            }
        }

        /// <summary>
        /// Works out where auto-return pulls the cursor to. Integer division is used, so a
        /// 1921×1081 screen gives (960, 540) for center and (960, 0) for down.
        /// </summary>
        void ChangeAutoReturn()
        {
            switch (Settings.GetVariantsObj("mouseAutoReturn").current)
            {
                case 0:
                    autoReturn = false;
                    startPosition = new Vector3(0, Screen.height, 0);
                    break;

                case 1:
                    autoReturn = true;
                    startPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                    break;

                case 2:
                    autoReturn = true;
                    startPosition = new Vector3(Screen.width / 2, 0, 0);
                    break;
            }

            // The clamp is applied only when a workspace is set; with full-screen bounds these
            // points already lie inside.
            if (workspace != null)
                startPosition = bounds.ClosestPoint(startPosition);
        }

        void ChangeAutoReturnTime()
        {
            autoReturnTime = Settings.GetUnitObj("mouseAutoReturnTime").value;
        }

        void ChangeRotation()
        {
            rotationID = Settings.GetVariantsObj("mouseRotation").current;
        }

        void ChangeSelectTime()
        {
            selectTime = Settings.GetUnitObj("mouseSelectTime").value;
        }

        void ChangeSelectTimeEnabled()
        {
            timeSelect = Settings.GetVariantsObj("mouseSTenabled").current == 0;
        }

        /// <summary>
        /// Scales the 1–10 setting into units per second; the default of 5 gives 150, which is
        /// about 3 units per frame at 50 fps.
        /// </summary>
        void ChangeSens()
        {
            speed = Settings.GetFloatObj("mouseSense").value * 30;
        }

        /// <summary>
        /// Turns both inputs off first, so that in every mode except pointer mode neither keys nor
        /// BLE move the cursor.
        /// </summary>
        void ChangeCtrl()
        {
            joyUsbCtrl = false;
            BleManager.Off();

            if (Settings.GetVariantsObj("virtualMouse").current == 1)
                switch (Settings.GetVariantsObj("ctrlWith").current)
                {
                    case 0:
                        joyUsbCtrl = true;
                        BleManager.Off();
                        break;
                    case 1:
                        joyUsbCtrl = false;
                        BleManager.On();
                        break;
                    case 2:
                        joyUsbCtrl = false;
                        BleManager.Off();
                        break;
                    case 3:
                        joyUsbCtrl = false;
                        BleManager.Off();
                        break;
                }
        }

        /// <summary>
        /// A packet whose first byte matches sets a held direction from the byte at index 2; any
        /// other first byte clears it. A matching packet with an unknown direction byte leaves the
        /// previous direction in place.
        /// </summary>
        private void OnReadBLE(byte[] data)
        {
            if (data[0] == 66)
            {
                byte d = data[2];

                switch (d)
                {
                    // PointerModificator takes (vertical, horizontal): this case moves down, the
                    // next right, then up, then left.
                    case 1 + 48:
                        PointerModificator(-1, 0);
                        break;

                    case 2 + 48:
                        PointerModificator(0, 1);
                        break;

                    case 3 + 48:
                        PointerModificator(1, 0);
                        break;

                    case 4 + 48:
                        PointerModificator(0, -1);
                        break;
                }
            }
            else
                PointerModificator(0, 0);
        }

        /// <summary>
        /// Creates the pointer data only if it is missing, so repeated calls keep its position and
        /// delta.
        /// </summary>
        public static void PointerInit()
        {
            if (self.pointer == null)
                self.pointer = new PointerEventData(EventSystem.current);
        }

        public static void PointerClear()
        {
            self.pointer = null;
        }

        /// <summary>
        /// UI navigation events are turned off while the virtual cursor is active, so the movement
        /// keys do not also move the UI selection.
        /// </summary>
        void On()
        {
            gameObject.SetActive(true);
            EventSystem.current.sendNavigationEvents = false;
            PointerInit();
        }

        void Off()
        {
            gameObject.SetActive(false);
            EventSystem.current.sendNavigationEvents = true;
            // Dropping the pointer makes IsReady false; Update never runs on the inactive object,
            // so it never touches the null pointer.
            pointer = null;
        }

        PointerEventData pointer;

        /// <summary>
        /// Runs every frame while pointer mode is active: it reads input, moves and clamps the
        /// cursor, fires the direction events, idles toward a target or start point, raycasts,
        /// handles dwell-clicks and finally the joystick button.
        /// </summary>
        void Update()
        {
            // While a real mouse button is held, the virtual pointer just follows the mouse and
            // all virtual logic, events included, is skipped.
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {
                pointer.position = Input.mousePosition;
                return;
            }



            float verInput = 0;
            float horInput = 0;

            joyPressed = false;
            if (Input.anyKey)
            {
                if (joyUsbCtrl)
                {
                    // Only one key counts per frame, in the order W, S, A, D, so diagonal movement
                    // is not possible from the keys.
                    if (Input.GetKey(KeyCode.W))
                        verInput = 1;
                    else if (Input.GetKey(KeyCode.S))
                        verInput = -1;
                    else if (Input.GetKey(KeyCode.A))
                        horInput = -1;
                    else if (Input.GetKey(KeyCode.D))
                        horInput = 1;
                }

                if (Input.GetKey(KeyCode.Alpha1))
                    joyPressed = true;
            }

            // Every KeyCode is scanned by name for a held joystick button; Alpha1 skips the scan.
            if (!joyPressed)
                foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                    if (Input.GetKey(key) && key.ToString().Contains("Joystick"))
                    {
                        joyPressed = true;
                        break;
                    }

            if (Mathf.Abs(verInput) < minValue)
                verInput = 0;
            if (Mathf.Abs(horInput) < minValue)
                horInput = 0;

            Vector3 targetPosition = rectTransform.position;



            // BLE offsets are added after the dead zone, so a held BLE direction moves the cursor
            // even when no key is pressed.
            verInput += verAdd;
            horInput += horAdd;

            // Input becomes a distance for this frame, e.g. speed 150 × deltaTime 0.02 = 3 units.
            verInput *= speed * Time.deltaTime;
            horInput *= speed * Time.deltaTime;



            Vector3 oldPosition = targetPosition;

            // Rotates the input to fit the mounting. For case 1, an up input of 3 moves x by -3,
            // so the cursor goes left.
            switch (rotationID)
            {
                case 0: //Normal
                    if (verInput != 0)
                        targetPosition.y += verInput;
                    if (horInput != 0)
                        targetPosition.x += horInput;
                    break;

                case 1: //90deg
                    if (verInput != 0)
                        targetPosition.x -= verInput;
                    if (horInput != 0)
                        targetPosition.y += horInput;
                    break;

                case 2: //180deg
                    if (verInput != 0)
                        targetPosition.y -= verInput;
                    if (horInput != 0)
                        targetPosition.x -= horInput;
                    break;

                case 3: //270deg
                    if (verInput != 0)
                        targetPosition.x += verInput;
                    if (horInput != 0)
                        targetPosition.y -= horInput;
                    break;
            }

            // Movement is re-read from the actual displacement, so the direction events below
            // follow the on-screen direction after rotation, not the pressed key. In the case 1
            // example this gives horInput -3 and verInput 0.
            verInput = targetPosition.y - oldPosition.y;
            horInput = targetPosition.x - oldPosition.x;

            // The clamp is taken before the displacement is applied, and the edge events fire only
            // on an axis that moved past the bounds.
            Vector3 newTarget = bounds.ClosestPoint(targetPosition);
            if (targetPosition != newTarget)
            {
                if (verInput != 0)
                    if (targetPosition.y > bounds.max.y)
                        OnBoundUp.Invoke();
                    else if (targetPosition.y < bounds.min.y)
                        OnBoundDown.Invoke();

                if (horInput != 0)
                    if (targetPosition.x < bounds.min.x)
                        OnBoundLeft.Invoke();
                    else if (targetPosition.x > bounds.max.x)
                        OnBoundRight.Invoke();
            }
            // verInput and horInput are still taken from before the clamp, so pushing against an
            // edge still counts as movement for the events and timers.
            targetPosition = newTarget;

            // A held joystick button with no movement also comes in here. It resets the idle
            // timers, and when the cursor was already still it fires no direction events.
            if ((verInput != 0 || horInput != 0) || joyPressed)
            {
                // Compares the previous frame's direction with this one: same sign fires the
                // continuous event plus OnAnyKey, opposite sign fires stop then start plus
                // OnKeyStart and OnKeyStop, and zero fires stop.
                if (lastVertical > 0)
                {
                    if (verInput > 0)
                    {
                        OnUp.Invoke();
                        OnAnyKey.Invoke();
                    }
                    else if (verInput < 0)
                    {
                        OnUpStop.Invoke();
                        OnDownStart.Invoke();

                        OnKeyStart.Invoke();
                        OnKeyStop.Invoke();
                    }
                    else
                    {
                        OnUpStop.Invoke();
                        OnKeyStop.Invoke();
                    }
                }
                else if (lastVertical < 0)
                {
                    if (verInput > 0)
                    {
                        OnDownStop.Invoke();
                        OnUpStart.Invoke();

                        OnKeyStart.Invoke();
                        OnKeyStop.Invoke();
                    }
                    else if (verInput < 0)
                    {
                        OnDown.Invoke();
                        OnAnyKey.Invoke();
                    }
                    else
                    {
                        OnDownStop.Invoke();
                        OnKeyStop.Invoke();
                    }
                }
                else
                {
                    if (verInput > 0)
                    {
                        OnUpStart.Invoke();
                        OnKeyStart.Invoke();
                    }
                    else if (verInput < 0)
                    {
                        OnDownStart.Invoke();
                        OnKeyStart.Invoke();
                    }
                }

                if (lastHorizontal > 0)
                {
                    if (horInput > 0)
                    {
                        OnRight.Invoke();
                        OnAnyKey.Invoke();
                    }
                    else if (horInput < 0)
                    {
                        OnRightStop.Invoke();
                        OnLeftStart.Invoke();

                        OnKeyStart.Invoke();
                        OnKeyStop.Invoke();
                    }
                    else
                    {
                        OnRightStop.Invoke();
                        OnKeyStop.Invoke();
                    }
                }
                else if (lastHorizontal < 0)
                {
                    if (horInput > 0)
                    {
                        OnLeftStop.Invoke();
                        OnRightStart.Invoke();

                        OnKeyStart.Invoke();
                        OnKeyStop.Invoke();
                    }
                    else if (horInput < 0)
                    {
                        OnLeft.Invoke();
                        OnAnyKey.Invoke();
                    }
                    else
                    {
                        OnLeftStop.Invoke();
                        OnKeyStop.Invoke();
                    }
                }
                else
                {
                    if (horInput > 0)
                    {
                        OnRightStart.Invoke();
                        OnKeyStart.Invoke();
                    }
                    else if (horInput < 0)
                    {
                        OnLeftStart.Invoke();
                        OnKeyStart.Invoke();
                    }
                }




                if (autoReturn)
                    ResetAutoReturn();

                if (autoCorrect)
                    ResetAutoCorrection();
            }
            else
            {
                // Idle branch. Auto-correct first looks up the nearest clickable once, then on
                // later frames moves toward it at 100 units per second; nothingToCorrect stops
                // repeated lookups when none was found.
                if (autoCorrect && !nothingToCorrect)
                {
                    correctTimer += Time.deltaTime;
                    if (correctTimer > autoCorrectTime && selectTimer == 0)
                    {
                        if (!correcting)
                        {
                            nothingToCorrect = GetClosest(out correctPosition) == null;
                            correcting = true;
                        }
                        else
                        {
                            targetPosition = Vector3.MoveTowards(targetPosition, correctPosition, Time.deltaTime * 100);
                            correcting = true;
                        }
                    }
                }

                // When auto-correct and auto-return both run, each frame moves toward the
                // correction target and then toward startPosition, each by up to 100 units per
                // second.
                if (autoReturn)
                {
                    returnTimer += Time.deltaTime;
                    if (returnTimer > autoReturnTime && selectTimer == 0)
                    {
                        targetPosition = Vector3.MoveTowards(targetPosition, startPosition, Time.deltaTime * 100);
                        returning = true;
                    }
                }



                // With no movement, any direction held last frame is reported as stopped.
                if (lastVertical > 0)
                {
                    OnUpStop.Invoke();
                    OnKeyStop.Invoke();
                }
                else if (lastVertical < 0)
                {
                    OnDownStop.Invoke();
                    OnKeyStop.Invoke();
                }

                if (lastHorizontal > 0)
                {
                    OnRightStop.Invoke();
                    OnKeyStop.Invoke();
                }
                else if (lastHorizontal < 0)
                {
                    OnLeftStop.Invoke();
                    OnKeyStop.Invoke();
                }
            }

            lastVertical = verInput;
            lastHorizontal = horInput;



            rectTransform.position = targetPosition;

            // The UI position is turned back into screen coordinates, because raycasts and drag
            // thresholds work on the pointer's screen position.
            Vector2 newPos = UICalc.UItoScreenPosition(rectTransform, null);

            pointer.delta = newPos - pointer.position;

            pointer.position = newPos;

            // The raycast is skipped during a drag, so the dragged object stays the target even
            // when the cursor leaves it.
            if (!drag)
                Raycast();

            if (timeSelect)
            {
                // Dwell-click: with selectTime 5, resting 2.5 s on a clickable fills the images to
                // 0.5, and passing 1 clicks.
                if (clickableTarget && !timeSelected && verInput == 0 && horInput == 0 && !returning)
                {
                    selectTimer += Time.deltaTime;
                    float fill = selectTimer / selectTime;

                    if (fill > 1)
                    {
                        PointerClick();
                        timeSelected = true;
                        fill = 1;

                        // A dwell-click sets nothingToCorrect, so the cursor does not snap away
                        // from what it just clicked until it is moved again.
                        ResetAutoCorrection(true);
                        ResetAutoReturn();
                    }

                    SelectAmount(fill);
                }
                else
                {
                    if (timeSelected)
                    {
                        if (verInput != 0 || horInput != 0)
                            timeSelected = false;
                    }

                    // The timer resets whenever the cursor moves, leaves a clickable or is
                    // returning, so dwell progress never carries over.
                    selectTimer = 0;
                    SelectAmount(0);
                }
            }



            // The joystick button acts as a mouse button: the first frame presses, and later
            // frames either continue a drag or start one once the cursor is more than
            // pixelDragThreshold from the press point. Release sends up, and click or end-drag.
            if (joyPressed)
            {
                if (keyDown)
                {
                    if (drag)
                        PointerDrag();
                    else if (Vector2.Distance(pointer.position, startPos) > EventSystem.current.pixelDragThreshold)
                        PointerDragBegin();
                }
                else
                {
                    // PointerDown does nothing without a target, so keyDown stays false and the
                    // press is tried again on each held frame until the cursor is over something.
                    PointerDown();
                    startPos = pointer.position;
                }
            }
            else if (keyDown)
                PointerEnd();
        }

        /// <summary>
        /// Raycasting here also fires enter and exit events when the target changes.
        /// </summary>
        public static GameObject GetRaycastedObject()
        {
            self.Raycast();
            return self.target;
        }

        /// <summary>
        /// Targets the topmost hit, but moves to its nearest interactive ancestor when that
        /// ancestor is also among the hits, so a label inside a button selects the button.
        /// </summary>
        void Raycast()
        {
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, results);

            if (results.Count > 0)
            {
                GameObject rcgo = results[0].gameObject;
                GameObject inter = FindInteractive(rcgo);

                if (inter != null && results.FindIndex((x) => { return x.gameObject == inter; }) >= 0)
                    rcgo = inter;

                SetNewTarget(rcgo);
            }
            else
                SetNewTarget(null);
            results.Clear();
        }

        /// <summary>
        /// Exit is sent to the old target before the swap and enter to the new one after; setting
        /// the same object again sends nothing.
        /// </summary>
        public void SetNewTarget(GameObject newTarget)
        {
            if (target != newTarget)
            {
                PointerExit();
                target = newTarget;
                PointerEnter();
            }
        }

        /// <summary>
        /// clicked=true blocks auto-correction until the next movement; a plain call lets it run
        /// again after the idle delay.
        /// </summary>
        void ResetAutoCorrection(bool clicked = false)
        {
            correctTimer = 0;
            correcting = false;
            nothingToCorrect = clicked;
        }

        void ResetAutoReturn()
        {
            returnTimer = 0;
            returning = false;
        }

        /// <summary>
        /// Called with (0, 0) to stop; the values stay in effect until the next call.
        /// </summary>
        public static void PointerModificator(float vertical, float horizontal)
        {
            self.verAdd = vertical;
            self.horAdd = horizontal;
        }

        void SelectAmount(float value)
        {
            fillImage0.fillAmount = value;
            fillImage1.fillAmount = value;
        }

        GameObject target;
        GameObject clickTarget;
        bool clickableTarget;
        List<RaycastResult> results;
        /// <summary>
        /// Shared across instances; recomputed at the start of every Update.
        /// </summary>
        static bool joyPressed = false;

        void PointerEnter()
        {
            if (target != null)
            {
                ExecuteEvents.Execute<IPointerEnterHandler>(target, pointer, ExecuteEvents.pointerEnterHandler);
                // Only the target object itself is checked for a pointer-down handler; its parents
                // are not.
                clickableTarget = target.GetComponent<IPointerDownHandler>() != null;
            }
        }

        void PointerExit()
        {
            if (target != null)
            {
                ExecuteEvents.Execute<IPointerExitHandler>(target, pointer, ExecuteEvents.pointerExitHandler);
                clickableTarget = false;
            }
        }

        bool drag;
        /// <summary>
        /// The drag goes to the nearest ancestor with a drag handler. When there is none, target
        /// becomes null, while drag is still set to true.
        /// </summary>
        public void PointerDragBegin()
        {
            if (target != null)
            {
                target = FindDragable(target);
                ExecuteEvents.Execute<IBeginDragHandler>(target, pointer, ExecuteEvents.beginDragHandler);
                drag = true;
            }
        }

        public void PointerDrag()
        {
            if (target != null)
            {
                ExecuteEvents.Execute<IDragHandler>(target, pointer, ExecuteEvents.dragHandler);
            }
        }

        bool keyDown;
        public void PointerDown()
        {
            if (target != null)
            {
                ExecuteEvents.Execute<IPointerDownHandler>(target, pointer, ExecuteEvents.pointerDownHandler);
                clickTarget = target;
                keyDown = true;
            }
        }

        /// <summary>
        /// A click needs the same target at release as at press; after a drag only end-drag is
        /// sent. Pointer-up always goes to the object that received the press.
        /// </summary>
        public void PointerEnd()
        {
            if (target != null)
            {
                if (drag)
                    ExecuteEvents.Execute<IEndDragHandler>(target, pointer, ExecuteEvents.endDragHandler);
                else
                {
                    if (clickTarget == target)
                        ExecuteEvents.Execute<IPointerClickHandler>(target, pointer, ExecuteEvents.pointerClickHandler);
                }
            }
            ExecuteEvents.Execute<IPointerUpHandler>(clickTarget, pointer, ExecuteEvents.pointerUpHandler);

            drag = false;
            keyDown = false;
        }

        /// <summary>
        /// Sends only a click, with no down or up events; the dwell selection uses it.
        /// </summary>
        public void PointerClick()
        {
            if (target != null)
                ExecuteEvents.Execute<IPointerClickHandler>(target, pointer, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Walks from the object up through its parents and returns the first one with a
        /// pointer-down handler that is not on layer 10, or null if none qualifies.
        /// </summary>
        public GameObject FindInteractive(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<IPointerDownHandler>() != null && t.gameObject.layer != 10)
                {
                    return t.gameObject;
                }

            return null;
        }

        /// <summary>
        /// Same upward walk, for the first object with a drag handler.
        /// </summary>
        GameObject FindDragable(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<IDragHandler>() != null)
                {
                    return t.gameObject;
                }

            return null;
        }

        /// <summary>
        /// Screen position at the joystick press, used to tell a drag from a click.
        /// </summary>
        Vector2 startPos;

        /// <summary>
        /// Probes four points 50 pixels off diagonally, e.g. (450,350), (350,250), (350,350) and
        /// (450,250) around (400,300), and picks the same kind of target that Raycast would at each
        /// point.
        /// </summary>
        public GameObject GetClosest(out Vector3 vec)
        {
            List<GameObject> gos = new List<GameObject>();

            List<RaycastResult> results = new List<RaycastResult>();

            PointerEventData pointerPH1 = new PointerEventData(EventSystem.current);
            pointerPH1.position = pointer.position + new Vector2(50, 50);

            PointerEventData pointerPH2 = new PointerEventData(EventSystem.current);
            pointerPH2.position = pointer.position + new Vector2(-50, -50);

            PointerEventData pointerPH3 = new PointerEventData(EventSystem.current);
            pointerPH3.position = pointer.position + new Vector2(-50, 50);

            PointerEventData pointerPH4 = new PointerEventData(EventSystem.current);
            pointerPH4.position = pointer.position + new Vector2(50, -50);



            EventSystem.current.RaycastAll(pointerPH1, results);

            if (results.Count > 0)
            {
                GameObject rcgo = results[0].gameObject;
                GameObject inter = FindInteractive(rcgo);

                if (inter != null && results.FindIndex((x) => { return x.gameObject == inter; }) >= 0)
                    rcgo = inter;


                // Only probe hits that have a pointer-down handler themselves become candidates;
                // one object hit by several probes is added more than once, which does not change
                // which one is nearest.
                if (rcgo.GetComponent<IPointerDownHandler>() != null)
                    gos.Add(rcgo);
            }



            EventSystem.current.RaycastAll(pointerPH2, results);

            if (results.Count > 0)
            {
                GameObject rcgo = results[0].gameObject;
                GameObject inter = FindInteractive(rcgo);

                if (inter != null && results.FindIndex((x) => { return x.gameObject == inter; }) >= 0)
                    rcgo = inter;


                if (rcgo.GetComponent<IPointerDownHandler>() != null)
                    gos.Add(rcgo);
            }



            EventSystem.current.RaycastAll(pointerPH3, results);

            if (results.Count > 0)
            {
                GameObject rcgo = results[0].gameObject;
                GameObject inter = FindInteractive(rcgo);

                if (inter != null && results.FindIndex((x) => { return x.gameObject == inter; }) >= 0)
                    rcgo = inter;


                if (rcgo.GetComponent<IPointerDownHandler>() != null)
                    gos.Add(rcgo);
            }



            EventSystem.current.RaycastAll(pointerPH4, results);

            if (results.Count > 0)
            {
                GameObject rcgo = results[0].gameObject;
                GameObject inter = FindInteractive(rcgo);

                if (inter != null && results.FindIndex((x) => { return x.gameObject == inter; }) >= 0)
                    rcgo = inter;


                if (rcgo.GetComponent<IPointerDownHandler>() != null)
                    gos.Add(rcgo);
            }



            // Picks the candidate whose UI bounds are nearest to the pointer by squared distance
            // and returns its screen position in vec.
            if (gos.Count > 0)
            {
                float minDist = Mathf.Infinity;
                int minID = -1;

                for (int i = 0; i < gos.Count; i++)
                {
                    Bounds b = UICalc.GetUIBounds(gos[i].GetComponent<RectTransform>(), canvas);

                    float dist = b.SqrDistance(pointer.position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        minID = i;
                    }
                }

                if (minID >= 0)
                {
                    vec = UICalc.UItoScreenPosition(gos[minID].GetComponent<RectTransform>(), null);
                    return gos[minID];
                }
            }

            // No clickable under any probe: vec is zero and null is returned, which Update treats
            // as nothing to correct.
            vec = Vector3.zero;
            return null;
        }
    }
}
