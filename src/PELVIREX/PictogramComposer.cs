/*
 * Edits a base texture, tex, by stacking image layers over it, and returns the result through a
 * callback. Open stores the callback and name and clears the change flag. Images from the camera,
 * gallery, pictograms or painter go through the crop tool into CreateLayer, which builds a layer
 * object and a list row and appends the layer to layers. Rendering draws a clone of the sheet,
 * merges the result into tex and removes the layers. Accept then passes a copy of tex to the
 * callback, and Close tears everything down.
 */
using static PELVIREX.IO;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELVIREX{
	public class PictogramComposer : Sheet
	{
		/// <summary>
		/// Set in OnAppStart. Every static method here works through it.
		/// </summary>
		public static PictogramComposer self;
		public GameObject rendererPrefab;
		public GameObject layerPrefab;
		public Transform layerListContent;
		public GameObject layerListElementPrefab;
		public Button PainterEditorBtn;
		public Button mergeLayersBtn;
		public InputField nameField;
		protected Texture2DObjMethod Callback;
		public static bool formsChanged;
		public List<ImageLayer> layers = new List<ImageLayer>();
		public override void OnAppStart() {
			self = this;
		}
		/// <summary>
		/// createNewTexture is passed on to OpenSelf. The name falls back to the localized "new"
		/// when it is empty.
		/// </summary>
		public static void Open(string name, Texture2D texture, Texture2DObjMethod callback, bool createNewTexture = true) {
			self.OpenSelf(texture, createNewTexture);
			self.Callback = callback;
			self.PrepareName(name);
			self.used = false;
			formsChanged = false;
		}
		public static void Open(string name, int width, int height, Texture2DObjMethod callback) {
			self.OpenSelf(width, height);
			self.Callback = callback;
			self.PrepareName(name);
			self.used = false;
			formsChanged = false;
		}
		public void Adjust() {
			Adjust(sheet.GetComponent<RectTransform>(), sheet.transform.parent.GetComponent<RectTransform>());
		}
		public static void LayerDown(ImageLayerListElement le) {
			List<ImageLayer> layers = self.layers;
			// layers runs from bottom to top and matches the sibling order of the layer objects.
			// Rows are added as first siblings, so the row list shows the top layer first. Moving
			// down swaps the list entries and exchanges the sibling indices of both the objects
			// and the rows. The bottom layer (j = 0) stays where it is.
			for(int j = 0; j < layers.Count; j++){
				if(layers[j].listElement == le){
					if(j > 0){
						ImageLayer giL = layers[j-1];
						ImageLayer iL = layers[j];
						layers[j-1] = iL;
						layers[j] = giL;
						int belowIndex = giL.transform.GetSiblingIndex();
						int ownIndex = iL.transform.GetSiblingIndex();
						giL.transform.SetSiblingIndex(ownIndex);
						iL.transform.SetSiblingIndex(belowIndex);
						belowIndex = giL.listElement.transform.GetSiblingIndex();
						ownIndex = iL.listElement.transform.GetSiblingIndex();
						giL.listElement.transform.SetSiblingIndex(ownIndex);
						iL.listElement.transform.SetSiblingIndex(belowIndex);
						return;
					}else{ break; }
				}
			}
		}
		public static void LayerUp(ImageLayerListElement le) {
			List<ImageLayer> layers = self.layers;
			for(int j = 0; j < layers.Count; j++){
				if(layers[j].listElement == le){
					// The top layer cannot move higher. Otherwise this mirrors LayerDown with the
					// layer above.
					if(j < layers.Count-1){
						ImageLayer iL = layers[j];
						ImageLayer giL = layers[j+1];
						layers[j] = giL;
						layers[j+1] = iL;
						int ownIndex = iL.transform.GetSiblingIndex();
						int aboveIndex = giL.transform.GetSiblingIndex();
						iL.transform.SetSiblingIndex(aboveIndex);
						giL.transform.SetSiblingIndex(ownIndex);
						ownIndex = iL.listElement.transform.GetSiblingIndex();
						aboveIndex = giL.listElement.transform.GetSiblingIndex();
						iL.listElement.transform.SetSiblingIndex(aboveIndex);
						giL.listElement.transform.SetSiblingIndex(ownIndex);
						return;
					}else{ break; }
				}
			}
		}
		public static void DeleteLayer(ImageLayerListElement le) {
			// Runs only after the user confirms. Removing the last layer shows the painter button
			// again.
			PopUpYesNo.Create(MyExtensions.LangGet("doYouWantTo", Lang.CaseType.original) + " " + MyExtensions.LangGet("deleteLayer", Lang.CaseType.original) + "?", null, () => {
				List<ImageLayer> layers = self.layers;
				for(int j = 0; j < layers.Count; j++){
					if(layers[j].listElement == le){
						layers[j].Clear();
						layers.RemoveAt(j);
						break;
					}
				}
				if(layers.Count == 0){ self.SetMerged(true); }
			});
		}
		/// <summary>
		/// Set by any edit. It decides whether Accept and Cancel ask for confirmation first.
		/// </summary>
		bool used;
		public static bool HasChanges() { return self.used; }
		public void Accept(){
			// With no changes, the callback gets (null, null) and the composer stays open. Without
			// a callback, Accept does nothing.
			if(Callback != null) {
				if(HasChanges()) {
					PopUpYesNo.Create(MyExtensions.LangGet("acceptChanges", Lang.CaseType.original), null, Acceped);
				} else {
					Callback(null, null);
				}
			}
		}
		private void Acceped() {
			RenderCurrent(AcceptedCallback);
		}
		public void AcceptedCallback(Texture2D texture) {
			// The pixels are copied into a new texture because Close runs Clear, which destroys
			// tex.
			tex.Merge(texture);
			Destroy(texture);
			ClearLayers();
			SetMerged(true);
			Color32[] pixels = tex.GetPixels32();
			Texture2D copy = new Texture2D(tex.width, tex.height);
			copy.SetPixels32(pixels);
			Callback(copy, nameField.text);
			Close();
		}
		public void Cancel() {
			if(HasChanges()) {
				PopUpYesNo.Create(MyExtensions.LangGet("dismiss", Lang.CaseType.original), null, Canceled);
			} else {
				Canceled();
			}
		}
		private void Canceled() {
			if(Callback != null) { Callback(null, null); }
			Close();
		}
		void PrepareName(string name) {
			if(string.IsNullOrEmpty(name)) {
				nameField.text = MyExtensions.LangGet("new", Lang.CaseType.Firstletter);
			} else {
				nameField.text = name;
			}
		}
		public void CallbackOpen(Texture2D texture) {
			used = true;
			if(texture != null){
				// The painter's result reopens the sheet without creating a new texture. used is
				// set even when the painter returns null.
				self.OpenSelf(texture, false);
			}
		}
		public void EditImageInPainter(){
			Painter.Open(tex, CallbackOpen);
		}
		public void RenderCurrent() {
			RenderCurrent(RenderCallback);
		}
		public void RenderCurrent(Texture2DMethod callback) {
			// The render size is the largest dimension of the base texture and of every layer
			// sprite. It is capped by the last entry of ImageSizesPaths, parsed as an integer. For
			// example, a 500×400 base with a 1200×900 layer and a cap of "1000" gives 1000, so tex
			// is scaled up first.
			int maxSize = Mathf.Max(tex.width, tex.height);
			int texMaxSize = maxSize;
			for(int i = 0; i < layers.Count; i++) {
				ImageLayer layer = layers[i];
				Image img = layer.GetComponent<Image>();
				if(img != null) {
					if(img.sprite != null) {
						if(img.sprite.texture != null) {
							maxSize = Mathf.Max(maxSize, img.sprite.texture.width, img.sprite.texture.height);
						}
					}
				}
			}
			maxSize = Mathf.Min(maxSize, int.Parse(ImageUtility.ImageSizesPaths[ImageUtility.ImageSizesPaths.Length - 1]));
			if(maxSize > texMaxSize) {
				Vector2 size = UICalc.MatchAspectUpTo(img.texture.width, img.texture.height, maxSize, maxSize);
				LoadBar.Run(MyExtensions.LangGet("scaling", Lang.CaseType.original));
				// Scaling runs through CommonManager.Coroutine behind the load bar. img is pointed
				// back at tex before the render continues.
				CommonManager.Coroutine(delegate () {
					TextureScale.Scale(tex, (int)size.x, (int)size.y, FilterMode.Bilinear);
					LoadBar.Stop();
					img.texture = tex;
					RenderCurrentContinue(callback);
				}, null);
			} else{
				RenderCurrentContinue(callback);
			}
		}
		private void RenderCurrentContinue(Texture2DMethod callback){
			// The render clones the sheet with its RawImage hidden and destroys children matched
			// by the "E" and "D" options. It renders at tex's size, and the clone is disposed
			// through the Destroy content mode.
			RenderCanvas rc = Instantiate(rendererPrefab).GetComponent<RenderCanvas>();
			GameObject g = Instantiate(sheet);
			g.GetComponent<RawImage>().enabled = false;
			RectTransform rt = g.GetComponent<RectTransform>();
			rc.RectTransformChildrenOptions(rt, new RenderCanvasOption("E", RenderCanvasOption.Option.destroyGameObject), new RenderCanvasOption("D", RenderCanvasOption.Option.destroyGameObject));
			rc.Render(tex.width, tex.height, callback, rt, true, RenderCanvas.Content.Destroy);
		}
		private void RenderCallback(Texture2D texture){
			// Used by the merge button. It merges the render into tex, frees the render and
			// removes every layer.
			tex.Merge(texture);
			Destroy(texture);
			ClearLayers();
			SetMerged(true);
		}
		public void GetImageFromCamera() { 
			WebCamera.Create(DeviceCallback);
		}
		public void GetImageFromGallery() { 
			DeviceCallback(FileBrowser.GetTexture());
		}
		public void GetImageFromPictograms() {
			List<PickerCategory> l = new List<PickerCategory>();
			l.Add(new PickerCategory(Data.pictograms.Values.ToList<Pictogram>(), "Piktogramy", ColorsController.Instance.picotgramColor));
			View_PickElements.Instance.Enable(l, null, GetImageFromPicCallback, false, false, true, "Wybierz piktogram", true, true, true, -1);
		}
		public void GetImageFromPainter() {
			Painter.Open(1024, 1024, GetImageFromPainterCallback);
		}
		private void GetImageFromPainterCallback(Texture2D t){
			if(t != null) {
				CropTool(t);
			}
		}
		/// <summary>
		/// Uses only the first picked id. It always switches the left menu back to the element
		/// editor, even when nothing was picked.
		/// </summary>
		private void GetImageFromPicCallback(object o) {
			if(o != null) {
				List<int> l = o as List<int>;
				if(l.Count > 0){
					int i = l[0];
					if(Data.pictograms.ContainsKey(i)){
						ImageUtility.GetTextureSeparated(Data.pictograms[i], GetImageFromPicBytes, ImageUtility.ImageSize._1000);
					}
				}
			}
			View_LeftMenu.Instance.SetActiveMenu(View_EditElement.Instance);
		}
		private void GetImageFromPicBytes(byte[] bytes, object o){
			// The 1×1 size is temporary, because LoadImage resizes the texture to the decoded
			// image.
			Texture2D t = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			t.LoadImage(bytes);
			t.Apply();
			CropTool(t);
		}
		private void DeviceCallback(Texture2D texture) {
			if(texture != null) {
				CropTool(texture);
			}
		}
		private void CropTool(Texture2D t){
			PictogramCrop.Open(t, CreateLayer);
			// Destroy takes effect after the current frame. The crop tool must take what it needs
			// from t before then.
			Destroy(t);
		}
		private void CreateLayer(Texture2D t){
			// Each layer clones the hidden layer prefab at the prefab's position under the same
			// parent, so it is drawn after the earlier layers. Its row goes to the top of the
			// list. Both get a sprite from the same cropped texture.
			GameObject layerG = Instantiate(layerPrefab);
			layerG.SetActive(true);
			layerG.transform.SetParent(layerPrefab.transform.parent);
			layerG.transform.position = layerPrefab.transform.position;
			Image img = layerG.GetComponent<Image>();
			img.CreateSprite(t);
			img.color = Color.white;
			GameObject le = Instantiate(layerListElementPrefab);
			le.SetActive(true);
			le.transform.SetParent(layerListElementPrefab.transform.parent);
			le.transform.SetAsFirstSibling();
			le.transform.localScale = Vector3.one;
			ImageLayerListElement iLLE = le.GetComponent<ImageLayerListElement>();
			iLLE.img.CreateSprite(t);
			ImageLayer layerImage = ImageLayer.Create(sheet.transform, layerG.transform, iLLE);
			layers.Add(layerImage);
			used = true;
			// Shows the merge button in place of the painter button while unmerged layers exist.
			SetMerged(false);
		}
		public void Change() {
			used = true;
		}
		public static void Clear() {
			if(self.tex != null){ Destroy(self.tex); }
			self.ClearLayers();
		}
		public void Rotate(bool clockwise){
			// Pixel arrays are row-major from the bottom row. Each source pixel at column j and
			// row i goes to column h−1−i and row j of the h-wide result, which rotates it
			// counter-clockwise. The clockwise branch reads the source reversed, a 180° turn,
			// first. For example, a 2×1 texture [a,b] becomes 1×2 with a at the bottom and b on
			// top.
			Color32[] colors = tex.GetPixels32();
			Color32[] targetColors = new Color32[colors.Length];
			int w = tex.width;
			int h = tex.height;
			int targetIndex, sourceIndex;
			if(clockwise) {
				for(int i = 0; i < h; i++) {
					for(int j = 0; j < w; j++) {
						targetIndex = (j + 1) * h - i - 1;
						sourceIndex = (colors.Length-1) - (i * w + j);
						targetColors[targetIndex] = colors[sourceIndex];
					}
				}
			} else{
				for(int i = 0; i < h; i++) {
					for(int j = 0; j < w; j++) {
						targetIndex = (j + 1) * h - i - 1;
						sourceIndex = i * w + j;
						targetColors[targetIndex] = colors[sourceIndex];
					}
				}
			}
			// The dimensions are swapped before the pixels are written back, and the pixel count
			// stays the same.
			tex.Resize(h, w);
			tex.SetPixels32(targetColors);
			tex.Apply();
			// Refits the sheet to the new aspect ratio. Flip keeps the size and does not need
			// this.
			Adjust();
			Change();
		}
		public void Flip(bool horizontally){
			Color32[] colors = tex.GetPixels32();
			Color32[] targetColors = new Color32[colors.Length];
			int w = tex.width;
			int h = tex.height;
			// A horizontal flip mirrors each row in place. A vertical flip swaps row i with row
			// h−1−i.
			if(horizontally) {
				int rowStart;
				for(int i = 0; i < h; i++) {
					rowStart = i * w;
					for(int j = 0; j < w; j++) {
						targetColors[(w-j-1) + rowStart] = colors[j + rowStart];
					}
				}
			} else{
				for(int i = 0; i < h; i++) {
					for(int j = 0; j < w; j++) {
						targetColors[j + (h - i - 1) * w] = colors[j + i * w];
					}
				}
			}
			tex.SetPixels32(targetColors);
			tex.Apply();
			Change();
		}
		public void SetMerged(bool merged) {
			// The painter edits only tex, so it is offered only when no unmerged layers remain.
			PainterEditorBtn.gameObject.SetActive(merged);
			mergeLayersBtn.gameObject.SetActive(!merged);
		}
		public void ClearLayers() {
			// Clears every layer's sprite, row and object, then empties the list and restores the
			// painter button.
			for(int i = 0; i < layers.Count; i++){
				layers[i].Clear();
				Destroy(layers[i].gameObject);
			}
			layers.Clear();
			SetMerged(true);
		}
		/// <summary>
		/// Close also closes the element editor view, while CloseComposerOnly leaves it open.
		/// </summary>
		public static void Close() {
			Clear();
			self.gameObject.SetActive(false);
			PictogramCrop.Close();
			Painter.Close();
			View_EditElement.Instance.DisableViewOnly();
		}
		public static void CloseComposerOnly() {
			Clear();
			self.gameObject.SetActive(false);
			PictogramCrop.Close();
			Painter.Close();
		}
	}
}
