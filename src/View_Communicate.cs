/*
 * A Unity screen for communication tables: named lists of commands that pair a pictogram with a
 * phrase. The list of tables is loaded from UserConfig on Enable and emptied on Disable, and every
 * change to a table or command is written straight back with UserConfig.SaveCommunicationTables.
 * ShowView fills the grid for one table and updates the header bar, which also previews the tables
 * on either side. Tapping a command plays its recorded audio or reads its text aloud. In edit mode
 * the shared `selected` list drives the delete, edit and move actions, and the PlayerPrefs key
 * "CommunicatorView" remembers which table was open.
 */
using PELVIREX;
using static PELVIREX.IO;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Screen controller for the tables; views holds every table and currentView indexes the one shown.
/// </summary>
public class View_Communicate : ViewContainer
{

	//reference do labelu
	public Text viewTitleText;

	public Text viewTitleTextSpecial;
	public Text viewTitleSpecial_left;

	public Text viewTitleSpecial_right;
	public Text currentTableName_text;

	public Image viewImageSpecial;
	public Image viewImage;

	public Image viewImageSpecial_left;

	public Image viewImageSpecial_right;

	public GameObject deleteDropArea;

	//dodaj zdanie
	public GameObject addNewSentenceButton;

	public GameObject editButton;
	public GameObject deleteButton;
	public GameObject moveButton;

	public GameObject tablePrefab;
	public PictogramEditMenu editMenu;

	private AudioClip currentAudio;
	public AudioSource aSource;

	/// <summary>
	/// Table index saved by AddNew, because the Disable/Enable round trip through the pictogram
	/// picker resets currentView.
	/// </summary>
	private int tempView;

	private int startStructureGeneratorINT = 0;

	public List<CommandView> views = new List<CommandView>();
	/// <summary>
	/// Stays -1 until ShowView sets a valid index; GetCurrentView and the selection methods need it
	/// in range.
	/// </summary>
	private int currentView = -1;
	public float pictogramTimer = 3f;
	/// <summary>
	/// Commands ticked in edit mode. They belong to the current table and are cleared whenever edit
	/// mode is left or an action finishes.
	/// </summary>
	public List<CommandPictogram> selected = new List<CommandPictogram>();

	/// <summary>
	/// Image handles returned by ImageUtility.AddImage for the header previews. They are released
	/// through RemoveImageFromUlong before each new image is added.
	/// </summary>
	private ulong? leftImage;
	private ulong? centerImage;
	private ulong? rightImage;
	private UnityEngine.Coroutine readingCoroutine;

	/// <summary>
	/// Finds the component with Resources.FindObjectsOfTypeAll, which also returns inactive
	/// objects, and caches the first one. At least one instance must be loaded, or the [0] index
	/// throws.
	/// </summary>
	public static View_Communicate Instance { get { if (instance == null) { instance = (View_Communicate)Resources.FindObjectsOfTypeAll(typeof(View_Communicate))[0]; } return instance; } }

	private static View_Communicate instance;

	/// <summary>
	/// Enable restores the last stored table first, and then this method switches to the one
	/// requested.
	/// </summary>
	public void EnableWithView(int view)
	{
		Enable();
		ShowView(view);
	}

	/// <summary>
	/// Reloads the tables from storage and resets the selection and edit state, so the screen
	/// always starts from saved data.
	/// </summary>
	public override void Enable()
	{
		base.Enable();
		editMenu.Disable();
		selected.Clear();
		inEditMode = false;
		LoadResources();
		// When storage holds no tables, a default "Standard" table is seeded and saved.
		// AddCommandToLastView silently drops ids missing from Data.pictograms.
		if (views.Count == 0)
		{
			CommandView cv = new CommandView();
			cv.myID = 0;
			cv.name = "Standard";
			views.Add(cv);
			AddCommandToLastView(198, TextTranslationModule.GetWord("dzień dobry"));
			AddCommandToLastView(259, TextTranslationModule.GetWord("dziękuję"));
			AddCommandToLastView(1071, TextTranslationModule.GetWord("ja"));
			AddCommandToLastView(1072, TextTranslationModule.GetWord("ty"));
			AddCommandToLastView(191, TextTranslationModule.GetWord("jestem głodny"));
			AddCommandToLastView(187, TextTranslationModule.GetWord("lubię Ciebie"));
			AddCommandToLastView(260, TextTranslationModule.GetWord("zastanawiam się"));
			AddCommandToLastView(1074, TextTranslationModule.GetWord("nie"));
			AddCommandToLastView(1073, TextTranslationModule.GetWord("tak"));
			AddCommandToLastView(1131, TextTranslationModule.GetWord("nie chcę"));
			AddCommandToLastView(192, TextTranslationModule.GetWord("chce mi się pić"));
			AddCommandToLastView(206, TextTranslationModule.GetWord("chcę się bawić"));
			AddCommandToLastView(231, TextTranslationModule.GetWord("chcę biegać"));
			AddCommandToLastView(210, TextTranslationModule.GetWord("chcę czytać"));
			AddCommandToLastView(194, TextTranslationModule.GetWord("mam pytanie"));
			AddCommandToLastView(213, TextTranslationModule.GetWord("jestem wesoły"));
			UserConfig.SaveCommunicationTables(views);
			// The stored index is removed so the freshly seeded table opens at index 0.
			if (PlayerPrefs.HasKey("CommunicatorView"))
			{
				PlayerPrefs.DeleteKey("CommunicatorView");
			}
		}
		if (PlayerPrefs.HasKey("CommunicatorView"))
		{
			// A stored index past the end, for example 5 when only 3 tables exist, falls back to
			// table 0.
			int i = PlayerPrefs.GetInt("CommunicatorView");
			if (i < views.Count)
			{
				ShowView(i);
			}
			else
			{
				ShowView(0);
			}
		}
		else
		{
			ShowView(0);
		}

		RefreshEditButton();
	}

