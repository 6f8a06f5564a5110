/*
 * Controls a resizable crop frame over a sheet and renders the framed area to a texture. The
 * frame's edges are held as anchor fractions xMin, xMax, yMin and yMax of frameContainer, with
 * rxMin to ryMin saved so that Close and CloseOpen can restore them. A press and drag draws a new
 * frame through PointerDown and PointerDrag, while each handle's TriggerStart method records a
 * pointer offset that its matching Move method applies on every drag step. Each change ends in
 * SetAnchors and, where the width can change, SetCurtains; Cut copies the framed content into a
 * RenderCanvas and passes Callback on.
 */
using System.Collections;

namespace PELVIREX{
    using UnityEngine;
    using UnityEngine.UI;

    public class FrameCtrl: MonoBehaviour{ 
        /// <summary>
        /// Minimum frame size in container units; InitValues turns it into fractions stored in
        /// minValues.
        /// </summary>
        public float minValue = 0.3f;
        public GameObject rendererPrefab;
        public Transform sheet;
        public bool whiteBackground = true;
        public RectTransform frameContainer;
        public RectTransform frame;
        public RectTransform r, l, u, b, lu, ru, lb, rb, c;
        public Texture2DMethod Callback;
        public RectTransform urt, brt;
        public GameObject panel;

        bool used;
        public bool Used{
            get {return used;}
        }
        
        float xMin, xMax, yMax, yMin,
            rxMin, rxMax, ryMax, ryMin,
            hw, hh;
        /// <summary>
        /// Screen offset from the pointer to the grabbed handle, set by the TriggerStart methods.
        /// </summary>
        Vector2 delta;
        /// <summary>
        /// p0 is the press point as a fraction of the container; point is the last offset-corrected
        /// pointer in container local space.
        /// </summary>
        Vector2 p0, point;
        
        public bool autoInit = true;
        bool initialized;
        Vector2 minValues;

        IEnumerator Start(){
            // Waits one frame so the container's rect has a laid-out size before it is measured.
            yield return null;
            
            InitValues();
            initialized = true;
            // If the panel starts inactive, the frame is set to cover the whole container and this
            // object hides itself.
            if (!panel.activeSelf){
                rxMin = xMin = 0;
                rxMax = xMax = 1;
                ryMax = yMax = 1;
                ryMin = yMin = 0;
                
                panel.SetActive(true);
                gameObject.SetActive(false);
            }
        }
        void InitValues(){
            used = false;
            var rt = frameContainer.GetComponent<RectTransform>();
            hw = rt.rect.width/2;
            hh = rt.rect.height/2;
            // For example, minValue 0.3 on a 600-unit-wide container gives 0.0005.
            minValues = new Vector2(minValue/rt.rect.width, minValue/rt.rect.height);
        }
        public void Select(RectTransform rt){
            // Fractions of rt's size to the frame's current size, centered: rt 400 wide against a
            // frame 800 wide gives wf 0.5, xMin 0.25 and xMax 0.75.
            var wf = rt.rect.width/frame.rect.width;
            var hf = rt.rect.height/frame.rect.height;
            rxMin = xMin = (1f-wf)/2f;
            rxMax = xMax = xMin + wf;
            ryMin = yMin = (1f-hf)/2f;
            ryMax = yMax = yMin + hf;
            
            gameObject.SetActive(true);
            SetAnchors();
            SetCurtains();
            // Cleared after layout, so a fresh selection counts as untouched.
            used = false;
            if (!panel.activeSelf){
                panel.SetActive(true);
            }
        }
        public void CloseOpen(){
            gameObject.SetActive(!gameObject.activeSelf);
            // The frame gets full anchors, while the edge fields go back to the values saved by
            // Select or Start.
            ResetAnchors();
        }
        public void Close(){
            gameObject.SetActive(false);
            ResetAnchors();
        }
        void ResetAnchors(){
            frame.anchorMin = new Vector2(0, 0);
            frame.anchorMax = new Vector2(1, 1);
            xMin = rxMin;
            xMax = rxMax;
            yMax = ryMax;
            yMin = ryMin;
        }
        public void Cut(){
            StartCoroutine(CutActionAccepted());
        }
        IEnumerator CutActionAccepted(){
		    // Waits for the frame to finish so the copied transforms reflect the current layout.
		    yield return new WaitForEndOfFrame();
            
            var rc = Instantiate(rendererPrefab);
            var render = rc.GetComponent<RenderCanvas>();
		    var rtNew = render.CopyRectTransformNoChildren(frame.GetComponent<RectTransform>());
		    // Offsets the copied sheet by its parent's distance from the frame, so the copy keeps
		    // its place relative to the frame.
		    var sheetCopy = render.CopyRectTransform(sheet.parent.GetComponent<RectTransform>(), rtNew, (sheet.parent.position - frame.transform.position));
		 	render.RectTransformChildrenOptions(sheetCopy, new[]{new RenderCanvasOption("E", whiteBackground ? RenderCanvasOption.Option.existNewBackground : RenderCanvasOption.Option.existCaptureBackground), new RenderCanvasOption("D", RenderCanvasOption.Option.destroyGameObject)});
 	        rtNew.transform.SetParent(rc.transform);
 	        rtNew.transform.localPosition = Vector3.zero;
        	// The rendered result goes to Callback; the frame hides right after starting the
        	// render.
        	render.Render(RenderCanvas.Dimension.Height, 1000, Callback, rtNew);
            
            gameObject.SetActive(false);
        }
        
