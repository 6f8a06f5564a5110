/*
 * Keeps the sentence bar, an ordered list of pictogram tiles that mirrors the child order of the
 * container, and turns it into text. Adding, moving or removing a tile updates the list and the
 * scene hierarchy, refreshes the placeholder and the suggestions, and then calls ProcessSentence.
 * ProcessSentence walks adjacent pairs of tiles and writes the agreed words into the sentence
 * label. lastAddedPictogram holds the ID of the tile added last, or int.MinValue when there is
 * none, and drives the block on adding the same pictogram twice in a row. Read and AddToFavourites
 * act on the current list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using UI = PELVIREX.UI;

public class SentenceController : MonoBehaviour
{
    public Transform container;
    public Text currentSentence;
    public GameObject displayMessageButton;
    public GameObject placeholderText;
    public GameObject suggestionsContainer;
    public ScrollRect scrollRect;
    public GridLayoutGroup gLayoutGroup;

    /// <summary>
    /// Tiles in bar order. Sentence building, favourites and suggestions all read this list, so it
    /// must match the container's child order.
    /// </summary>
    public List<GameObject> content = new List<GameObject>();
    /// <summary>
    /// Person used for verb conjugation and adjective form. It is reset to 1 on each
    /// ProcessSentence and overwritten by each noun met in a pair.
    /// </summary>
    int lastPerson = 1;
    /// <summary>
    /// ID of the tile added last. int.MinValue means none, so any pictogram may be added next.
    /// </summary>
    public int lastAddedPictogram = int.MinValue;

    /// <summary>
    /// Adds a tile for a reference to the end of the bar. With the block_multiadding variant set to
    /// 1, a second tap on the same ID in a row is ignored unless allowDuplicates is true. The
    /// tile's preferred width equals the scroll view height. The list is updated before the
    /// placeholder and the sentence are refreshed, so both see the new tile.
    /// </summary>
    public void AddToBar(PictogramReference reference, bool allowDuplicates = false)
    {
        if (!View_Main.Instance.sentenceBarVisible)
            return;

        if (Settings.GetVariantsObj("block_multiadding").current == 1 && !allowDuplicates && reference.GetID() == lastAddedPictogram)
            return;

        if (gameObject.activeSelf)
        {
            lastAddedPictogram = reference.GetID();
            GameObject g = Instantiate(PictogramTypes.Instance.imageText, container);
            g.transform.localScale = Vector3.one;
            g.name = reference.GetName();
            g.GetComponent<ContainerElement>().respectHierarchy = false;
            g.GetComponent<ContainerElement>().Init(reference, null, OnClickMethod);
            g.AddComponent<LayoutElement>().preferredWidth = scrollRect.GetComponent<RectTransform>().rect.height;
            g.AddComponent<ElementReplacement>().Initialize(container.gameObject, g, 3, true);
            g.AddComponent<TopBarReplace>();
            if (g.GetComponent<Animator>() == null)
                g.AddComponent<Animator>().runtimeAnimatorController = PictogramTypes.Instance.pulseEnable;
            content.Add(g);
            CheckPlaceholder();
            StartCoroutine(PreparePosition());
            ProcessSentence();
            suggestionsContainer.transform.SetAsLastSibling();
        }
    }


    /// <summary>
    /// Same steps as the reference overload, for a plain pictogram, except that here the repeat
    /// block has no bypass.
    /// </summary>
    public void AddToBar(Pictogram su)
    {
        if (!View_Main.Instance.sentenceBarVisible)
            return;

        if (Settings.GetVariantsObj("block_multiadding").current == 1 && su.GetID() == lastAddedPictogram)
            return;

        if (gameObject.activeSelf)
        {
            lastAddedPictogram = su.GetID();
            GameObject g = Instantiate(PictogramTypes.Instance.imageText, container);
            g.transform.localScale = Vector3.one;
            g.name = su.GetName();
            g.GetComponent<ContainerElement>().respectHierarchy = false;
            g.GetComponent<ContainerElement>().Init(su, null, OnClickMethod);
            g.AddComponent<LayoutElement>().preferredWidth = scrollRect.GetComponent<RectTransform>().rect.height;
            g.AddComponent<ElementReplacement>().Initialize(container.gameObject, g, 3, true);
            g.AddComponent<TopBarReplace>();
            if (g.GetComponent<Animator>() == null)
                g.AddComponent<Animator>().runtimeAnimatorController = PictogramTypes.Instance.pulseEnable;
            content.Add(g);
            CheckPlaceholder();
            StartCoroutine(PreparePosition());
            ProcessSentence();
            suggestionsContainer.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Moves a tile to the end through Replace, using the current last tile as the target slot.
    /// With fewer than two tiles there is nothing to move.
    /// </summary>
    public void MoveToEnd(GameObject go)
    {
        if (content.Count > 1)
            Replace(content[content.Count - 1], go);
    }

    /// <summary>
    /// Puts g2 at g1's list index through InsertOnPlace. It then sets each tile's sibling index to
    /// its list index, so the visible order follows the list, and rebuilds the sentence text.
    /// </summary>
    public void Replace(GameObject g1, GameObject g2)
    {
        content.InsertOnPlace(g2, content.IndexOf(g1));

        foreach (GameObject g in content)
        {
            g.transform.SetSiblingIndex(content.IndexOf(g));
        }

        ProcessSentence();
    }

    /// <summary>
    /// A tap on a tile speaks it. A reference is read by its own name, which may differ from its
    /// pictogram's name; anything else is read by the pictogram's name.
    /// </summary>
    void OnClickMethod(object o)
    {
        ContainerElement btn = o as ContainerElement;

        if (btn.pictogram != null)
        {


            if (!btn.pictogramElement.IsPictogram() && btn.pictogramElement != null)
            {
                PictogramReference pr = btn.pictogramElement as PictogramReference;
                if (pr != null)
                    SpeakerController.Read(pr.GetName());
            }
            else
                SpeakerController.Read(btn.pictogram.GetName());
        }
    }

    /// <summary>
    /// The placeholder shows only when the bar and the suggestions are both empty.
    /// </summary>
    public void CheckPlaceholder()
    {
        placeholderText.SetActive(content.Count == 0 && SuggestionsController.Instance.content.Count == 0);
    }

    /// <summary>
    /// Sizes grid cells to half the viewport height and waits one frame so the layout can rebuild.
    /// It then anchors the content so its overflow lies to the left: a content 900 wide in a
    /// viewport 600 wide gets offsetMin.x = -300, while content that fits gets 0. Finally each
    /// tile's current size is pinned into sizeDelta and the scroll position is reset.
    /// </summary>
    IEnumerator PreparePosition()
    {
        //Scrollbar Size
        float size = container.parent.GetComponent<RectTransform>().rect.height;
        gLayoutGroup.cellSize = new Vector2(size / 2, size / 2);
        yield return null;

        //reset scrollbar
        RectTransform t = container.GetComponent<RectTransform>();
        scrollRect.velocity = Vector2.zero;

        float left = t.rect.width - container.parent.GetComponent<RectTransform>().rect.width;
        if (left > 0)
            t.offsetMin = new Vector2(-(left), t.offsetMin.y);
        else
            t.offsetMin = new Vector2(0, t.offsetMin.y);

        foreach (GameObject g in content)
        {
            Rect r = g.GetComponent<RectTransform>().rect;
            g.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        }

        container.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
    }

    #region Remove
    /// <summary>
    /// Removes one given tile if it is in the bar. Removing the last tile resets the repeat block,
    /// so the same pictogram can be added again. IClear runs before Destroy so the tile can release
    /// what it holds. Suggestions are then reloaded from the new last tile, or cleared when the bar
    /// is empty.
    /// </summary>
    public void Remove(GameObject g)
    {
        if (content.Count > 0 && content.Contains(g))
        {
            if (content.IndexOf(g) == content.Count - 1)
                lastAddedPictogram = int.MinValue;

            if (g.GetComponent<IClear>() != null)
                g.GetComponent<IClear>().Clear();

            content.Remove(g);
            Destroy(g);

            SuggestionsController.Instance.Clear();
            CheckPlaceholder();
            ProcessSentence();

            if (content.Count > 0)
                SuggestionsController.Instance.Reload(content[content.Count - 1].GetComponent<ContainerElement>().pictogram.Suggestions);
            else
                SuggestionsController.Instance.Clear();
        }

        if (content.Count == 0)
            lastAddedPictogram = int.MinValue;
    }

    /// <summary>
    /// Removes the final tile. Destroy takes effect at the end of the frame, so the RemoveAt on the
    /// same index right after it still drops the right entry. The repeat block is always reset.
    /// </summary>
    public void ClearLast()
    {
        if (content.Count > 0)
        {
            if (content[content.Count - 1].GetComponent<IClear>() != null)
                content[content.Count - 1].GetComponent<IClear>().Clear();

            Destroy(content[content.Count - 1]);
            content.RemoveAt(content.Count - 1);

            if (content.Count > 0)
                SuggestionsController.Instance.Reload(content[content.Count - 1].GetComponent<ContainerElement>().pictogram.Suggestions);
            else
                SuggestionsController.Instance.Clear();

            CheckPlaceholder();
            ProcessSentence();

            lastAddedPictogram = int.MinValue;
        }
    }

    /// <summary>
    /// Empties the whole bar and resets the repeat block. Suggestions are cleared first.
    /// </summary>
    public void Clear()
    {
        SuggestionsController.Instance.Clear();
        content.CompleteClear();
        CheckPlaceholder();
        ProcessSentence();

        lastAddedPictogram = int.MinValue;
    }
    #endregion

    #region Button
    /// <summary>
    /// Removes the final tile and refreshes the suggestions, the placeholder and the sentence label.
    /// The bar must not be empty when this is called.
    /// </summary>
    public void RemoveLast()
    {
        GameObject g = content[content.Count - 1];

        IClear c = g.GetComponent<IClear>();
        if (c != null)
            c.Clear();

        Destroy(g);
        content.RemoveAt(content.Count - 1);

        if (content.Count > 0)
            SuggestionsController.Instance.Reload(content[content.Count - 1].GetComponent<ContainerElement>().pictogram.Suggestions);
        else
            SuggestionsController.Instance.Clear();

        CheckPlaceholder();
        ProcessSentence();

        lastAddedPictogram = int.MinValue;
    }

    /// <summary>
    /// Saves the bar as a favourite, stored as the list of pictogram IDs in bar order. In demo mode
    /// the number of favourites is capped. A list that matches an existing favourite by
    /// GetContent() is not added a second time. An empty bar only shows a warning.
    /// </summary>
    public void AddToFavourites()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.favouritesLimit <= UserConfig.favourites.Count)
        {
            CyrorixDemo.Instance.Open("Liczba ulubionych elementów jest ograniczona.");
            return;
        }

        //Check in lists
        List<int> ids = new List<int>();
        foreach (GameObject g in content)
        {
            ContainerElement cont = g.GetComponent<ContainerElement>();

            // cont.pictogram.id is stored here, not the ID of pictogramElement.
            ids.Add(cont.pictogram.id);
        }

        if (ids.Count > 0)
        {
            bool exists = false;
            foreach (List<int> favourite in UserConfig.favourites)
            {
                if (favourite.GetContent() == ids.GetContent())
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                UserConfig.favourites.Add(ids);
                UserConfig.SaveFavourites();

                UI.Dialogs.Information.Create(Lang.Get("information"), "Dodano do ulubionych!");
            }
            else
            {
                UI.Dialogs.Information.Create(Lang.Get("information"), "Podane wyrażenie już istnieje w bazie ulubionych.");
            }
        }
        else
        {
            UI.Dialogs.Information.Create(Lang.Get("alert_warning"), Lang.Get("no_data_favourites"));
        }
    }

    /// <summary>
    /// Logs a read statistic holding each tile's element ID and name as a JSON array, then speaks
    /// the processed sentence. An empty bar does nothing.
    /// </summary>
    public void Read()
    {
        if (content.Count > 0)
        {
            JSONObject sentences = new JSONObject();

            foreach (GameObject g in content)
            {
                ContainerElement el = g.GetComponent<ContainerElement>();

                JSONObject jsonObject = new JSONObject();
                jsonObject.AddField("pID", el.pictogramElement.GetID());
                jsonObject.AddField("name", el.pictogramElement.GetName());
                sentences.Add(jsonObject);
            }

            ServerStatistics.Instance.AddStatistic("read", sentences);
            SpeakerController.Read(GetSentence());
        }
    }

    #endregion

    #region  Proccessing sentence
    /// <summary>
    /// Joins the processed words with a space before each one, so ["a","b"] gives " a b". As a side
    /// effect, the sentence label is refreshed.
    /// </summary>
    public string GetSentence()
    {
        string res = "";
        foreach (string s in ProcessSentence())
        {
            res += " " + s;
        }
        return res;
    }

    /// <summary>
    /// Builds the word list from adjacent pairs, where pair i covers tiles i and i+1 and
    /// hasPrevious is false only for the first pair. Each later pair appends its second word and
    /// may replace the previous word with a form that agrees with the next one. A single tile
    /// yields its name. With two or more tiles, the last index adds nothing on its own because the
    /// final pair already covered it. Example: adjective A, noun N, verb V. The first pair gives
    /// [A-form, N]; the second removes N and adds N and the conjugated V, ending with [A-form, N,
    /// V-form]. The result is also written to currentSentence.
    /// </summary>
    List<string> ProcessSentence()
    {
        lastPerson = 1;

        List<string> returnedSentece = new List<string>();

        // Works on a copy, so the loop's view of the bar stays fixed.
        List<GameObject> currentList = new List<GameObject>(content);

        bool hasPrevious = false;

        for (int i = 0; i < currentList.Count; i++)
        {
            if (i < currentList.Count - 1)
            {
                // If either tile came from the keyboard, the pair is taken as plain text with no
                // grammar applied.
                if (currentList[i].GetComponent<ContainerElement>().elementFromKeyboard || currentList[i + 1].GetComponent<ContainerElement>().elementFromKeyboard)
                    ProcessPair(currentList[i].GetComponent<ContainerElement>().pictogramElement, currentList[i + 1].GetComponent<ContainerElement>().pictogramElement, ref returnedSentece, hasPrevious, true);
                else
                    ProcessPair(currentList[i].GetComponent<ContainerElement>().pictogramElement, currentList[i + 1].GetComponent<ContainerElement>().pictogramElement, ref returnedSentece, hasPrevious);
                hasPrevious = true;
            }
            else if (currentList.Count == 1) //last one
            {
                string s = "";
                IPictogramElement p = currentList[i].GetComponent<ContainerElement>().pictogramElement;
                if (p.IsPictogram())
                    s = (p as Pictogram).GetName();
                else
                    s = (p as PictogramReference).GetName();

                returnedSentece.Add(s);
            }
        }

        string sentence = "";
        foreach (string str in returnedSentece)
        {
            sentence += " " + str;
        }

        currentSentence.text = sentence;

        return returnedSentece;
    }

    /// <summary>
    /// Appends the words for one pair to sentence. Branches that rewrite the first word remove the
    /// last entry when hasPrevious is set, because the previous pair already added that word.
    /// </summary>
    void ProcessPair(IPictogramElement pElement1, IPictogramElement pElement2, ref List<string> sentence, bool hasPrevious = false, bool fromKeyboard = false)
    {
        // Keyboard pairs: both names are used exactly as written.
        if (fromKeyboard)
        {
            //usuwamy "category"
            if (hasPrevious && sentence.Count > 0)
                sentence.RemoveAt(sentence.Count - 1);

            string name1 = "";
            string name2 = "";

            if (pElement1.IsPictogram())
                name1 = (pElement1 as Pictogram).GetName();
            else
                name1 = (pElement1 as PictogramReference).GetName();
            if (pElement2.IsPictogram())
                name2 = (pElement2 as Pictogram).GetName();
            else
                name2 = (pElement2 as PictogramReference).GetName();

            sentence.Add(name1);
            sentence.Add(name2);
        }
        else
        {
            // A reference whose name differs from its pictogram's name is handled like keyboard
            // text, so the custom wording is kept and no inflection is applied.
            if (!pElement2.IsPictogram() || !pElement1.IsPictogram())
            {
                bool customName1 = !pElement1.IsPictogram() && (pElement1 as PictogramReference).GetName() != Data.pictograms[(pElement1 as PictogramReference).pictogramID].GetName();
                bool customName2 = !pElement2.IsPictogram() && (pElement2 as PictogramReference).GetName() != Data.pictograms[(pElement2 as PictogramReference).pictogramID].GetName();
                if (customName1 || customName2)
                {
                    string name1 = "";
                    string name2 = "";

                    if (pElement1.IsPictogram())
                        name1 = (pElement1 as Pictogram).GetName();
                    else
                        name1 = (pElement1 as PictogramReference).GetName();
                    if (pElement2.IsPictogram())
                        name2 = (pElement2 as Pictogram).GetName();
                    else
                        name2 = (pElement2 as PictogramReference).GetName();

                    //usuwamy "category"
                    if (hasPrevious && sentence.Count > 0)
                        sentence.RemoveAt(sentence.Count - 1);

                    sentence.Add(name1);
                    sentence.Add(name2);
                    return;
                }
            }

            // Grammar works on the pictograms behind the elements, looked up by pictogram ID in
            // Data.pictograms.
            Pictogram p1 = Data.pictograms[pElement1.GetPictogramID()];
            Pictogram p2 = Data.pictograms[pElement2.GetPictogramID()];

            // The second element's noun index wins when both are nouns, and lastPerson carries
            // over to later pairs.
            if (p1.IsNoun())
                lastPerson = p1.GetNounIndex();
            if (p2.IsNoun())
                lastPerson = p2.GetNounIndex();

            // Adjective before noun: the adjective takes the form that matches the noun, replacing
            // the plain form the previous pair may have added.
            if (p1.IsAdjective() && p2.IsNoun())
            {
                if (hasPrevious && sentence.Count > 0)
                    sentence.RemoveAt(sentence.Count - 1);
                sentence.Add(p1.GetAdjectiveForm(GetAdjectiveIndex(lastPerson) + 1));
                sentence.Add(p2.GetName());
            }
            else if (p1.IsNoun() && p2.IsVerb())
            {
                if (hasPrevious && sentence.Count > 0)
                    sentence.RemoveAt(sentence.Count - 1);
                // Noun then verb: the verb is conjugated for the noun just read.
                sentence.Add(p1.GetName());
                sentence.Add(p2.GetConjugation(lastPerson));

            }
            else if (p1.IsVerb() && p2.IsVerb())
            {
                // Verb pairs and all other pairs: the first word is added only for the first pair,
                // and each word takes its form for lastPerson.
                if (!hasPrevious)
                    sentence.Add(GetProperFormOfOne(p1, lastPerson));
                sentence.Add(GetProperFormOfOne(p2, lastPerson));
            }
            else
            {
                if (!hasPrevious)
                    sentence.Add(GetProperFormOfOne(p1, lastPerson));
                sentence.Add(GetProperFormOfOne(p2, lastPerson));
            }
        }
    }



    /// <summary>
    /// Gives a lone word its form for the person. Verbs are conjugated, adjectives go through
    /// GetAdjectiveIndex, and anything else keeps its plain name.
    /// </summary>
    string GetProperFormOfOne(Pictogram p, int person)
    {
        if (p.IsVerb())
            return p.GetConjugation(person);
        else if (p.IsAdjective())
            return p.GetAdjectiveForm(GetAdjectiveIndex(person) + 1);
        else
            return p.GetName();
    }

    /// <summary>
    /// Maps a noun index to an adjective slot: 5 to 9 give 2, 1 to 3 give 0, and any other value
    /// gives 1. Callers add 1, so index 6 selects adjective form 3 and index 4 selects form 2.
    /// </summary>
    int GetAdjectiveIndex(int nounID)
    {
        int[] third = new int[] { 5, 6, 7, 8, 9 };
        int[] first = new int[] { 1, 2, 3 };

        int i = 0;

        if (third.Contains(nounID))
            i = 2;
        else if (first.Contains(nounID))
            i = 0;
        else
            i = 1;

        return i;
    }
    #endregion
}