	/// <summary>
	/// An id past the end falls back to table 0, or to the home screen when no tables exist. A
	/// valid id stops any running read-aloud and rebuilds the grid.
	/// </summary>
	public void ShowView(int id)
	{
		if (views.Count <= id)
		{
			if (views.Count > 0)
			{
				ShowView(0);
			}
			else
			{
				View_LeftMenu.Instance.GoHome();
			}
			return;
		}
		StopCoroutine("ReadStoryCoroutine");
		currentView = id;
		viewTitleText.text = views[currentView].name;
		viewTitleTextSpecial.text = views[currentView].name;
		container.Clear();
		GridContainer.PaginationStyle pagType = GridContainer.PaginationStyle.scrollWithBar;
		// In pagination-only mode the pagination style is forced to none and can't be edited;
		// otherwise the grid scrolls with a bar.
		if (VirtualMouse.IsPaginationOnly())
		{
			container.paginStyleNoEditable = true;
			container.forceStyle = true;
			pagType = GridContainer.PaginationStyle.none;
		}
		else
		{
			container.paginStyleNoEditable = false;
			container.forceStyle = false;
		}
		// The grid pulls its items from this delegate. It keeps only commands whose pictogram
		// still exists in Data.pictograms and logs the rest, so the grid can hold fewer elements
		// than the table has commands.
		container.Init("communicatorView", delegate (int i)
		{
			List<object> objs = new List<object>();
			string s = "";
			foreach (CommandPictogram cp in views[id].commands)
			{
				s = s + cp.command + "\n";
				if (Data.pictograms.ContainsKey(cp.pictogramID))
				{
					objs.Add(cp);
				}
				else
				{
					"No pictogram".Log("");
				}
			}
			return objs;
		}, 0, 4, 5, GridContainer.SpacingSize.small, new ObjectMethod(OnElementClick), 0, false, null, pagType, true, true);
		ActualizeEditMenuObjects();
		ActualizeSpecialBarContent();
	}

	/// <summary>
	/// Fills the header bar with the current table in the centre and its wrap-around neighbours on
	/// the left and right. Each slot shows the first command pictogram that has an image, or the
	/// generic table sprite.
	/// </summary>
	private void ActualizeSpecialBarContent()
	{
		if (views.Count == 0)
		{
			return;
		}
		// This guard returns when currentView is past the end of the list.
		if (views.Count <= currentView)
		{
			return;
		}
		viewImageSpecial.enabled = false;
		currentTableName_text.text = viewTitleText.text = views[currentView].name;
		viewTitleTextSpecial.text = views[currentView].name;
		bool hasImage = false;
		viewImageSpecial.enabled = true;
		int index;
		// The loop breaks at the first usable image. The old handle is released before the new one
		// is added, so images don't build up across calls.
		if (views[currentView].commands.Count > 0)
		{
			foreach (CommandPictogram cp in views[currentView].commands)
			{
				if (Data.pictograms.ContainsKey(cp.pictogramID))
				{
					if (Data.pictograms[cp.pictogramID].GetImage() != null)
					{
						hasImage = true;
						// The image goes into the special image only when that image is active in
						// the hierarchy; otherwise the regular viewImage is used.
						RemoveImageFromUlong(ref centerImage);
						if (viewImageSpecial.gameObject.activeInHierarchy)
						{
							centerImage = ImageUtility.AddImage(Data.pictograms[cp.pictogramID], viewImageSpecial, null, ImageUtility.ImageSize._50);
						}
						else
						{
							centerImage = ImageUtility.AddImage(Data.pictograms[cp.pictogramID], viewImage, null, ImageUtility.ImageSize._50);
						}
						break;
					}
				}
			}
		}
		if (!hasImage)
		{
			RemoveImageFromUlong(ref centerImage);
			viewImage.sprite = viewImageSpecial.sprite = PictogramTypes.Instance.tableSprite;
		}

		viewImageSpecial_left.enabled = false;
		viewImageSpecial_right.enabled = false;
		viewTitleSpecial_left.text = "";
		viewTitleSpecial_right.text = "";

		// this handles scenario when user has only added 1 table.
		if (views.Count == 1)
		{
			RemoveImageFromUlong(ref leftImage);
			RemoveImageFromUlong(ref rightImage);
			return;
		}
		// The left neighbour wraps: with 3 tables and currentView 0, index becomes -1 and then 2.
		index = currentView - 1;
		if (index < 0)
		{
			index = views.Count - 1;
		}
		viewImageSpecial_left.enabled = true;
		viewTitleSpecial_left.text = views[index].name;
		hasImage = false;
		if (views[index].commands.Count > 0)
		{
			foreach (CommandPictogram cp in views[index].commands)
			{
				if (Data.pictograms.ContainsKey(cp.pictogramID))
				{
					if (Data.pictograms[cp.pictogramID].GetImage() != null)
					{
						hasImage = true;
						RemoveImageFromUlong(ref leftImage);
						if (viewImageSpecial_left.gameObject.activeInHierarchy)
						{
							leftImage = ImageUtility.AddImage(Data.pictograms[cp.pictogramID], viewImageSpecial_left, null, ImageUtility.ImageSize._50);
						}
						break;
					}
				}
			}
		}
		if (!hasImage)
		{
			RemoveImageFromUlong(ref leftImage);
			viewImageSpecial_left.sprite = PictogramTypes.Instance.tableSprite;
		}

		// The right neighbour wraps the same way: with 3 tables and currentView 2, index becomes 3
		// and then 0. With 2 tables, left and right show the same table.
		index = currentView + 1;
		if (index >= views.Count)
		{
			index = 0;
		}
		viewTitleSpecial_right.text = views[index].name;
		hasImage = false;
		viewImageSpecial_right.enabled = true;
		if (views[index].commands.Count > 0)
		{
			foreach (CommandPictogram cp in views[index].commands)
			{
				if (Data.pictograms.ContainsKey(cp.pictogramID))
				{
					if (Data.pictograms[cp.pictogramID].GetImage() != null)
					{
						hasImage = true;
						RemoveImageFromUlong(ref rightImage);
						if (viewImageSpecial_right.gameObject.activeInHierarchy)
						{
							rightImage = ImageUtility.AddImage(Data.pictograms[cp.pictogramID], viewImageSpecial_right, null, ImageUtility.ImageSize._50);
						}
						break;
					}
				}
			}
		}
		if (!hasImage)
		{
			RemoveImageFromUlong(ref rightImage);
			viewImageSpecial_right.sprite = PictogramTypes.Instance.tableSprite;
		}
	}

