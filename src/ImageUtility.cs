using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sentry;
using System.IO;
using PELVIREX;
using UI = PELVIREX.UI;

using Debug = UnityEngine.Debug;


/// <summary>
/// Managment of images and material, update of different formats of images and clearing memory.
/// </summary>
public class ImageUtility:MonoBehaviour
{
	public static ImageUtility self;//Needed by itselft to fit in stages such as ChangeImageColors, Awake and Clear references.
	public UnityEngine.Material bnww;//Material for black text on white outline
	public UnityEngine.Material bnw;//Material for white text with black outline
	public UnityEngine.Material normal;//Material for normal images
	public UnityEngine.Color blackOutlineColor;//Black text with white outline parameters 
	public UnityEngine.Color whiteOutlineColor;//White text with black outline parameters
	public UnityEngine.Vector2 blackOutlineDistance;//Distance of black outline
	public UnityEngine.Vector2 whiteOutlineDistance;//Distance of white outline
	Dictionary<ulong?, ImageUtilityTempObject> temporaries = new Dictionary<ulong?, ImageUtilityTempObject>();//For saving addapter informations until the bytes will come from background thread
	Dictionary<ulong?, ImageUtilityObject> imageObjects = new Dictionary<ulong?, ImageUtilityObject>();//Image informations
	Dictionary<string, ImageUtilityTexture> textureObjects = new Dictionary<string, ImageUtilityTexture>();//Same images requester by more at time can share the same texture to prevent increased memory requirment
	public string[] imageSizesPaths = new string[5];//Custom paths for sotring all different sizes images on the device
	public string customImagesPath = "CustomImages";//Custom paths for sotring custom gallery images (other key then P) on the device
	public string serverImagesPath = "Images";//Custom paths for sotring default server images (P key) on the device
	ulong? counter=0;//Images conter (max value is 18,446,744,073,709,551,615)
	public Sprite defSprite;
	Texture2D tmpTex;

	//Custom images paths getters for buildin C# bonus property
	public static string[] ImageSizesPaths
	{
		get { return self.imageSizesPaths; }
	}
	public static string CustomImagesPath
	{
		get { return self.customImagesPath; }
	}
	public static string ServerImagesPath
	{
		get { return self.serverImagesPath; }
	}

	void Awake ()
	{
		self = this;
		PreparePaths();
	}
	void Start ()
	{
		Settings.AddChangedEventListener(ChangeImagesColors, "picsColors");
	}
	
	/// <summary>
	/// Set ApplicationPath for all important cached image directories and create if those dosd't exists
	/// </summary>
	void PreparePaths()
	{
		customImagesPath = Path.Combine(Application.persistentDataPath, customImagesPath);
		if (!Directory.Exists(customImagesPath))
			Directory.CreateDirectory(customImagesPath);
		serverImagesPath = Path.Combine(Application.persistentDataPath, serverImagesPath);
		if (!Directory.Exists(serverImagesPath))
			Directory.CreateDirectory(serverImagesPath);
	}
	
	/// <summary>
	/// Using image generator always fit 4 enums values
	/// </summary>
	public enum ImageSize { NULL = -1, _50 = 0, _150 = 1, _400 = 2, _700 = 3, _1000 = 4 };
	/// <summary>
	/// Using image generator always fit 2 enums values
	/// </summary>
	public enum MaterialType { Normal = 0, BlackAndWhite = 1 }
	
	public static Texture2D GetExistingTexture (string name)
	{
		if (self.textureObjects.ContainsKey(name))
			return self.textureObjects[name].texture;
		return null;
	}
	
