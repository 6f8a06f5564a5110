/*
 * Confirm dialog that shows a title and a texture as a sprite, with accept and back actions.
 * Create instantiates the shared prefab, and Enable stores the callbacks and registers BackAction as
 * the left menu's return action. Each action runs its callback first, then destroys the dialog,
 * then clears that return action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
	public class YesNoImage : MonoBehaviour
    {
        public Image image;

        public Text title;

        Texture2D myTexture;
        bool assetPicture;

        public VoidMethod acceptCallback;

        public VoidMethod backCallback;

        public static void Create(string _title, Texture2D _texture, VoidMethod _backCallback, VoidMethod _acceptCallback, bool isTextureAsset, int siblingIndex = 0)
        {
            GameObject o = Instantiate(UniversalElements.Instance.yesNoImage);
            UniversalElements.ResetElementInCanvas(o.GetComponent<RectTransform>());
            o.GetComponent<YesNoImage>().Enable(_title, _texture, _backCallback, _acceptCallback, isTextureAsset);
        }

        public void Enable(string _title, Texture2D texture, VoidMethod _backCallback, VoidMethod _acceptCallback, bool isTextureAsset)
        {
            assetPicture = isTextureAsset;
            myTexture = texture;
            // The sprite covers the whole texture and has a centred pivot.
            image.sprite = Sprite.Create(myTexture, new Rect(0.0f, 0.0f, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));
            title.text = _title;
            backCallback = _backCallback;
            acceptCallback = _acceptCallback;

            View_LeftMenu.Instance.SetReturnMethod(BackAction);
        }

        public void ReadMessage()
        {

            SpeakerController.Read(title.text, true);
        }

        public void AcceptAction()
        {
            // Unlike backCallback, this is called without a null check, so callers must supply an
            // accept callback.
            acceptCallback();
            Disable();
            View_LeftMenu.Instance.SetReturnMethod(null);
        }

        public void BackAction()
        {
            if (backCallback != null)
                backCallback();
            Disable();
            View_LeftMenu.Instance.SetReturnMethod(null);
        }

        void Disable()
        {
            // Textures built at runtime belong to this dialog and are freed here, and so is the sprite
            // made in Enable. Asset textures are shared and left alone.
            if (!assetPicture)
            {
                Destroy(myTexture);
            }
            Destroy(image.sprite);
            Destroy(this.gameObject);
        }
    }

}