        public void MoveRightTriggerStart(){
            var ps = UICalc.UItoScreenPosition( r );
            CalcDelta(ps);
        }
        public void MoveLeftTriggerStart(){
            var ps = UICalc.UItoScreenPosition( l );
            CalcDelta(ps);
        }
        public void MoveUpTriggerStart(){
            var ps = UICalc.UItoScreenPosition( u );
            CalcDelta(ps);
        }
        public void MoveBottomTriggerStart(){
            var ps = UICalc.UItoScreenPosition( b );
            CalcDelta(ps);
        }
        public void MoveLeftBottomTriggerStart(){
            var ps = UICalc.UItoScreenPosition( lb );
            CalcDelta(ps);
        }
        public void MoveRightBottomTriggerStart(){
            var ps = UICalc.UItoScreenPosition( rb );
            CalcDelta(ps);
        }
        public void MoveLeftUpTriggerStart(){
            var ps = UICalc.UItoScreenPosition( lu );
            CalcDelta(ps);
        }
        public void MoveRightUpTriggerStart(){
            var ps = UICalc.UItoScreenPosition( ru );
            CalcDelta(ps);
        }
        public void MoveAllTriggerStart(){
            var ps = UICalc.UItoScreenPosition( c );
            CalcDelta(ps);
        }
        void CalcDelta(Vector2 p0){
            Vector2 pm = VirtualMouse.Position;
            // For example, a handle at (500, 300) and the pointer at (510, 305) give delta (-10,
            // -5); a later pointer at (600, 305) is read as (590, 300), so the edge does not jump
            // to the pointer.
            delta = new Vector2(p0.x - pm.x, p0.y - pm.y);
            used = true;
        }

