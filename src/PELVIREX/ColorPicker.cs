/*
 * Drives a color-picker panel: Run seeds it with a color, a canvas and a callback, and Done hands
 * the final color back and destroys the panel. The chosen color is kept both in choosenColor and
 * in the choosen image, while markedColor and markedPosition hold the plane point at mid
 * brightness. The slider, field and grayscale handlers each change one input and then refresh the
 * others inside a blocked section. While the component is enabled, Update samples the color
 * texture under the pointer every frame, either to preview a color or to commit it.
 */
using System.Collections;

namespace PELVIREX{
    using UnityEngine;
    using UnityEngine.UI;

    public class ColorPicker: MonoBehaviour{
        /// <summary>
        /// Texture read pixel by pixel in TakeColor; RefreshHSV places the point on it with x taken
        /// from temp.x and y from temp.y of GetHSV.
        /// </summary>
        public Texture2D colorsPlane;
        public RectTransform plane;
        /// <summary>
        /// Plane size in screen pixels (rect size times the canvas scaleFactor), set in scale(); it
        /// stays zero until that coroutine has run.
        /// </summary>
        Vector2 planeSize;
        public Image sample, choosen, grayscale;
        public Slider rSlider, gSlider, bSlider, graySlider;
        public InputField rField, gField, bField;
        public RectTransform point;
        Canvas myCanvas;
        /// <summary>
        /// Canvas units per screen pixel on each axis; TakeColor divides by it to turn
        /// screen-scaled distances back into canvas units.
        /// </summary>
        Vector2 myCanvasScale;

        bool choose;
        Color choosenColor, markedColor;
        Vector2 markedPosition;

        Vector2 pointStart;
        
        /// <summary>
        /// Guards against re-entry: setting a Slider value or InputField text raises that control's
        /// change event, and if the event is wired to one of these handlers, the nested call sees
        /// blocked and does nothing.
        /// </summary>
        bool blocked;
        
        [HideInInspector]
        public ColorCallBack callback;
        
        void Start(){
            // Stays disabled until SamplingStart, so Update, and with it per-frame sampling, does
            // not run.
            enabled = false;
        }
        public void Run(Color color, Canvas canvas, ColorCallBack fun){
            myCanvas = canvas;
            var rtc = canvas.GetComponent<RectTransform>();
            // Canvas rect size over screen size; for example, a 1920-wide canvas on a
            // 960-pixel-wide screen gives 2.
            myCanvasScale = new Vector2( rtc.rect.width/Screen.width, rtc.rect.height/Screen.height );
            SetChoosen(color);
            SetSampleColor();
            RefreshFields();
            RefreshSliders();
            // Runs after SetChoosen, so the point position, markedColor and gray slider are
            // derived from the new color.
            RefreshHSV();
            callback = fun;
            // Layout sizes are read only after the frame ends, once the rects have been laid out.
            StartCoroutine(scale());
        }
        IEnumerator scale(){
            yield return new WaitForEndOfFrame();
            
            var rt = GetComponent<RectTransform>();
            // Zero offsets stretch the panel to fill its anchors.
            rt.offsetMin = new Vector2(0,0);
            rt.offsetMax = new Vector2(0,0);
            markedPosition = point.position;
            planeSize = new Vector2( plane.rect.width * myCanvas.scaleFactor, plane.rect.height * myCanvas.scaleFactor );
        }
        /// <summary>
        /// The callback receives choosenColor, not the sample preview.
        /// </summary>
        public void Done(){
            if (callback != null){
                callback(choosenColor);
            }
            if (gameObject != null){
                Destroy(gameObject);
            }
        }
        public void GrayscaleSliderChanged(float f){
            if (!blocked){
                blocked = true;
                // Brightness is applied to markedColor, the mid-brightness base, rather than to
                // choosenColor, so moving the slider back and forth never compounds and the point
                // on the plane does not move.
                choosenColor = ColorCalc.GetColorWithNewBrightness(markedColor, f);
                choosen.color = choosenColor;
                RefreshFields();
                SetSampleColor();
                RefreshSliders();
                blocked = false;
            }
        }
        
