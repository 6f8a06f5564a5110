/*
 * Flood-fills a texture's pixels from a seed point with a new color, working on a pixel copy held
 * in a FloodFillObject and returning the result through a callback. Execute goes through the
 * static self instance and ignores calls while a fill is running; Fill passes the scan loop and
 * FillEnd to Async.OperationToDo. The loop alternates horizontal and vertical scans fed by two
 * queues, and a visited flag per pixel stops any pixel from being filled twice.
 */
using System.Collections;

namespace PELVIREX{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    
    public class FloodFill: MonoBehaviour{
        /// <summary>
        /// Set in Awake; Execute depends on Awake having run.
        /// </summary>
        public static FloodFill self;
        FloodFillObject fo;
        Colors32Method callback;
        bool working;
        void Awake(){
            self = this;
        }
        public static void Execute(Texture2D tex, Vector2 p, Color32 newColor, Colors32Method callback){
            if (!self.working){
                self.working = true;
                self.Fill(tex, p, newColor);
                self.callback = callback;
            }
        }
        void Fill(Texture2D tex, Vector2 p, Color32 newColor){
            fo = new FloodFillObject(tex);            
            // FillEnd casts its argument to bool, which matches what this delegate returns.
            Async.OperationToDo(o => {
		        try{	
                    // Matching uses only the seed's RGB; alpha is never compared.
                    var oldColor = fo.GetFFC((int)p.x, (int)p.y);
                    fo.SetFFC((int)p.x, (int)p.y, newColor);
                    FillOnTextureDirX ((int)p.x, (int)p.y, oldColor, newColor);
                    FillOnTextureDirY ((int)p.x, (int)p.y, oldColor, newColor);
                    // Each pixel filled along a row is queued for a vertical scan, and each one
                    // filled along a column is queued for a horizontal scan; the loop ends once
                    // both queues are empty. Because visited pixels are refused, the loop ends
                    // even when newColor equals oldColor.
                    do{
                        if (fo.dirX.Count > 0){
                            var temp = (Vector2int)fo.dirX.Dequeue ();
                            FillOnTextureDirX ((int)temp.x, (int)temp.y, oldColor, newColor);
                        }
                        if (fo.dirY.Count > 0){
                            var temp = (Vector2int)fo.dirY.Dequeue ();
                            FillOnTextureDirY ((int)temp.x, (int)temp.y, oldColor, newColor);
                        }
                    } while (fo.dirX.Count != 0 || fo.dirY.Count != 0);
                    return true;
		       	}catch(Exception e){
			       	Debug.Log(e.ToString());
			       	return false;
		      	}
	       	},
	       	null,
	       	FillEnd
            );
        }
        void FillEnd(object o){
            working = false;
            if ((bool)o){
                callback(fo.colors32);
                // The callback already holds a reference to the array, so nulling the fields
                // releases only this object's references.
                fo.Clear();
            }
        }
        void FillOnTextureDirY(int x0, int y0, Color32 oldColor, Color32 newColor){
            int x = x0;
            
            // Pixels filled here go to dirX, so they are spread sideways later.
            int y = y0 + 1;
            while (y < fo.height && fo.FillFFC (x, y, newColor, oldColor)){
                fo.dirX.Enqueue (new Vector2int (x, y));
                y++;
            }
            x = x0;
            y = y0 - 1;
            while (y >= 0 && fo.FillFFC (x, y, newColor, oldColor)){
                fo.dirX.Enqueue (new Vector2int (x, y));
                y--;
            }
        }
        void FillOnTextureDirX(int x0, int y0, Color32 oldColor, Color32 newColor){
            int x = x0 + 1;
            int y = y0;
            // Stops at the texture edge or at the first pixel that is already visited or a
            // different color.
            while (x < fo.width && fo.FillFFC (x, y, newColor, oldColor)){
                fo.dirY.Enqueue (new Vector2int (x, y));
                x++;
            }
            x = x0 - 1;
            y = y0;
            while (x >= 0 && fo.FillFFC (x, y, newColor, oldColor)){
                fo.dirY.Enqueue (new Vector2int (x, y));
                x--;
            }
        }
    }
    public class FloodFillObject{
        public Queue dirX;
        public Queue dirY;
        public Color32[] colors32;
        /// <summary>
        /// Visited flags, indexed like colors32; a flag is set once its pixel is filled.
        /// </summary>
        public bool[] bools;
        public int width;
        public int height;
        public FloodFillObject(Texture2D tex){
            width = tex.width;
            height = tex.height;
            dirX = new Queue();
            dirY = new Queue();
            // Row-major pixel copy indexed as width*y + x; for example, x 1, y 2 on a 4-wide
            // texture is index 9.
            colors32 = tex.GetPixels32();
            bools = new bool[colors32.Length];
        }
        public Color32 GetFFC(int x, int y){
            return colors32[width*y + x];
        }
        public bool FillFFC(int x, int y, Color32 newColor, Color32 oldColor){
            int i = width*y + x;
            if (bools[i]) return false;
            if (colors32[i].r==oldColor.r && colors32[i].g==oldColor.g && colors32[i].b==oldColor.b){
                colors32[i] = newColor;
                bools[i] = true;
                return true;
            }
            return false;
        }
        public void SetFFC(int x, int y, Color32 color){
            int i = width*y + x;
            colors32[i] = color;
            bools[i] = true;
        }
        public void Clear(){
            bools = null;
            colors32 = null;
            dirX.Clear();
            dirY.Clear();
        }
    }
}
