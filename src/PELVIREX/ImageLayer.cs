/*
 * Makes a composer layer selectable by pointer. Create adds this component to the layer's object,
 * links its list row and sheet, then runs Set. Set finds or creates one PSR shared by the layer's
 * siblings and adds a pointer-down trigger. A press tints the layer and its row with the highlight
 * colour, saves the layer's sibling index and hands its transform to the PSR. When the PSR raises
 * its stop event, the static handler turns both tints black and restores the saved index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PELVIREX{
	public class ImageLayer : MonoBehaviour {
		public static ImageLayer Create(Transform sheet, Transform element, ImageLayerListElement listElement){
			ImageLayer iL = element.gameObject.AddComponent<ImageLayer>();
			iL.listElement = listElement;
			iL.element = element;
			iL.sheet = sheet;
			iL.Set();
			return iL;
		}

		private Transform sheet;
		private Transform element;
		private int sibID;
		public int SibID { get => sibID; }
		[HideInInspector] public ImageLayerListElement listElement;
		/// <summary>
		/// Shared by every layer. The most recent CheckPSR call sets it, and the static stop
		/// handler reads it.
		/// </summary>
		static PSR psr;
		public static void OnPSRStopFun() {
			// Finds the ImageLayer on the element the PSR holds. SibID is the index saved at
			// pointer-down.
			ImageLayer iL = psr.element.GetComponent<ImageLayer>();
			int id = iL.SibID;
			iL.transform.GetChild(0).GetComponent<Image>().color = Color.black;
			iL.listElement.GetComponent<Image>().color = Color.black;
			psr.element.SetSiblingIndex(id);
		}
		public void CheckPSR() {
			PSR[] arr = element.parent.GetComponentsInChildren<PSR>();
			// A PSR is created only when none exists under the parent. It starts disabled, listens
			// on mouse button 0 and is enabled by the first press.
			if(arr.Length == 0){
				GameObject g = new GameObject("PSR");
				Transform t = g.transform;
				t.SetParent(transform.parent);
				psr = g.AddComponent<PSR>();
				psr.OnPSRStop = new UnityEngine.Events.UnityEvent();
				psr.OnPSRStop.AddListener(OnPSRStopFun);
				psr.mouseBtnId = 0;
				psr.enabled = false;
			}else{
				psr = arr[0];
			}
			// Moves the PSR object after every layer sibling each time a layer is set up.
			psr.transform.SetAsLastSibling();
		}
		public void Set(){
			CheckPSR();
			AddEventTrigger();
		}
		public void AddEventTrigger() {
			EventTrigger et = gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry e = new EventTrigger.Entry();
			e.eventID = EventTriggerType.PointerDown; 
			e.callback.AddListener((eventData) =>{
				transform.GetChild(0).GetComponent<Image>().color = ColorsController.Instance.outstanding;
				listElement.GetComponent<Image>().color = ColorsController.Instance.outstanding;
				// While the PSR is enabled, a press only tints. The sibling index is saved only
				// when nothing is held, so the stop handler puts back the original position.
				if(psr.enabled == false){
					sibID = element.GetSiblingIndex();
					psr.SetElement(transform, true);
					psr.enabled = true;
				}
			});
			et.triggers.Add(e);
		}
		public void Clear() {
			Image img = GetComponent<Image>();
			DestroyTexInImg(img);
			Destroy(listElement.gameObject);
			Destroy(gameObject);
		}
		void DestroyTexInImg(Image img){
			if(img != null){
				img.DestroySprite();
			}
		}
	}
}