	public static bool GetTextureSeparated(Pictogram pictogram, BytesObjMethod callback, ImageSize size=ImageSize._150,object returns=null)
	{
		string name = pictogram.GetImage();
		return !(AddRequest(name, callback, size, returns, ServerImagesReco(name)) == ImageSize.NULL);
	}
	
	
	/// <summary>
	/// Add a request to container related image
	/// </summary>
	public static ulong? AddImage(GridContainer myContainerToFit, Pictogram pictogram, Image image, ResponseMethod callback=null,ImageSize smallSize=ImageSize._150, ImageSize bigSize=ImageSize._400)
	{
		if (myContainerToFit == null)
			return AddImage(pictogram, image, callback, smallSize);
		float normalized = myContainerToFit.grid.cellSize.y / myContainerToFit.Canvas.GetComponent<RectTransform>().rect.height;
		var size=normalized>0.33f ? bigSize:smallSize;
		return AddImage(pictogram, image, callback,size);
	}
	
	/// <summary>
	/// Add a request to image with the desired size
	/// </summary>
	public static ulong? AddImage(Pictogram pictogram, Image image, ResponseMethod callback = null, ImageSize desiredSize = ImageSize._150)
	{
		string name = pictogram.GetImage();
		if (!string.IsNullOrEmpty(name))
		{
			bool serverImagesReco = ServerImagesReco(name);
			ImageUtilityTempObject temp = new ImageUtilityTempObject(pictogram, image, desiredSize, callback,serverImagesReco);
			if (!CheckIfTextureExists(temp))
			{
				if (AddRequest(temp.image_name, new BytesObjMethod(self.SetImage), temp.size, self.counter, serverImagesReco) == ImageSize.NULL)
						return NoTexture(image, callback);
				self.temporaries.Add(self.counter, temp);
			}
			return self.counter++;
		}
		return NoTexture(image, callback);
	}
	static ulong? NoTexture(Image image,ResponseMethod callback)
	{
		image.sprite = self.defSprite;
		image.color = new Color(0.663f, 0.663f, 0.663f);
		if (callback != null)
			callback(false, 0);
		return null;
	}
	
	/// <summary>
	/// Check if already exist a texture in our dictionary and assign if yes
	/// </summary>
	static bool CheckIfTextureExists (ImageUtilityTempObject temp)
	{
		if (self.textureObjects.ContainsKey(temp.image_name + temp.size))
		{
			self.SetExistsImage(self.counter, temp);return true;
		}
		return false;
	}
	
	/// <summary>
	/// Return the minor version of image via size and set the size to the new size
	/// </summary>
	public static string GetBestImagePath(string name, ImageSize size, out ImageSize newSize)
	{
		string output = null;
		while (size >= 0)
		{
			output = GetImagePath(name, size);
			if (File.Exists(output))
				break;
			else output = null;
			size--;
		}
		newSize = size;
		return output;
	}
	
	/// <summary>
	/// Return the minor version of image via size
	/// </summary>
	public static string GetBestImagePath(string name, ImageSize size)
	{
		string output = null;
		while (size >= 0)
		{
			output = GetImagePath(name, size);
			if (File.Exists(output))
				break;
			else output = null;
			size--;
		}
		return output;
	}
	
	/// <summary>
	/// Add a request with callback to IO requester via size, object for callback
	/// </summary>
	/// <returns>The size of sent IORequest (if =ImageSize.NULL Request doesn't sent)</returns>
	public static ImageSize AddRequest(string name, BytesObjMethod callback, ImageSize size = ImageSize._1000, object objectForCallback = null, bool highPriority = false)
	{
		ImageSize newsize;
		name = GetBestImagePath(name, size, out newsize);
		IO.AddRequest(name, callback, objectForCallback, highPriority);
		return newsize;
	}
	
	public static bool ServerImagesReco (string name)
	{
		if (string.IsNullOrEmpty(name))
			return false;
		return (name.Length > 3 && name[0] == 'P');
	}
	
