/*
 * Runs a match game on a Unity UI grid whose cells are CandyElement components, each showing a
 * pictogram ID. Enable picks one random category and requests textures for up to
 * maxObjectsFromOneCategory of its pictograms. GeneratingCallback starts Generate once every
 * texture has loaded, and Generate fills rows × columns cells with random IDs. Clicking two
 * orthogonal neighbours swaps their IDs; CheckStructure gathers same-ID runs into deleteList, and
 * DeleteValidator with FindPattern scores them and adds bonus clears by shape. When
 * ActualizeDeleteList empties deleteList, Reorder drops pieces and FillGaps refills and rechecks
 * for cascades, while FindMoves stores a hint in gossipMove that Update shows after gossipTime
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CandyGame : View, IEntertiment
{
	[Header("General")]
	public int columns;
	public GridLayoutGroup group;
	public Transform placeContainer;
	private static CandyGame instance;
	public GameObject place;
	public GameObject CandyElement;
	/// <summary>
	/// Swap offsets tried by FindMoves; Enable fills in the four orthogonal unit steps when the
	/// list is empty.
	/// </summary>
	public List<Vector2> changes = new List<Vector2>();
	/// <summary>
	/// Caps how many pictograms of the chosen category feed the board, so a board holds at most
	/// this many distinct IDs.
	/// </summary>
	public int maxObjectsFromOneCategory = 5;
	public bool isSwaping;
	public Image scoreState;
	/// <summary>
	/// Seconds Update waits after SetGossipTimer before highlighting the gossipMove cells.
	/// </summary>
	public float gossipTime = 5;
	public int[] categories;

	/// <summary>
	/// Lazily found with Resources.FindObjectsOfTypeAll, which also returns inactive objects; the
	/// first match is cached, and with no CandyGame loaded the [0] index throws.
	/// </summary>
	public static CandyGame Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (Resources.FindObjectsOfTypeAll(typeof(CandyGame))[0] as CandyGame);
			}
			return instance;
		}
	}

	/// <summary>
	/// Loaded textures keyed by pictogram ID; its count reaching pictograms.Count is what starts
	/// Generate.
	/// </summary>
	public Dictionary<int, Texture2D> textures = new Dictionary<int, Texture2D>();
	List<int> pictograms = new List<int>();
	/// <summary>
	/// Board cells keyed by (row, column), as Generate builds them with the first coordinate from
	/// rows and the second from columns.
	/// </summary>
	Dictionary<Vector2, CandyElement> elements = new Dictionary<Vector2, CandyElement>();
	/// <summary>
	/// Cells scheduled to vanish; it shrinks through ActualizeDeleteList, and Click ignores input
	/// while it has entries.
	/// </summary>
	List<Vector2> deleteList = new List<Vector2>();
	/// <summary>
	/// Working copy of deleteList that DeleteValidator drains one ID group at a time.
	/// </summary>
	List<Vector2> validateList = new List<Vector2>();
	List<Vector2> moving = new List<Vector2>();
	/// <summary>
	/// Holds the first selected cell until a second click arrives.
	/// </summary>
	List<Vector2> clicks = new List<Vector2>();
	/// <summary>
	/// Cells of the hint move found by FindMoves, tinted cyan by Update.
	/// </summary>
	List<Vector2> gossipMove = new List<Vector2>();
	int points;
	/// <summary>
	/// Remaining moves; Enable resets it to 40 and each successful swap spends one.
	/// </summary>
	int moves = 10;
	public Color cross3, cross4, cross5, cross6andmore, normalCross;
	private PELVIREX.ParamsMethod EndCallback;

	/// <summary>
	/// Stores the callback that SetGossipTimer invokes with the final score, then builds a square
	/// board of side value.
	/// </summary>
	public void StartGame(int value, PELVIREX.ParamsMethod EndCallback)
	{
		this.EndCallback = EndCallback;
		SetLevelAndStart(value);
	}

	float gossipTimer;

	/// <summary>
	/// Acts as the hint timer: it runs while the component is enabled, and after gossipTime seconds
	/// it turns itself off and tints the gossipMove cells cyan; SetGossipTimer and Generate switch
	/// it back on.
	/// </summary>
	void Update()
	{
		gossipTimer += Time.deltaTime;
		if (gossipTimer > gossipTime)
		{
			gossipTimer = 0;
			enabled = false;
			if (gossipMove.Count > 0)
			{
				foreach (var item in gossipMove)
				{
					elements[item].Sign(Color.cyan);
				}
			}
		}
	}
	/// <summary>
	/// Makes the board square, e.g. lvl 6 gives 6 × 6 cells, then restarts through Enable.
	/// </summary>
	public void SetLevelAndStart(int lvl)
	{
		this.columns = this.rows = lvl;
		Enable();
	}
	public int rows;
	public Text pointsText;
	public Text movesText;
	public Text timeText;
	public int rightAmount = 2;
	public int level = 4;


	public override void Enable()
	{
		base.Enable();
		// Filled only once, so repeated Enable calls do not add duplicate offsets.
		if (changes.Count == 0)
		{
			changes.Add(new Vector2(1, 0));
			changes.Add(new Vector2(-1, 0));
			changes.Add(new Vector2(0, 1));
			changes.Add(new Vector2(0, -1));
		}

		pictograms.Clear();
		moving.Clear();

		// Random.Range with int arguments excludes the maximum, so the index is always within
		// categories.
		int categoryIndex = UnityEngine.Random.Range(0, categories.Length);
		foreach (var item in Data.pictograms[categories[categoryIndex]].Children)
		{
			// Only children with a non-empty image string are used, in Children order, until the
			// cap is reached; e.g. a cap of 5 and eight usable children keeps the first five.
			if (!string.IsNullOrEmpty(Data.pictograms[item].GetImage()) && pictograms.Count < maxObjectsFromOneCategory)
			{
				pictograms.Add(item);
			}
		}

		foreach (var item in pictograms)
		{
			// Each texture arrives through GeneratingCallback with the pictogram ID as its tag.
			ImageUtility.GetTextureSeparated(Data.pictograms[item], GeneratingCallback, ImageUtility.ImageSize._150, item);
		}
		scoreState.fillAmount = 0;
		points = 0;
		// Every game starts with 40 moves regardless of the field's initial value.
		moves = 40;
		ActualizeMovesText();
		ActualizePointsText();

		// Cells split the parent rect evenly, e.g. an 800 × 600 parent with 4 columns and 4 rows
		// gives 200 × 150 cells.
		group.cellSize = new Vector2(placeContainer.parent.GetComponent<RectTransform>().rect.width / columns, placeContainer.parent.GetComponent<RectTransform>().rect.height / rows);
		group.constraintCount = rows;
	}
	/// <summary>
	/// Null bytes are ignored, so if any request yields none the texture count never reaches
	/// pictograms.Count and Generate does not start; textures.Add throws if the same ID arrives
	/// twice.
	/// </summary>
	void GeneratingCallback(byte[] bytes, object objID)
	{
		if (bytes != null)
		{
			Texture2D temporaryTexture = new Texture2D(2, 2);
			temporaryTexture.LoadImage(bytes);

			textures.Add((int)objID, temporaryTexture);
			if (textures.Count == pictograms.Count)
			{
				StartCoroutine(Generate());
			}
		}
	}

	public IEnumerator Generate()
	{
		// Re-enables Update so the hint timer runs for the new board.
		enabled = true;
		// Each old cell's Clear runs before the map is emptied, since afterwards the old cells can
		// no longer be reached from here.
		foreach (var item in elements.Values)
		{
			item.Clear();
		}
		elements.Clear();
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				var cell = Instantiate(place, placeContainer);
				cell.SetActive(true);
				cell.transform.localScale = Vector3.one;
				var element = cell.GetComponent<CandyElement>();
				element.myVector = new Vector2(i, j);

				element.Initialize(GetPictogramWithTexture(), highlight: false);

				elements.Add(new Vector2(i, j), element);
			}
		}
		yield return new WaitForEndOfFrame();
		// A fresh board may already contain runs, which go straight into deleteList; otherwise a
		// board with no possible swap is rebuilt from the dialog's callback, and a playable one
		// starts the hint timer.
		if (!CheckStructure())
		{
			if (!FindMoves())
			{
				PELVIREX.UI.Dialogs.Information.Create("Informacja", "Brak ruchów!", () =>
				{
					StartCoroutine(Generate());
				}, PELVIREX.UI.Dialogs.Information.InfoType.Info);
			}
			else
			{
				SetGossipTimer();
			}
		}
	}
	public void Regenerate()
	{
		Clear();
		Enable();
	}
	/// <summary>
	/// Picks uniformly among the loaded pictogram IDs; int Random.Range excludes pictograms.Count.
	/// </summary>
	int GetPictogramWithTexture()
	{
		int index = UnityEngine.Random.Range(0, pictograms.Count);
		return pictograms[index];
	}
	public bool CheckStructure()
	{
		// Scans every row, then every column, keeping tempList as the current run of equal IDs; a
		// run of at least rightAmount cells is merged into deleteList. E.g. with rightAmount 3 a
		// row reading 2,5,5,5,1 adds the three 5s when the third is reached.
		List<Vector2> tempList = new List<Vector2>();
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				if (!elements.ContainsKey(new Vector2(i, j)))
				{
					continue;
				}

				int actualID = elements[new Vector2(i, j)].GetID();

				if (tempList.Count > 0)
				{
					if (elements[tempList[tempList.Count - 1]].GetID() != actualID)
					{
						tempList.Clear();
						tempList.Add(new Vector2(i, j));
					}
					else
					{
						tempList.Add(new Vector2(i, j));
					}
				}
				else
				{
					tempList.Add(new Vector2(i, j));
				}

				// Once the run reaches rightAmount, each further cell of it re-adds the earlier
				// ones, and the Contains check keeps every position single.
				if (tempList.Count > rightAmount - 1)
				{
					foreach (var item in tempList)
					{
						if (!deleteList.Contains(item))
						{
							deleteList.Add(item);
						}
					}
				}
			}
			// Clearing here stops a run from continuing out of one line into the next.
			tempList.Clear();
		}

		for (int i = 0; i < columns; i++)
		{
			for (int j = 0; j < rows; j++)
			{
				if (!elements.ContainsKey(new Vector2(j, i)))
				{
					continue;
				}
				int actualID = elements[new Vector2(j, i)].GetID();

				if (tempList.Count > 0)
				{
					if (elements[tempList[tempList.Count - 1]].GetID() != actualID)
					{
						tempList.Clear();
						tempList.Add(new Vector2(j, i));
					}
					else
					{
						tempList.Add(new Vector2(j, i));
					}
				}
				else
				{
					tempList.Add(new Vector2(j, i));
				}

				if (tempList.Count > rightAmount - 1)
				{
					foreach (var item in tempList)
					{
						if (!deleteList.Contains(item))
						{
							deleteList.Add(item);
						}
					}
				}
			}
			tempList.Clear();
		}

		// deleteList is not cleared here, so cells still pending from an earlier check stay in it;
		// validateList gets its own copy because DeleteValidator consumes it.
		if (deleteList.Count > 0)
		{
			validateList = new List<Vector2>(deleteList);
			DeleteValidator();
		}
		ActualizePointsText();
		// True when any cell is waiting to vanish.
		return deleteList.Count == 0 ? false : true;
	}

	void FindPattern(List<Vector2> list)
	{
		// list holds grid positions of one same-ID group; copyList keeps them while list is
		// shifted so the group's smallest x and y become 0, letting shapes be matched against
		// fixed patterns. E.g. (4,2),(4,3),(4,4) becomes (0,0),(0,1),(0,2).
		var copyList = new List<Vector2>(list);
		float xmin, ymin;

		xmin = list[0].x;
		ymin = list[0].y;
		foreach (Vector2 item in list)
		{
			if (item.x < xmin)
			{
				xmin = item.x;
			}
			if (item.y < ymin)
			{
				ymin = item.y;
			}
		}

		Vector2 verticalVector = new Vector2(xmin, 0);
		Vector2 horizontalVector = new Vector2(0, ymin);

		for (int i = 0; i < list.Count; i++)
		{
			list[i] = new Vector2(list[i].x - verticalVector.x, list[i].y - horizontalVector.y);
		}

		// Every group scores 10 per cell before shape bonuses; groups of one or two cells only
		// score, as no branch below handles them.
		int tempPoints = 10 * copyList.Count;
		points += tempPoints;

		if (list.Count == 3)
		{
			foreach (var item in copyList)
			{
				elements[item].Vanish(10);
				elements[item].Sign(normalCross);
			}

			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)))
			{
				return;
			}
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(2, 0)))
			{
				return;
			}
		}
		else if (list.Count == 4)
		{
			foreach (var item in copyList)
			{
				elements[item].Vanish(10);
				elements[item].Sign(cross4);
			}
			// A four-cell group also clears a whole row or column through Get4Cross.
			Get4Cross(copyList, 10);
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(0, 3)))
			{
				return;
			}
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(3, 0)))
			{
				return;
			}
		}
		else if (list.Count >= 5)
		{
			foreach (var item in copyList)
			{
				elements[item].Vanish(10);
				elements[item].Sign(cross5);
			}

			// A straight line of five clears every cell on the board with the group's ID.
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(3, 0)) && list.Contains(new Vector2(4, 0)))
			{
				Get5Cross(copyList);
				return;
			}
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(0, 3)) && list.Contains(new Vector2(0, 4)))
			{
				Get5Cross(copyList);
				return;
			}

			// These L and T shapes inside a 3 × 3 box clear the whole box, whose corner is the
			// group's minimum x and y.
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(1, 2)) && list.Contains(new Vector2(2, 2)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(2, 0)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			if (list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(2, 1)) && list.Contains(new Vector2(2, 2)) && list.Contains(new Vector2(1, 2)) && list.Contains(new Vector2(0, 2)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			if (list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(2, 1)) && list.Contains(new Vector2(2, 2)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(0, 0)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}

			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(0, 1)) && list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(1, 1)) && list.Contains(new Vector2(2, 1)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			if (list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(2, 1)) && list.Contains(new Vector2(2, 2)) && list.Contains(new Vector2(1, 1)) && list.Contains(new Vector2(0, 1)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}

			if (list.Contains(new Vector2(0, 0)) && list.Contains(new Vector2(1, 0)) && list.Contains(new Vector2(2, 0)) && list.Contains(new Vector2(1, 1)) && list.Contains(new Vector2(1, 2)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			if (list.Contains(new Vector2(0, 2)) && list.Contains(new Vector2(1, 2)) && list.Contains(new Vector2(2, 2)) && list.Contains(new Vector2(1, 1)) && list.Contains(new Vector2(1, 0)))
			{
				Get5LCross(new Vector2(verticalVector.x, horizontalVector.y));
				return;
			}
			// Five or more cells in none of the listed shapes get the normal colour.
			foreach (var item in copyList)
			{
				elements[item].Vanish(10);
				elements[item].Sign(normalCross);
			}
		}
	}

	void DeleteValidator()
	{
		// Takes the largest same-ID subset of validateList; FindPattern gets a separate copy
		// because it shifts its list's coordinates, while copyValidateList keeps real positions
		// for removal.
		var copyValidateList = new List<Vector2>(GetSet(validateList));
		FindPattern(new List<Vector2>(copyValidateList));

		foreach (var item in copyValidateList)
		{
			validateList.Remove(item);
		}

		// Each pass removes at least one position, so the recursion ends; e.g. four cells of ID 2
		// and three of ID 7 take two passes, ID 2 first.
		if (validateList.Count > 0)
		{
			DeleteValidator();
		}
	}

	void Get4Cross(List<Vector2> ve, int points)
	{
		// A random cell of the group picks the line. Equal x on the first two cells means the
		// group lies in one row, so that row is cleared across all columns; otherwise its column
		// is cleared across all rows.
		int index = UnityEngine.Random.Range(0, ve.Count);
		if (ve[0].x == ve[1].x)
		{
			for (int i = 0; i < columns; i++)
			{
				// Cells already clearing are skipped so they are not vanished twice; the points
				// parameter goes to Vanish and leaves the score field unchanged.
				if (!elements[new Vector2(ve[index].x, i)].duringClear)
				{
					elements[new Vector2(ve[index].x, i)].Vanish(points);
					elements[new Vector2(ve[index].x, i)].Sign(cross4);
				}
			}
		}
		else
		{
			for (int i = 0; i < rows; i++)
			{
				if (!elements[new Vector2(i, ve[index].y)].duringClear)
				{
					elements[new Vector2(i, ve[index].y)].Vanish(points);
					elements[new Vector2(i, ve[index].y)].Sign(cross4);
				}
			}
		}
	}
	void Get5Cross(List<Vector2> ve)
	{
		// Clears every cell sharing ve[0]'s ID, adding 10 points for each one not already
		// clearing.
		int amountTemp = 0;
		int ID = elements[ve[0]].GetID();
		foreach (var item in elements.Values)
		{
			if (item.GetID() == ID && !item.duringClear)
			{
				amountTemp++;
				item.Vanish(10);
				item.Sign(cross5);
			}
		}
		points += amountTemp * 10;
	}

	void Get5LCross(Vector2 startVector)
	{
		// Clears the 3 × 3 block starting at startVector, e.g. corner (2,3) covers x 2–4 and y
		// 3–5, adding 10 points per cell not already clearing.
		int amountTemp = 0;
		for (float x = startVector.x; x < startVector.x + 3; x++)
		{
			for (float y = startVector.y; y < startVector.y + 3; y++)
			{
				if (!elements[new Vector2(x, y)].duringClear)
				{
					elements[new Vector2(x, y)].Vanish(10);
					elements[new Vector2(x, y)].Sign(cross5);
					amountTemp++;
				}
			}
		}
		points += amountTemp * 10;
	}
	void ActualizeMovesText()
	{
		movesText.text = TextTranslationModule.GetWord("Ruchy:") + " " + moves.ToString();
	}
	void ActualizePointsText()
	{
		pointsText.text = TextTranslationModule.GetWord("Wynik:") + " " + points.ToString();
		// Fills the score bar linearly up to 6000 points, e.g. 1500 gives 0.25; anything above is
		// clamped to full.
		float fill = (points / 6000f);
		if (fill > 1)
		{
			fill = 1;
		}
		scoreState.fillAmount = fill;
	}

	#region Move-gossip

	public bool FindMoves()
	{
		// Resets highlights, then snapshots IDs so trial swaps never touch the real cells.
		foreach (var item in elements.Values)
		{
			item.Sign(Color.white);
		}
		List<Vector2> tempList = new List<Vector2>();
		List<Vector2> tempListToReturn = new List<Vector2>();
		Dictionary<Vector2, int> dictionary = new Dictionary<Vector2, int>();
		foreach (Vector2 item in elements.Keys)
		{
			dictionary.Add(item, elements[item].GetID());
		}

		// Each of rows × columns × 4 trials rescans the whole board, so the work grows with the
		// fourth power of the side length.
		for (int k = 0; k < rows; k++)      //rows
		{
			for (int i = 0; i < columns; i++)  //columns
			{
				// Each cell is swapped with each neighbour on a fresh copy of the snapshot;
				// offsets leading off the board fail ContainsKey. Generate and FillGaps call this
				// only after CheckStructure returned false, so a run found in a copy comes from
				// the trial swap.
				foreach (Vector2 v in changes)
				{
					Vector2 vToCheck = new Vector2(k + v.x, i + v.y);
					Dictionary<Vector2, int> changeDirection = new Dictionary<Vector2, int>(dictionary);
					if (changeDirection.ContainsKey(new Vector2(k + v.x, i + v.y)))
					{
						int temp = changeDirection[new Vector2(k, i)];
						int temp2 = changeDirection[vToCheck];
						changeDirection[new Vector2(k, i)] = temp2;
						changeDirection[vToCheck] = temp;

						// Rows are scanned as in CheckStructure, and the first row holding a run
						// of rightAmount ends the search; columns follow only if no row run
						// appeared.
						for (int j = 0; j < rows; j++)  //rows
						{
							for (int n = 0; n < columns; n++)  //columns
							{
								int idToCheck = changeDirection[new Vector2(j, n)];
								if (tempList.Count > 0)
								{
									if (changeDirection[tempList[tempList.Count - 1]] != idToCheck)
									{
										tempList.Clear();
										tempList.Add(new Vector2(j, n));
									}
									else
									{
										tempList.Add(new Vector2(j, n));
									}
								}
								else
								{
									tempList.Add(new Vector2(j, n));
								}

								if (tempList.Count > rightAmount - 1)
								{
									foreach (var item in tempList)
									{
										if (!tempListToReturn.Contains(item))
										{
											tempListToReturn.Add(item);
										}
									}
								}
							}
							// The swapped pair joins the run, and GetSet keeps the largest same-ID
							// part as the hint.
							if (tempListToReturn.Count > 0)
							{
								if (!tempListToReturn.Contains(new Vector2(k, i)))
								{
									tempListToReturn.Add(new Vector2(k, i));
								}
								if (!tempListToReturn.Contains(vToCheck))
								{
									tempListToReturn.Add(vToCheck);
								}
								gossipMove = new List<Vector2>(GetSet(tempListToReturn));
								tempListToReturn.Clear();
								return true;
							}
							tempList.Clear();
						}


						for (int j = 0; j < columns; j++)
						{
							for (int n = 0; n < rows; n++)
							{
								int idToCheck = changeDirection[new Vector2(n, j)];
								if (tempList.Count > 0)
								{
									if (changeDirection[tempList[tempList.Count - 1]] != idToCheck)
									{
										tempList.Clear();
										tempList.Add(new Vector2(n, j));
									}
									else
									{
										tempList.Add(new Vector2(n, j));
									}
								}
								else
								{
									tempList.Add(new Vector2(n, j));
								}

								if (tempList.Count > rightAmount - 1)
								{
									foreach (var item in tempList)
									{
										if (!tempListToReturn.Contains(item))
										{
											tempListToReturn.Add(item);
										}
									}
								}
							}
							if (tempListToReturn.Count > 0)
							{
								if (!tempListToReturn.Contains(new Vector2(k, i)))
								{
									tempListToReturn.Add(new Vector2(k, i));
								}
								if (!tempListToReturn.Contains(vToCheck))
								{
									tempListToReturn.Add(vToCheck);
								}
								gossipMove = new List<Vector2>(GetSet(tempListToReturn));
								tempListToReturn.Clear();
								return true;
							}
							tempList.Clear();
						}
					}
				}
			}
		}
		// No trial swap produced a run, so the board has no move.
		return false;
	}

	List<Vector2> GetSet(List<Vector2> list)
	{
		// Groups positions by their current element ID and returns the largest group; the list
		// must be non-empty, since index 0 of an empty result throws.
		Dictionary<int, List<Vector2>> dic = new Dictionary<int, List<Vector2>>();

		foreach (var item in list)
		{
			int id = elements[item].GetID();
			if (dic.ContainsKey(id))
			{
				dic[id].Add(item);
			}
			else
			{
				dic.Add(id, new List<Vector2>());
				dic[id].Add(item);
			}
		}

		return new List<Vector2>(dic.Values.OrderByDescending(o => o.Count).ToList()[0]);
	}
	#endregion

	public void Click(Vector2 v)
	{
		// Input is ignored while cells are still pending removal.
		if (deleteList.Count == 0)
		{
			if (clicks.Count == 0)
			{
				elements[v].Sign(Color.gray);
				clicks.Add(v);
			}
			else
			{
				// Distance exactly 1 means an orthogonal neighbour; diagonals give √2 and clicking
				// the same cell again gives 0, which only deselects. Both cells return to white
				// either way.
				if (Vector2.Distance(clicks[0], v) == 1f)
				{
					StartCoroutine(SwitchWithDelay(clicks[0], v));
				}
				elements[v].Sign(Color.white);
				elements[clicks[0]].Sign(Color.white);
				clicks.Clear();
			}
		}
	}

	private IEnumerator SwitchWithDelay(Vector2 v1, Vector2 v2)
	{
		// IDs are read first because both cells are Reset before being re-initialized with each
		// other's ID.
		int id1 = elements[v1].GetID();
		int id2 = elements[v2].GetID();

		elements[v1].Reset();
		elements[v2].Reset();
		yield return new WaitForEndOfFrame();
		elements[v1].Initialize(id2);
		elements[v2].Initialize(id1);

		// A swap forming no run is undone, passing true for the highlight parameter, and no move
		// is spent.
		if (!CheckStructure())
		{
			elements[v1].Reset();
			elements[v2].Reset();
			yield return new WaitForEndOfFrame();
			elements[v1].Initialize(id1, true);
			elements[v2].Initialize(id2, true);
		}
		else
		{
			// SetGossipTimer checks moves before the decrement, so after the last move the end
			// dialog comes from a later call, such as the one FillGaps makes once the board
			// settles.
			SetGossipTimer();

			moves--;
			ActualizeMovesText();
		}
		isSwaping = false;
	}

	public void ConfirmBack()
	{
		PELVIREX.UI.Dialogs.PopUpYesNo.Create("Czy przerwać rozgrywkę i powrócić do okna głównego?", null, () =>
		 {
			 Disable();
			 View_Menu.Instance.Enable();
		 });
	}


	/// <summary>
	/// Once the last pending cell leaves deleteList, Reorder runs, so pieces drop once for the
	/// whole clear.
	/// </summary>
	public void ActualizeDeleteList(Vector2 v)
	{
		if (deleteList.Contains(v))
		{
			deleteList.Remove(v);
		}
		if (deleteList.Count == 0)
		{
			Reorder();
		}
	}

	public void Reorder()
	{
		int last = columns - 1;
		for (int i = 0; i < rows; i++)
		{

			// Walks each line from the high index down; an empty cell takes the ID of the nearest
			// non-empty cell at a lower index, which is then Reset. E.g. with cell 3 empty and
			// cell 2 holding ID 5, ID 5 moves to 3 and cell 2 becomes the next gap.
			for (int j = last; j >= 0; j--)
			{
				if (elements[new Vector2(j, i)].isEmpty)
				{
					for (int k = j; k >= 0; k--)
					{
						if (!elements[new Vector2(k, i)].isEmpty)
						{
							int id = elements[new Vector2(k, i)].GetID();
							elements[new Vector2(k, i)].Reset();
							elements[new Vector2(j, i)].Initialize(id);
							elements[new Vector2(j, i)].PlayAnimation();

							break;
						}
					}
				}
			}
		}
		// Cells left empty at the low end are refilled next.
		FillGaps();
	}

	public void FillGaps()
	{
		bool isFilled = false;
		int amountTemp = 0;
		for (int i = 0; i < columns; i++)
		{
			for (int j = 0; j < rows; j++)
			{
				var element = elements[new Vector2(j, i)];
				// Each remaining empty cell gets a random pictogram; amountTemp counts them.
				if (element.isEmpty)
				{
					amountTemp++;
					isFilled = true;
					element.Initialize(GetPictogramWithTexture());
					element.PlayAnimation();
				}
			}
		}

		// Only a refill triggers a recheck: new runs cascade through CheckStructure; otherwise a
		// hint is searched, or the dialog's callback rebuilds the board.
		if (isFilled)
		{
			PELVIREX.CommonManager.Coroutine(() =>
			{
				if (!CheckStructure())
				{
					if (!FindMoves())
					{
						PELVIREX.UI.Dialogs.Information.Create("Informacja", "Brak ruchów!", () =>
						 {
							 // StartCoroutine cannot run on an inactive object, so the rebuild is
							 // skipped if the view was closed meanwhile.
							 if (gameObject.activeInHierarchy)
							 {
								 StartCoroutine(Generate());
							 }
						 }, PELVIREX.UI.Dialogs.Information.InfoType.Info);
					}
					else
					{
						SetGossipTimer();
					}
				}
			}, 0.5f);
		}
	}

	void SetGossipTimer()
	{
		// Restarts the hint countdown in Update. With no moves left it shows the final score; one
		// callback reports it to EndCallback as a float with true and disables the view, the other
		// restarts through Disable and Enable.
		gossipTimer = 0;
		enabled = true;
		if (moves < 1)
		{
			PELVIREX.UI.Dialogs.PopUpYesNo.Create("Wynik: " + points.ToString() + ". Koniec ruchów - czy rozpocząć nową rozgrywkę?", () =>
			{
				EndCallback.Invoke((float)points, true);
				Disable();
			}, 
			() =>
			{
				Disable();
				Enable();
			});
		}
	}


	public void Clear()
	{
		foreach (var item in elements.Values)
		{
			item.Clear();
		}
		// Runtime Texture2D objects are not freed by garbage collection, so each is destroyed
		// explicitly before the map is emptied.
		foreach (var item in textures.Values)
		{
			Destroy(item);
		}
		textures.Clear();
		elements.Clear();
	}

	public override void Disable()
	{
		base.Disable();
		Clear();
	}
}

public class Vector2Valid
{
	public Vector2Valid(Vector2 vector)
	{
		this.vector = vector;
	}
	public bool isSet;
	public Vector2 vector;
}
