/*
 * Models one pictogram node in a graph held in the shared Data.pictograms dictionary, where each
 * node keeps its parent and child ids and links are written on both sides. Custom pictograms are
 * edited in place. For the others, added parents and synonyms are recorded in
 * Data.customData.changes, and verb, adjective and noun forms go into Data.customData dictionaries
 * that take priority over the current language tables in Data.pLanguage[Data.CurrentLang]. Most
 * setters change these structures and then call Data.Save. When the pictogram's own image file is
 * missing, image lookups follow altImagePic to a descendant's image. The classes at the end hold
 * the per-language tables and the verb, noun and adjective forms, with their JSON conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using UnityEngine;

public class Pictogram : IPictogramElement, IInitData
{
	/// <summary>
	/// Key of this pictogram in Data.pictograms; IsCustom treats any negative value as custom.
	/// </summary>
	public int id;
	public string name;
	public string description;
	public string adnotations;
	/// <summary>
	/// File name passed to the ImageUtility path functions; for non-custom pictograms built from
	/// JSON, the directory and extension are stripped.
	/// </summary>
	public string image;
	/// <summary>
	/// Returned by GetTreshold only while this pictogram's own 50-size image file exists.
	/// </summary>
	public float image_treshold;
	public int type;
	/// <summary>
	/// Byte lengths of the stored image sizes; GetSmllstImgSize reads the first entry and
	/// GetBgstImgSize the last.
	/// </summary>
	public List<int> imagesizes;

	public int oryginalID;
	public string author;
	public string version;
	/// <summary>
	/// Id of a descendant whose image stands in when this pictogram has none; set by
	/// FindImageInChildren and followed recursively by GetImage, GetTreshold and GetImagesizes.
	/// </summary>
	private int? altImagePic = null;

	public int? AltImagePic
	{
		get { return altImagePic; }
		set { altImagePic = value; }
	}

	/// <summary>
	/// Private but marked SerializeField, so JsonUtility still reads and writes it; GetSynonyms
	/// uses it only when the language table has no entry for this id.
	/// </summary>
	[SerializeField] private List<string> Synonyms = new List<string>();
	public Dictionary<int, int> Suggestions = new Dictionary<int, int>();
	/// <summary>
	/// Parents and Children hold ids into Data.pictograms; AddParentApply and RemoveParentApply
	/// update both sides of a link.
	/// </summary>
	public List<int> Parents = new List<int>();
	public List<int> Children = new List<int>();
	public bool visible = true;

	public Pictogram()
	{
		
	}

	/// <summary>
	/// Gives a new pictogram its id, stamps the author from the "USER_ID" PlayerPrefs entry and
	/// sets a fresh version string.
	/// </summary>
	public void SetOryginalID(int id)
	{
		this.id = id;
		oryginalID = id;
		author = PlayerPrefs.GetString("USER_ID");
		version = CommonManager.GetUniqueString();
	}

	/// <summary>
	/// JsonUtility overwrites fields by name, so JSON keys must match the field names; IsCustom
	/// then uses the id just read, and an image like "a/b.png" becomes "b".
	/// </summary>
	public Pictogram(JSONObject json)
	{
		JsonUtility.FromJsonOverwrite(json.ToString(), this);
		if (!IsCustom() && !string.IsNullOrEmpty(image))
		{
			image = Path.GetFileNameWithoutExtension(image);
		}
	}

	/// <summary>
	/// Serializes the whole object with JsonUtility and then drops the link lists on request;
	/// GetResourceSize drops both.
	/// </summary>
	public JSONObject GetJson(bool noChildren = false, bool noParents = false)
	{
		JSONObject picObject = new JSONObject(JsonUtility.ToJson(this));
		if (noChildren)
		{
			picObject.RemoveField("Children");
		}

		if (noParents)
		{
			picObject.RemoveField("Parents");
		}
		return picObject;
	}

	/// <summary>
	/// Keeps the order of Children; with onlyVisibles set, children whose visible flag is false are
	/// skipped.
	/// </summary>
	public List<Pictogram> GetChildren(bool onlyVisibles = false)
	{
		List<Pictogram> children = new List<Pictogram>();
		for (int i = 0; i < Children.Count; i++)
		{
			Pictogram child = Data.pictograms[Children[i]];
			if (!onlyVisibles || child.visible)
			{
				children.Add(child);
			}
		}

		return children;
	}

	public int GetID()
	{
		return id;
	}

	/// <summary>
	/// Same lookup and filtering as GetChildren, returned as a list of object.
	/// </summary>
	public List<object> GetChildrenInits(bool onlyVisibles = false)
	{
		List<object> children = new List<object>();
		for (int i = 0; i < Children.Count; i++)
		{
			Pictogram child = Data.pictograms[Children[i]];
			if (!onlyVisibles || child.visible)
			{
				children.Add(child);
			}
		}

		return children;
	}

	/// <summary>
	/// Returns every child, ignoring the visible flag.
	/// </summary>
	public List<Pictogram> GetPictograms()
	{
		List<Pictogram> picts = new List<Pictogram>();
		for (int i = 0; i < Children.Count; i++)
		{
			picts.Add(Data.pictograms[Children[i]]);
		}

		return picts;
	}

	/// <summary>
	/// Takes an id from the custom counter, registers the child in both Data.pictograms and
	/// customPictograms, then AddParent links it under this pictogram and saves.
	/// </summary>
	public int AddNewChild()
	{
		int newID = Data.customData.GetCounter();
		Pictogram newChild = new Pictogram();
		newChild.SetOryginalID(newID);
		Data.pictograms.Add(newID, newChild);
		Data.customData.customPictograms.Add(newChild.id, newChild);
		newChild.AddParent(this.id);
		return newChild.id;
	}

	/// <summary>
	/// The source json loses its Children and Parents fields first, so the caller's object is
	/// changed and the child starts unlinked. With newAuthor false, the author, version and
	/// oryginalID read from the JSON are kept and only the id is replaced.
	/// </summary>
	public int AddNewChild(JSONObject json, Texture2D texture = null, bool newAuthor = true)
	{
		json.RemoveField("Children");
		json.RemoveField("Parents");
		int newID = Data.customData.GetCounter();
		Pictogram newChild = new Pictogram(json);
		if (newAuthor)
		{
			newChild.SetOryginalID(newID);
		}
		else
		{
			newChild.id = newID;
		}

		Data.pictograms.Add(newID, newChild);
		Data.customData.customPictograms.Add(newChild.id, newChild);
		newChild.AddParent(this.id);

		if (texture != null)
		{
			// The texture is applied only after the child is registered and linked.
			ImageEditor.SetImage(newChild, texture);
		}

		return newChild.id;
	}

	/// <summary>
	/// Adds the file length of the 50-size image, then that of the best path found for size 1000,
	/// then the size of the JSON without links. The larger file is checked only if a 50-size path
	/// exists, and GetImage may resolve to a substitute image through altImagePic.
	/// </summary>
	public long GetResourceSize()
	{
		string imageName = GetImage();
		long size = 0;

		string imagePath = ImageUtility.GetImagePath(imageName, ImageUtility.ImageSize._50);

		if (imagePath != null)
		{
			FileInfo imageFile = new FileInfo(imagePath);
			size += imageFile.Length;

			imagePath = ImageUtility.GetBestImagePath(imageName, ImageUtility.ImageSize._1000);

			if (imagePath != null)
			{
				imageFile = new FileInfo(imagePath);
				size += imageFile.Length;
			}
		}

		size += GetJson(true, true).ToString().GetSizeOf();

		return size;
	}

	public void ConnectPictogram()
	{
		Data.ConnectPictogram(this);
	}

	/// <summary>
	/// Parent ids that are unknown or already linked are ignored, so a repeated call changes
	/// nothing and does not save.
	/// </summary>
	public void AddParent(int newParent)
	{
		if (Data.pictograms.ContainsKey(newParent) && !Parents.Contains(newParent))
		{
			//if the element is custom so new parent can be add dirrectly
			if (Data.IsCustom(id))
			{
				AddParentApply(newParent);
			}
			else //if not new parent must be stored in changes 
			{
				//if no changes for the element yet so it have to be registered
				if (!Data.customData.changes.ContainsKey(id))
				{
					// For non-custom pictograms the new parent is also recorded in changes;
					// IsParentRemovable and RemoveParent rely on this list.
					Data.customData.changes.Add(id, new CustomChanges(id));
					Data.customData.changes[id].newParents.Add(newParent);
				}
				else //just add
				{
					if (!Data.customData.changes[id].newParents.Contains(newParent))
					{
						Data.customData.changes[id].newParents.Add(newParent);
					}
				}
				AddParentApply(newParent);
			}
			Data.Save();
		}
	}

	/// <summary>
	/// Adds to the parent's Children only if absent but appends to Parents unconditionally, so
	/// callers check for duplicates first.
	/// </summary>
	private void AddParentApply(int newParent)
	{
		Pictogram parent = Data.pictograms[newParent];
		if (!parent.Children.Contains(id))
		{
			parent.Children.Add(id);
		}
		Parents.Add(newParent);
	}

	/// <summary>
	/// Hands off to the child's RemoveParent so the removal rules stay in one place; returns false
	/// if child is not listed here or is unknown.
	/// </summary>
	public bool RemoveChild(int child, bool removeIfCustomAndNoParents = false)
	{
		return Children.Contains(child) && Data.pictograms.ContainsKey(child) ? Data.pictograms[child].RemoveParent(id, removeIfCustomAndNoParents) : false;
	}

	/// <summary>
	/// Custom pictograms unlink directly and may delete themselves once no parents remain.
	/// Non-custom ones change only when a changes entry exists: the parent is dropped from
	/// newParents, and then the link is removed. Otherwise nothing happens and false is returned.
	/// </summary>
	public bool RemoveParent(int parent, bool removeIfCustomAndNoParents = false)
	{
		bool result = false;
		//If element is custom we delet immediately
		if (Data.IsCustom(id))
		{
			Debug.Log("Data.IsCustom(id)");
			result = RemoveParentApply(parent);
			if (removeIfCustomAndNoParents && Parents.Count == 0)
			{
				RemovePictogram();
			}
			Data.Save();
		}
		else
			if (Data.customData.changes.ContainsKey(id))
			{
				Debug.Log("Data.customData.changes.ContainsKey(id)");
				Data.customData.changes[id].newParents.Remove(parent);
				// Runs before unlinking, so an entry left with no parents, image or synonyms is
				// discarded.
				CheckChangesRemove();
				result = RemoveParentApply(parent);
				Data.Save();
			}

		return result;
	}

	private bool RemoveParentApply(int parent)
	{
		// After removing this id from the parent's children, the parent looks for a new substitute
		// image if its image resolves to null and it was pointing at this pictogram.
		if (Data.pictograms.ContainsKey(parent) &&
			Data.pictograms[parent].Children.Remove(id) &&
			Data.pictograms[parent].GetImage() == null &&
			Data.pictograms[parent].AltImagePic == id)
		{
			Data.pictograms[parent].FindImageInChildren();
		}
		// The return value reports whether parent was in this pictogram's Parents list.
		return Parents.Remove(parent);
	}

	/// <summary>
	/// Requires an existing changes entry for id and deletes it once every recorded change is
	/// empty.
	/// </summary>
	private void CheckChangesRemove()
	{
		CustomChanges custom = Data.customData.changes[id];

		if (custom.newParents.Count == 0 && string.IsNullOrEmpty(custom.newImage) && custom.Synonyms.Count == 0)
		{
			Data.customData.changes.Remove(id);
		}
	}

	/// <summary>
	/// Deletes the own image file, unlinks from every parent, then handles the children. It finally
	/// removes the id from every registry and form table and calls ClearMissingsInViews.
	/// </summary>
	public void RemovePictogram()
	{
		if (!string.IsNullOrEmpty(image))
		{
			ImageUtility.DeleteImageFile(image);
		}

		// Always passes Parents[0] because each successful removal shrinks the list; the number of
		// passes is fixed before the loop starts.
		for (int i = Parents.Count - 1; i >= 0; i--)
		{
			RemoveParent(Parents[0]);
		}

		// Runs backwards because RemoveParent takes entries out of Children. A custom parent
		// deletes a child whose only parent is this one and unlinks the rest.
		for (int i = Children.Count - 1; i >= 0; i--)
		{
			if (IsCustom() && Data.pictograms[Children[i]].Parents.Count == 1)
			{
				Data.pictograms[Children[i]].RemovePictogram();
			}
			else
			{
				Data.pictograms[Children[i]].RemoveParent(id);
			}
		}

		Data.pictograms.Remove(id);
		Data.customData.customPictograms.Remove(id);
		Data.customData.Verbs.Remove(id);
		Data.customData.Nouns.Remove(id);
		Data.customData.Adjectives.Remove(id);
		Data.customData.ClearMissingsInViews();
	}

	public bool HasChildren()
	{
		return Children.Count > 0;
	}

	/// <summary>
	/// Duplicates without parent links and then places the copy under newParent; int.MaxValue is
	/// passed through as the failure value.
	/// </summary>
	public int DuplicatePictogram(int newParent, bool withChildren = true, bool copyImageFile = true)
	{
		int result = DuplicatePictogram(false, withChildren, copyImageFile);
		if (result != int.MaxValue)
		{
			Data.pictograms[result].AddParent(newParent);
		}

		return result;
	}

	/// <summary>
	/// !!!!!!!!!!!!!!!!ONLY FOR COPYING TO CUSTOM!!!!!!!!!!!!!!!!!
	/// </summary>
	public int DuplicatePictogram(bool withParents = false, bool withChildren = true, bool copyImageFile = true)
	{
		//Increase counter
		int newID = Data.customData.GetCounter();

		//Create new pictogram
		Pictogram newPic = this.Copy(newID, withChildren, withParents, copyImageFile);

		//Conect it with new Pictogram
		if (Data.ConnectPictogram(newPic))
		{
			//If copy original image 
			if (copyImageFile && !string.IsNullOrEmpty(newPic.image))
			{
				//Get new image name
				string name = newID + ".jpg";

				//If image is server
				if (ImageUtility.ServerImagesReco(newPic.image))
				{
                    //Copy all sizes of image from server folder to corresponding custom folder
                    if (PictogramComposer.self.Texture != null) {
						// With a texture in the composer, the image is written from it instead of
						// copying server files.
						ImageEditor.SetImage(newPic, PictogramComposer.self.Texture);
					}
					else {
						// Rebuilds imagesizes in size-index order from the byte length of each
						// server file; sizes with no file are skipped, so the list can be shorter
						// than ImageSizesPaths.
						newPic.imagesizes = new List<int>(ImageUtility.ImageSizesPaths.Length);
						for (int i = 0; i < ImageUtility.ImageSizesPaths.Length; i++)
						{
							string oryginalPath = ImageUtility.GetServerImagePath(newPic.image, (ImageUtility.ImageSize)i);
							if (File.Exists(oryginalPath))
							{
								// Copies are named from newID, so newID 12 gives "12.jpg" in each
								// size's custom folder.
								string newPath = ImageUtility.GetCustomImagePath(name, (ImageUtility.ImageSize)i);
								IO.CopyFile(oryginalPath, newPath);
								newPic.imagesizes.Add(IO.BytesFromFile(oryginalPath).Length);
							}
						}
					}
                }
                else
				{
                    //Else copy all sizes from custom folder to custom folder but with new reference
                    for (int i = 0; i < ImageUtility.ImageSizesPaths.Length; i++)
					{
						// Custom-to-custom copies keep the imagesizes list that Copy already took
						// over.
						string oryginalPath = ImageUtility.GetCustomImagePath(newPic.image, (ImageUtility.ImageSize)i);
						if (File.Exists(oryginalPath))
						{
							string newPath = ImageUtility.GetCustomImagePath(name, (ImageUtility.ImageSize)i);
							IO.CopyFile(oryginalPath, newPath);
						}
					}
				}

				//Set new image reference
				newPic.image = name;
			}

			//Save changes and return id of new pictogram
			Data.Save();
			// Save happens only after the image reference is switched to the new name.
			return newID;
		}

		// Returned when Data.ConnectPictogram rejects the copy; no image files are copied in that
		// case.
		return int.MaxValue;
	}

	public bool IsCustom()
	{
		// Negative ids mark custom pictograms.
		return id < 0;
	}

	public bool IsVerb()
	{
		// IsVerb, IsNoun and IsAdjective are true if either the current language table or the
		// custom table has an entry for this id.
		return Data.pLanguage[Data.CurrentLang].Verbs.ContainsKey(id) || Data.customData.Verbs.ContainsKey(id);
	}

	public bool IsNoun()
	{
		return Data.pLanguage[Data.CurrentLang].Nouns.ContainsKey(id) || Data.customData.Nouns.ContainsKey(id);
	}

	public bool IsAdjective()
	{
		return Data.pLanguage[Data.CurrentLang].Adjectives.ContainsKey(id) || Data.customData.Adjectives.ContainsKey(id);
	}

	public bool IsParentRemovable(int parent)
	{
		// Follows the same conditions under which RemoveParent actually unlinks.
		return Data.IsCustom(id) || (Data.customData.changes.ContainsKey(id) && Data.customData.changes[id].newParents.Contains(parent));
	}

	/// <summary>
	/// For non-custom pictograms, user-added synonyms come first. The language table's list follows
	/// if it has this id; otherwise the own Synonyms field is used.
	/// </summary>
	public List<string> GetSynonyms()
	{
		List<string> result = new List<string>();

		if (!IsCustom())
		{
			if (Data.customData.changes.ContainsKey(id))
			{
				result.AddRange(Data.customData.changes[id].Synonyms);
			}
		}

		if (Data.pLanguage[Data.CurrentLang].Synonyms.ContainsKey(id))
		{
			result.AddRange(Data.pLanguage[Data.CurrentLang].Synonyms[id]);
		}
		else
		{
			result.AddRange(Synonyms);
		}

		return result;
	}

	#region VERB

	/// <summary>
	/// Looks up the custom table first, then the language table, and falls back to GetName when
	/// neither has conID.
	/// </summary>
	public string GetConjugation(int conID)
	{
		if (Data.customData.Verbs.ContainsKey(id) && Data.customData.Verbs[id].Conjugations.ContainsKey(conID))
		{
			return Data.customData.Verbs[id].Conjugations[conID];
		}
		else
			if (Data.pLanguage[Data.CurrentLang].Verbs.ContainsKey(id) && Data.pLanguage[Data.CurrentLang].Verbs[id].Conjugations.ContainsKey(conID))
			{
				return Data.pLanguage[Data.CurrentLang].Verbs[id].Conjugations[conID];
			}

		return GetName();
	}

	/// <summary>
	/// Language forms go in first and custom ones overwrite them, so language {1:"a",2:"b"} with
	/// custom {2:"c"} gives {1:"a",2:"c"}.
	/// </summary>
	public Dictionary<int, string> GetConjugations()
	{
		Dictionary<int, string> conjugations = new Dictionary<int, string>();

		if (Data.pLanguage[Data.CurrentLang].Verbs.ContainsKey(id))
		{
			foreach (KeyValuePair<int, string> c in Data.pLanguage[Data.CurrentLang].Verbs[id].Conjugations)
			{
				conjugations[c.Key] = c.Value;
			}
		}

		if (Data.customData.Verbs.ContainsKey(id))
		{
			foreach (KeyValuePair<int, string> c in Data.customData.Verbs[id].Conjugations)
			{
				conjugations[c.Key] = c.Value;
			}
		}

		return conjugations;
	}

	#endregion

	#region NOUN

	/// <summary>
	/// Custom entry first, then language; 1 is returned when neither has this id.
	/// </summary>
	public int GetNounIndex()
	{
		if (Data.customData.Nouns.ContainsKey(id))
		{
			return Data.customData.Nouns[id].NounID;
		}
		else
			if (Data.pLanguage[Data.CurrentLang].Nouns.ContainsKey(id))
			{
				return Data.pLanguage[Data.CurrentLang].Nouns[id].NounID;
			}

		return 1;
	}

	#endregion

	#region ADJECTIVE

	/// <summary>
	/// Same lookup order and name fallback as GetConjugation.
	/// </summary>
	public string GetAdjectiveForm(int adjID)
	{
		if (Data.customData.Adjectives.ContainsKey(id) && Data.customData.Adjectives[id].Values.ContainsKey(adjID))
		{
			return Data.customData.Adjectives[id].Values[adjID];
		}
		else
			if (Data.pLanguage[Data.CurrentLang].Adjectives.ContainsKey(id) && Data.pLanguage[Data.CurrentLang].Adjectives[id].Values.ContainsKey(adjID))
			{
				return Data.pLanguage[Data.CurrentLang].Adjectives[id].Values[adjID];
			}

		return GetName();
	}

	/// <summary>
	/// Merged like GetConjugations, with custom values winning on equal keys.
	/// </summary>
	public Dictionary<int, string> GetAdjectiveForms()
	{
		Dictionary<int, string> forms = new Dictionary<int, string>();

		if (Data.pLanguage[Data.CurrentLang].Adjectives.ContainsKey(id))
		{
			foreach (KeyValuePair<int, string> form in Data.pLanguage[Data.CurrentLang].Adjectives[id].Values)
			{
				forms[form.Key] = form.Value;
			}
		}

		if (Data.customData.Adjectives.ContainsKey(id))
		{
			foreach (KeyValuePair<int, string> form in Data.customData.Adjectives[id].Values)
			{
				forms[form.Key] = form.Value;
			}
		}

		return forms;
	}

	#endregion

	#region SETTERS

	/// <summary>
	/// Does nothing if the name is unchanged. Unless the composer reports edited forms, every known
	/// conjugation and adjective form is overwritten with the new name in the custom tables. The
	/// keys are copied to a list first because SetConjugation writes into the tables being read.
	/// </summary>
	public void SetName(string newName)
	{
		if (newName != name)
		{
			name = newName;

			if (!PictogramComposer.formsChanged)
			{
				List<int> keys;

				if (IsVerb())
				{
					keys = GetConjugations().Keys.ToList();

					for (int i = 0; i < keys.Count; i++)
					{
						SetConjugation(keys[i], newName);
					}
				}

				if (IsAdjective())
				{
					keys = GetAdjectiveForms().Keys.ToList();

					for (int i = 0; i < keys.Count; i++)
					{
						SetAdjectiveForm(keys[i], newName);
					}
				}
			}

			Data.Save();
		}
	}

	/// <summary>
	/// A name from the current language table overrides the field; a null result becomes "unnamed".
	/// </summary>
	public string GetName()
	{
		string result;
		if (Data.pLanguage[Data.CurrentLang].Names.ContainsKey(id))
		{
			result = Data.pLanguage[Data.CurrentLang].Names[id];
		}
		else
		{
			result = name;
		}

		return result ?? "unnamed";
	}

	/// <summary>
	/// The custom path adds without a duplicate check and renews version. The other path rejects
	/// only synonyms already in changes and returns false for those.
	/// </summary>
	public bool AddSynonym(string synonym)
	{
		if (Data.IsCustom(id))
		{
			version = CommonManager.GetUniqueString();
			Synonyms.Add(synonym);
			Data.Save();
			return true;
		}
		else
		{
			if (!Data.customData.changes.ContainsKey(id))
			{
				Data.customData.changes.Add(id, new CustomChanges(id));
			}
			else
			{
				if (Data.customData.changes[id].Synonyms.Contains(synonym))
				{
					return false;
				}
			}

			Data.customData.changes[id].Synonyms.Add(synonym);

			Data.Save();
		}

		return true;
	}

	/// <summary>
	/// Non-custom pictograms can only lose synonyms added through changes; language synonyms stay,
	/// and false is returned when no changes entry exists.
	/// </summary>
	public bool RemoveSynonym(string synonym)
	{
		if (IsCustom())
		{
			version = CommonManager.GetUniqueString();

			bool removed = Synonyms.Remove(synonym);
			Data.Save();
			if (!removed) Debug.Log("Wrong in list");

			return removed;
		}
		else
		{
			Debug.Log("NULL!!");
			if (Data.customData.changes.ContainsKey(id))
			{
				bool removed = Data.customData.changes[id].Synonyms.Remove(synonym);
				CheckChangesRemove();
				Data.Save();

				return removed;
			}
		}

		return false;
	}

	/// <summary>
	/// Creates the custom Verb on first use and overwrites any existing text for conjugationID.
	/// </summary>
	public void SetConjugation(int conjugationID, string conjugation)
	{
		if (!Data.customData.Verbs.ContainsKey(id)) Data.customData.Verbs.Add(id, new Verb());

		Data.customData.Verbs[id].Conjugations[conjugationID] = conjugation;

		version = CommonManager.GetUniqueString();

		Data.Save();
	}

	/// <summary>
	/// Removes only a custom conjugation. An emptied Verb is dropped, so IsVerb depends on the
	/// language table afterwards.
	/// </summary>
	public bool RemoveConjugations(int conjugationID)
	{
		bool res = false;
		if (Data.customData.Verbs.ContainsKey(id))
		{
			version = CommonManager.GetUniqueString();
			res = Data.customData.Verbs[id].Conjugations.Remove(conjugationID);

			if (Data.customData.Verbs[id].IsEmpty())
			{
				Data.customData.Verbs.Remove(id);
			}

			Data.Save();
		}

		return res;
	}

	/// <summary>
	/// Removes the first conjugation whose text equals conjugation, in dictionary enumeration
	/// order.
	/// </summary>
	public bool RemoveConjugations(string conjugation)
	{
		bool res = false;

		if (Data.customData.Verbs.ContainsKey(id))
		{
			int conjugationID = 0;
			bool contained = false;
			foreach (KeyValuePair<int, string> conj in Data.customData.Verbs[id].Conjugations)
			{
				if (conj.Value == conjugation)
				{
					conjugationID = conj.Key;
					contained = true;
					break;
				}
			}

			if (contained)
			{
				res = Data.customData.Verbs[id].Conjugations.Remove(conjugationID);
				version = CommonManager.GetUniqueString();
				Data.Save();
			}

			if (Data.customData.Verbs[id].IsEmpty())
			{
				Data.customData.Verbs.Remove(id);
			}
		}

		return res;
	}

	/// <summary>
	/// Creates the custom Adjective on first use and overwrites the form for adjID.
	/// </summary>
	public void SetAdjectiveForm(int adjID, string form)
	{
		if (!Data.customData.Adjectives.ContainsKey(id)) Data.customData.Adjectives.Add(id, new Adjective());

		Data.customData.Adjectives[id].Values[adjID] = form;

		version = CommonManager.GetUniqueString();

		Data.Save();
	}

	/// <summary>
	/// Drops the custom Adjective once it is empty; version is renewed and data saved even when
	/// nothing was removed.
	/// </summary>
	public bool RemoveAdjectiveForm(int adjID)
	{
		bool res = false;

		if (Data.customData.Adjectives.ContainsKey(id))
		{
			res = Data.customData.Adjectives[id].Values.Remove(adjID);

			if (Data.customData.Adjectives[id].IsEmpty())
			{
				Data.customData.Adjectives.Remove(id);
			}
		}

		version = CommonManager.GetUniqueString();

		Data.Save();

		return res;
	}

	/// <summary>
	/// Creates the custom Noun or updates its index in place.
	/// </summary>
	public void SetNoun(int nounID)
	{
		if (!Data.customData.Nouns.ContainsKey(id))
		{
			Data.customData.Nouns.Add(id, new Noun(nounID));
		}
		else
		{
			Data.customData.Nouns[id].SetNounID(nounID);
		}

		version = CommonManager.GetUniqueString();

		Data.Save();
	}

	/// <summary>
	/// Removes only the custom noun entry; a language entry still makes IsNoun true.
	/// </summary>
	public bool RemoveNoun()
	{
		bool res = false;

		if (Data.customData.Nouns.ContainsKey(id))
		{
			res = Data.customData.Nouns.Remove(id);
		}

		version = CommonManager.GetUniqueString();

		Data.Save();

		return res;
	}

	#endregion

	/// <summary>
	/// Takes a fresh counter id and delegates.
	/// </summary>
	private Pictogram Copy(bool withChildren = false, bool withParents = false)
	{
		int newID = Data.customData.GetCounter();
		return Copy(newID, withChildren, withParents);
	}

	/// <summary>
	/// Builds the copy from resolved values, so it gets the displayed name, a possibly substituted
	/// image and the merged synonyms. Links are copied as id lists only, without updating the other
	/// side. Grammatical forms are written into the custom tables under the new id.
	/// </summary>
	private Pictogram Copy(int newID, bool withChildren = false, bool withParents = false, bool copyImageFile = true)
	{
		Pictogram result = new Pictogram();

		result.name = GetName();
		result.description = this.description;
		result.adnotations = this.adnotations;

		if (copyImageFile)
		{
			result.image = GetImage();
			result.imagesizes = GetImagesizes();
		}

		result.SetOryginalID(newID);
		result.visible = true;
		result.type = type;
		if (withParents)
		{
			result.Parents = new List<int>(Parents);
		}
		if (withChildren)
		{
			result.Children = new List<int>(Children);
		}
		result.Suggestions = new Dictionary<int, int>(Suggestions);
		result.Synonyms = new List<string>(GetSynonyms());

		CopyAdjective(this.id, result.id);
		CopyVerb(this.id, result.id);
		CopyNoun(this.id, result.id);

		return result;
	}

	public int GetBgstImgSize()
	{
		// 0 when no sizes are recorded.
		if (imagesizes == null || imagesizes.Count == 0)
		{
			return 0;
		}

		return imagesizes.Last();
	}

	public int GetSmllstImgSize()
	{
		if (imagesizes == null || imagesizes.Count == 0)
		{
			return 0;
		}

		return imagesizes.First();
	}

	/// <summary>
	/// The language entry is copied first and the custom one merged over it, so custom values win;
	/// an existing target entry is replaced when the language has one.
	/// </summary>
	public void CopyAdjective(int fromPicID, int toPicID)
	{
		if (Data.pLanguage[Data.CurrentLang].Adjectives.ContainsKey(fromPicID))
		{
			Data.customData.Adjectives[toPicID] = new Adjective(Data.pLanguage[Data.CurrentLang].Adjectives[fromPicID]);
		}

		if (Data.customData.Adjectives.ContainsKey(fromPicID))
		{
			if (Data.customData.Adjectives.ContainsKey(toPicID))
			{
				Data.customData.Adjectives[toPicID].AddRange(Data.customData.Adjectives[fromPicID]);
			}
			else
			{
				Data.customData.Adjectives[toPicID] = new Adjective(Data.customData.Adjectives[fromPicID]);
			}
		}
	}

	public void CopyVerb(int fromPicID, int toPicID)
	{
		if (Data.pLanguage[Data.CurrentLang].Verbs.ContainsKey(fromPicID))
		{
			Data.customData.Verbs[toPicID] = new Verb(Data.pLanguage[Data.CurrentLang].Verbs[fromPicID]);
		}

		if (Data.customData.Verbs.ContainsKey(fromPicID))
		{
			if (Data.customData.Verbs.ContainsKey(toPicID))
			{
				Data.customData.Verbs[toPicID].AddRange(Data.customData.Verbs[fromPicID]);
			}
			else
			{
				Data.customData.Verbs[toPicID] = new Verb(Data.customData.Verbs[fromPicID]);
			}
		}
	}

	/// <summary>
	/// Only one source is copied, the custom noun taking priority over the language noun.
	/// </summary>
	public void CopyNoun(int fromPicID, int toPicID)
	{
		if (Data.customData.Nouns.ContainsKey(fromPicID))
		{
			Data.customData.Nouns[toPicID] = new Noun(Data.customData.Nouns[fromPicID]);
		}
		else
			if (Data.pLanguage[Data.CurrentLang].Nouns.ContainsKey(fromPicID))
			{
				Data.customData.Nouns[toPicID] = new Noun(Data.pLanguage[Data.CurrentLang].Nouns[fromPicID]);
			}
	}

	/// <summary>
	/// Uses the own threshold when the own 50-size file exists, otherwise the substitute's
	/// recursively, and 0.4 when neither applies.
	/// </summary>
	public float GetTreshold()
	{
		if (!string.IsNullOrEmpty(this.image) &&
			File.Exists(ImageUtility.GetImagePath(this.image, ImageUtility.ImageSize._50)))
		{
			return image_treshold;
		}
		else
			if (this.altImagePic != null && Data.pictograms.ContainsKey((int) altImagePic))
			{
			return Data.pictograms[(int) this.altImagePic].GetTreshold();
			}

		return 0.4f;
	}

	/// <summary>
	/// The own image counts only if its 50-size file is on disk; otherwise the altImagePic chain is
	/// followed, and null is returned when that fails.
	/// </summary>
	public string GetImage()
	{
		string im = null;
		if (!String.IsNullOrEmpty(this.image) &&
			File.Exists(ImageUtility.GetImagePath(this.image, ImageUtility.ImageSize._50)))
		{
			im = image;
		}
		else if (altImagePic != null && Data.pictograms.ContainsKey((int) altImagePic))
		{
			im = Data.pictograms[(int) altImagePic].GetImage();
		}

		return im;
	}

	/// <summary>
	/// Returns a copy of the own list; falls back to the substitute only when imagesizes is null,
	/// not when it is empty.
	/// </summary>
	public List<int> GetImagesizes()
	{
		List<int> sizes = null;
		if (imagesizes != null)
		{
			sizes = new List<int>(imagesizes.Count);
			foreach (int i in imagesizes)
			{
				sizes.Add(i);
			}
		}
		else if (altImagePic != null && Data.pictograms.ContainsKey((int) altImagePic))
		{
			sizes = Data.pictograms[(int) altImagePic].GetImagesizes();
		}

		return sizes;
	}

	/// <summary>
	/// Finds pictogram with image and sets it as reference to set image for a pictogram without image
	/// </summary>
	public void FindImageInChildren()
	{
		//Create queue
		Queue queue = new Queue(Children);

		//Process queue
		while (queue.Count > 0)
		{
			//Get child ID
			int child = (int) queue.Dequeue();

			//If child pictogram has an image and it's not custom
			if (!string.IsNullOrEmpty(Data.pictograms[child].GetImage()) && !Data.pictograms[child].IsCustom())
			{
				//Set child ID as reference
				altImagePic = child;
				return;
			}
			else
			{
				//Process all children
				foreach (int ch in Data.pictograms[child].Children)
				{
					// Breadth-first: descendants are queued only below children that do not
					// qualify. If none qualifies, altImagePic keeps its old value.
					queue.Enqueue(ch);
				}
			}
		}
	}

	/// <summary>
	/// Follows the first parent up to a pictogram with none and reverses the list, so if A is
	/// parent of B and B of C, C gives [A, B].
	/// </summary>
	public List<int> GetParentsPath()
	{
		List<int> path = new List<int>();

		int current = this.id;

		while (Data.pictograms[current].Parents.Count > 0)
		{
			current = Data.pictograms[current].Parents[0];
			path.Add(current);
		}

		path.Reverse();

		return path;
	}

	/// <summary>
	/// Swaps the positions of id1 and id2 in Children. The higher index is removed first so the
	/// lower one stays valid: [5,8,9] swapping 5 and 9 becomes [8], then [9,8], then [9,8,5].
	/// </summary>
	public void ChangeOrder(int id1, int id2)
	{
		int id1_Index = Children.FindIndex(o => o == id1);
		int id2_Index = Children.FindIndex(o => o == id2);

		if (id1_Index < id2_Index)
		{
			Children.RemoveAt(id2_Index);
			Children.RemoveAt(id1_Index);
			Children.Insert(id1_Index, id2);
			Children.Insert(id2_Index, id1);
		}
		else
		{
			Children.RemoveAt(id1_Index);
			Children.RemoveAt(id2_Index);
			Children.Insert(id2_Index, id1);
			Children.Insert(id1_Index, id2);
		}

		if (!Data.customData.order.ContainsKey(id))
		{
			Data.customData.order.Add(id, new CustomOrder(id));
		}

		// Stores the Children list object itself, not a copy.
		Data.customData.order[id].children = Children;

		Data.Save();
	}

	/// <summary>
	/// Counts this node plus all descendants recursively; a node reached through two parents is
	/// counted twice.
	/// </summary>
	public int CountPictograms()
	{
		int count = 1;
		for (int i = 0; i < Children.Count; i++)
		{
			count += Data.pictograms[Children[i]].CountPictograms();
		}

		return count;
	}

	public int GetPictogramID()
	{
		return id;
	}

	public int GetReferenceID()
	{
		return -1;
	}

	public bool IsPictogram()
	{
		return true;
	}
}

#region Classes

/// <summary>
/// Per-language tables keyed by pictogram id, read through Data.pLanguage[Data.CurrentLang].
/// </summary>
public class PicLanguage
{
	public Dictionary<int, List<string>>	Synonyms	= new Dictionary<int, List<string>>();
	public Dictionary<int, string>			Names		= new Dictionary<int, string>();
	public Dictionary<int, Verb>			Verbs		= new Dictionary<int, Verb>();
	public Dictionary<int, Adjective>		Adjectives	= new Dictionary<int, Adjective>();
	public Dictionary<int, Noun>			Nouns		= new Dictionary<int, Noun>();
}

/// <summary>
/// Maps a conjugation index to its text.
/// </summary>
public class Verb
{
	public Dictionary<int, string> Conjugations = new Dictionary<int, string>();

	public Verb()
	{

	}

	public Verb(Verb verb)
	{
		AddRange(verb);
	}

	/// <summary>
	/// Reads an array of objects and skips entries without "conjugation_index". The index arrives
	/// as a string and goes through int.Parse, and a repeated index keeps the later text.
	/// </summary>
	public Verb(JSONObject json)
	{
		if (json != null && json.list != null)
		{
			Conjugations = new Dictionary<int, string>(json.list.Count);
			for (int i = 0; i < json.list.Count; i++)
			{
				if (json.list[i].HasField("conjugation_index"))
				{
					int id = int.Parse(json.list[i]["conjugation_index"].str);
					string conj = json.list[i]["name"].str;
					Conjugations[id] = conj;
				}
			}
		}
	}

	/// <summary>
	/// Writes the same shape that the JSON constructor reads, with the index as a string.
	/// </summary>
	public JSONObject GetJson()
	{
		JSONObject result = new JSONObject();

		foreach (KeyValuePair<int, string> conj in Conjugations)
		{
			JSONObject conjugation = new JSONObject();
			conjugation.AddField("conjugation_index", conj.Key.ToString());
			conjugation.AddField("name", conj.Value);

			result.Add(conjugation);
		}

		return result;
	}

	/// <summary>
	/// Overwrites existing keys with the other verb's values; an empty dictionary is first replaced
	/// by one sized for the incoming entries.
	/// </summary>
	public void AddRange(Verb verb)
	{
		if (Conjugations.Count == 0)
		{
			Conjugations = new Dictionary<int, string>(verb.Conjugations.Count);
		}

		foreach (KeyValuePair<int, string> conj in verb.Conjugations)
		{
			Conjugations[conj.Key] = conj.Value;
		}
	}

	public bool IsEmpty()
	{
		return Conjugations.Count == 0;
	}

	public bool IsNotEmpty()
	{
		return Conjugations.Count > 0;
	}
}

public class Noun
{
	public int nounID;

	public int NounID
	{
		get { return nounID; }
	}

	public Noun(Noun noun)
	{
		this.nounID = noun.NounID;
	}

	public Noun(int id)
	{
		this.nounID = id;
	}

	public void SetNounID(int nounID)
	{
		this.nounID = nounID;
	}

	public JSONObject GetJson()
	{
		JSONObject result = new JSONObject();

		result.AddField("nounID", nounID);

		return result;
	}

	public Noun(JSONObject json)
	{
		// The number is read as a float and truncated to int.
		this.nounID = (int) json["nounID"].f;
	}
}

/// <summary>
/// Maps an adjective form index to its text, with the same JSON shape and merge rules as Verb.
/// </summary>
public class Adjective
{
	public Dictionary<int, string> Values = new Dictionary<int, string>();

	public Adjective()
	{

	}

	public Adjective(Adjective adjective)
	{
		AddRange(adjective);
	}

	/// <summary>
	/// Entries without "adjective_index" are skipped, and the index is parsed with int.Parse.
	/// </summary>
	public Adjective(JSONObject json)
	{
		if (json != null && json.list != null)
		{
			Values = new Dictionary<int, string>(json.list.Count);
			for (int i = 0; i < json.list.Count; i++)
			{
				if (json.list[i].HasField("adjective_index"))
				{
					int id = int.Parse(json.list[i]["adjective_index"].str);
					string adj = json.list[i]["name"].str;
					Values[id] = adj;
				}
			}
		}
	}

	public JSONObject GetJson()
	{
		JSONObject result = new JSONObject();

		foreach (KeyValuePair<int, string> val in Values)
		{
			JSONObject value = new JSONObject();
			value.AddField("adjective_index", val.Key.ToString());
			value.AddField("name", val.Value);

			result.Add(value);
		}

		return result;
	}

	public void AddRange(Adjective adjective)
	{
		if (Values.Count == 0)
		{
			Values = new Dictionary<int, string>(adjective.Values.Count);
		}

		foreach (KeyValuePair<int, string> val in adjective.Values)
		{
			Values[val.Key] = val.Value;
		}
	}

	public bool IsEmpty()
	{
		return Values.Count == 0;
	}

	public bool IsNotEmpty()
	{
		return Values.Count > 0;
	}
}

#endregion
