/*
 * A helper fills this panel with text or an image and picks which buttons show, then opens it with
 * ShowPanel. The message and the image exclude each other: UpdateMessage hides the image, and
 * UpdateImage empties the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// A helper's panel: it asks to confirm an option, then shows the option's message or image.
    /// When it closes, the helpers' remaining options show again.
    /// </summary>
    public class HelperConfirmPanel : MonoBehaviour
    {
        public TextMeshProUGUI messageTxt;
        public Image image;
        public Button confirmButton;
        public Button cancelButton;
        public Button okButton;

        HelperManager helperManager;

        [Inject]
        public void Construct(HelperManager helperManager)
        {
            this.helperManager = helperManager;
        }

        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }

        public void ShowPanel(bool enable)
        {
            // This is read before the change, so only closing a panel that was open brings the
            // options back; closing a panel that is already closed, as HelperGUI.Enable may do,
            // calls nothing.
            bool wasOpen = IsOpen();
            gameObject.SetActive(enable);
            if (wasOpen && !enable)
                helperManager.ShowRemainingHelperOptions(true);
        }

        public void UpdateMessage(string txt)
        {
            messageTxt.UpdateText(txt);
            image.gameObject.SetActive(false);
        }

        public void UpdateImage(Sprite sprite)
        {
            messageTxt.UpdateText(string.Empty);
            image.UpdateSprite(sprite);
            image.gameObject.SetActive(true);
        }

        public void ShowConfirmButtons(bool enable)
        {
            confirmButton.gameObject.SetActive(enable);
            cancelButton.gameObject.SetActive(enable);
        }

        public void ShowOkButton(bool enable)
        {
            okButton.gameObject.SetActive(enable);
        }
    }
}