        public void PointerDown(){
            // Does nothing until Start has measured the container.
            if (initialized){
                used = true;
                gameObject.SetActive(true);
                
                Vector2 localPoint;
                Vector2 tp = VirtualMouse.Position;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(frameContainer, tp, null, out localPoint);
                // With a centered pivot, local x -200 on an 800-wide container gives (400 - 200) /
                // 800 = 0.25.
                p0 = new Vector2( (hw + localPoint.x)/frameContainer.rect.width, (hh + localPoint.y)/frameContainer.rect.height );
                // Called once so the frame appears at the press point before any drag.
                PointerDrag();
            }
        }
        public void PointerDrag(){
            Vector2 localPoint;
            Vector2 tp = VirtualMouse.Position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(frameContainer, tp, null, out localPoint);
            var cp = new Vector2( (hw + localPoint.x)/frameContainer.rect.width, (hh + localPoint.y)/frameContainer.rect.height );
            // p0 stays fixed while the other corner follows the pointer in either direction; if
            // the frame is too narrow, the side away from p0 is pushed out. For example, p0.x 0.5
            // and cp.x 0.4999 with a minimum of 0.001 give xMin 0.499.
            if(p0.x>cp.x){
                xMax = p0.x;
                xMin = cp.x;
                if (xMax - xMin < minValues.x){
                    xMin = xMax - minValues.x;
                }
            }else{
                xMax = cp.x;
                xMin = p0.x;
                if (xMax - xMin < minValues.x){
                    xMax = xMin + minValues.x;
                }
            }
            if(p0.y>cp.y){
                yMax = p0.y;
                yMin = cp.y;
                if (yMax - yMin < minValues.y){
                    yMin = yMax - minValues.y;
                }
            }else{
                yMax = cp.y;
                yMin = p0.y;
                if (yMax - yMin < minValues.y){
                    yMax = yMin + minValues.y;
                }
            }
            SetAnchors();
            SetCurtains();
        }
        void ReadPoint(){
            Vector2 tp = VirtualMouse.Position;
            tp += delta;
            // A null camera treats the point as screen space for an overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(frameContainer, tp, null, out point);
        }
        void SetRightSide(){
            xMax = (hw + point.x)/frameContainer.rect.width;
            // The moved side is pushed out to keep the minimum width; the opposite side never
            // moves here.
            if (xMax - xMin < minValues.x){
                xMax = xMin + minValues.x;
            }
        }
        void SetLeftSide(){
            xMin = (hw + point.x)/frameContainer.rect.width;
            if (xMax - xMin < minValues.x){
                xMin = xMax - minValues.x;
            }
        }
        void SetUpSide(){
            yMax = (hh + point.y)/frameContainer.rect.height;
            if (yMax - yMin < minValues.y){
                yMax = yMin + minValues.y;
            }
        }
        void SetBottomSide(){
            yMin = (hh + point.y)/frameContainer.rect.height;
            if (yMax - yMin < minValues.y){
                yMin = yMax - minValues.y;
            }
        }
        void SetAllSides(){
            // The half-widths come from the current size, so this move changes only the frame's
            // position.
            float y = (hh + point.y)/frameContainer.rect.height;
            float x = (hw + point.x)/frameContainer.rect.width;
            
            float xd = (xMax-xMin)/2.0f;
            float yd = (yMax-yMin)/2.0f;

            xMax = x + xd;
            xMin = x - xd;
            yMax = y + yd;
            yMin = y - yd;
        }
        void SetAnchors(){
            frame.anchorMax = new Vector2(xMax, yMax);
            frame.anchorMin = new Vector2(xMin, yMin);
        }
        void SetCurtains(){
            var u = urt;
            var b = brt;
            // The top and bottom curtains take the frame's width and keep their own heights.
            var s = new Vector2(frame.rect.width, u.sizeDelta.y);
            u.sizeDelta = s;
            b.sizeDelta = s;
        }
        
        
        public void MoveRightTrigger(){
            ReadPoint();
            SetRightSide();
            SetAnchors();
            SetCurtains();
        }
        public void MoveLeftTrigger(){
            ReadPoint();
            SetLeftSide();
            SetAnchors();
            SetCurtains();
        }
        /// <summary>
        /// Up and bottom moves change only the height, so the curtains, which follow the width, are
        /// left alone.
        /// </summary>
        public void MoveUpTrigger(){
            ReadPoint();
            SetUpSide();
            SetAnchors();
        }
        public void MoveBottomTrigger(){
            ReadPoint();
            SetBottomSide();
            SetAnchors();
        }
        public void MoveLeftUpTrigger(){
            ReadPoint();
            SetLeftSide();
            SetUpSide();
            SetAnchors();
            SetCurtains();
        }
        public void MoveLeftBottomTrigger(){
            ReadPoint();
            SetLeftSide();
            SetBottomSide();
            SetAnchors();
            SetCurtains();
        }
        public void MoveRightUpTrigger(){
            ReadPoint();
            SetRightSide();
            SetUpSide();
            SetAnchors();
            SetCurtains();
        }
        public void MoveRightBottomTrigger(){
            ReadPoint();
            SetRightSide();
            SetBottomSide();
            SetAnchors();
            SetCurtains();
        }
        
        public void MoveAllTrigger(){
            ReadPoint();
            SetAllSides();
            SetAnchors();
            SetCurtains();
        }
    }
}