        public void ColorSliderChangedRed(float f){
            if (!blocked){
                blocked = true;
                // SetChoosen also runs RefreshHSV, which moves the point and sets the gray slider;
                // only the red field needs refreshing, because the slider already holds this
                // value.
                SetChoosen(f, 'r');
                RefreshField('r');
                SetGrayscaleColor();
                SetSampleColor();
                blocked = false;
            }
        }
        public void ColorSliderChangedGreen(float f){
            if (!blocked){
                blocked = true;
                SetChoosen(f, 'g');
                RefreshField('g');
                SetGrayscaleColor();
                SetSampleColor();
                blocked = false;
            }
        }
        public void ColorSliderChangedBlue(float f){
            if (!blocked){
                blocked = true;
                SetChoosen(f, 'b');
                RefreshField('b');
                SetGrayscaleColor();
                SetSampleColor();
                blocked = false;
            }
        }
        
        public void ColorFieldValueChangedRed(string s){
            if (!blocked){
                blocked = true;
                int i;
                // Text that is not an integer, such as an empty field while typing, leaves the
                // color unchanged.
                if (int.TryParse(s, out i)){
                    var f = ColorCalc.ToNorm(i);
                    SetChoosen(f, 'r');
                    RefreshSlider('r');
                    SetGrayscaleColor();
                    SetSampleColor();
                }
                blocked = false;
            }
        }
        public void ColorFieldValueChangedGreen(string s){
            if (!blocked){
                blocked = true;
                int i;
                if (int.TryParse(s, out i)){
                    var f = ColorCalc.ToNorm(i);
                    SetChoosen(f, 'g');
                    RefreshSlider('g');
                    SetGrayscaleColor();
                    SetSampleColor();
                }
                blocked = false;
            }
        }
        public void ColorFieldValueChangedBlue(string s){
            if (!blocked){
                blocked = true;
                int i;
                if (int.TryParse(s, out i)){
                    var f = ColorCalc.ToNorm(i);
                    SetChoosen(f, 'b');
                    RefreshSlider('b');
                    SetGrayscaleColor();
                    SetSampleColor();
                }
                blocked = false;
            }
        }

        public void ChooseColor(){
            // Only flags the next sample in TakeColor to commit instead of preview; a miss clears
            // the flag.
            choose = true;
        }
        public void SamplingStart(){
            enabled = true;
        }
        public void SamplingStop(){
            enabled = false;
            SetSampleColor();
            // Puts the point back on the last committed spot after it followed the pointer.
            point.position = markedPosition;
        }

        void Update(){
            // Starts a new coroutine on each enabled frame; each one samples once after that frame
            // ends.
            StartCoroutine(ITakeColor());
        }
        IEnumerator ITakeColor(){
            var pos = point.position;
            yield return new WaitForEndOfFrame();
            TakeColor();
        }
        void TakeColor(){
            var store = point.position;
            // In overlay mode, screen and UI positions coincide; otherwise the pointer is
            // converted into canvas space first.
            if(myCanvas.renderMode==RenderMode.ScreenSpaceOverlay){
                point.position = VirtualMouse.Position;
            }else{
                point.position = UICalc.ScreenToUIposition( VirtualMouse.Position, myCanvas ); 
            }
            
            if(RectTransformUtility.RectangleContainsScreenPoint( plane, point.position )){
                // Texel x is anchoredPosition.x over the plane's screen width, times the texture
                // width, divided by the canvas scale to match units; y counts down from the top
                // row by a non-positive anchoredPosition.y. For example, planeSize.y 200, scale 1
                // and anchoredPosition.y -150 on a 256-high texture give 256 + (int)(-192) = 64.
                var color = colorsPlane.GetPixel( (int)(point.anchoredPosition.x/planeSize.x*colorsPlane.width*(1f/myCanvasScale.x )), colorsPlane.height + (int)(point.anchoredPosition.y/planeSize.y*colorsPlane.height*(1f/myCanvasScale.y) ) );
                // Only fully opaque texels count; a transparent one falls through to the restore
                // below.
                if (color.a == 1f){
                    // Gray texels, with all channels equal, neither preview nor commit, yet the
                    // return still keeps the point under the pointer.
                    if (color.r != color.g || color.g != color.b || color.r != color.g){
                        if (choose){
                            blocked = true;
                            choose = false;
                            SetChoosen(color);
                            SetMarked(color, point.position);
                            RefreshFields();
                            SetGrayscaleColor();
                            // 0.5 is the brightness RefreshHSV gives markedColor, so the slider
                            // starts at the committed texel itself.
                            graySlider.value = 0.5f;
                            RefreshSliders();
                            blocked = false;
                        }else{
                            sample.color = color;
                        }
                    }
                    return;
                }
            }
            // The pointer missed the plane or hit a transparent texel, so the point goes back and
            // any pending commit is dropped.
            point.position = store;
            if (choose){
                choose = false;
            }
        }