	/// <summary>
	/// Set the sprite of image, connect new image with texture or create new dependent texture
	/// </summary>
	void SetImage(byte[] bytes, object o)
	{
		ulong? ID = (ulong?)o;
		ImageUtilityTempObject temp = temporaries[ID];
		bool imageIsDestroyed = (temp.image == null);
		if (!imageIsDestroyed)
		{
			if (temp.imgFromServ) self.ChangeImageColors(temp);
			else temp.image.color = Color.white;
		}
		temporaries.Remove(ID);
		if (bytes == null || imageIsDestroyed)
		{
			if (temp.callback != null) temp.callback(false, 0);
			if (!imageIsDestroyed) temp.image.sprite = self.defSprite;
			else DestroyRefObjects(temp);
			return;
		}
		imageObjects.Add(ID, temp);
		string path = temp.image_name + temp.size;
		if (textureObjects.ContainsKey(path))
		{
			textureObjects[path].Increment();
			Texture2D t = textureObjects[path].texture;
			temp.image.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
		}
		else
		{
			Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			t.wrapMode = TextureWrapMode.Clamp;
			t.LoadImage(bytes);
			ImageUtilityTexture iut = new ImageUtilityTexture(t);
			textureObjects.Add(path, iut);
			temp.image.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
		}
		ImageEndConfig(temp, ID);
	}
	
	/// <summary>
	/// Connect existsing image with the texture
	/// </summary>
	void SetExistsImage(ulong? ID, ImageUtilityTempObject temp)
	{
		if (ID != null)
		{
			if (temp.imgFromServ) self.ChangeImageColors(temp);
			else temp.image.color = Color.white;
			imageObjects.Add(ID, temp);
			string path = temp.image_name + temp.size;
			textureObjects[path].Increment();
			Texture2D t = textureObjects[path].texture;
			temp.image.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
			ImageEndConfig(temp, ID);
		}
	}
	
	/// <summary>
	/// Final stage of adding Image, assign to image component sprite also to black and white material visulizer. Call callback if not null.
	/// </summary>
	void ImageEndConfig (ImageUtilityTempObject temp, ulong? ID)
	{
		if (temp.type == MaterialType.BlackAndWhite)//Add sprite also to visualizer parent (black and white material works this way)
			temp.image.transform.parent.GetComponent<Image>().sprite = temp.image.sprite;
		if (temp.callback != null) temp.callback(true, ID);
	}
	
	
	/// <summary>
	/// Remove delegate binding to IOController, reference to image and texture. And reset material. Next call destroy of texture, sprite via coroutine
	/// </summary>
	public static void RemoveImage(ulong? ID, bool revertColors=false)
	{
		if (self.imageObjects.ContainsKey(ID))
		{
			ImageUtilityObject value = self.imageObjects[ID];
			if (revertColors)
			{
				SetMaterial(value, MaterialType.Normal);
			}
			string key = value.image_name + value.size;
			if (self.textureObjects.ContainsKey(key))
			{
				ImageUtilityTexture texObj = self.textureObjects[key];
				if (texObj.Decrement())
				{
					self.StartCoroutine(self.TextureKiller(texObj, key));
				}
			}
			if (value.image.sprite != null) Destroy(value.image.sprite);
			self.imageObjects.Remove(ID);
		}
		else IO.CancelRequestByInt(ID);
	}
	IEnumerator TextureKiller (ImageUtilityTexture texObj,string key)
	{
		if (!texObj.killerStarted)
		{
			texObj.killerStarted = true;
			for (int i = 0; i < 5; i++)
				yield return null;
			if (texObj != null)
			{
				if (texObj.AnyReferences())
				{
					texObj.killerStarted = false;
				}
				else
				{
					Destroy(texObj.texture);
					textureObjects.Remove(key);
					
				}
			}
		}
	}
	
