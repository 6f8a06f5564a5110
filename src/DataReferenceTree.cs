/*
 * Keeps a tree of pictogram references that is saved as JSON in a file under the views directory
 * and rebuilt from that file. DataReferenceTree owns every PictogramReference node in one
 * dictionary keyed by ids taken from a counter. Each node stores only the ids of its children, so
 * the tree is held together by id links and not by object links. Mutating methods call Save, which
 * hands one SaveNow to CommonManager.Coroutine and ignores further calls until that write runs.
 * Nodes resolve their pictograms through the shared Data.pictograms dictionary, and reading a
 * node's children drops links whose reference or pictogram no longer exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using PELVIREX;

public class DataReferenceTree : IInitData
{
	/// <summary>
	/// Next reference id to hand out. It is restored from "Counter" on load, so new ids continue
	/// after the stored ones.
	/// </summary>
	private int counter;

	private string _structID;
	private string _structPath;
	private string _name;
	private string category;
	private int avatarID;

	public string StructID { get { return _structID; } }
	public string StructPath { get { return _structPath; } }
	public string Name
	{
		get { return _name; }
		// Every rename of the tree schedules a save.
		set
		{
			_name = value;
			Save();
		}
	}
	public string Category { get { return category; } }

	public Dictionary<int, PictogramReference> references = new Dictionary<int, PictogramReference>();

	/// <summary>
	/// Opens the tree stored under the given file name. Load either reads that file or schedules a
	/// save and adds a root reference.
	/// </summary>
	public DataReferenceTree(string structFileName, CustomData customData, string categoryName = "Views")
	{
		category = categoryName;

		if (!Directory.Exists(customData.viewsPath))
			Directory.CreateDirectory(customData.viewsPath);

		_structID = structFileName;
		_structPath = Path.Combine(customData.viewsPath, structFileName);
		Load();
	}

	/// <summary>
	/// Creates a tree with a fresh unique id. _name is set before Load, so Load's fallback to the
	/// file name does not replace it.
	/// </summary>
	public DataReferenceTree(CustomData customData, string drtName, string categoryName = "Views")
	{
		_name = drtName;
		category = categoryName;

		if (!Directory.Exists(customData.viewsPath))
			Directory.CreateDirectory(customData.viewsPath);

		_structID = CommonManager.GetUniqueString();
        _structPath = Path.Combine(customData.viewsPath, _structID);
        Load();
	}

    /// <summary>
    /// Copies a tree from JSON into a new file of its own. LoadJson runs first, so drtName
    /// overrides any stored Name. Unlike Load, no root is added when the JSON has no references.
    /// </summary>
    public DataReferenceTree(JSONObject json, CustomData customData, string drtName, bool saveIt = true)
	{
		references.Clear();
		LoadJson(json);
		if (string.IsNullOrEmpty(category))
			category = "Views";

		if (!Directory.Exists(customData.viewsPath))
			Directory.CreateDirectory(customData.viewsPath);

		_name = drtName;
        _structID = CommonManager.GetUniqueString();
        _structPath = Path.Combine(customData.viewsPath, _structID);
        if (saveIt) { Save(); }		
	}

	/// <summary>
	/// Sums each custom pictogram's background image size once per pictogram id, plus the length of
	/// the serialized tree. For example, three references to the same custom pictogram of size 500
	/// add 500, not 1500.
	/// </summary>
	public long GetSize()
	{
		 HashSet<int> exists = new HashSet<int>();		

        long size = 0;
			foreach(PictogramReference reference in references.Values)
            {
                if(reference.GetPictogram() != null)
                {
                    if (reference.GetPictogram().IsCustom() && !exists.Contains(reference.pictogramID))
					{
						size += reference.GetPictogram().GetBgstImgSize();
						exists.Add(reference.pictogramID);
					}
                }
                else
                Extensions.Log( "NULL REF","");
            }
		size += Extensions.GetSizeOf(GetJson().ToString());
        return size;
	}

	/// <summary>
	/// Returns null without changes when the pictogram is not in Data.pictograms. With cascade,
	/// each child pictogram of p gets its own reference linked under the new one, recursively. For
	/// example, pictogram 5 with children [7, 9] yields three references, with 7 and 9 under 5.
	/// </summary>
	public PictogramReference AddReference(int pictogramID, bool cascade = false)
	{
		if (Data.pictograms.ContainsKey(pictogramID))
		{
			PictogramReference reference = new PictogramReference(counter++, pictogramID, this);
			references.Add(reference.id, reference);

			Pictogram p = Data.pictograms[pictogramID];
			if (cascade)
			{
				for (int i = 0; i < p.Children.Count; i++)
				{
					AddReference(p.Children[i], reference.id, cascade);
				}
			}

			Save();
			return reference;
		}
		return null;
	}

	public PictogramReference AddReference(Pictogram pictogram, bool cascade = false)
	{
		return AddReference(pictogram.id, cascade);
	}

	/// <summary>
	/// If parentID is unknown, the new reference is kept but belongs to no parent, and only a
	/// warning is logged.
	/// </summary>
	public PictogramReference AddReference(int pictogramID, int parentID, bool cascade = false)
	{
		var reference = AddReference(pictogramID, cascade);
		if (reference != null)
		{
			if (references.ContainsKey(parentID))
				references[parentID].AddChild(reference.id);
			else
				Debug.LogWarning("There is no reference with id: " + parentID);
			Save();
		}
		return reference;
	}

	public PictogramReference AddReference(Pictogram pictogram, int parentID, bool cascade = false)
	{
		return AddReference(pictogram.id, parentID, cascade);
	}
	public void Rename(int id, string name)
	{
		if (references.ContainsKey(id))
		{
		    references[id].Rename(name);
		    Save();
		}
	}

	public void RestoreName(int id)
	{
		if (references.ContainsKey(id))
		{
		    references[id].RestoreName();
		    Save();
		}
	}

	public string GetName(int id)
	{
		if (references.ContainsKey(id))
		{
		    return references[id].GetName();
		}
		return "unnamed";
	}	

	/// <summary>
	/// Deletes the node and its whole subtree depth-first. It does not unlink the id from its
	/// parent's Children and does not save, so callers such as RemoveChild do both.
	/// </summary>
	public void RemoveReference(int id)
	{
		if (references.ContainsKey(id))
		{
			for(int i=0;i<references[id].Children.Count;i++)
			{
				RemoveReference(references[id].Children[i]);
			}
			references.Remove(id);
		}
	}

	public void SetAvatar(int id)
	{
		if (Data.pictograms.ContainsKey(id))
		{
			avatarID = id;
		}
		else
			Debug.LogWarning("There is no pictogram with given id!");
	}

	public void SetAvatar(Pictogram pictogram)
	{
		if (Data.pictograms.ContainsKey(pictogram.id))
		{
			avatarID = pictogram.id;
		}
		else
			Debug.LogWarning("Pictogram must be present in main dictionary (Data.pictograms)!");
	}

	/// <summary>
	/// An unknown avatar falls back to pictogram 0, and that reset is saved. If pictogram 0 is also
	/// missing, the KeyNotFoundException is caught and null is returned.
	/// </summary>
	public Pictogram GetAvatar()
	{
		if (Data.pictograms.ContainsKey(avatarID))
		{
			return Data.pictograms[avatarID];
		}
		else
		{
            try
            {
                avatarID = 0;
                Save();
                return Data.pictograms[0];
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                return null;
            }
		}
	}

	/// <summary>
	/// Skips references to pictogram 0 (the root made by Load) and to pictograms missing from
	/// Data.pictograms. The order follows dictionary enumeration, not the tree.
	/// </summary>
	public List<object> GetInits(bool onlyVisibles = false)
	{		
		List<object> inits = new List<object>();

		foreach(var r in references)
		{			
            if (r.Value.pictogramID != 0 && Data.pictograms.ContainsKey(r.Value.pictogramID))
            {
                if (onlyVisibles)
                {
                    if (r.Value.visible)
                        inits.Add(r.Value);
                }
                else
                    inits.Add(r.Value);
            }
		}
		return inits;
	}

    /// <summary>
    /// True while a save is pending, so repeated Save calls schedule only one write.
    /// </summary>
    bool saving;

	public void Save()
	{
        if(!saving)
        {
            CommonManager.Coroutine(SaveNow, 1);
            saving = true;
        }
	}

    /// <summary>
    /// Writes the current state and clears the pending flag, so the next Save schedules a new
    /// write.
    /// </summary>
    public void SaveNow()
    {
        JSONObject json = GetJson();
        IO.SaveToFile(_structPath, json.ToString());
        saving = false;

        Config_CYRORIX.MarkChanges();
    }

	public void Load()
	{
		string json = IO.ReadFromFile(_structPath);
		if (!string.IsNullOrEmpty(json))
        {
            JSONObject js = new JSONObject(json, -2, false, false);
            if (js != null)
            {
                references.Clear();
                LoadJson(js);
            }
            else
                Save();
        }
        else
            Save();
        
        // A tree with no stored name is named after its file, which is its struct id.
        if (_name == null)
            _name = Path.GetFileName(_structPath);

		// An empty tree always gets a root reference pointing at pictogram 0.
		if (references.Count == 0)
		{
			PictogramReference reference = new PictogramReference(counter++, 0, this);
			references.Add(reference.id, reference);
		}
	}

    /// <summary>
    /// Counter is read without a null check, while the other fields are optional. Dictionary.Add
    /// throws if two stored references share an id.
    /// </summary>
    void LoadJson(JSONObject json)
    {
        counter = (int)json["Counter"].f;

        if (json["Category"] != null)
            category = json["Category"].str;
        if (json["AvatarID"] != null)
            avatarID = (int)json["AvatarID"].f;
        if (json["Name"] != null)
            _name = json["Name"].str;
        JSONObject refs = json["References"];
        if (refs != null && refs.list != null)
        {
            foreach (var reference in refs.list)
            {
                PictogramReference r = new PictogramReference(reference, this);
                references.Add(r.id, r);
            }
        }
    }

	/// <summary>
	/// Ids are collected first because removing from the dictionary while enumerating it would
	/// throw.
	/// </summary>
	public void ClearMissings()
	{
		Queue<int> missing = new Queue<int>();
		foreach(var r in references)
		{
			if (!Data.pictograms.ContainsKey(r.Value.pictogramID))
				missing.Enqueue(r.Value.id);
		}
		if (missing.Count > 0)	
			Save();
		while (missing.Count > 0)
			RemoveReference(missing.Dequeue());
	}

	/// <summary>
	/// With withoutMissings, references whose pictogram is absent are left out of the output. The
	/// counter is still written unchanged, so ids are not reused.
	/// </summary>
	public JSONObject GetJson(bool withoutMissings = false)
	{
		JSONObject json = new JSONObject();
		JSONObject pictos = new JSONObject();
		if (withoutMissings)
		{		
			foreach(var reference in references)
			{
				if (Data.pictograms.ContainsKey(reference.Value.pictogramID))
				{
				pictos.Add(reference.Value.GetJson());
				}
			}
		}
		else
		{
			foreach(var reference in references)
			{
				pictos.Add(reference.Value.GetJson());
			}
		}
		json.AddField("References", pictos);
		json.AddField("Counter", counter);
		json.AddField("Category", category);
		json.AddField("AvatarID", avatarID);
		json.AddField("Name", _name);

		return json;
	}
	/// <summary>
	/// Throws KeyNotFoundException if either parent id is unknown. The child is appended at the end
	/// of the new parent's list.
	/// </summary>
	public void MoveChild(int fromID, int toID, int childID)
	{
		references[fromID].RemoveChild(childID);		
		references[toID].AddChild(childID);
		Save();
	}

	/// <summary>
	/// The pictogram must be in Data.pictograms; otherwise AddReference returns null and reading
	/// its id throws.
	/// </summary>
	public void AddChild(int forID, Pictogram pictogram, bool cascade = false)
	{
		var reference = AddReference(pictogram, cascade);
		references[forID].AddChild(reference.id);
		Save();
	}
	public void AddChild(int forID, int addID)
	{
		references[forID].AddChild(addID);
		Save();
	}
	/// <summary>
	/// Unlinks the child from its parent, then deletes its subtree from the tree.
	/// </summary>
	public void RemoveChild(int forID, int removeID)
	{
		references[forID].RemoveChild(removeID);
		RemoveReference(removeID);
		Save();
	}

	public List<object> ChangeCatalog(int id)
	{
		return references[id].GetChildrenInits();
	}

	public List<object> ChangeCatalogWithVisibles(int id)
	{
		return references[id].GetChildrenInits(true);
	}

	public void ChangeOrder(int parentID, int id1, int id2)
	{
		if (references.ContainsKey(parentID))
		{
			references[parentID].ChangeOrder(id1, id2);
			Save();
		}
		else
			Debug.LogWarning("There is no key "+parentID+" in references.");
	}

	public void ChangePosition(int parentID, int refID, int beforeRefID)
	{
		if (references.ContainsKey(parentID))
		{
			references[parentID].ChangePosition(refID, beforeRefID);
			Save();
		}
		else
			Debug.LogWarning("There is no key "+parentID+" in references.");
	}

	public List<object> GetChildrenInits(bool onlyVisible)
	{
		return null;
	}

	public int tempID;
	public int GetID()
	{
		return tempID;
	}

	public string GetName()
	{
		return Name;
	}	
}

/// <summary>
/// One node of the tree. Its public fields are what JsonUtility serializes; the owning tree is
/// private and is attached again after loading.
/// </summary>
public class PictogramReference : IPictogramElement, IInitData
{
	public int id;
	public int pictogramID;

	private DataReferenceTree drt;
	public string renamed;
	public int bgColor = 1;
	public int fontColor = 0;
	public bool visible = true;
    public bool isVariantsCat = false;
	public int actionType = 0;
    public string extraString = "";

	public List<int> Children = new List<int>();
	public PictogramReference(int id, int pictogramID, DataReferenceTree drt)
	{
		this.id = id;
		this.pictogramID = pictogramID;
        this.drt = drt;
	}

    public PictogramReference(JSONObject json, DataReferenceTree drt)
    {
        // Fills the public fields from the stored JSON. drt is set afterwards because it is not
        // part of the data.
        JsonUtility.FromJsonOverwrite(json.ToString(), this);
        this.drt = drt;
    }

	public JSONObject GetJson()
	{
		return new JSONObject(JsonUtility.ToJson(this), -2, false, false);
	}

	public Pictogram GetPictogram()
	{
		if (Data.pictograms.ContainsKey(pictogramID))
			return Data.pictograms[pictogramID];
		else
			return null;
	}

	public void Rename(string name)
	{
		renamed = name;
        if(drt != null)
            drt.Save();
	}

    public DataReferenceTree GetMyDRT()
    {
	    return drt;
    }

	/// <summary>
	/// Does not save by itself; DataReferenceTree.RestoreName saves after calling it.
	/// </summary>
	public void RestoreName()
	{
		renamed = "";
	}

	/// <summary>
	/// A non-empty custom name wins, then the pictogram's own name. Null is returned when the
	/// pictogram is missing.
	/// </summary>
	public string GetName()
	{
		if (!string.IsNullOrEmpty(renamed))
			return renamed;
		else
        {
			if(Data.pictograms.ContainsKey(pictogramID))
				return Data.pictograms[pictogramID].GetName();
        }
		return null;
	}

	public int GetID()
	{
		return id;
	}

	/// <summary>
	/// Moves id to sit just before insertBefore. Moving A before C in [A,B,C,D] inserts first,
	/// giving [A,B,A,C,D], then removes index 0, giving [B,A,C,D]. Moving D before B removes first,
	/// giving [A,B,C], then inserts at 1, giving [A,D,B,C].
	/// </summary>
	public void ChangePosition(int id, int insertBefore)
	{
		int i1 = Children.FindIndex(o=>o==id), i2 = Children.FindIndex(o=>o==insertBefore);
		if(i1 >= 0 && i2 >= 0)
		{
            if (i1 < i2)
            {
                Children.Insert(i2, id);
                Children.RemoveAt(i1);
            }
            else
            {
                Children.RemoveAt(i1);
                Children.Insert(i2, id);
            }
		}
	}

	/// <summary>
	/// Swaps two children. The higher index is removed first so the lower one stays valid. For
	/// [A,B,C], swapping A and C produces [C,B,A].
	/// </summary>
	public void ChangeOrder(int id1, int id2)
	{
		int i1 = Children.FindIndex(o=>o==id1), i2 = Children.FindIndex(o=>o==id2);
		if(i1 >= 0 && i2 >= 0)
		{
            if (i1 < i2)
            {
                Children.RemoveAt(i2);
                Children.RemoveAt(i1);
                Children.Insert(i1, id2);
                Children.Insert(i2, id1);
            }
            else
            {
                Children.RemoveAt(i1);
                Children.RemoveAt(i2);
                Children.Insert(i2, id1);
                Children.Insert(i1, id2);
            }
		}
	}

	/// <summary>
	/// Adds no duplicate check; the same id can be listed twice.
	/// </summary>
	public void AddChild(int id)
	{
		Children.Add(id);
	}

	public void RemoveChild(int id)
	{
		if (!Children.Remove(id))
		{
			Debug.Log("Nie usunięto! Nie ma takiego indeksu!");
		}
	}

	/// <summary>
	/// Prunes as it reads: dangling child ids and children whose pictogram is missing are deleted
	/// from the tree and from this list. The i-- makes the loop recheck the element that moved into
	/// slot i.
	/// </summary>
	public List<object> GetChildrenInits(bool onlyVisibles = false)
	{
		List<object> inits = new List<object>();
		for(int i=0;i<Children.Count;i++)
		{
            if (drt.references.ContainsKey(Children[i]))
            {
                var reference = drt.references[Children[i]];
                if (Data.pictograms.ContainsKey(reference.pictogramID))
                {
                    if (onlyVisibles)
                    {
                        if (reference.visible)
                            inits.Add(reference);
                    }
                    else
                        inits.Add(reference);
                }
                else
                {
                    drt.RemoveReference(reference.id);
                    Children.RemoveAt(i);
                    i--;
                }
            }
            else
            {
                drt.RemoveReference(Children[i]);
                Children.RemoveAt(i);
                i--;
            }
		}
		return inits;
	}

	public int GetPictogramID()
	{
		return pictogramID;
	}
	public int GetReferenceID()
	{
		return id;
	}
	public bool IsPictogram()
	{
		return false;
	}
}
