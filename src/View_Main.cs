/*
 * Drives the main screen of a pictogram communication board: a paged grid shows the current view's
 * reference tree, tapping leaf pictograms adds them to a sentence bar and reads them aloud, and
 * tapping catalogs opens them. Initialize rebuilds the grid for the current view and refreshes the
 * title and the previous/current/next book strip, so every switch of view goes through
 * Data.SetView followed by Initialize(true). In edit mode, taps and checkmarks fill
 * selectedReferences, and the move, reorder, delete and rename actions work on that list and clear
 * it afterwards. Further paths pick pictograms by search or by fuzzy text matching, manage views
 * and their categories, and render parts of the UI to a saved image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using UI = PELVIREX.UI;
using IO = PELVIREX.IO;


/// <summary>
/// Lives as a singleton component; most actions open a dialog or picker and finish their work in
/// its callback.
/// </summary>
public class View_Main : ViewContainer
{
    public bool removeUnusedCatalogs;
    public Text viewName, viewName1, viewNameSpecial;
    public GameObject sendPanel, additionalMenu, addButton;
    public SentenceController sentenceBar;
    public AdditionalContMW helpContainer;
    public ContainerCascade cascadeContainers;
    public PictogramEditMenu editMenu;
    public GameObject bookPrefab;
    /// <summary>
    /// Reference IDs in the current view's tree that are ticked in edit mode; cleared whenever the
    /// open catalog changes or an edit action finishes, so it only holds children of the catalog on
    /// screen.
    /// </summary>
    public List<int> selectedReferences = new List<int>();
    public bool sentenceBarVisible = true;
    public RectTransform readBtnSmall, readBtnBig, sentencePanel;
    /// <summary>
    /// Pictogram IDs that Disable deletes from Data.pictograms when the screen closes.
    /// </summary>
    List<int> additionalPictograms = new List<int>();
    /// <summary>
    /// Category chosen in ClickCattegoryCallback; AddViewCallback files newly created views under
    /// it.
    /// </summary>
    string tempCattegoryName;

    private static View_Main instance;
    public static View_Main Instance
    {
        get
        {
            if (instance == null)
            {
                // The lookup also finds inactive objects, so the instance is found even while the
                // screen is hidden; it requires a View_Main to exist in the loaded scene.
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Main))[0] as View_Main;
            }
            return instance;
        }
    }

    //////////////////// WORD CLASS RECOGNITION ///////////////
    public float compareBorder = 60;
    /// <summary>
    /// Words whose length is at most this value are skipped: with 2, "to" is ignored and "cat" is
    /// compared.
    /// </summary>
    public int ignoreWordsShorterThan = 2;
    public bool compareWithSynonims = true, compareWithConjugations = true;

    public void GetPDF()
    {
        container.ExportPDF();
    }

    /// <summary>
    /// Offers every distinct leaf pictogram of the current view, sorted by name, and puts the first
    /// one picked on the sentence bar.
    /// </summary>
    public void button_Search()
    {
        List<PickerCategory> list = new List<PickerCategory>();
        List<Pictogram> pic = new List<Pictogram>();

        // Only references without children are collected, and the Contains check drops a pictogram
        // referenced more than once in the tree.
        foreach (var item in Data.GetCurrentView().references.Values.OrderBy(o => o.GetPictogram().GetName()).ToList())
        {
            if (item.Children.Count == 0 && !pic.Contains(item.GetPictogram()))
            {
                pic.Add(item.GetPictogram());
            }
        }

        list.Add(new PickerCategory(pic, "Piktogramy", ColorsController.Instance.picotgramColor));

        // The callback re-enables this screen before using the choice, because the screen is
        // disabled right after the picker opens.
        View_PickElements.Instance.Enable(list,null, new ObjectMethod((o) =>
        {
            Enable();

            if (o != null)
            {
                List<int> chosen = o as List<int>;

                if (chosen.Count > 0)
                {
                    sentenceBar.AddToBar(Data.pictograms[chosen[0]]);
                }
            }
        }),false,false,false,"Wybierz piktogram",false,true,true,-1);

        // Runs after the picker is enabled; Disable clears the grid and the selection until the
        // callback calls Enable.
        Disable();
    }

    /// <summary>
    /// Toggles between selecting all children of the open catalog and selecting none: with 5
    /// children and 2 ticked, the 3 missing IDs are added; a second call finds 5 of 5 and clears
    /// the list.
    /// </summary>
    public void SelectAllReferences()
    {
        if (selectedReferences.Count == Data.GetCurrentView().references[container.GetCurrentID()].Children.Count)
        {
            selectedReferences.Clear();
        }
        else
        {
            for (int i = 0; i < Data.GetCurrentView().references[container.GetCurrentID()].Children.Count; i++)
            {
                int id = Data.GetCurrentView().references[container.GetCurrentID()].Children[i];

                if (!selectedReferences.Contains(id))
                {
                    selectedReferences.Add(id);
                }
            }
        }

        container.Refresh();

        ActualizeEditMenuObjects();
    }

    /// <summary>
    /// Reopens the root of the current view, clears suggestions and syncs the edit menu and the
    /// sentence bar layout.
    /// </summary>
    public override void Enable()
    {
        base.Enable();

        Initialize(true);

        SuggestionsController.Instance.Clear();
        
        editMenu.Set(inEditMode);
        RefreshEditButton();
        InitializeSentenceBarVisibility();
    }

    /// <summary>
    /// Only IDs still present in Data.pictograms are removed, so an entry already deleted elsewhere
    /// is skipped.
    /// </summary>
    private void ClearAdditionalPictograms()
    {
        additionalPictograms.ForEach(i =>
        {
            if (Data.pictograms.ContainsKey(i))
            {
                Data.RemovePictogram(i);
            }
        });

        additionalPictograms.Clear();
    }

    /// <summary>
    /// Tears the screen down in this order: grid content, added pictograms, editors and helper
    /// containers, selection, then saves suggestions before the base class disables the view.
    /// </summary>
    public override void Disable()
    {
        if (container != null)
            container.Clear();


        ClearAdditionalPictograms();


        Controller_PictogramReferenceEditor.Instance.Disable();
        AdditionalContMW.Instance.Disable();

        helpContainer.Close(false);
        cascadeContainers.Close(false);

        selectedReferences.Clear();

        addButton.SetActive(false);

        View_OneElement.Instance.Disable();

        UserConfig.SaveSuggestions();

        base.Disable();
    }

    public void Back()
    {

        Disable();
        View_Menu.Instance.Enable();
    }

    /// <summary>
    /// Reads the stored bar setting (default 1, visible) and resizes the grid: with the bar shown
    /// the grid's top anchor sits at 0.724855 of the parent height, leaving the upper part for the
    /// bar; hidden, the grid fills the full height.
    /// </summary>
    void InitializeSentenceBarVisibility()
    {
        sentenceBarVisible = PlayerPrefs.GetInt("topBarVisible", 1) == 1;

        if (sentenceBarVisible)
        {
            sentenceBar_recttransform.gameObject.SetActive(true);
            container_recttransform.anchorMin = new Vector2(0f, 0f);
            container_recttransform.anchorMax = new Vector2(1f, 0.724855f);
        }
        else
        {
            sentenceBar_recttransform.gameObject.SetActive(false);
            container_recttransform.anchorMin = new Vector2(0f, 0f);
            container_recttransform.anchorMax = new Vector2(1f, 1f);
        }

        foreach (var item in elementsForSentenceBar)
        {
            item.SetActive(sentenceBarVisible);
        }

        // The grid is re-initialized after its anchors change so that its layout is built for the
        // new size.
        Initialize(true);
    }

    /// <summary>
    /// Flips the bar, stores the choice as 1 or 0, and shows a notice when the bar is hidden while
    /// the voiceClick setting is 0.
    /// </summary>
    public void ShowHideSentenceBar_button()
    {
        sentenceBarVisible = !sentenceBarVisible;

        PlayerPrefs.SetInt("topBarVisible", sentenceBarVisible ? 1 : 0);

        if (!sentenceBarVisible)
        {
            if (Settings.GetVariantsObj("voiceClick") != null)
            {
                if (Settings.GetVariantsObj("voiceClick").current == 0)
                {
                    UI.Dialogs.Information.Create("Uwaga", "Czytanie symboli wyłączone w ustawieniach", null, UI.Dialogs.Information.InfoType.Info);
                }
            }
        }

        InitializeSentenceBarVisibility();
    }

    /// <summary>
    /// With newCall true, the grid opens the root (ID 0); otherwise it reopens the catalog
    /// currently shown.
    /// </summary>
    public void Initialize(bool newCall = false)
    {
        if (newCall)
            Initialize(0);
        else
            Initialize(container.GetCurrentID());

        ActualizeSpecialBarContent();
        ActualizeTitles();
    }

    public RectTransform container_recttransform, sentenceBar_recttransform;
    public List<GameObject> elementsForSentenceBar;

    /// <summary>
    /// Leaving edit mode drops the selection and calls Return on the helper containers; entering
    /// closes them. The grid is refreshed before base.EditMode so the checkmarks match the new
    /// mode.
    /// </summary>
    public override void EditMode()
    {
        inEditMode = !inEditMode;

        addButton.SetActive(inEditMode);

        EnableMenus();

        if (!inEditMode)
        {
            selectedReferences.Clear();

            helpContainer.Return();
            cascadeContainers.Return();
        }
        else
        {
            helpContainer.Close(true);
            cascadeContainers.Close(true);
        }

        container.Refresh();
        ActualizeEditMenuObjects();

        base.EditMode();
    }

    /// <summary>
    /// Adds picked pictograms as children of the open catalog. When at least one pick has children,
    /// the user is asked, and the two answers pass false and true respectively as AddChild's last
    /// argument; with no catalogs among the picks, true is used without asking.
    /// </summary>
    public void AddNewReference()
    {
        List<PickerCategory> list = new List<PickerCategory>();

        list.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));

        View_PickElements.Instance.Enable(list, null, (o) =>
        {
            List<int> choosen = o as List<int>;

            if (choosen != null && choosen.Count > 0)
            {
                bool containsCattegories = false;

                foreach (var item in choosen)
                {
                    if (Data.pictograms[item].Children.Count > 0)
                    {
                        containsCattegories = true;
                        break;
                    }
                }

                if (containsCattegories)
                {
                    UI.Dialogs.PopUpYesNo.Create("Dodać piktogramy wraz z zawartością?", () =>
                     {
                         foreach (var item in choosen)
                         {
                             // The current ID is read again for each item, so all picks go into
                             // the catalog open when the dialog was answered.
                             var curID = container.GetCurrentID();
                             Data.GetCurrentView().AddChild(curID, Data.pictograms[item], false);
                         }

                         RefreshContainer();
                     }, () =>
                     {
                         foreach (var item in choosen)
                         {
                             var curID = container.GetCurrentID();
                             Data.GetCurrentView().AddChild(curID, Data.pictograms[item], true);
                         }

                         RefreshContainer();
                     });
                }
                else
                {
                    foreach (var item in choosen)
                    {
                        var curID = container.GetCurrentID();
                        Data.GetCurrentView().AddChild(curID, Data.pictograms[item], true);
                    }

                    RefreshContainer();
                }
            }
        },true,false,false,"Wybierz piktogram",true);
    }

    /// <summary>
    /// Clears the selection, jumps the grid to its last page and re-marks this screen as active in
    /// the left menu.
    /// </summary>
    void RefreshContainer()
    {
        selectedReferences.Clear();
        ActualizeEditMenuObjects();
        container.LastPage();
        View_LeftMenu.Instance.SetActiveMenu(Instance);
    }

    /// <summary>
    /// Moves each selected reference under the catalog chosen in the place picker; a selection
    /// equal to the target is not moved into itself and triggers a single warning after the loop.
    /// </summary>
    public void ReferencesMove()
    {
        if (selectedReferences.Count == 0)
        {
            UI.Dialogs.Information.Create("Uwaga!", "Najpierw zaznacz dowolny element.", null, UI.Dialogs.Information.InfoType.Warning);
            return;
        }

        View_PlacePicker.Instance.Enable("Przenieś element do:", (o) =>
        {
            if (o != null)
            {
                var chosenID = (int)o;
                bool warningDisplay = false;

                for (int i = 0; i < selectedReferences.Count; i++)
                {
                    if (chosenID != selectedReferences[i])
                    {
                        Data.GetCurrentView().MoveChild(container.GetCurrentID(), chosenID, selectedReferences[i]);
                    }
                    else
                    {
                        warningDisplay = true;
                    }
                }

                if (warningDisplay)
                {
                    UI.Dialogs.Information.Create("Uwaga!", "Pominięto przeniesienie niektórych elementów.", null, UI.Dialogs.Information.InfoType.Warning);
                }

                selectedReferences.Clear();

                container.Refresh();
                ActualizeEditMenuObjects();
            }
        }, false, 0, false);
    }

    /// <summary>
    /// Steps to the next view and wraps around: with three views, index 2 goes to index 0. With
    /// only one view it reinitializes that view and shows a toast instead of animating the title.
    /// </summary>
    public void MoveRight()
    {
        int currIndex = Data.GetViewsIDs().IndexOf(Data.CurrentView);

        if (currIndex < Data.GetViewsIDs().Count - 1)
        {
            Data.SetView(Data.GetViewsIDs()[currIndex + 1]);
        }
        else
        {
            Data.SetView(Data.GetViewsIDs()[0]);
        }

        Initialize(true);

        if (Data.GetViewsIDs().Count > 1)
        {
            if (viewName1.GetComponent<SimpleAnimation>() != null)
            {
                viewName1.GetComponent<SimpleAnimation>().Initialize(SimpleAnimation.AnimationType.LeftToRight, -1, -1, -1, true);
            }
        }
        else
        {
            UI.Dialogs.Toast.Create("Dodaj kolejną książkę, aby przełączać widoki");
        }
    }

    /// <summary>
    /// Writes the current view's name into the three title labels.
    /// </summary>
    void ActualizeTitles()
    {
        viewName.text = Data.GetCurrentView().Name;
        viewName1.text = Data.GetCurrentView().Name;
        viewNameSpecial.text = Data.GetCurrentView().Name;
    }



    /// <summary>
    /// Mirror of MoveRight: index 0 wraps to the last view, and the title animates right to left.
    /// </summary>
    public void MoveLeft()
    {
        int currIndex = Data.GetViewsIDs().IndexOf(Data.CurrentView);

        if (currIndex > 0)
        {
            Data.SetView(Data.GetViewsIDs()[currIndex - 1]);
        }
        else
        {
            Data.SetView(Data.GetViewsIDs()[Data.GetViewsIDs().Count - 1]);
        }

        Initialize(true);

        if (Data.GetViewsIDs().Count > 1)
        {
            if (viewName1.GetComponent<SimpleAnimation>() != null)
            {
                viewName1.GetComponent<SimpleAnimation>().Initialize(SimpleAnimation.AnimationType.RightToLeft, -1, -1, -1, true);
            }
        }
        else
        {
            UI.Dialogs.Toast.Create("Dodaj kolejną książkę, aby przełączać widoki");
        }
    }

    /// <summary>
    /// Lists the view categories for editing; the key "views" (any case) gets a translated display
    /// name, while the raw key stays as the element's data for ClickCattegoryCallback.
    /// </summary>
    public void ChooseViewCategoryWithEdit()
    {
        List<object> tempList = new List<object>();
        foreach (var cat in Data.customData.viewsCategories.Keys.ToList())
        {
            string name = cat;

            if (name.ToLower() == "views")
            {
                name = "Widoki";
            }

            var klon = Instantiate(View_EditElement.Instance.listVerticalPrefab);
            klon.GetComponent<ListVerticalTextElement>().Initialize(TextTranslationModule.GetWord(name), null, ClickCattegoryCallback, cat, null, null, null);
            tempList.Add(klon);
        }

        UI.ListController.Create("Kategorie", tempList, null, false, true,null,false, 6);
    }

    public void ChooseViewCategory()
    {
        ShowAllViews();
    }

    /// <summary>
    /// Replaces the category list with a list of that category's views. Each row can open, delete
    /// or rename a view, and the current view is highlighted. IDs with no matching view are
    /// skipped.
    /// </summary>
    void ClickCattegoryCallback(object o)
    {
        ListVerticalTextElement listElement = o as ListVerticalTextElement;

        

        List<object> tempList = new List<object>();

        // Kept for AddViewCallback, which runs later from this list's add button.
        tempCattegoryName = listElement.data as string;

        foreach (var item in Data.customData.viewsCategories[listElement.data as string])
        {

            if (Data.ContainsView(item))
            {
                GameObject klon = Instantiate(UniversalElements.Instance.listVerticalPrefab);
                Data.GetView(item).GetAvatar();
                klon.GetComponent<ListVerticalTextElement>().Initialize(Data.GetView(item).Name, DeleteViewCallback, ClickViewCallback, item, null, null, (o1) =>
                {
                    // Renaming closes the list and refreshes both title areas so the new name
                    // shows at once.
                    UI.Dialogs.PopUpText.Create("Zmień nazwę widoku", "Podaj nazwę widoku", null, (text) => {

                        Data.GetView(item).Name = text;

                        (o1 as ListVerticalTextElement).listController.Clear();

                        ActualizeTitles();
                        ActualizeSpecialBarContent();
                    }, Data.GetView(item).Name);
                },false);

                if (item == Data.CurrentView)
                {
                    klon.GetComponent<Image>().color = ColorsController.Instance.selectedButton;
                }

                tempList.Add(klon);
            }
        }

        listElement.listController.Clear();

        UI.ListController.Create(listElement.title.text, tempList, AddViewCallback,true,false,()=>
        {
        },false,6);
    }

    /// <summary>
    /// In demo mode, adding stops once the view count reaches the demo's book limit. The name check
    /// is exact and case-sensitive, so "Home" and "home" can coexist.
    /// </summary>
    void AddViewCallback(object o)
    {
        if(CyrorixDemo.IsDemo() && CyrorixDemo.Instance.booksLimit <= Data.customData.views.Count)
        {
            CyrorixDemo.Instance.Open("Liczba książek jest ograniczona.");
            return;
        }
        UI.Dialogs.PopUpText.Create("Dodaj widok.", "Podaj nazwę widoku", null, (text) =>
        {

            if (Data.customData.views.Values.Any(v => v.Name == text))
            {
                UI.Dialogs.Information.Create("Uwaga!", "Widok o podanej nazwie już istnieje.", null, UI.Dialogs.Information.InfoType.Info);
            }
            else
            {
                DataReferenceTree d = Data.AddView(text, tempCattegoryName);

                d.GetAvatar();

                // The add button passes its own list controller, so the new row is appended to the
                // open list without rebuilding it.
                var listController = o as UI.ListController;

                var klon = Instantiate(UniversalElements.Instance.listVerticalPrefab);
                klon.GetComponent<ListVerticalTextElement>().Initialize(text, DeleteViewCallback, ClickViewCallback, d.StructID, null, null, null, false);
                listController.AddElement(klon);
            }
        });
    }

    /// <summary>
    /// Switches only when a different view is chosen, then closes the list.
    /// </summary>
    void ClickViewCallback(object o)
    {
        ListVerticalTextElement listElement = o as ListVerticalTextElement;

        string bookID = listElement.data as string;

        if (Data.CurrentView != bookID)
        {
            Data.SetView(bookID);
            Initialize(true);
        }

        listElement.listController.Clear();
    }

    /// <summary>
    /// The last remaining view cannot be deleted. After deletion, a removed current view is
    /// replaced by the first remaining one, and the whole screen is disabled and re-enabled to
    /// rebuild its state.
    /// </summary>
    void DeleteViewCallback(object o)
    {
        ListVerticalTextElement lvte = o as ListVerticalTextElement;

        string view_id = lvte.data as string;
        if (Data.GetViewsIDs().Count == 1)
        {
            UI.Dialogs.Information.Create("Uwaga!", "Nie można usunąć ostatniego widoku.", null, UI.Dialogs.Information.InfoType.Info);
        }
        else
        {
            UI.Dialogs.PopUpYesNo.Create(string.Format("Usunąć widok: {0}?", Data.GetView(view_id).Name), _backCallback: null, _acceptCallback: () =>
            {
                Data.RemoveView(view_id);

                if (view_id == Data.CurrentView)
                {
                    Data.SetView(Data.GetViewsIDs()[0]);
                    Initialize(true);
                }

                lvte.listController.Disable();
                Disable();
                Enable();
            });
        }
    }

    /// <summary>
    /// Moves each selected reference to the position before the element picked in the picker; with
    /// an empty selection the loop does nothing apart from the refresh.
    /// </summary>
    public void ReferencesReplace()
    {
        View_PlacePicker.Instance.Enable("Wstaw element przed: (wybierz element)", (o) =>
        {
            if (o != null)
            {
                var choosedKey = (int)o;

                foreach (var item in selectedReferences)
                {
                    Data.GetCurrentView().ChangePosition(container.GetCurrentID(), item, choosedKey);
                }

                selectedReferences.Clear();

                container.Refresh();
                ActualizeEditMenuObjects();
            }
        },
        false,
        container.GetCurrentID(),
        true);
    }

    /// <summary>
    /// Asks for confirmation with the selection count in the message, then removes each selected
    /// reference from the open catalog.
    /// </summary>
    public void ReferencesDelete()
    {
        if (selectedReferences.Count == 0)
        {
            UI.Dialogs.Information.Create("Uwaga!", "Najpierw zaznacz dowolny element.", null, UI.Dialogs.Information.InfoType.Warning);
            return;
        }

        UI.Dialogs.PopUpYesNo.Create(string.Format(TextTranslationModule.GetWord("Usunąć {0} element/-y?"), selectedReferences.Count), _backCallback: null, _acceptCallback:
        () =>
        {
            foreach (var item in selectedReferences)
            {
                Data.GetCurrentView().RemoveChild(container.GetCurrentID(), item);
            }

            container.Refresh();
            selectedReferences.Clear();
            ActualizeEditMenuObjects();
        });
    }

    /// <summary>
    /// Fills the book strip: the current view in the centre, with the previous and next views
    /// (wrapping at both ends) on the sides. Each slot shows the first pictogram image found among
    /// the view's references, or the book sprite when there is none.
    /// </summary>
    void ActualizeSpecialBarContent()
    {
        int currBookIndex = Data.GetViewsIDs().IndexOf(Data.CurrentView);

        if (Data.GetViewsIDs().Count == 0)
            return;

        if (Data.GetViewsIDs().Count <= currBookIndex)
            return;

        viewTitleTextSpecial.text = Data.GetCurrentView().Name;
        viewImageSpecial.enabled = true;

        bool hasImage = false;
        if (Data.GetCurrentView().references.Count > 0)
        {
            foreach (var item in Data.GetCurrentView().references.Values)
            {
                if (Data.pictograms.ContainsKey(item.pictogramID) && item.pictogramID != 0)        //This pictogram exisits and is not special element
                {
                    if (Data.pictograms[item.pictogramID].GetImage() != null)
                    {
                        hasImage = true;
                        // The image handle from the previous refresh is released before a new one
                        // is stored, so each slot holds at most one.
                        RemoveImageFromUlong(ref centerImage);

                        if (viewImageSpecial.gameObject.activeInHierarchy)
                        {
                            centerImage = ImageUtility.AddImage(Data.pictograms[item.pictogramID], viewImageSpecial);
                        }
                        else
                        {
                            centerImage = ImageUtility.AddImage(Data.pictograms[item.pictogramID], viewImage);
                        }
                        

                        break;
                    }
                }
            }
        }

        if (!hasImage)
        {
            RemoveImageFromUlong(ref centerImage);

            viewImage.sprite = viewImageSpecial.sprite = PictogramTypes.Instance.bookSprite;
        }

        viewImageSpecial_left.enabled = viewImageSpecial_right.enabled = false;

        viewTitleSpecial_left.text = viewTitleSpecial_right.text = "";

        // With a single view the side slots stay blank and their images are released.
        if (Data.GetViewsIDs().Count == 1)
        {
            RemoveImageFromUlong(ref leftImage);
            RemoveImageFromUlong(ref rightImage);

            return;
        }

        viewImageSpecial_left.enabled = viewImageSpecial_right.enabled = true;

        // Wraps to the last view: with four views and the current one at index 0, the left slot
        // shows index 3.
        int prevBook = currBookIndex - 1;
        if (prevBook < 0)
        {
            prevBook = Data.GetViewsIDs().Count - 1;
        }

        viewTitleSpecial_left.text = Data.GetView(Data.GetViewsIDs()[prevBook]).Name;

        hasImage = false;

        if (Data.GetView(Data.GetViewsIDs()[prevBook]).references.Count > 0)
        {
            foreach (var item in Data.GetView(Data.GetViewsIDs()[prevBook]).references.Values)
            {
                if (item.pictogramID != 0)
                {
                    if (Data.pictograms.ContainsKey(item.pictogramID))        //This pictogram exisits and is not special element
                    {
                        if (Data.pictograms[item.pictogramID].GetImage() != null)
                        {
                            hasImage = true;
                            RemoveImageFromUlong(ref leftImage);

                            if (viewImageSpecial_left.gameObject.activeInHierarchy)
                            {
                                leftImage = ImageUtility.AddImage(Data.pictograms[item.pictogramID], viewImageSpecial_left);
                            }
                            

                            break;
                        }
                    }
                }
            }
        }

        if (!hasImage)
        {
            RemoveImageFromUlong(ref leftImage);

            viewImageSpecial_left.sprite = PictogramTypes.Instance.bookSprite;
        }

        // Wraps to the first view when the current one is last.
        int nextBook = currBookIndex + 1;
        if (nextBook >= Data.GetViewsIDs().Count)
        {
            nextBook = 0;
        }

        viewTitleSpecial_right.text = Data.GetView(Data.GetViewsIDs()[nextBook]).Name;

        hasImage = false;

        if (Data.GetView(Data.GetViewsIDs()[nextBook]).references.Count > 0)
        {
            foreach (var item in Data.GetView(Data.GetViewsIDs()[nextBook]).references.Values)
            {
                if (item.pictogramID != 0)
                {
                    if (Data.pictograms.ContainsKey(item.pictogramID))        //This pictogram exisits and is not special element
                    {
                        if (Data.pictograms[item.pictogramID].GetImage() != null)
                        {
                            hasImage = true;
                            RemoveImageFromUlong(ref rightImage);

                            if (viewImageSpecial_right.gameObject.activeInHierarchy)
                            {
                                rightImage = ImageUtility.AddImage(Data.pictograms[item.pictogramID], viewImageSpecial_right);
                            }
                            break;
                        }
                    }
                }
            }
        }

        if (!hasImage)
        {
            RemoveImageFromUlong(ref rightImage);

            viewImageSpecial_right.sprite = PictogramTypes.Instance.bookSprite;
        }
    }

    public Text viewTitleText, viewTitleTextSpecial, viewTitleSpecial_left, viewTitleSpecial_right;
    public Image viewImageSpecial, viewImage, viewImageSpecial_left, viewImageSpecial_right;

    /// <summary>
    /// Handles returned by ImageUtility.AddImage for the three strip slots; null means no image is
    /// held.
    /// </summary>
    ulong? leftImage = null, centerImage = null, rightImage = null;

    /// <summary>
    /// Releases a held handle and resets it to null, so a repeated call does nothing.
    /// </summary>
    void RemoveImageFromUlong(ref ulong? id)
    {
        if (id.HasValue)
        {
            ImageUtility.RemoveImage(id);
            id = null;
        }
    }

    /// <summary>
    /// Opens a picker of all views as book tiles, with tempID set to each view's list index.
    /// Picking one switches to it, and the pen button opens the category editor after
    /// AuthorizedEntry.Knock passes.
    /// </summary>
    public void ShowAllViews()
    {
        List<object> tempList = new List<object>();

        var viewIDs = Data.GetViewsIDs();

        foreach (var item in viewIDs)
        {
            DataReferenceTree c = Data.GetView(item);
            c.tempID = viewIDs.IndexOf(item);

            tempList.Add(c);
        }

        GameObject bookTemplate = Instantiate(bookPrefab);

        View_PlacePicker.Instance.EnableWithCustom(tempList,bookTemplate, "Książka komunikacyjna", (o) =>
        {

            if (o != null)
            {
                string chosen;

                chosen = ((o as GridElement).myObject as DataReferenceTree).StructID;

                Data.SetView(chosen);
                Initialize(true);
            }

            // The template is an instance created for this picker and is destroyed once a choice
            // returns, including a null choice.
            Destroy(bookTemplate);
        
        });

        View_PlacePicker.Instance.AdditionalButtonInitialize(PictogramTypes.Instance.penSprite, () =>
        {
            AuthorizedEntry.Knock(() => {
                ChooseViewCategoryWithEdit();
                View_PlacePicker.Instance.Disable();
            });
            
        });
    }

    /// <summary>
    /// Shows the selection count; reorder, move and delete need at least one selected element, and
    /// rename needs exactly one.
    /// </summary>
    public void ActualizeEditMenuObjects()
    {
        editMenu.SetText(selectedReferences.Count.ToString());

        if (selectedReferences.Count > 0)
        {
            referenceOrderButton.SetActive(true);
            referenceMoveButton.SetActive(true);
            referenceDeleteButton.SetActive(true);

            if (selectedReferences.Count == 1)
            {
                referenceRenameButton.SetActive(true);
            }
            else
            {
                referenceRenameButton.SetActive(false);
            }
        }
        else
        {
            referenceOrderButton.SetActive(false);
            referenceMoveButton.SetActive(false);
            referenceDeleteButton.SetActive(false);
            referenceRenameButton.SetActive(false);
        }
    }

    public GameObject referenceOrderButton, referenceMoveButton, referenceDeleteButton, referenceRenameButton;

    public void EnableMenus()
    {
        editMenu.Set(Instance.inEditMode);
    }

    /// <summary>
    /// Rebuilds the grid for the current view starting at catalog ID. Pagination-only input forces
    /// no pagination and locks the style; otherwise scrolling with a bar is allowed.
    /// </summary>
    public void Initialize(int ID = 0)
    {
        Data.hideInvisible = true;

        // Resets the last-tapped pictogram so suggestion counting starts fresh after each rebuild.
        UserConfig.lastPictogram = int.MaxValue;

        container.SetNameGetMethod(Data.GetCurrentView().GetName);
        GridContainer.PaginationStyle ps = GridContainer.PaginationStyle.scrollWithBar;

        if(VirtualMouse.IsPaginationOnly())
        {
            container.paginStyleNoEditable = true;
            container.forceStyle = true;
            ps = GridContainer.PaginationStyle.none;
        }
        else
        {
            container.paginStyleNoEditable = false;
            container.forceStyle = false;
        }
 

        container.Init("mainView", Data.GetCurrentView().ChangeCatalog, ID, 4, 5, GridContainer.SpacingSize.small, OnElementClick, 0,true,null,ps,true,true,8);
        AdditionalContMW.Instance.Enable();

        // Outside edit mode, each catalog change loads the suggestions of the pictogram behind the
        // newly opened catalog.
        container.OnContainerChange.AddListener(() =>
        {
            if(!inEditMode)
            {
                SuggestionsController.Instance.Reload(Data.pictograms[Data.GetView(Data.CurrentView).references[container.GetCurrentID()].GetPictogramID()].Suggestions);
            }
        });

        container.OnBackEvent.AddListener(() => {

            if (inEditMode)
            {
                selectedReferences.Clear();
                ActualizeEditMenuObjects();
            }
        });
    }

    

    /// <summary>
    /// In edit mode, a checkmark toggles the element's reference ID in the selection and its mark,
    /// then refreshes the edit buttons.
    /// </summary>
    public void OnCheckmarkClick(GridElement ge)
    {
        if (inEditMode)
        {
            if (selectedReferences.Contains(ge.pictogramElement.GetReferenceID()))
            {
                ge.UnMark();
                selectedReferences.Remove(ge.pictogramElement.GetReferenceID());
            }
            else
            {
                selectedReferences.Add(ge.pictogramElement.GetReferenceID());
                ge.Mark();
            }

            ActualizeEditMenuObjects();
        }
    }

    /// <summary>
    /// Handles a tap in three steps: navigation or adding to the sentence, reading aloud, then
    /// suggestion statistics. Catalogs open outside edit mode, and any element opens in edit mode,
    /// which also clears the selection; leaves pulse and go on the bar.
    /// </summary>
    public void OnElementClick(object o)
    {
        GridElement ge = o as GridElement;

        if ((!inEditMode && Data.GetCurrentView().references[ge.pictogramElement.GetReferenceID()].Children.Count > 0) || inEditMode)
        {
            container.Change(ge.pictogramElement.GetReferenceID(), true, 1);

            if (inEditMode)
            {
                selectedReferences.Clear();
                ActualizeEditMenuObjects();
            }
            else if (Settings.GetVariantsObj("add_catalogs_to_sentence").current == 1)
            {
                sentenceBar.AddToBar(ge.preference);
            }
        }
        else
        {
            ge.PulseAnimation();

            if (!inEditMode)
            {
                sentenceBar.AddToBar(ge.preference);
            }
        }

        if (Data.GetCurrentView().references.ContainsKey(ge.pictogramElement.GetReferenceID()))
        {
            if (Config_CYRORIX.IsClickVoice && Data.GetCurrentView().references[ge.pictogramElement.GetReferenceID()].Children.Count == 0)
            {
                SpeakerController.Read(ge.preference.GetName());
            }
            else
            {
                //check settings
                int addCatalogs = Settings.GetVariantsObj("add_catalogs_to_sentence").current;
                int voiceClick = Settings.GetVariantsObj("voiceClick").current;

                if (voiceClick == 2 || (voiceClick == 1 && (addCatalogs == 1 || Data.GetCurrentView().references[ge.pictogramElement.GetReferenceID()].isVariantsCat || Data.GetCurrentView().references[ge.pictogramElement.GetReferenceID()].Children.Count == 0)))
                {
                    SpeakerController.Read(ge.preference.GetName());
                }
            }
        }

        //sugestions
        if (!inEditMode)
        {
            SuggestionsController.Instance.Reload(ge.pictogram.Suggestions);

            if(Data.GetCurrentView().references[ge.pictogramElement.GetReferenceID()].Children.Count == 0)
            {

                // Tapping the same pictogram twice in a row adds no self-transition.
                if (UserConfig.IsLastSet() && UserConfig.lastPictogram != ge.pictogram.GetPictogramID())  //lastPictogram is initialized from scratch
                {
                    if(Data.pictograms[UserConfig.lastPictogram].Suggestions.ContainsKey(ge.pictogram.GetPictogramID()))
                    {
                        Data.pictograms[UserConfig.lastPictogram].Suggestions[ge.pictogram.GetPictogramID()] += 1;
                    }
                    else
                    {
                        Data.pictograms[UserConfig.lastPictogram].Suggestions.Add(ge.pictogram.GetPictogramID(), 1);
                    }
                }

                UserConfig.AddStatistic(ge.pictogram.GetPictogramID(), 1);

                UserConfig.lastPictogram = ge.pictogram.GetPictogramID();
            }
        }
    }

    /// <summary>
    /// Puts free text on the sentence bar as a reference with pictogram ID 0, which the code treats
    /// as a special element, renamed to the entered text; empty input adds nothing.
    /// </summary>
    public void AddVirtualElement()
    {
        UI.Dialogs.PopUpText.Create("Podaj treść...", "Podaj treść...", null, (s) => {
            if (!string.IsNullOrEmpty(s))
            {
                PictogramReference reference = new PictogramReference(0, 0, null);
                reference.Rename(s);

                sentenceBar.AddToBar(reference, true);
            }
        }, "", 0, 200);
    }

    public void BackFromReferenceEdit()
    {
        selectedReferences.Clear();

        container.Refresh();

        ActualizeEditMenuObjects();
    }

    /// <summary>
    /// Opens the reference editor only when exactly one element is selected and it still exists in
    /// the current view.
    /// </summary>
    public void RenameElements()
    {
        if (selectedReferences.Count != 1 || selectedReferences.Count < 1)
        {
            UI.Dialogs.Information.Create("Uwaga", "Do edycji zaznacz jedną komendę", null, UI.Dialogs.Information.InfoType.Warning);
            return;
        }

        if (Data.GetCurrentView().references.ContainsKey(selectedReferences[0]))
        {
            Controller_PictogramReferenceEditor.Instance.Enable(Data.GetCurrentView().references[selectedReferences[0]]);
            return;
        }
    }
    /// <summary>
    /// Refuses an empty sentence, then renders a copy of g at 1000 pixels high on white, with the
    /// Suggestions object removed from the copy, and passes the texture on.
    /// </summary>
    public void TakeScreenshotSentence(RectTransform g)
    {
        if(sentenceBar.content.Count == 0)
        {
            UI.Dialogs.Information.Create(MyExtensions.LangGet("information", Lang.CaseType.original), "Brak symboli w wyrażeniu.", null, UI.Dialogs.Information.InfoType.Info);
            return;
        }

        RenderCanvas c = Instantiate(UniversalElements.Instance.rectRenderPrefab).GetComponent<RenderCanvas>();

        c.cam.backgroundColor = Color.white;

        c.Render(RenderCanvas.Dimension.Height,1000, TakeScreenshotCallback, g,true, RenderCanvas.Content.Duplicate, new RenderCanvasOption("Suggestions", RenderCanvasOption.Option.destroyGameObject));


    }
    /// <summary>
    /// Same render as TakeScreenshotSentence but without checking the sentence bar.
    /// </summary>
    public void TakseScreenshot(RectTransform g)
    {
        RenderCanvas c = Instantiate(UniversalElements.Instance.rectRenderPrefab).GetComponent<RenderCanvas>();

        c.cam.backgroundColor = Color.white;

        c.Render(RenderCanvas.Dimension.Height, 1000, TakeScreenshotCallback, g, true, RenderCanvas.Content.Duplicate, new RenderCanvasOption("Suggestions", RenderCanvasOption.Option.destroyGameObject));
    }

    /// <summary>
    /// Both answers destroy the texture so it isn't left in memory. Saving names the file from
    /// local time with a 12-hour clock and AM/PM designator, e.g. 3:05:09 PM ends in 03-05-09-PM.
    /// </summary>
    void TakeScreenshotCallback(Texture2D tex)
    {

        UI.Dialogs.YesNoImage.Create("Zapisać obraz?", tex, () =>
        {
            UnityEngine.Object.Destroy(tex);
        }, () =>
        {
            var finalName = string.Format("CYRORIX-{0}.png", DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-tt"));
            IO.FileBrowser.SaveTexture(tex, finalName);

            UI.Dialogs.Toast.Create("Zapisano obraz");

            UnityEngine.Object.Destroy(tex);
        }, false);
    }

    /// <summary>
    /// Hides the back button and the additional menu until the end of the frame, then restores only
    /// those that were active before.
    /// </summary>
    IEnumerator PrntScr(RectTransform g)
    {
        bool wasBackActive = container.IsBackBtnActive();
        bool wasAdditinalActive = additionalMenu.activeSelf;

        container.backBtnAsElement.SetActive(false);
        additionalMenu.SetActive(false);
   
        

        yield return new WaitForEndOfFrame();

        if (wasBackActive)
        {
            container.backBtnAsElement.SetActive(true);
        }

        if (wasAdditinalActive)
        {
            additionalMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Splits the text on single spaces; empty pieces from double spaces are skipped because their
    /// length is 0. For each remaining word, the highest-scoring pictogram goes on the bar, and an
    /// info dialog shows when no word matched, including when every word was skipped.
    /// </summary>
    public void SentenceMaker()
    {
        UI.Dialogs.PopUpText.Create("Przekształć tekst na piktogramy", "Wyrażenie...", null,(text) => {


            string[] words = text.Split(' ');

            var result = SentenceMakerModuleInitialize(words);

            if(result.All(r => r.Count == 0))
            {
                UI.Dialogs.Information.Create("Informacja", "Nie znaleziono pasujących symboli.", null, UI.Dialogs.Information.InfoType.Info);
            }

            foreach (var item in result)
            {
                if(item.Count > 0)
                    sentenceBar.AddToBar(Data.pictograms[item.OrderByDescending(o => o.compareLevel).ToList()[0].ID]);
            }
        }, "", 0, 100);
    }

    /// <summary>
    /// Returns one list of candidates per word longer than ignoreWordsShorterThan, so skipped words
    /// leave no entry. Each candidate's score is the best of its name, synonym and conjugation
    /// scores. It also sets the grid's cell size as a side effect.
    /// </summary>
    public List<List<PictogramCompareResult>> SentenceMakerModuleInitialize(string[] words)
    {
          List<List<PictogramCompareResult>> result = new List<List<PictogramCompareResult>>();

        // This layout change on the grid happens on every call, before any matching.
        Extensions.SetCellSize(container.content.GetComponent<UnityEngine.UI.GridLayoutGroup>(), 5, 1);

        foreach (var word in words)
        {
            List<PictogramCompareResult> results = new List<PictogramCompareResult>();

            if(word.Length <= ignoreWordsShorterThan)
            {
                continue;
            }


            foreach (var pictogram in Data.pictograms.Values)
            {
                bool synonims = false;
                bool conj = false;
                float temp_syn = 0, temp_conj = 0;

                if(compareWithSynonims)
                {
                    foreach (var synonym in pictogram.GetSynonyms())
                    {
                        float result_level = StringCompare(word.ToLower(), synonym.ToLower());

                        if (result_level >= compareBorder)
                        {
                            synonims = true;
                            if (temp_syn < result_level)
                            {
                                temp_syn = result_level;
                            }

                            // A perfect score cannot be beaten, so the remaining synonyms are
                            // skipped.
                            if (temp_syn == 100)
                                break;
                        }
                    }
                }

                if(compareWithConjugations)
                {
                    foreach (var conjugation in pictogram.GetConjugations().Values)
                    {
                        float result_level = StringCompare(word.ToLower(), conjugation.ToLower());

                        if (result_level >= compareBorder)
                        {
                            // A conjugation match sets the same flag as a synonym match, and
                            // either one admits the pictogram even if its name scores below the
                            // border.
                            synonims = true;
                            if (temp_conj < result_level)
                            {
                                temp_conj = result_level;
                            }

                            if (temp_conj == 100)
                                break;
                        }
                    }
                }


                float name_level = StringCompare(word.ToLower(), pictogram.GetName().ToLower());

                if (name_level >= compareBorder || conj || synonims)
                {
                    results.Add(new PictogramCompareResult(pictogram.id, Mathf.Max(name_level, temp_syn, temp_conj)));
                }
            }
            
            result.Add(results);
        }

        return result;
    }

    /// <summary>
    /// Scores similarity from 0 to 100 as matching characters at equal positions divided by the
    /// longer length. "cat" vs "cats" gives 3/4 = 75, "cat" vs "bat" gives 66.7, and "cat" vs "act"
    /// gives 33.3; an empty string against a non-empty one gives 0.
    /// </summary>
    public static float StringCompare(string a, string b)
    {
        if (a == b)
            return 100;

        if (a.Length == 0 || b.Length == 0)
            return 0;

        // Declared as float so that similar / max is not integer division, which would return 0
        // for any partial match.
        float max = a.Length > b.Length ? a.Length : b.Length;
        int min = a.Length < b.Length ? a.Length : b.Length;

        int similar = 0;

        for (int i = 0; i < min; i++)
        {
            if (a[i] == b[i])
            {
                similar++;
            }
        }

        return (similar / max) * 100;
    }

    /// <summary>
    /// Renames the first selected reference when the text is non-empty; the selection is cleared
    /// and the grid refreshed either way.
    /// </summary>
    void RenameSelectedCallback(string s)
    {
        if (!string.IsNullOrEmpty(s))
        {   
            Data.GetCurrentView().Rename(selectedReferences[0], s);
        }

        selectedReferences.Clear();

        container.Refresh();

        ActualizeEditMenuObjects();
    }
}