	/// <summary>
	/// Force update texture of image from the stored file
	/// </summary>
	public static void ForceTextureUpdate(Pictogram pictogram)
	{
		foreach(var pair in self.textureObjects)
		{
			string name = pictogram.GetImage();
			if (!string.IsNullOrEmpty(name))
			{
				var key = pair.Key.Split('_');
				if (key.Length > 1)
				{
					if (key[0] == name)
					{
						ImageSize size = ImageSize._1000;
						for (int i = 0; i < self.imageSizesPaths.Length; i++)
							if (string.Format("_{0}", key[1])
								== ((ImageSize)i).ToString()) size = (ImageSize)i;
						GetTextureSeparated(pictogram, (bytes, o) =>
						{
							if (pair.Value != null && pair.Value.texture != null)
								pair.Value.texture.LoadImage(bytes);
						}
						, size);
						return;
					}
				}
			}
		}
	}
	
	public static int GetColorMode()
	{
		var picsColors = Settings.GetVariantsObj("picsColors");
		if (picsColors != null)
			return picsColors.current;
		else return 0;
	}
	
	
	public static void GetBlackAndWhiteTexture(Pictogram pictogram, Texture2DMethod callback)
	{
		
		GameObject go = new GameObject();go.AddComponent<Image>();
		ImageUtility.AddImage(pictogram,go.GetComponent<Image>(), (success, o) =>
		{
			if (success)
			{
				RenderCanvas rc= Instantiate(UniversalElements.Instance.rectRenderPrefab).GetComponent<RenderCanvas>();
				int pixels;
				if (CyrorixDemo.IsDemo())
					pixels = 150;
				else
					pixels = 1000;                   
				rc.Render(RenderCanvas.Dimension.Height,pixels , (t) =>
				{
					callback(t); 
					ImageUtility.RemoveImage(o as ulong?);
				},
					go.transform.parent.parent.GetComponent<RectTransform>(),
					renderWhite: true,
					content: RenderCanvas.Content.Destroy);
			}
			else
			{
				UI.Dialogs.Information.Create(MyExtensions.LangGet("attention"), MyExtensions.LangGet("operationFailed"), null, UI.Dialogs.Information.InfoType.Info);
				callback(null);
			}
		}, ImageUtility.ImageSize._1000);
	}
	
	//Material operation
	/// <summary>
	/// Material, call only if image is add to screen because of streching image in hiarcgy
	/// </summary>
	static void SetMaterial(ImageUtilityObject value, MaterialType type)
	{
		Image image = value.image;
		if (value.type == MaterialType.BlackAndWhite)
		{
			GameObject parent = image.transform.parent.parent.gameObject;
			int siblingIndex = parent.transform.GetSiblingIndex();
			RectTransform rparent = parent.GetComponent<RectTransform>();
			RectTransform rimage = image.GetComponent<RectTransform>();
			image.transform.SetParent(image.transform.parent.parent.parent, false);
			image.transform.SetSiblingIndex(siblingIndex);
			rimage.anchorMin = rparent.anchorMin;
			rimage.anchorMax = rparent.anchorMax;
			rimage.offsetMin = rparent.offsetMin;
			rimage.offsetMax = rparent.offsetMax;
			if (value.BWOutline != null)
				Destroy(value.BWOutline);
			Destroy(parent);
			value.gos.Clear();
			if(type == MaterialType.Normal)
				image.GetComponent<ImageUtiComponent>()?.BLackAndWhiteOff();
		}
		else if(type==MaterialType.BlackAndWhite)
			image.GetComponent<ImageUtiComponent>()?.BlackAndWhiteOn();
		value.type = type;
		switch (value.type)
		{
			case MaterialType.Normal:
				image.material = self.normal;
				image.color = Color.white;
				break;
			case MaterialType.BlackAndWhite:
				RectTransform rtransform = image.GetComponent<RectTransform>();
				GameObject parentbackw = new GameObject();
				int siblingIndex = image.transform.GetSiblingIndex();
				parentbackw.transform.SetParent(image.transform.parent, false);
				parentbackw.transform.SetSiblingIndex(siblingIndex);
				RectTransform recttparentbackw = parentbackw.AddComponent<RectTransform>();
				recttparentbackw.anchorMin = rtransform.anchorMin;
				recttparentbackw.anchorMax = rtransform.anchorMax;
				recttparentbackw.offsetMin = rtransform.offsetMin;
				recttparentbackw.offsetMax = rtransform.offsetMax;
				parentbackw.AddComponent<Image>().color = Color.black;
				value.gos.Add(parentbackw);
				GameObject parentblackW = new GameObject();
				parentblackW.transform.SetParent(parentbackw.transform, false);
				RectTransform recttparentblackW = parentblackW.AddComponent<RectTransform>();
				Image imageBlackW = parentblackW.AddComponent<Image>();imageBlackW.material = self.bnww;
				imageBlackW.sprite = image.sprite;
				imageBlackW.preserveAspect = true;
				Outline BlackWOutline = parentblackW.AddComponent<Outline>();
				BlackWOutline.effectColor = self.whiteOutlineColor;
				BlackWOutline.effectDistance = self.whiteOutlineDistance;
				recttparentblackW.anchorMin = Vector2.zero;
				recttparentblackW.anchorMax = Vector2.one;
				recttparentblackW.offsetMin = Vector2.zero;
				recttparentblackW.offsetMax = Vector2.zero;
				value.gos.Add(parentblackW);
				image.transform.SetParent(parentblackW.transform, false);
				Outline bw = image.gameObject.AddComponent<Outline>();
				bw.effectColor = self.blackOutlineColor;
				bw.effectDistance = self.blackOutlineDistance;
				rtransform.anchorMin = Vector2.zero;
				rtransform.anchorMax = Vector2.one;
				rtransform.offsetMin = Vector2.zero;
				rtransform.offsetMax = Vector2.zero;
				image.material = new Material(self.bnw);
				image.material.SetFloat("_Edge0", value.image_treshold);
				image.color = Color.black;
				value.BWOutline = bw;
                    break;
		}
	}
	
