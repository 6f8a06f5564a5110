// The start's scene part: the communicator (View_Communicate) and its tables, and the founder label of the main menu.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the communicator screen: a title area, a tables bar with centre, left and right title
    /// and image pairs, an edit menu whose Edit, Delete and Move buttons are kept in
    /// View_Communicate, and a grid of PCommand cells passed 0, 0, 1, 0.8; the screen also gets an
    /// AudioSource.
    /// </summary>
    public static void Communicator()
    {
        View_Communicate v = ClosedScreen<View_Communicate>("View_Communicate");
        v.viewTitle = "Komunikator";
        v.editable = true;
        v.aSource = v.gameObject.AddComponent<AudioSource>();

        GameObject top = Ui.Go("Top", v.transform);
        v.viewTitleText = Ui.Text("Title", top.transform);
        v.viewTitleText.gameObject.AddComponent<SimpleAnimation>();
        v.viewImage = Ui.Image("Image", top.transform);
        v.currentTableName_text = Ui.Text("TableName", top.transform);

        GameObject bar = Ui.Go("TablesBar", v.transform);
        v.viewTitleSpecial_left = Ui.Text("LeftTitle", bar.transform);
        v.viewImageSpecial_left = Ui.Image("LeftImage", bar.transform);
        v.viewTitleTextSpecial = Ui.Text("Title", bar.transform);
        v.viewImageSpecial = Ui.Image("Image", bar.transform);
        v.viewTitleSpecial_right = Ui.Text("RightTitle", bar.transform);
        v.viewImageSpecial_right = Ui.Image("RightImage", bar.transform);

        v.editMenu = Ui.Add<PictogramEditMenu>("EditMenu", v.transform, false);
        v.editMenu.counter = Ui.Text("Counter", v.editMenu.transform);
        v.editButton = ButtonGo(v.editMenu.transform, "Edit", v.EditSelected);
        v.deleteButton = ButtonGo(v.editMenu.transform, "Delete", v.DeleteSelected);
        v.moveButton = ButtonGo(v.editMenu.transform, "Move", v.ReplaceSelected);
        v.addNewSentenceButton = ButtonGo(v.transform, "AddNew", v.AddNew);
        v.addNewSentenceButton.SetActive(false);
        v.deleteDropArea = Ui.Go("DeleteDropArea", v.transform, false);

        v.container = Grid("Grid", v.transform, Cell<PCommand>("Communicator/Command", true, true));
        Stretch(v.container.GetComponent<RectTransform>(), 0f, 0f, 1f, 0.8f);
        // The table cell's placeholder image is read from PictogramTypes.Instance, which must
        // already be set when this runs.
        v.tablePrefab = Cell<TablePrefab>("Communicator/Table", true, false);
        v.tablePrefab.GetComponent<TablePrefab>().placeholderForImage = PictogramTypes.Instance.tableSprite;

        // Founder goes under the main menu, found by the name View_Menu among the canvas's direct
        // children; that screen must already exist, since Transform.Find returns null when no
        // child has the name.
        Founder founder = Ui.Add<Founder>("Founder", canvas.transform.Find("View_Menu"));
        founder.image = Ui.Image("Image", founder.transform);
        founder.text = Ui.Text("Text", founder.transform);
        founder.clickText = Ui.Text("ClickText", founder.transform);
        founder.clickText.gameObject.SetActive(false);
    }
}
