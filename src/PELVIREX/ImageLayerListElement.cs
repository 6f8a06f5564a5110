/*
 * A layer-list row whose buttons pass the row itself to PictogramComposer, which finds the
 * matching layer by comparing each layer's listElement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PELVIREX{
	public class ImageLayerListElement : MonoBehaviour
	{
		public Button upBtn;
		public Button downBtn;
		public Image img;
		public void UpAction() {
			PictogramComposer.LayerUp(this);
		}
		public void DownAction() {
			PictogramComposer.LayerDown(this);
		}
		public void Delete() {
			PictogramComposer.DeleteLayer(this);
		}
	}
}