	void ChangeImagesColors()
	{
		var picsColors = Settings.GetVariantsObj("picsColors");
		Queue missings = new Queue();
		switch (picsColors.current)
		{
			case 0:				
				foreach (var v in imageObjects)
				{
					if (v.Value.image == null)
					{
						missings.Enqueue(ClearTexAndGetKey(v));
					}
					else if (ServerImagesReco(v.Value.image_name) && v.Value.image.sprite!=defSprite)
					{
						SetMaterial(v.Value, MaterialType.Normal);
					}
                        else
					{
						v.Value.image.color = Color.white;
					}
				}
                    break;
			case 1:
				foreach (var v in imageObjects)
				{
					if (v.Value.image == null)
					{
						missings.Enqueue(ClearTexAndGetKey(v));
					}
					else if (ServerImagesReco(v.Value.image_name) && v.Value.image.sprite != defSprite)
					{
						SetMaterial(v.Value, MaterialType.BlackAndWhite);
					}
                        else
					{
						v.Value.image.color = Color.white;
					}
				}
                    break;
		}
		ClearImageUtilityObjectsQueue(missings);
	}
	public int ClearMissings()
	{
		int missingsCount = 0;
		Queue missings=new Queue();
		foreach (var v in imageObjects)
			if (v.Value.image == null)
			{
				missings.Enqueue(ClearTexAndGetKey(v));
				missingsCount++;
			}
		ClearImageUtilityObjectsQueue(missings);
		return missingsCount;
	}
	void ClearImageUtilityObjectsQueue(Queue missingsQueue)
	{
		while (missingsQueue.Count > 0)
		{
			var key = missingsQueue.Dequeue() as ulong?;
			if (key != null)
			{
				var imageObject = imageObjects[key];
				DestroyRefObjects(imageObject);
				imageObjects.Remove(key);
			}
		}
	}
	void DestroyRefObjects(ImageUtilityObject iuo)
	{
		if (iuo != null)
		{
			for (int i = 0; i < iuo.gos.Count; i++)
			{
				if (iuo.gos[i] != null)
					Destroy(iuo.gos[i]);
			}
		}
	}
	ulong? ClearTexAndGetKey(KeyValuePair<ulong?,ImageUtilityObject> pair)
	{
		string key = pair.Value.image_name + pair.Value.size;
		if (textureObjects.ContainsKey(key))
		{
			var texObj = textureObjects[key]; if (texObj.Decrement())
			StartCoroutine(TextureKiller(texObj, key));
		}
		return pair.Key;
	}
	
	
	void ChangeImageColors(ImageUtilityObject value)
	{
		int colorMode = Settings.GetVariantsObj("picsColors").current;
		switch (colorMode)
		{
			case 0: SetMaterial(value, MaterialType.Normal);
                    break;
			case 1: SetMaterial(value, MaterialType.BlackAndWhite);
                    break;
		}
	}
	