	/// <summary>
	/// Releases the image behind a handle and nulls the handle, so a second call does nothing.
	/// </summary>
	private void RemoveImageFromUlong(ref ulong? id)
	{
		if (id != null)
		{
			ImageUtility.RemoveImage(id, true);
			id = null;
		}
	}

	#region Grid fucntions

	/// <summary>
	/// Toggles a command in or out of the selection. Outside edit mode the click is ignored.
	/// </summary>
	public void OnCheckmarkClick(GridElement ce)
	{
		CommandPictogram commandPictogram = (CommandPictogram)ce.myObject;
		if (inEditMode)
		{
			if (selected.Contains(commandPictogram))
			{
				ce.UnMark();
				selected.Remove(commandPictogram);
			}
			else
			{
				selected.Add(commandPictogram);
				ce.Mark();
			}
			ActualizeEditMenuObjects();
		}
	}
	/// <summary>
	/// Plays a command: pulses its tile, records a usage statistic for the pictogram with the value
	/// 2, and reads it aloud.
	/// </summary>
	private void OnElementClick(object o)
	{
		GridElement ge = o as GridElement;
		CommandPictogram commandPictogram = (CommandPictogram)ge.myObject;
		ge.PulseAnimation();
		UserConfig.AddStatistic(commandPictogram.GetPictogramID(), 2);
		ReadElement(commandPictogram);
	}
	#endregion

	/// <summary>
	/// Toggles edit mode. Leaving it drops the selection, and container.Refresh redraws the tiles
	/// so their marks match.
	/// </summary>
	public override void EditMode()
	{
		inEditMode = !inEditMode;
		editMenu.SetText(selected.Count.ToString());
		editMenu.Set(inEditMode);
		addNewSentenceButton.gameObject.SetActive(inEditMode);
		if (!inEditMode)
		{
			selected.Clear();
		}
		container.Refresh();
		ActualizeEditMenuObjects();
		base.EditMode();
	}
	/// <summary>
	/// Steps to the next or previous table and wraps at both ends. With 4 tables, going right from
	/// index 3 lands on 0, and going left from 0 lands on 3.
	/// </summary>
	public void SwitchView(bool right)
	{
		if (views.Count > 0)
		{
			if (right)
			{
				if (currentView < views.Count - 1)
				{
					currentView++;
					ShowView(currentView);
				}
				else
				{
					currentView = 0;
					ShowView(currentView);
				}
				if (views.Count > 1)
				{
					if (viewTitleText.GetComponent<SimpleAnimation>() != null)
					{
						if (views.Count > 1)
						{
							viewTitleText.GetComponent<SimpleAnimation>().Initialize(SimpleAnimation.AnimationType.LeftToRight);
						}
					}
				}
				else
				{
					Toast.Create("Dodaj kolejną tablicę, aby przełączać widoki", false);
				}
			}
			else
			{
				if (currentView > 0)
				{
					currentView--;
					ShowView(currentView);
				}
				else
				{
					currentView = views.Count - 1;
					ShowView(currentView);
				}
				if (views.Count > 1)
				{
					if (viewTitleText.GetComponent<SimpleAnimation>() != null)
					{
						viewTitleText.GetComponent<SimpleAnimation>().Initialize(SimpleAnimation.AnimationType.RightToLeft);
					}
				}
				else
				{
					Toast.Create("Dodaj kolejną tablicę, aby przełączać widoki", false);
				}
			}
		}
		// The index is stored even when no tables exist, and Enable later checks it against the
		// table count.
		PlayerPrefs.SetInt("CommunicatorView", currentView);
		ActualizeSpecialBarContent();
	}

