/*
 * Shows a grid picker for pictograms, references or caller-supplied objects. EnableWithCustom
 * lists the given objects, filtered by search, and returns the clicked object. Enable browses
 * catalog children, and a click either returns the element's ID or opens it. Complete returns the
 * catalog being shown and Decline returns null. An optional extra button runs a method supplied by
 * the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Odpowiada za wyświetlanie w PickElements, kiedy wybieramy tylko miejsca.
public class View_PlacePicker : ViewContainer {
    private static View_PlacePicker instance;

    public InputField searchInput;

    public Text title;

    private PELVIREX.ObjectMethod callback;

    private bool elementChoice;

    public Button acceptButton;


    public static View_PlacePicker Instance {
        get {
            if (instance == null) {
                instance = Resources.FindObjectsOfTypeAll(typeof(View_PlacePicker))[0] as View_PlacePicker;
            }

            return instance;
        }
    }


    /// <summary>
    /// Objects that do not implement IInitData stay visible while a search is active; a click
    /// passes the clicked object to the callback and closes the picker.
    /// </summary>
    public void EnableWithCustom(List<object> objects, GameObject prefab, string title, PELVIREX.ObjectMethod callback) {
        additionalButton_callback = null;
        additionalButton_gameObject.SetActive(false);
        gameObject.SetActive(true);
        this.title.text = TextTranslationModule.GetWord(title);
        this.callback = callback;

        elementChoice = true;
        acceptButton.gameObject.SetActive(!elementChoice);

        container.Init("pickGrid", i => {
            var l = new List<object>();

            foreach (var o in objects) {
                if (string.IsNullOrEmpty(searchInput.text)) {
                    l.Add(o);
                } else {
                    var initData = o as PELVIREX.IInitData;
                    if (initData != null) {
                        if (initData.GetName().ToLower().Contains(searchInput.text.ToLower())) {
                            l.Add(o);
                        }
                    } else {
                        l.Add(o);
                    }
                }
            }

            return l;
        }, 0, 4, 5, PELVIREX.GridContainer.SpacingSize.small, o => {
            callback(o);
            Disable();
            
        }, 0, true, prefab, PELVIREX.GridContainer.PaginationStyle.scrollWithBar, false, true, 8);
    }

    /// <summary>
    /// Starts the grid at startID; this provider does not read the search field.
    /// </summary>
    public void Enable(string title, PELVIREX.ObjectMethod callback, bool pictogramsType = true, int startID = 0, bool elementChoice = false) {
        additionalButton_callback = null;
        additionalButton_gameObject.SetActive(false);
        gameObject.SetActive(true);
        this.title.text = TextTranslationModule.GetWord(title);
        this.callback = callback;

        this.elementChoice = elementChoice;
        acceptButton.gameObject.SetActive(!elementChoice);

        container.Init("pickGrid", i => {
            var l = new List<object>();

            if (pictogramsType) {
                // Copies the child IDs first, then looks each one up by key.
                var children = new List<int>(Data.pictograms[i].Children);
                var childElements = children.ConvertAll<IPictogramElement>(o => { return Data.pictograms[o]; });

                foreach (var c in childElements) {
                    l.Add(c);
                }
            } else {
                var children = new List<int>(Data.GetCurrentView().references[i].Children);
                var childElements = children.ConvertAll<IPictogramElement>(o => { return Data.GetCurrentView().references[o]; });

                foreach (var c in childElements) {
                    l.Add(c);
                }
            }

            return l;
        }, startID, 4, 5, PELVIREX.GridContainer.SpacingSize.small, OnElementClick, 0, true, null, PELVIREX.GridContainer.PaginationStyle.scrollWithBar, false, true, 8);
    }

    private void OnElementClick(object o) {
        var p = o as GridElement;

        // In element-choice mode, a click returns the element's ID; otherwise the clicked element
        // opens as the next catalog.
        if (elementChoice) {
            callback.Invoke(p.pictogramElement.GetID());
            Disable();
            return;
        }
        container.Change(p.pictogramElement.GetID(), true, 1);
    }

    public GameObject additionalButton_gameObject;
    public UnityEngine.UI.Image additionalButton_image;
    PELVIREX.VoidMethod additionalButton_callback;
    /// <summary>
    /// Enable and EnableWithCustom hide this button and reset its method, so this call must follow
    /// them.
    /// </summary>
    public void AdditionalButtonInitialize(Sprite s, PELVIREX.VoidMethod method) {
        additionalButton_gameObject.SetActive(true);
        additionalButton_image.sprite = s;
        additionalButton_callback = method;
    }

    public void AdditionalButton() {
        if (additionalButton_callback != null) {
            additionalButton_callback();
        }
    }

    public void Refresh() {
        container.Refresh();
    }

    public void Complete() {
        // Returns the ID of the catalog the grid is showing.
        callback(container.GetCurrentID());
        Disable();
    }

    public void Decline() {
        callback(null);
        Disable();
    }

    public override void Disable() {
        base.Disable();
    }
}
