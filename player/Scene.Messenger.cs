// The start's scene part: cloud resources and the messenger.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the messenger's helper objects, then the passport and resource screens, and last the
    /// send-message screen.
    /// </summary>
    public static void Messenger()
    {
        // Garbage and SerialDeadline are scene-root objects with no parent.
        Ui.Go("Garbage").AddComponent<Garbage>();
        Ui.Go("SerialDeadline").AddComponent<SerialDeadline>();
        // StaticElements.Instance must be set before this runs. The corner loader is an inactive
        // object under the main canvas.
        StaticElements.Instance.cornerLoader = Ui.Go("CornerLoader", canvas.transform, false);

        MessangerService service = Ui.Go("MessangerService").AddComponent<MessangerService>();
        // The new-message button lives on the main canvas and starts hidden.
        service.newMessageButton = Ui.Button("NewMessage", canvas.transform).gameObject;
        service.newMessageButton.SetActive(false);

        // The transfer status indicator starts inactive. Its upload and download icons are two
        // separate blank sprites.
        DownloadUploadStatus status = Ui.Add<DownloadUploadStatus>("DownloadUploadStatus", canvas.transform, false);
        status.icon = Ui.Image("Icon", status.transform);
        status.fill = Ui.Image("Fill", status.transform);
        status.uploadSprite = BlankSprite();
        status.downloadSprite = BlankSprite();

        Passport();
        CloudResources();

        // The send-message screen holds only a title input and a message input.
        View_SendMessage send = ClosedScreen<View_SendMessage>("View_SendMessage");
        send.title = Ui.Input("Title", send.transform);
        send.message = Ui.Input("Message", send.transform);
    }

    static void Passport()
    {
        View_Passport passport = ClosedScreen<View_Passport>("View_Passport");
        passport.title = Ui.Text("Title", passport.transform);
        passport.avatar = Ui.Image("Avatar", passport.transform);
        passport.description = Ui.Input("Description", passport.transform);
        // Two containers split the passport's items into liked and not liked.
        passport.containerLike = Ui.Go("Like", passport.transform).transform;
        passport.containerNotLike = Ui.Go("NotLike", passport.transform).transform;
    }

    static void CloudResources()
    {
        View_Resources resources = ClosedScreen<View_Resources>("View_Resources");
        // The resources view gets three sub-views, Global, Local and Mailer, each created with the
        // false flag.
        resources.globalResources = Ui.Add<SubView>("Global", resources.transform, false);

        Resources_Mine mine = Ui.Add<Resources_Mine>("Local", resources.transform, false);
        mine.contactsContainer = Ui.Go("Contacts", mine.transform).transform;
        // Contact rows carry a name, an avatar and a checkmark over an Image background.
        mine.contactPrefab = Ui.Prefab("Messenger/ContactUnit", go =>
        {
            go.AddComponent<Image>();
            ContactUnit c = go.AddComponent<ContactUnit>();
            c.title = Ui.Text("Name", go.transform);
            c.avatar = Ui.Image("Avatar", go.transform);
            c.checkmark = Ui.Image("Checkmark", go.transform);
        });
        resources.localResources = mine;

        Sub_Mailer mailer = Ui.Add<Sub_Mailer>("Mailer", resources.transform, false);
        mailer.titleBar = Ui.Text("Title", mailer.transform);
        mailer.container = Ui.Go("Conversations", mailer.transform).transform;
        // A conversation row's NewSign is hidden inside the prefab, so each copy starts with it
        // hidden.
        mailer.resPrefab = Ui.Prefab("Messenger/Conversation", go =>
        {
            MessangerClient_Prefab c = go.AddComponent<MessangerClient_Prefab>();
            c.label = Ui.Text("Label", go.transform);
            c.img = Ui.Image("Avatar", go.transform);
            c.right_sign = Ui.Image("NewSign", go.transform);
            c.right_sign.gameObject.SetActive(false);
        });
        resources.mailer = mailer;

        // The composer is built before the chat because Chat takes it as an argument, so
        // mailer.mailComposer and chat.composer point to the same MailComposer.
        MailComposer composer = Composer(mailer.transform);
        mailer.mailComposer = composer;
        mailer.chat = Chat(mailer.transform, composer);
    }

    static ChatController Chat(Transform parent, MailComposer composer)
    {
        ChatController chat = Ui.Add<ChatController>("Chat", parent, false);
        chat.composer = composer;
        chat.messagesRange = Ui.Text("Range", chat.transform);
        chat.fastResponseIF = Ui.Input("FastResponse", chat.transform);

        // The message list is an 800 × 1000 ScrollRect whose content is the Content object.
        // InstancesCtrl is given that same container, so both work on one set of children.
        ScrollRect scroll = Ui.Add<ScrollRect>("Messages", chat.transform);
        scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 1000);
        InstancesCtrl instances = scroll.gameObject.AddComponent<InstancesCtrl>();
        chat.container = Ui.Go("Content", scroll.transform).transform;
        chat.container.gameObject.AddComponent<VerticalLayoutGroup>();
        scroll.content = chat.container.GetComponent<RectTransform>();
        instances.content = chat.container;
        chat.sRect = scroll;

        chat.prefab = Ui.Prefab("Messenger/ChatUnit", go =>
        {
            // Chat units are 800 wide, matching the list, and 100 high. The VerticalLayoutGroup
            // stacks the unit's panel.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 100);
            go.AddComponent<VerticalLayoutGroup>();
            ChatUnitExpendable unit = go.AddComponent<ChatUnitExpendable>();
            unit.receivedColor = Color.green;
            unit.mainPanel = Ui.Image("Panel", go.transform).transform;
            unit.mainPanel.gameObject.AddComponent<LayoutElement>();
            unit.titleUI = Ui.Text("Title", unit.mainPanel);
            unit.contentUI = Ui.Text("Content", unit.mainPanel);
            unit.deleteButton = Ui.Button("Delete", unit.mainPanel).gameObject;
            // Each unit holds its sentence image in a nested scroll rect inside the panel.
            ScrollRectNested sentence = Ui.Add<ScrollRectNested>("Sentence", unit.mainPanel);
            unit.sentenceImage = Ui.Image("Image", sentence.transform);
        });
        return chat;
    }

    static MailComposer Composer(Transform parent)
    {
        MailComposer composer = Ui.Add<MailComposer>("Composer", parent, false);
        // contacts starts as an empty list.
        composer.contacts = new System.Collections.Generic.List<string>();
        composer.title = Ui.Text("Title", composer.transform);
        composer.content = Ui.Text("Content", composer.transform);
        composer.titleIF = Ui.Input("TitleInput", composer.transform);
        composer.contentIF = Ui.Input("ContentInput", composer.transform);
        composer.sendButton = Ui.Button("Send", composer.transform);
        composer.responseButton = Ui.Button("Response", composer.transform);
        composer.plus_client = Ui.Button("AddContact", composer.transform);
        composer.plus_resource = Ui.Button("AddResource", composer.transform);
        composer.edit_sentence = Ui.Button("EditSentence", composer.transform);
        composer.sentenceImage = Ui.Image("Sentence", composer.transform);
        composer.sentenceImage.gameObject.AddComponent<AspectRatioFitter>();
        composer.clientsContainer = Ui.Go("Contacts", composer.transform).transform;
        composer.resourcesContainter = Ui.Go("Resources", composer.transform).transform;
        // Contact chips carry a label and an image; the resource chips below add a size label as
        // well.
        composer.universalPrefab = Ui.Prefab("Messenger/UniversalBreak", go =>
        {
            UniversalBreak chip = go.AddComponent<UniversalBreak>();
            chip.label = Ui.Text("Label", go.transform);
            chip.img = Ui.Image("Image", go.transform);
        });
        composer.resourcePrefab = Ui.Prefab("Messenger/UniversalResource", go =>
        {
            UniversalResource chip = go.AddComponent<UniversalResource>();
            chip.label = Ui.Text("Label", go.transform);
            chip.sizeLabel = Ui.Text("Size", go.transform);
            chip.img = Ui.Image("Image", go.transform);
        });
        return composer;
    }
}