	/// <summary>
	/// Blocked in demo mode. After confirmation it appends six themed tables in memory without
	/// saving each one, then saves them all at once. Pictogram ids missing from Data.pictograms are
	/// skipped, so a table can end up empty.
	/// </summary>
	public void CreateStartStructure()
	{
		if (CyrorixDemo.IsDemo())
		{
			CyrorixDemo.Instance.Open("Funkcja niedostępna.");
		}
		else
		{
			PopUpYesNo.Create("Czy chcesz dodać zestaw widoków wraz z wyrażeniami?", null, delegate
			{
				MakeViewWithNoSaving("Zwroty");
				AddCommandToLastView(198, "dzień dobry");
				AddCommandToLastView(259, "dziękuję");
				AddCommandToLastView(1071, "ja");
				AddCommandToLastView(1072, "ty");
				AddCommandToLastView(191, "jestem głodny");
				AddCommandToLastView(187, "lubię Ciebie");
				AddCommandToLastView(260, "zastanawiam się");
				AddCommandToLastView(1074, "nie");
				AddCommandToLastView(1073, "tak");
				AddCommandToLastView(1131, "nie chcę");
				AddCommandToLastView(192, "chce mi się pić");
				AddCommandToLastView(206, "chcę się bawić");
				AddCommandToLastView(231, "chcę biegać");
				AddCommandToLastView(210, "chcę czytać");
				AddCommandToLastView(194, "mam pytanie");
				AddCommandToLastView(213, "jestem wesoły");
				MakeViewWithNoSaving("Higiena");
				AddCommandToLastView(273, "chcę wziąć prysznic");
				AddCommandToLastView(1054, "potrzebuję ręcznik");
				AddCommandToLastView(967, "muszę do toalety");
				AddCommandToLastView(982, "potrzebuję dezodorant");
				AddCommandToLastView(265, "muszę umyć ręce");
				AddCommandToLastView(646, "muszę umyć zęby");
				AddCommandToLastView(974, "potrzebuję mydło");
				AddCommandToLastView(978, "potrzebuję szampon");
				MakeViewWithNoSaving("Zdrowie");
				AddCommandToLastView(46, "potrzebuję apteczki");
				AddCommandToLastView(592, "boli mnie głowa");
				AddCommandToLastView(645, "boli mnie ząb");
				AddCommandToLastView(229, "jestem chory");
				AddCommandToLastView(594, "mam kaszel");
				AddCommandToLastView(595, "mam katar");
				AddCommandToLastView(593, "krwawię z nosa");
				AddCommandToLastView(610, "potrzebuję lekarstwa");
				AddCommandToLastView(599, "mam mdłości");
				AddCommandToLastView(640, "potrzebuję bandaż");
				MakeViewWithNoSaving("Jedzenie");
				AddCommandToLastView(290, "chcę zjeść bułkę");
				AddCommandToLastView(88, "chcę zjeść chleb");
				AddCommandToLastView(303, "chcę zjeść słodycze");
				AddCommandToLastView(85, "chcę zjeść kurczaka");
				AddCommandToLastView(297, "chcę zjeść lody");
				MakeViewWithNoSaving("Napoje");
				AddCommandToLastView(309, "chcę pić herbatę");
				AddCommandToLastView(310, "chcę pić kawę");
				AddCommandToLastView(314, "chcę pić kompot");
				MakeViewWithNoSaving("Owoce");
				AddCommandToLastView(95, "chcę jeść arbuza");
				AddCommandToLastView(103, "chcę jeść banana");
				AddCommandToLastView(92, "chcę jeść gruszkę");
				AddCommandToLastView(91, "chcę jeść jabłko");
				AddCommandToLastView(711, "chcę jeść jajko");
				UserConfig.SaveCommunicationTables(views);
				ActualizeSpecialBarContent();
			}, 0);
		}
	}

	/// <summary>
	/// Stops any read-aloud in progress before starting a new one. Both calls use the string name,
	/// so StopCoroutine can find the coroutine.
	/// </summary>
	public void ReadStory()
	{
		StopCoroutine("ReadStoryCoroutine");
		readingCoroutine = StartCoroutine("ReadStoryCoroutine");
	}
	/// <summary>
	/// Reads every command of the current table in order. For each one it pulses the tile at the
	/// same index, waits until the speaker finishes, then pauses half a second.
	/// </summary>
	private IEnumerator ReadStoryCoroutine()
	{
		foreach (CommandPictogram cp in GetCurrentView().commands)
		{
			// IndexOf returns the first match. The Count check skips the pulse when the grid holds
			// fewer tiles than the table has commands.
			int index = GetCurrentView().commands.IndexOf(cp);
			if (container.Elements.Count > index)
			{
				container.Elements[index].GetComponent<PCommand>().PulseAnimation();
			}
			SpeakerController.Read(cp.command, true);
			while (SpeakerController.IsReading())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
		}
		readingCoroutine = null;
	}

