/*
 * Holds OneSignal push settings on a scene component and builds notification payloads for the
 * OneSignal client. The static Self accessor lazily caches the first loaded instance.
 * OnLateAppStart picks the demo or regular app id and only logs it. SendNotification is static and
 * needs no instance: it assembles a dictionary payload, posts it, and reports success or failure
 * to an optional callback as true or false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;



namespace PELVIREX {
	public class OneSignalManager : MonoBehaviourPELVIREX {

		public enum Sound
		{
			NotSet,
			Alarm
		}

		public enum Picture
		{
			NotSet,
			Logo
		}

		[Serializable]
		public class OSNType
		{
			public string type;
		}


		public string appID = "YOUR_ONESIGNAL_APP_ID";

		public string demoAppID = "YOUR_ONESIGNAL_DEMO_APP_ID";

		public Sound defaultSound = Sound.NotSet;

		public Picture defaultPicture = Picture.NotSet;

		public List<OSNType> receivers = new List<OSNType>();
        /// <summary>
        /// Stays "1" until CatchUserID stores another id; UserID returns whatever is held here.
        /// </summary>
        private static string _USERID = "1";
        public static bool active = true;
        static OneSignalManager self;
        public static OneSignalManager Self { 
			get {

				if (self == null) {
					// Needs at least one loaded instance, since indexing [0] on an empty result
					// throws.
					self = (OneSignalManager)(Resources.FindObjectsOfTypeAll (typeof(OneSignalManager))[0]);
				}
					return self;
			} 
		}


		public static string UserID {
			get {
				return _USERID; }
		}


		public override void OnLateAppStart ()
		{

			var id = appID;
			if (CyrorixDemo.IsDemo ()) {
				id = demoAppID;
			}
			Debug.Log ("Initializing Onesignal with appid: " + id);


		}

		private void CatchUserID(string uid)
		{
			_USERID = uid;
		}

		static void GetUserID(StringMethod Callback)
		{

			// Always hands back the fixed string "NOT_ANDROID" at once.
			Callback("NOT_ANDROID");
		}

		public static void SendNotification(
			Dictionary<string, string> content, 
			object type, 
			List<string> toUsers, 
			Dictionary<string, object> parameters, 
			ResponseMethod Log = null,
			Picture smallIcon = Picture.NotSet,
			Picture largeIcon = Picture.NotSet,
			Picture bigPicture = Picture.NotSet,
			Sound sound = Sound.NotSet,
			string ledColor = "00FF00FF")
		{
			// Copies parameters so the caller's dictionary stays unchanged; a "type" key already
			// in it is overwritten by the next line.
			Dictionary<string, object> data = new Dictionary<string, object>(parameters);
			data["type"] = type.ToString();
			Dictionary<string, object> notification = new Dictionary<string, object>() {
				{ "contents", content }, { "include_player_ids", toUsers }, { "data", data }, { "android_led_color", ledColor } };
			// Enum names are lowercased, e.g. Picture.Logo becomes "logo"; NotSet leaves the key
			// out entirely.
			if (smallIcon != Picture.NotSet) notification["small_icon"] = smallIcon.ToString().ToLower();
			if (largeIcon != Picture.NotSet) notification["large_icon"] = largeIcon.ToString().ToLower();
			if (bigPicture != Picture.NotSet) notification["big_picture"] = bigPicture.ToString().ToLower();
			if (sound != Sound.NotSet) notification["android_sound"] = sound.ToString().ToLower();
			OneSignal.PostNotification(notification,
				response => { if (Log != null) Log(true, response); },
				response => { if (Log != null) Log(false, response); });
		}
	}
}
