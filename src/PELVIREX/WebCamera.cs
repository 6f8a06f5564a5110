/*
 * Shows a live preview from the first camera device in a RawImage and hands one captured frame to
 * the callback given at creation, or null on cancel or failure. Create loads the prefab and calls
 * Init, which starts the preview and a CheckCam coroutine that polls the device every frame. Every
 * exit goes through Destroy, which stops the camera texture, unloads unused assets and destroys
 * this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX.UI.Dialogs;

namespace PELVIREX
{
	public class WebCamera : MonoBehaviour
	{
		public RawImage img;

		WebCamTexture wct;
		WebCamDevice wcd;
		Resolution cameraResolution;

		Texture2DMethod Callback;

		/// <summary>
		/// Создает префаб с камерой, который нужно будет уничтожить самостоятельно
		/// </summary>
		public static GameObject Create(Texture2DMethod Callback)
		{
			if (WebCamTexture.devices.Length > 0)
			{
				var go = Instantiate(Resources.Load<GameObject>("Prefabs/WebCam"));

				go.GetComponent<WebCamera>().Init(Callback);

				return go;
			}
			else
			{
				// With no device nothing is instantiated, and the callback gets null only after
				// the user accepts the warning dialog.
				DeviceNotFund(() => { if (Callback != null) Callback(null); });

				return null;
			}
		}

		public void Init(Texture2DMethod Callback = null)
		{
			this.Callback = Callback;
			StartPreview();
		}

		IEnumerator CheckCam()
		{
			//пока камера не запущена
			while (!IsPlaying())
			{
				yield return null;
			}

			//После запуска проверяем наличие устройства, отключення может поймать только через этот цикл
			while (true)
			{
				if (IsNoDevice())
				{
					Debug.Log("CAMERA HAS BEEN STOPPED!!!");

					DestrAndCallNull();

					DeviceNotFund();
				}
				yield return null;
			}
		}

		bool IsNoDevice()
		{
			try
			{
				// Any exception here, such as indexing an empty device list, goes to
				// NoCameraDetected, which tears everything down and reports null.
				return WebCamTexture.devices[0].name != wcd.name;
			}
			catch (System.Exception e)
			{
				NoCameraDetected(e);
				return false;
			}
		}

		bool IsPlaying()
		{
			try
			{
				return wct.isPlaying;
			}
			catch (System.Exception e)
			{
				NoCameraDetected(e);
				return false;
			}
		}

		void NoCameraDetected(System.Exception e)
		{
			Debug.Log(e.ToString());
			Debug.Log("CAMERA NULL CATCHED!!!");
			DestrAndCallNull();
			DeviceNotFund();
		}

		void StartPreview()
		{
			StopPreview();

			wcd = WebCamTexture.devices[0];
			wct = new WebCamTexture(wcd.name);

			wct.Play();
			img.texture = wct;

			var prntsize = img.transform.parent.GetComponent<RectTransform>().rect.size;
			img.rectTransform.sizeDelta = UICalc.MatchAspectUpTo(wct.width, wct.height, prntsize.x, prntsize.y);

			// Started by name so that StopPreview's StopCoroutine("CheckCam") can stop it; a
			// coroutine started from an IEnumerator can't be stopped by name.
			StartCoroutine("CheckCam");
		}

		void StopPreview()
		{
			StopCoroutine("CheckCam");

			if (wct != null)
			{
				if (wct.isPlaying)
					wct.Stop();
				Destroy(wct);
			}
		}

		public void Capture()
		{
			try
			{
				if (WebCamTexture.devices.Length > 0)
				{
					if (wct != null)
						if (wct.isPlaying)
						{
							// Copies the current frame into a new RGB24 texture, and Apply uploads
							// it. The callback's receiver owns this texture, because Destroy frees
							// only the camera texture.
							Texture2D view = new Texture2D(wct.width, wct.height, TextureFormat.RGB24, false);
							view.SetPixels32(wct.GetPixels32());
							view.Apply();

							DoCallback(view);

							Destroy();
						}
				}
			}
			catch (System.Exception e)
			{
				DestrAndCallNull();
				DeviceNotFund();
				Debug.Log(e.ToString());
			}

		}

		public void Cancel()
		{
			DoCallback(null);
			Destroy();
		}

		static void DeviceNotFund(Information.AcceptFunction callback = null)
		{
			Information.Create(
				MyExtensions.LangGet("attention"),
				MyExtensions.LangGet("noWebCam"),
				callback,
				Information.InfoType.Warning);
		}

		void DestrAndCallNull()
		{
			// Destroy(gameObject) takes effect at the end of the frame, so the callback still runs
			// on a live object.
			Destroy();
			DoCallback(null);
		}

		void DoCallback(Texture2D texture)
		{
			if (Callback != null) Callback(texture);
		}

		void Destroy()
		{
			Resources.UnloadUnusedAssets();
			StopPreview();
			if (  gameObject != null)
				Destroy(gameObject);
		}
	}
}