	/// <summary>
	/// Appends a table built from JSON to the stored list and saves it. The in-memory list is
	/// emptied afterwards, so the next Enable reads the saved data.
	/// </summary>
	public void AddNewViewAndSave(JSONObject j)
	{
		LoadResources();
		views.Add(new CommandView(j));
		UserConfig.SaveCommunicationTables(views);
		views.Clear();
		ActualizeSpecialBarContent();
	}

	/// <summary>
	/// Reloads from storage, appends the table and saves. Unlike AddNewViewAndSave, the list stays
	/// loaded.
	/// </summary>
	public void AddView(CommandView cv)
	{
		LoadResources();
		views.Add(cv);
		UserConfig.SaveCommunicationTables(views);
	}

	/// <summary>
	/// Used only for batch creation: the caller has to save once every table is filled.
	/// </summary>
	private void MakeViewWithNoSaving(string s)
	{
		CommandView cv = new CommandView();
		cv.name = s;
		views.Add(cv);
	}
	/// <summary>
	/// Adds to the table appended most recently. Ids not present in Data.pictograms are skipped
	/// without notice.
	/// </summary>
	private void AddCommandToLastView(int id, string command)
	{
		if (Data.pictograms.ContainsKey(id))
		{
			views[views.Count - 1].commands.Add(new CommandPictogram(id, command));
		}
	}

	public void Refresh()
	{
		ShowView(currentView);
	}
	/// <summary>
	/// Builds the list used to edit tables. Each row stores its table index as data, so the
	/// callbacks act on positions rather than on references.
	/// </summary>
	public void SwitchViewWithEdit()
	{
		// list adapter initialization.
		List<object> l = new List<object>();
		foreach (CommandView cv in views)
		{
			GameObject go = Instantiate(View_EditElement.Instance.listVerticalPrefab);
			// Move-up passes a table and the one above it to Replace, saves, then closes the list
			// and reopens the table picker. The first row gets no move-up handler.
			ObjectMethod moveUp = delegate (object o)
			{
				ListVerticalTextElement il = (o as ListVerticalTextElement);
				int index = (int)il.data;
				if (index > 0)
				{
					views.Replace(views[index], views[index - 1]);
					UserConfig.SaveCommunicationTables(views);
					ShowView(currentView);
				}
				il.listController.Disable();
				SwitchView();
			};
			if (views.IndexOf(cv) == 0)
			{
				moveUp = null;
			}
			// Move-down mirrors move-up with the next table; the last row gets no move-down
			// handler.
			ObjectMethod moveDown = delegate (object o)
			{
				ListVerticalTextElement il = (o as ListVerticalTextElement);
				int index = (int)il.data;
				if (index < views.Count - 1)
				{
					views.Replace(views[index], views[index + 1]);
					UserConfig.SaveCommunicationTables(views);
					ShowView(currentView);
				}
				il.listController.Disable();
				SwitchView();
			};
			if (views.IndexOf(cv) == views.Count - 1)
			{
				moveDown = null;
			}
			go.GetComponent<ListVerticalTextElement>().Initialize(cv.name, new ObjectMethod(DeleteCallback), new ObjectMethod(ClickCattegoryCallback), views.IndexOf(cv), moveUp, moveDown,
			new ObjectMethod(delegate (object o)
			{
				ListVerticalTextElement il = o as ListVerticalTextElement;
				int i = (int)il.data;
				PopUpText.Create("Zmień nazwę", "Podaj tekst", delegate ()
				{
					il.listController.Disable();
				}, delegate (string s)
				{
					views[i].name = s;
					UserConfig.SaveCommunicationTables(views);
					ShowView(i);
					il.listController.Disable();
				}, views[i].name);
			}
			), false);
			// The row of the table on screen is highlighted.
			if (currentView == views.IndexOf(cv))
			{
				go.GetComponent<Image>().color = ColorsController.Instance.selectedButton;
			}
			l.Add(go);
		}
		ListController.Create("Tablice komunikacyjne", l, new ObjectMethod(AddDelegate), true);
	}
	/// <summary>
	/// Opens the table picker grid, not a left/right step like the overload that takes a direction.
	/// </summary>
	public void SwitchView()
	{
		ShowAllTables();
	}
	/// <summary>
	/// Refuses to delete the last table. Otherwise it deletes every recorded audio file of the
	/// table, removes the table and saves. Disable then Enable reloads the list and falls back to
	/// table 0 when the stored index no longer exists.
	/// </summary>
	void DeleteCallback(object o)
	{
		if (views.Count == 1)
		{
			Information.Create("Uwaga!", "Nie można usunąć ostatniej tablicy.", null, Information.InfoType.Info);
		}
		else
		{
			PopUpYesNo.Create("Usunąć tablicę wraz z danymi?", null, delegate
			{
				ListVerticalTextElement il = o as ListVerticalTextElement;
				int indexID = (int)il.data;
				foreach (CommandPictogram x in views[indexID].commands)
				{
					if (!string.IsNullOrEmpty(x.audioPath))
					{
						if (File.Exists(x.audioPath))
						{
							File.Delete(x.audioPath);
						}
					}
				}
				views.RemoveAt(indexID);
				UserConfig.SaveCommunicationTables(views);
				il.listController.Disable();
				Disable();
				Enable();
			}, 0);
		}
	}
	/// <summary>
	/// Logs the path of each existing audio file in table id; ids past the end are ignored.
	/// </summary>
	void DeleteAudiosInView(int id)
	{
		if (id <= views.Count - 1)
		{
			foreach (CommandPictogram x in views[id].commands)
			{
				if (!string.IsNullOrEmpty(x.audioPath))
				{
					if (File.Exists(x.audioPath))
					{
						x.audioPath.Log("File: ");
					}
				}
			}
		}
	}
	//dodaj nowy
	void AddDelegate(object o)
	{
		ListController l = o as ListController;
		AddNewTable();
		l.Disable();
	}

