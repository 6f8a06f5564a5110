/*
 * Scrolls the ScrollRect under a virtual cursor after the cursor has been held against one edge
 * long enough, showing a fill image and a direction arrow while it waits. Callers invoke the
 * OnBound methods, which record the direction and pass a step of plus or minus 100 to Run. Run
 * either picks a scroll and activates this object, or only adds frame time to boundTimer. Each
 * frame, Update compares boundTimer with lastTimer to tell whether a bound call arrived since the
 * previous frame, and calls Stop when one did not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace PELVIREX
{
    public class GCScrollHelper : MonoBehaviourPELVIREX
    {
        /// <summary>
        /// Candidate scrolls for up and down bounds, keyed by string; registration happens outside
        /// this class, and GetNearestScroll reads only the values.
        /// </summary>
        public Dictionary<string, Level> verticalsScrolls = new Dictionary<string, Level>();
        public Dictionary<string, Level> horizontalScrolls = new Dictionary<string, Level>();
        /// <summary>
        /// Set by Run and cleared by Stop; while it is null, Update scrolls nothing.
        /// </summary>
        private ScrollRect bestScroll;
        public Image fillImage;
        public GameObject arrowUp;
        public GameObject arrowDown;
        public GameObject arrowLeft;
        public GameObject arrowRight;
        private float value;
        private Transform firstParent;
        /// <summary>
        /// Total time spent against the current edge, reset to 0 by Stop.
        /// </summary>
        private float boundTimer=0;
        private float lastTimer;
        private bool horizontal=false;
        /// <summary>
        /// Direction code of the last bound call: 1 up, 2 right, 3 down, 4 left, and 0 after Update
        /// stops.
        /// </summary>
        private ushort lastBound = 0;
        public bool b = true;
        
        /// <summary>
        /// Pairs a scroll with a priority; GetNearestScroll takes the highest level first and uses
        /// distance only to break ties.
        /// </summary>
        public class Level
        {
            public ScrollRect scroll;
            public int level;
            public Level(ScrollRect scroll, int level)
            {
                this.scroll = scroll;
                this.level = level;
            }
        }

        public static GCScrollHelper self;
        
        public override void OnAppStart()
        {
            self = this;
        }

        /// <summary>
        /// Changing direction calls Stop first, which deactivates this object, so the following Run
        /// picks a fresh scroll and restarts the timer.
        /// </summary>
        public void OnBoundUp()
        {
            if (lastBound != 1)
            {
                lastBound = 1;
                Stop();
            }
            horizontal = false;
            Run(100);
        }

        public void OnBoundRight()
        {
            if (lastBound != 2)
            {
                lastBound = 2;
                Stop();
            }
            horizontal = true;
            Run(100);
        }

        public void OnBoundDown()
        {
            if (lastBound != 3)
            {
                lastBound = 3;
                Stop();
            }
            horizontal = false;
            Run(-100);
        }

        public void OnBoundLeft()
        {
            if (lastBound != 4)
            {
                lastBound = 4;
                Stop();
            }
            horizontal = true;
            Run(-100);
        }
        
        /// <summary>
        /// Only the first call after activation positions the helper; while it is active, later
        /// calls just add Time.deltaTime, which is what keeps Update from stopping.
        /// </summary>
        private void Run(float v)
        {
            if (!this.gameObject.activeSelf&&(verticalsScrolls.Count>0||horizontalScrolls.Count>0))
            {
                bestScroll = GetNearestScroll();
                if (bestScroll != null)
                {
                    firstParent = transform.parent;
                    value = v;
                    // With false, the local anchors and position set next are applied in the
                    // scroll's space, so the helper lands at the scroll's centre.
                    transform.SetParent(bestScroll.transform,false);
                    transform.SetAsLastSibling();
                    RectTransform rect = GetComponent<RectTransform>();
                    rect.anchorMin = new Vector2(0.5f, 0.5f);
                    rect.anchorMax = new Vector2(0.5f, 0.5f);
                    rect.anchoredPosition = Vector3.zero;
                    rect.localPosition = Vector3.zero;
                    gameObject.SetActive(true);
                    arrowUp.SetActive(v>0&&!horizontal);
                    arrowDown.SetActive(v<0&&!horizontal);
                    arrowRight.SetActive(v > 0 && horizontal);
                    arrowLeft.SetActive(v < 0 && horizontal);
                    // SetParent's default keeps the world position, so the helper stays over the
                    // scroll's centre after going back to its first parent.
                    transform.SetParent(firstParent);
                    boundTimer += Time.deltaTime;
                    return;
                }
                return;
            }
            boundTimer += Time.deltaTime;
        }
        
        /// <summary>
        /// Unity calls Update only while this object is active, so the timer and fill run only
        /// between Run and Stop.
        /// </summary>
        void Update()
        {
            if (boundTimer>lastTimer&&bestScroll!=null)
            {
                // For example, if SelectTime were 0.5, then at 0.25 seconds the fill is half full,
                // and from 0.5 seconds onward every frame scrolls by value.
                float t = boundTimer / VirtualMouse.SelectTime;

                if (t>=1)
                {
                    if (horizontal)
                    {
                        bestScroll.ScrollHorizontally(value);
                    }
                    else
                    {
                        bestScroll.ScrollVertically(value);
                    }
                    fillImage.fillAmount = 1;
                }
                else
                {
                    fillImage.fillAmount = t;
                }
                
                lastTimer = boundTimer;
            }
            else
            {
                // With b false, a frame without a bound call leaves the helper active and its
                // timer running.
                if (b)
                {
                    Stop();
                    lastBound = 0;
                }
            }
        }

        private void Stop()
        {
            bestScroll = null;
            fillImage.fillAmount = 0;
            gameObject.SetActive(false);
            boundTimer = 0;
            lastTimer = 0;
        }

        /// <summary>
        /// Falls back to the first active entry as a baseline, then scans the rest; returns null
        /// when no candidate's GameObject is active in the hierarchy.
        /// </summary>
        private ScrollRect GetNearestScroll()
        {
            var scrolls = horizontal ? horizontalScrolls : verticalsScrolls;
            int i = 0;
            ScrollRect scroll = null;
            float distance = 0;
            int lastLevel=0;
            List<Level> levels = scrolls.Values.ToList();
            for (int j = 0; j < scrolls.Count; j++)
            {
                if(levels[j].scroll.gameObject.activeInHierarchy)
                {
                    scroll = levels[j].scroll;
                    lastLevel = levels[j].level;
                    distance = Vector3.Distance(VirtualMouse.VirtualPosition, scroll.transform.position);
                    i = j+1;
                    break;
                }
            }
            
            for (int j = i; j < scrolls.Count; j++)
            {
                if (levels[j].scroll.gameObject.activeInHierarchy)
                {
                    float d = Vector3.Distance(VirtualMouse.VirtualPosition, levels[j].scroll.transform.position);
                    // Suppose A has level 1 and lies 50 units from the cursor, while B has level 2
                    // and lies 300 units away: B wins. If both had level 1, A would win.
                    if (levels[j].level>lastLevel||(levels[j].level == lastLevel && d < distance))
                    {
                        scroll = levels[j].scroll;
                        lastLevel = levels[j].level;
                        distance = d;
                    }
                }
            }

            return scroll;
        }
    }
}