        void RefreshHSV(){
            var temp = ColorCalc.GetHSV(choosenColor);
            markedColor = ColorCalc.GetColorWithNewBrightness(choosenColor, .5f);
            // Dividing temp.x by 6 spreads it over 0 to 1 of the plane width when it lies between
            // 0 and 6.
            float h = temp.x/6f;
            float s = temp.y;
            float v = temp.z;
            
            var posX = h*planeSize.x*myCanvasScale.x;
            // Saturation 1 puts the point at y 0 and saturation 0 at minus the plane height, the
            // inverse of the texel y formula in TakeColor.
            var posY = (s*planeSize.y-planeSize.y)*myCanvasScale.y;
            point.anchoredPosition = new Vector2(posX, posY);
            markedPosition = point.position;
            // When called with blocked set, as it is from SetChoosen inside the handlers, this
            // assignment cannot re-enter GrayscaleSliderChanged.
            graySlider.value = v;
            SetGrayscaleColor();
        }
        void RefreshSliders(){
            rSlider.value = choosen.color.r;
            gSlider.value = choosen.color.g;
            bSlider.value = choosen.color.b;
        }
        void RefreshSlider(char c){ 
            switch( c ){
            case ('r'): rSlider.value = choosen.color.r; break;
            case ('g'): gSlider.value = choosen.color.g; break;
            case ('b'): bSlider.value = choosen.color.b; break;
            }
        }
        void RefreshFields(){
            rField.text = ColorCalc.ToDec(choosen.color.r).ToString();
            gField.text = ColorCalc.ToDec(choosen.color.g).ToString();
            bField.text = ColorCalc.ToDec(choosen.color.b).ToString();
        }
        void RefreshField(char c){
            switch( c ){
            case ('r'): rField.text = ColorCalc.ToDec(choosen.color.r).ToString(); break;
            case ('g'): gField.text = ColorCalc.ToDec(choosen.color.g).ToString(); break;
            case ('b'): bField.text = ColorCalc.ToDec(choosen.color.b).ToString(); break;
            }
        }
        void SetGrayscaleColor(){
            grayscale.color = markedColor;
        }
        void SetSampleColor(){
            sample.color = choosen.color;
        }
        void SetChoosen(Color color){
            choosen.color = color;
            choosenColor = color;
        }
        void SetMarked(Color color, Vector2 pos){
            markedColor = color;
            markedPosition = pos;
        }
        void SetChoosen(float f, char c){
            // Starts from the image color, so the other two channels and alpha keep their values.
            var newcolor = choosen.color;
            switch(c){
            case('r'): newcolor.r = f; break;
            case('g'): newcolor.g = f; break;
            case('b'): newcolor.b = f; break;
            }
            SetChoosen(newcolor);
            RefreshHSV();
        }
    }
}