	/// <summary>
	/// In demo mode creation stops once the table count reaches the demo limit. Otherwise the named
	/// table is appended, saved and shown.
	/// </summary>
	public void AddNewTable()
	{
		if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.tablesLimit <= views.Count)
		{
			CyrorixDemo.Instance.Open("Liczba tablic jest ograniczona.");
		}
		else
		{
			PopUpText.Create("Dodaj tablicę.", "Podaj nazwę tablicy", null, delegate (string text)
			{
				CommandView c = new CommandView();
				c.name = text;
				views.Add(c);
				UserConfig.SaveCommunicationTables(views);
				ShowView(views.Count - 1);
			}, "", 0, 50);
		}
	}
	/// <summary>
	/// The row's data holds the table index to open.
	/// </summary>
	void ClickCattegoryCallback(object o)
	{
		ListVerticalTextElement l = o as ListVerticalTextElement;
		ShowView((int)l.data);
		l.listController.Disable();
	}

	/// <summary>
	/// Throws unless currentView is a valid index, as set by ShowView.
	/// </summary>
	public CommandView GetCurrentView()
	{
		return views[currentView];
	}

	/// <summary>
	/// Needs at least one selected command. After confirmation it deletes their audio files,
	/// removes them from the current table, saves and redraws.
	/// </summary>
	public void DeleteSelected()
	{
		if (selected.Count == 0)
		{
			Information.Create("Uwaga", "Musisz zaznaczyć przynajmniej jedną komendę", null, Information.InfoType.Warning);
		}
		else
		{
			PopUpYesNo.Create(string.Format(TextTranslationModule.GetWord("Usunąć {0} element/-y?"), selected.Count), null, delegate ()
			{
				foreach (CommandPictogram cp in selected)
				{
					if (!string.IsNullOrEmpty(cp.audioPath) && File.Exists(cp.audioPath))
					{
						File.Delete(cp.audioPath);
					}
					GetCurrentView().commands.Remove(cp);
				}
				selected.Clear();
				UserConfig.SaveCommunicationTables(views);
				ShowView(currentView);
			}, 0);
		}
	}
	/// <summary>
	/// Works only with exactly one selected command. The new text is applied inside the popup
	/// callbacks, so cancelling leaves the command unchanged.
	/// </summary>
	public void EditSelected()
	{
		if(selected.Count == 0 || selected.Count > 1)
		{
			Information.Create("Uwaga", "Do edycji zaznacz jedną komendę", null, Information.InfoType.Warning);
		}
		else
		{
			PopUpText.Create("Podaj tekst dla komendy:", "", null, text =>
			{
				// Empty text is rejected. Otherwise the first callback saves only the text, and
				// the second records audio first; an empty recording path keeps the previous audio
				// path.
				if (!string.IsNullOrEmpty(text))
				{
					PopUpYesNo.Create("Czy chcesz nagrać lektora dla wyrażenia?", () =>
					{
						selected[0].command = text;
						selected.Clear();
						ShowView(currentView);
						UserConfig.SaveCommunicationTables(views);
					}, () =>
					{
						PopUpMicrophone.Create("Nagraj dźwięk dla wyrażenia.", delegate (string path) {
							if (!string.IsNullOrEmpty(path))
							{
								selected[0].audioPath = path;
							}
							selected[0].command = text;
							selected.Clear();
							ShowView(currentView);
							UserConfig.SaveCommunicationTables(views);
						}, 0);
						}, 0);
				}
				else
				{
					Information.Create("Uwaga", "Komenda musi posiadać tekst", null, Information.InfoType.Warning);
				}
			}, selected[0].command);
		}
	}
	/// <summary>
	/// Refreshes each table's myID to its current index before it goes into the picker, so the
	/// stored ids follow reordering.
	/// </summary>
	public void ShowAllTables()
	{
		// list adapter initialization.
		List<object> l = new List<object>();
		foreach (CommandView cv in views)
		{
			cv.myID = views.IndexOf(cv);
			l.Add(cv);
		}

		// The prefab instance is destroyed when the picker returns, even when nothing was chosen.
		GameObject go = Instantiate(tablePrefab);

		View_PlacePicker.Instance.EnableWithCustom(l, go, "Tablice komunikacyjne", delegate (object o)
		{
			if (o != null)
			{
				GridElement cGe = o as GridElement;
				CommandView cv = (CommandView)cGe.myObject;
				ShowView(views.IndexOf(cv));
			}
			Destroy(go);
		});
		// The pen button opens the edit list only after AuthorizedEntry.Knock lets the user
		// through.
		View_PlacePicker.Instance.AdditionalButtonInitialize(PictogramTypes.Instance.penSprite, delegate ()
		{
			AuthorizedEntry.Knock(delegate ()
			{
				SwitchViewWithEdit();
				View_PlacePicker.Instance.Disable();
			}, null);
		});
	}

	/// <summary>
	/// Moves the selected commands before a target that the user picks from the current table. Only
	/// commands whose pictogram exists are offered.
	/// </summary>
	public void ReplaceSelected()
	{
		if (selected.Count == 0)
		{
			Information.Create("Uwaga", "Do zmiany miejsca zaznacz przynajmniej jedną komendę", null, Information.InfoType.Warning);
		}
		else
		{
			List<object> commands = new List<object>();
			foreach (CommandPictogram cp in views[currentView].commands)
			{
				if (Data.pictograms.ContainsKey(cp.pictogramID))
				{
					commands.Add(cp);
				}
			}
			GameObject go = Instantiate(container.elementPrefab);
			// The picker's tiles ignore edit mode, so a click selects a target instead of toggling
			// a mark.
			go.GetComponent<PCommand>().respectEditMode = false;
			View_PlacePicker.Instance.EnableWithCustom(commands, go, "Wstaw element przed: (wybierz element)", delegate (object o)
			{
				if (o != null)
				{
					GridElement cGe = o as GridElement;
					CommandPictogram cp = (CommandPictogram)cGe.myObject;
					// Each selected command is placed with InsertOnPlace at the target's current
					// index, which is looked up again for each command because the list changes as
					// they move.
					foreach (CommandPictogram selectedCommand in selected)
					{
						views[currentView].commands.InsertOnPlace(selectedCommand, views[currentView].commands.IndexOf(cp));
					}
					selected.Clear();
					ShowView(currentView);
					UserConfig.SaveCommunicationTables(views);
				}
				Destroy(go);
			});
		}
	}
	/// <summary>
	/// Shows the selection count. Delete and move appear for one or more selected commands, edit
	/// only for exactly one.
	/// </summary>
	public void ActualizeEditMenuObjects()
	{
		editMenu.SetText(selected.Count.ToString());
		if (selected.Count > 0)
		{
			deleteButton.SetActive(true);
			moveButton.SetActive(true);
			editButton.SetActive(true);
			if (selected.Count > 1)
			{
				editButton.SetActive(false);
			}
		}
		else
		{
			deleteButton.SetActive(false);
			moveButton.SetActive(false);
			editButton.SetActive(false);
		}
	}
	/// <summary>
	/// Toggles between selecting every command of the current table and none. ShowView redraws the
	/// tiles so the marks match.
	/// </summary>
	public void SelectAll()
	{
		// The count comparison assumes selected holds only commands from this table.
		if (selected.Count == views[currentView].commands.Count)
		{
			selected.Clear();
		}
		else
		{
			foreach (CommandPictogram p in views[currentView].commands)
			{
				if (!selected.Contains(p))
				{
					selected.Add(p);
				}
			}
		}
		ShowView(currentView);
		ActualizeEditMenuObjects();
	}
	/// <summary>
	/// Plays the recorded file when its path is set and the file exists; otherwise the command text
	/// goes to the speech reader.
	/// </summary>
	public void ReadElement(CommandPictogram cp)
	{
		if (!string.IsNullOrEmpty(cp.audioPath))
		{
			if (File.Exists(cp.audioPath))
			{
				StartCoroutine(LoadAudio(cp.audioPath, cp.command));
			}
			else
			{
				SpeakerController.Read(cp.command, false);
			}
		}
		else
		{
			SpeakerController.Read(cp.command, false);
		}
	}

	/// <summary>
	/// Loads the file through WWW and destroys the previous clip before playing the new one. If
	/// loading or playback throws, readText is spoken instead.
	/// </summary>
	IEnumerator LoadAudio(string p, string readText = "")
	{
		WWW www = new WWW("file://" + p);
		yield return www;
		try
		{
			Destroy(currentAudio);
			currentAudio = www.GetAudioClip();
			aSource.clip = currentAudio;
			aSource.Play();
		}
		catch (Exception) {
			SpeakerController.Read(readText, false);
		}
		www.Dispose();
	}
	/// <summary>
	/// Swaps two commands both in the table data and in the tile order, so the grid doesn't need
	/// rebuilding, then saves.
	/// </summary>
	public void ReplaceElements(PCommand pc1, PCommand pc2)
	{
		views[currentView].commands.Replace((CommandPictogram)pc1.myObject, (CommandPictogram)pc2.myObject);
		int siblingID = pc1.transform.GetSiblingIndex();
		int siblingID2 = pc2.transform.GetSiblingIndex();
		pc1.transform.SetSiblingIndex(siblingID2);
		pc2.transform.SetSiblingIndex(siblingID);
		UserConfig.SaveCommunicationTables(views);
	}
	/// <summary>
	/// Stops audio and read-aloud and frees the clip. The list of tables is emptied, so any later
	/// use has to go through Enable or LoadResources.
	/// </summary>
	public override void Disable()
	{
		if (aSource.isPlaying)
		{
			aSource.Stop();
		}
		StopCoroutine("ReadStoryCoroutine");
		Destroy(currentAudio);
		container.Clear();
		views.Clear();
		addNewSentenceButton.gameObject.SetActive(false);
		base.Disable();
	}

	//jak juz zewnetrzne przyszly to je dodaje

	public void AddTableExternaly(CommandView v)
	{
		LoadResources();
		views.Add(v);
		UserConfig.SaveCommunicationTables(views);
		views.Clear();
	}

	/// <summary>
	/// Replaces the in-memory list, and any unsaved changes in it, with the stored tables.
	/// </summary>
	public void LoadResources()
	{
		views = UserConfig.GetCommunicationTables();
	}

	/// <summary>
	/// Returns a new list holding only the commands whose pictogram is present in Data.pictograms;
	/// the input list is left as it is.
	/// </summary>
	private List<CommandPictogram> ClearCommandPictogramsList(List<CommandPictogram> list)
	{
		List<CommandPictogram> temp = new List<CommandPictogram>();
		foreach (CommandPictogram cp in list)
		{
			if (Data.pictograms.ContainsKey(cp.pictogramID))
			{
				temp.Add(cp);
			}
		}
		return temp;
	}


	//wczytywanie wszystkich tablic

	public List<CommandView> GetAllTables()
	{
		List<CommandView> vs = new List<CommandView>();
		string s = FileUtility.ReadFromFile(UserConfig.commandsViewsPath);
		if (string.IsNullOrEmpty(s))
		{
			return vs;
		}
		JSONObject j = new JSONObject(s);
		if (j.list != null)
		{
			foreach (JSONObject json in j.list)
			{
				CommandView cv = new CommandView(json);
				vs.Add(cv);
			}
		}
		return vs;
	}

	/// <summary>
	/// Runs when the pictogram picker closes. Enable reloads the tables, because AddNew disabled
	/// this screen, and tempView picks the target table. The demo limit applies to that table's
	/// command count.
	/// </summary>
	void NewElementcallback(object o)
	{
		Enable();
		if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.tablesUnitsLimit <= views[tempView].commands.Count)
		{
			CyrorixDemo.Instance.Open("Liczba elementów w tablicy jest ograniczona.");
		}
		else
		{
			if (o != null)
			{
				List<int> choosen = o as List<int>;
				if (choosen.Count > 0)
				{
					// A single pick asks for the phrase, prefilled with the pictogram name. The
					// command is added straight away but saved only inside the follow-up
					// callbacks.
					if (choosen.Count == 1)
					{
						PopUpText.Create("Podaj wyrażenie do przeczytania", "Wyrażenie...", null, delegate (string text)
						{
							CommandPictogram cp = new CommandPictogram();
							cp.pictogramID = choosen[0];
							cp.command = text;
							views[tempView].commands.Add(cp);

							PopUpYesNo.Create("Czy chcesz nagrać lektora dla wyrażenia?", () =>
							{
								UserConfig.SaveCommunicationTables(views);
						ShowView(tempView);
							}, () =>
							{ PopUpMicrophone.Create("Nagraj dźwięk dla wyrażenia.", delegate (string path) {
								if (!string.IsNullOrEmpty(path))
								{
									cp.audioPath = path;
								}
								UserConfig.SaveCommunicationTables(views);
								ShowView(tempView);
							}, 0);
							}, 0);
						}, Data.pictograms[choosen[0]].GetName(), 0, 200);
					}
					else
					{
						// Several picks are added at once with each pictogram name as the phrase,
						// then saved together.
						foreach (int i in choosen)
						{
							CommandPictogram cp = new CommandPictogram();
							cp.pictogramID = i;
							cp.command = Data.pictograms[i].GetName();
							views[tempView].commands.Add(cp);
						}
						UserConfig.SaveCommunicationTables(views);
						ShowView(tempView);
					}
				}
			}
		}
	}

	/// <summary>
	/// Records the current table, then hands the screen over to the pictogram picker. Disable
	/// empties the tables until NewElementcallback reloads them.
	/// </summary>
	public void AddNew()
	{
		tempView = currentView;
		List<PickerCategory> cats = new List<PickerCategory>();
		cats.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));
		View_PickElements.Instance.Enable(cats, null, NewElementcallback, true, false, true, "Wybierz piktogram");
		Disable();
	}

	//guzik cofnij i strona glowna

	public void Back()
	{
		Disable();
		View_Menu.Instance.Enable();
	}

	/// <summary>
	/// Renders the given RectTransform to a texture 1000 pixels high on a white background and
	/// passes it to TakeScreenshotCallback.
	/// </summary>
	public void TakseScreenshot(RectTransform g)
	{
		RenderCanvas r = Instantiate(UniversalElements.Instance.rectRenderPrefab).GetComponent<RenderCanvas>();
		r.cam.backgroundColor = Color.white;
		r.Render(RenderCanvas.Dimension.Height, 1000, TakeScreenshotCallback, g, true, RenderCanvas.Content.Duplicate, new RenderCanvasOption("Suggestions", RenderCanvasOption.Option.destroyGameObject));
	}

	//okno z obrazem

	void TakeScreenshotCallback(Texture2D tex)
	{
		YesNoImage.Create("Zapisać obraz?", tex, () => Destroy(tex), () =>
		{
			string fileName = string.Format("CYRORIX-{0}.png", DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-tt"));
			FileBrowser.SaveTexture(tex, fileName);
			Toast.Create("Zapisano obraz", false);
			Destroy(tex);
		}, false, 0);
	}

}
