/*
 * Lets the user move and zoom a UI element with the mouse. While the chosen button is held or the
 * wheel turns, the element is reparented under this object's transform, which follows the pointer,
 * and is scaled through the function picked in SetElement. When input ends, the element goes back
 * to this object's parent and keeps its world placement, and the component may disable itself.
 * SetElement must run before the first drag, because it sets ScalingFun and stores the
 * RectTransform baseline that ViewReset restores.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PELVIREX
{
	public class PS : MonoBehaviour
	{
		public Transform element;
		protected Transform root;
		public UnityEvent OnPSRStart;
		public UnityEvent OnPSRStop;
		public GameObject resetBtn;

		public float minScale = 0.1f;
		public float maxScale = 5f;

		protected bool working = false;

		protected Canvas myCanvas;
		protected Vector2 startSizeDelta;
		protected Vector2 startOffsetMin;
		protected Vector2 startOffsetMax;

		protected FloatMethod ScalingFun;
		protected RectTransform elementRT;
		public bool oneFingerMovement;

		public bool autoDisable = true;
		public int mouseBtnId = 1;

		protected Vector2 dir;
		protected Vector2 dir1;
		protected float length;
		protected float length1;
		protected bool oneFingerWorking;

		void Awake()
		{
			root = transform;
			myCanvas = UICalc.FindMyCanvas(transform);
		}

		/// <summary>
		/// With scaleRectTransformSize the RectTransform's sizeDelta is resized instead of the
		/// transform being scaled; the offsets stored here are what ViewReset puts back.
		/// </summary>
		public void SetElement(Transform e, bool scaleRectTransformSize = false)
		{
			element = e;
			RectTransform rt = element.GetComponent<RectTransform>();
			startSizeDelta = rt.sizeDelta;
			startOffsetMin = rt.offsetMin;
			startOffsetMax = rt.offsetMax;

			if(scaleRectTransformSize)
			{
				ScalingFun = new FloatMethod(ScalingRectTransformSize);
				elementRT = rt;
			}
			else
			{
				ScalingFun = new FloatMethod(ScalingTransform);
				elementRT = null;
			}
		}

		public void Touch()
		{
			// A lone wheel tick also counts as input, so it starts a session, and the next idle
			// frame ends it again.
			if (Input.GetMouseButton(mouseBtnId) || Input.mouseScrollDelta.y != 0)
				ViewCtrl();
			else if (working)
			{
				ViewPosCtrlStop();
				if (OnPSRStop != null)
					OnPSRStop.Invoke();
			}
		}

		void Update()
		{
			Touch();
		}

		void ViewCtrl()
		{
			//работа
			if (!working)
			{
				working = true;
				//первый шаг
				//Вызов события PSRStart
				if(OnPSRStart != null)
				OnPSRStart.Invoke();

				// Moving root to the pointer before parenting makes the pointer the pivot for
				// later scaling; SetParent keeps the element's world position, so it doesn't jump.
				root.position = UICalc.ScreenToUIposition(VirtualMouse.Position, myCanvas);

				root.localScale = Vector3.one;

	            element.SetParent(root);
				ScalingFun(Input.mouseScrollDelta.y);

				OnWorkStart();
			}
			//обновление состояния после первого шага
			else
			{
				root.position = UICalc.ScreenToUIposition(VirtualMouse.Position, myCanvas);

				ScalingFun(Input.mouseScrollDelta.y);

				OnWorking();
			}
		}

	    void ScalingTransform(float delta)
		{
			// The shown size is s times element.localScale.x. For example, element scale 4.8, root
			// scale 1 and delta 1 give s = 1.1 and a product of 5.28, which is above maxScale 5,
			// so s becomes 5/4.8 ≈ 1.04.
			float s = root.localScale.x + delta / 10f;
			float scale = s * element.localScale.x;
			if (scale > maxScale)
				s = maxScale / element.localScale.x;
			else if (scale < minScale)
				s = minScale / element.localScale.x;

			root.localScale = Vector3.one * s;
		}

		void ScalingRectTransformSize(float delta)
		{
			// Width 200, start width 100 and delta 1 give s = (200+10)/100 = 2.1, so the size
			// becomes the stored size times 2.1 after clamping.
			float s = (elementRT.rect.width + delta*10) / startSizeDelta.x;
			if (s > maxScale)
				s = maxScale;
			else if (s < minScale)
				s = minScale;

			elementRT.sizeDelta = startSizeDelta * s;
		}

		public void ViewPosCtrlStop()
		{
			working = false;
			// Keeping the world position bakes root's scale into the element's localScale, which
			// is why ScalingTransform's clamp multiplies by it.
			element.SetParent(root.parent);
			element.SetAsFirstSibling();
			if (resetBtn != null)
			{
				resetBtn.SetActive(true);
				resetBtn.transform.SetAsFirstSibling();
			}
			// After this, Update stops and OnWorkEnd runs; the component must be enabled again
			// before the next drag.
			if(autoDisable)
			Disable();
		}

		public void Disable()
		{
			enabled = false;
			OnWorkEnd();
		}

		public void ViewReset()
		{
			if(enabled)
				ViewPosCtrlStop();

			element.position = Vector3.zero;

			RectTransform rt = element.GetComponent<RectTransform>();
			rt.sizeDelta = startSizeDelta;
			rt.offsetMin = startOffsetMin;
			rt.offsetMax = startOffsetMax;

			element.localScale = Vector3.one;

			OnViewReset();
			if(OnPSRStop != null)
				OnPSRStop.Invoke();

			if(resetBtn != null)
				resetBtn.SetActive(false);
		}

	    protected virtual void OnWorkStart()
	    {
	    }

	    protected virtual void OnWorking()
	    {
			// Held A or S give a step of 1 every frame: +0.1 root scale or +10 width, depending on
			// the chosen function.
			if(Input.GetKey(KeyCode.A))
				ScalingFun(1);
			else if(Input.GetKey(KeyCode.S))
				ScalingFun(-1);
		}

		protected virtual void OnWorkEnd()
		{
		}

	    protected virtual void OnViewReset()
	    {
	    }
	}
}
