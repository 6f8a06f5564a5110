/*
 * Collects completion signals for one PDF page and renders the canvas once, after all of the
 * page's elements have reported. The constructor sets the target count, and each element then
 * calls Increment. The last call renders at gridtopdf's pixel size, fixing height when horizontal
 * and width otherwise. SetTexture stores the result and calls gridtopdf.PageReady.
 */
using UnityEngine;

namespace PELVIREX
{
	public class GridPagePrintElementsCollector
	{
		public Texture2D texture;
		private RenderCanvas renderCanvas;

		private int counter;
		private int elementsNumber;
		private GridToPDF gridtopdf;
		public int pageID = 0;

		//----------------------------------------------------------------------
		public GridPagePrintElementsCollector(RenderCanvas renderCanvas, int elementsNumber, GridToPDF gridtopdf, int pageID)
		{
			this.counter = 0;
			this.elementsNumber = elementsNumber;
			this.renderCanvas = renderCanvas;
			this.gridtopdf = gridtopdf;
			this.pageID = pageID;
		}

		public void Increment()
		{
			counter++;
			// The equality test fires the render once, at exactly the target count; a count of 0
			// never fires.
			if (counter == elementsNumber)
			{
				if(gridtopdf.horizontal){
					renderCanvas.Render (RenderCanvas.Dimension.Height, gridtopdf.pixels, SetTexture, gridtopdf.rect, false);
				}else{
					renderCanvas.Render (RenderCanvas.Dimension.Width, gridtopdf.pixels, SetTexture, gridtopdf.rect, false);
				}
			}
		}

		/// <summary>
		/// The texture is stored before PageReady runs, so the page owner can read it there.
		/// </summary>
		private void SetTexture (Texture2D texture)
		{
			this.texture = texture;
			this.gridtopdf.PageReady ();
		}
	}
}