	//Paths operation
	public static string GetImagePath (string image, ImageSize size)
	{
		if (ServerImagesReco(image))
			return GetServerImagePath(image, size);
		else return GetCustomImagePath(image, size);
	}	/// <summary>
	/// Path of image from serverPath and size
	/// </summary>
	public static string GetServerImagePath (string image, ImageSize size)
	{
		return Path.Combine(self.serverImagesPath, self.imageSizesPaths[(int)size], image);
	}
	
	/// <summary>
	/// Path of image from custom path and size
	/// </summary>
	public static string GetCustomImagePath(string image, ImageSize size)
	{
		return Path.Combine(self.customImagesPath, self.imageSizesPaths[(int)size], image);
	}
	public static string GetLocalCustomImagePath(string image, ImageSize size)
	{
		return Path.Combine(self.imageSizesPaths[(int)size], image);
	}	
	public static void DeleteImageFile(string name)
	{
		for (int i = 0; i < ImageSizesPaths.Length; i++)
		{
			string path = GetImagePath(name, (ImageSize)i);
			if (File.Exists(path))
				File.Delete(path);
		}
	}
}

/// <summary>
/// Image object with all used arguments in managment of images
/// </summary>
public class ImageUtilityObject
{
	public Image image;
	public Outline BWOutline;
	public List<GameObject> gos = new List<GameObject>();
	public float image_treshold;
	public string image_name;
	public ImageUtility.MaterialType type;
	public ImageUtility.ImageSize size;
	public ImageUtilityObject(Image image, Pictogram pictogram, ImageUtility.ImageSize size, ImageUtility.MaterialType type=ImageUtility.MaterialType.Normal)
	{
		this.image = image;
		image_name = pictogram.GetImage();
		image_treshold = pictogram.GetTreshold();
		this.type = type;
		this.size = size;
	}
	string GetImagePath(string name, ImageUtility.ImageSize size)
	{
		return ImageUtility.GetImagePath(name, size);
	}
}

/// <summary>
/// Image object but with extra callback if will be needed.
/// </summary>
public class ImageUtilityTempObject:ImageUtilityObject
{
	public ResponseMethod callback;
	public bool imgFromServ;
	public ImageUtilityTempObject(Pictogram pictogram, Image image, ImageUtility.ImageSize size, ResponseMethod callback, bool imgFromServ) : base(image, pictogram, size)
	{
		this.callback = callback; this.imgFromServ = imgFromServ;
	}
}
/// <summary>
/// Texture wrapper with internal counting references
/// </summary>
public class ImageUtilityTexture
{
	public Texture2D texture;
	int referencesCounter;
	public int ReferencesCounter { get { return referencesCounter; } }
	public bool killerStarted = false;
	public ImageUtilityTexture(Texture2D texture)
	{
		this.texture = texture;
		referencesCounter = 1;
	}
	public void Increment()
	{
		referencesCounter++;
	}
	public bool Decrement()
	{
		referencesCounter--;
		return referencesCounter < 1;
	}
	public bool AnyReferences()
	{
		return referencesCounter > 0;
	}
}
