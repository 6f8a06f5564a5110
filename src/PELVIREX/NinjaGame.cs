/*
 * Runs a timed slicing game on pictogram images. StartGame shows a picker and loads the chosen
 * pictograms as textures, then Enable resets the timer, score and spawn range and starts the
 * Generating coroutine. That coroutine keeps spawning drops or bombs below the panel. Update
 * counts down and calls EndGame at zero. Disable stops spawning, clears every spawned object,
 * reports the points to the stored callback and destroys the textures. Cuts reported with halfCut
 * go into cutLogs, and a bonus is paid when several cuts land within bonusDelay of the newest one.
 */
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX{
	public class NinjaGame : View, IEntertiment{

		[Header("Variables")]
		public float startForce = 2000.0f;
		public List<Texture2D> textures = new List<Texture2D>();
		public float interval = 2.0f;
		public float bonusDelay = 0.1f;
		public List<CutLog> cutLogs = new List<CutLog>();

		[Header("Objects")] public Camera myCamera;
		public Canvas myCanvas;
		public Sprite[] spots;
		public Sprite boomSprite;
		public GameObject slashParticle;
		public GameObject bonusText;
		public GameObject spot;
		public GameObject bomb;
		public GameObject scratch;
		public GameObject trail;
		public GameObject dropPrefab;
		public RectTransform panel;
		public RectTransform startSpawn;
		public Text timeUI;
		public Text pointsUI;
		public Button exitButton;
		[HideInInspector] public List<GameObject> drops = new List<GameObject>();
		/// <summary>
		/// Enable overwrites this with 60 seconds at the start of each game.
		/// </summary>
		float myTimer = 120f;
		int points;
		int currentLevel;
		ParamsMethod EndCallback;
		private static NinjaGame instance;
		Vector3 newSize;
		private void Awake() {
		}
		public static NinjaGame Instance {
			get {
				if(instance == null)
					instance = Resources.FindObjectsOfTypeAll(typeof(NinjaGame))[0] as NinjaGame;
				return instance;
			}
		}
		public void StartGame(int value, ParamsMethod EndCallback) {
			// The picker lists only pictograms that have an image.
			View_PickElements.Instance.Enable(new List<PickerCategory>{ new PickerCategory(new List<Pictogram>(Data.pictograms.Values).FindAll(x => x.GetImage() != null), "Piktogramy", ColorsController.Instance.picotgramColor) }, null, (o) => {
				List<int> ids = o as List<int> ?? new List<int>();
				List<Texture2D> loaded = new List<Texture2D>();
				int answered = 0;
				if(ids.Count < 1){ StartGame(value, EndCallback, loaded); }
				foreach(int id in ids){
					// Every reply counts toward answered, including failed ones with null bytes.
					// The game therefore starts once, after the last reply, with only the textures
					// that loaded.
					ImageUtility.GetTextureSeparated(Data.pictograms[id], (b, ob) => {
						if(b != null){ Texture2D tex = new Texture2D(2, 2); tex.LoadImage(b); loaded.Add(tex); }
						if(++answered == ids.Count){ StartGame(value, EndCallback, loaded); }
					}, ImageUtility.ImageSize._400);
				}
			}, true, false, true, "Wybierz piktogramy");
		}
		public void StartGame(int value, ParamsMethod EndCallback, List<Texture2D> textures) {
			this.EndCallback = EndCallback;
			currentLevel = value;
			myCanvas.gameObject.SetActive(true);
			// With no textures the game goes straight to Disable, which still reports the current
			// points to the callback.
			if(textures.Count < 1){ Disable(); }else{ Enable(textures); }
		}
		public void StopGame() {
			enabled = false;
		}
		public void Enable(List<Texture2D> textures) {
			this.textures = textures;
			base.Enable();
			SwordPointer.Instance.Initalize();
			SwordPointer.Instance.Clear();
			startSpawn.anchoredPosition3D = new Vector3(0,-Screen.height/2-50) ;
			// Scales spawned objects against a 1280-pixel-wide reference, so a width of 1920 gives
			// 1.5.
			newSize = Vector3.one * (Screen.width / 1280f);
			enabled = true;
			myTimer = 60f;
			points = 0;
			pointsUI.text = "Punkty: <b>0</b>";
			// Keeps spawns out of the outer sixth on each side. A width of 1280 gives min = -640 +
			// 213 = -427 and max = 427.
			min = -(Screen.width / 2) + Screen.width / 6;
			max = -min;
			// The coroutine is started by name so that StopCoroutine("Generating") in Disable can
			// stop it.
			StartCoroutine("Generating");
		}
		public override void Disable() {
			Time.timeScale = 1;
			StopCoroutine("Generating");
			Clear();
			enabled = false;
			base.Disable();
			if(EndCallback != null){
				EndCallback.Invoke((float)points, true);
			}
			// Textures are destroyed only after the callback has run.
			textures.ForEach((o)=>{ Destroy((UnityEngine.Object)o); });
			textures.Clear();
			myCanvas.gameObject.SetActive(false);
		}
		void Update() {
			myTimer -= Time.deltaTime;
			if(myTimer < 0){ EndGame(true); }
			timeUI.text = "Czas: <b>" + GetTimeFromFloat(myTimer) + "</b>";
		}
		public void GenerateBonus(Vector3 position, int bonus) {
			GameObject currentDrop = Instantiate(bonusText, panel);
			currentDrop.transform.SetAsFirstSibling();
			currentDrop.transform.position = new Vector3(position.x, position.y, 0);
			currentDrop.GetComponent<NinjaBonus>().Initialize(bonus.ToString() + "x bonus");
			currentDrop.transform.localScale = newSize;
			AddPoints(bonus * 10);
			drops.Add(currentDrop);
		}
		public void GenerateScratch(Vector3 position) {
			// Atan2 takes x first, so the angle is measured from the +y axis. A difference of
			// (1,0) gives 90° and (0,1) gives 0°. The angle is then negated as the z rotation.
			float radAngle = Mathf.Atan2(SwordPointer.Instance.difference.x, SwordPointer.Instance.difference.y);
			float degAngle = radAngle * Mathf.Rad2Deg;
			if(degAngle < 0){ degAngle += 360f; }
			GameObject cScratch = Instantiate(scratch, panel);
			Transform t = cScratch.transform;
			t.SetAsFirstSibling();
			t.position = position;
			float d = Vector3.Distance(Vector3.zero, SwordPointer.Instance.difference);
			t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, - degAngle);
			// The lower bound grows with swipe length d. For d = 0.3 the scale falls between 0.7
			// and 1.5, and for d of 1.1 or more it is always 1.5.
			t.localScale = newSize * UnityEngine.Random.Range(Mathf.Clamp(d + 0.4f, 0.4f, 1.5f), 1.5f);
			drops.Add(cScratch);
		}
		public void GenerateSpot(Vector3 position, Color c) {
			GameObject cSpot = Instantiate(spot, panel);
			Transform t = cSpot.transform;
			t.SetAsFirstSibling();
			t.position = position;
			Quaternion r = t.rotation;
			r.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 180f));
			t.rotation = r;
			float scale = UnityEngine.Random.Range(1f, 2f);
			t.localScale = new Vector3(scale, scale, 0);
			cSpot.GetComponent<NinjaSpot>().Initialize(c);
			// The final scale multiplies the random scale by the screen factor.
			t.localScale = newSize * scale;
			drops.Add(cSpot);
		}
		IEnumerator Generating() {
			while(true){
				// The roll is an integer from 0 to 99, and a drop spawns when it exceeds 10×level.
				// At level 3, rolls 0 to 30 give bombs (31%). At level 10 or higher every spawn is
				// a bomb, and level 1 never spawns a bomb.
				if(UnityEngine.Random.Range(0, 100) > (10*currentLevel) || currentLevel == 1){
					GenerateNext();
				}else{
					GenerateBomb();
				}
				// The float range includes 0, so two spawns can happen on consecutive frames.
				yield return new WaitForSeconds(UnityEngine.Random.Range(0, interval));
			}
		}
		void GenerateBomb() {
			GameObject currentBomb = Instantiate(bomb);
			currentBomb.GetComponent<NinjaBomb>().Initialize();
			currentBomb.transform.SetParent(panel);
			currentBomb.GetComponent<RectTransform>().localPosition = new Vector3(UnityEngine.Random.Range(min, max), startSpawn.anchoredPosition.y, 0);
			currentBomb.transform.localScale = newSize;
			drops.Add(currentBomb);
		}
		public void AddPoints(int pts, bool halfCut = false) {
			if(halfCut){ CheckBonuses(); }
			points += pts;
			pointsUI.text = "Punkty: <b>" + points.ToString() + "</b>";
		}
		void GenerateNext() {
			GameObject currentDrop = Instantiate(dropPrefab);
			// This requires a non-empty texture list, which StartGame ensures by disabling the
			// game instead.
			currentDrop.GetComponent<NinjaDrop>().Initialize(textures[UnityEngine.Random.Range(0, textures.Count)]);
			currentDrop.transform.SetParent(panel);
			currentDrop.GetComponent<RectTransform>().localPosition = new Vector3(UnityEngine.Random.Range(min, max), startSpawn.anchoredPosition.y, 0);
			currentDrop.transform.localScale = newSize;
			drops.Add(currentDrop);
		}
		void PrepareObject(GameObject g) {
			g.SetActive(true);
			drops.Add(g);
		}
		public void Clear() {
			foreach(GameObject o in drops){
				// Every tracked object must carry an IClearable component, or this throws.
				o.GetComponent<IClearable>().Clear();
			}
			drops.Clear();
		}
		string GetTimeFromFloat(float timer) {
			// For example, 75.9 seconds becomes "01:15".
			int minutes = (int)timer / 60;
			int seconds = (int)timer % 60;
			return minutes.ToString("00") + ":" + seconds.ToString("00");
		}

		public void EndGame(bool result) {
			Disable();
		}

		/// <summary>
		/// The newest cut is kept at index 0. A cut within bonusDelay of the previous one extends
		/// the chain and restarts the 0.2-second settle timer. A later cut first settles the old
		/// chain and then starts a new one.
		/// </summary>
		void CheckBonuses(){
			if(cutLogs.Count > 0){
				if((Time.realtimeSinceStartup-cutLogs[0].time) < bonusDelay){
					cutLogs.Insert(0, new CutLog(Time.realtimeSinceStartup, SwordPointer.Instance.lastPointerPosition));
					StopCoroutine("ClearBonuses");
					StartCoroutine("ClearBonuses");
				}else{
					ResumeBonuses();
					cutLogs.Insert(0, new CutLog(Time.realtimeSinceStartup, SwordPointer.Instance.lastPointerPosition));
				}
			}else{
				cutLogs.Insert(0, new CutLog(Time.realtimeSinceStartup, SwordPointer.Instance.lastPointerPosition));
			}
		}
		IEnumerator ClearBonuses() {
			yield return new WaitForSeconds(0.2f);
			ResumeBonuses();
		}
		void ResumeBonuses(){
			StopCoroutine("ClearBonuses");
			float lastCutTime = cutLogs[0].time;
			int i = -1;
			// Counts only the entries within bonusDelay of the newest cut. A chain whose links are
			// each short but which stretches further is counted only partly.
			foreach(CutLog g in cutLogs){
				if((lastCutTime - g.time) < bonusDelay){ i++; }
			}
			// The newest entry brings i to 0, so a bonus needs at least two counted cuts. Three
			// cuts counted give a multiplier of 3 and 30 points.
			if(i > 0){
				GenerateBonus(cutLogs[0].position, i+1);
			}
			cutLogs.Clear();
		}
		/// <summary>
		/// min and max bound the spawn x positions and are set in Enable.
		/// </summary>
		[HideInInspector]public float max, min, dx;
	}
}
