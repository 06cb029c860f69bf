/*
 * Shows a reusable confirmation prompt. Init fills in the message and button labels, hides any
 * button whose label is null, stores the two callbacks and switches the input blocker on or off,
 * and Show makes the panel visible. Each button click plays the menu click sound, hides the panel
 * and then runs its stored callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class ConfirmPanel : MonoBehaviour
    {
        public GameObject panel;
        public GameObject blocker;
        public TextMeshProUGUI confirmTxt;
        public TextMeshProUGUI confirmButtonTxt;
        public TextMeshProUGUI cancelButtonTxt;
        public Button confirmButton;
        public Button cancelButton;

        Action confirmAction;
        Action cancelAction;
        Localization localization;
        MenuManager menuManager;

        [Inject]
        public void Construct(Localization localization, MenuManager menuManager)
        {
            this.localization = localization;
            this.menuManager = menuManager;
        }

        public void Init(string messageTxt, string confirmButtonTxt, string cancelButtonTxt, Action confirmAction, Action cancelAction, bool enableBlocker = true)
        {
            Tools.UpdateText(confirmTxt, messageTxt);
            confirmButton.gameObject.SetActive(confirmButtonTxt != null);
            cancelButton.gameObject.SetActive(cancelButtonTxt != null);
            Tools.UpdateText(this.confirmButtonTxt, confirmButtonTxt);
            Tools.UpdateText(this.cancelButtonTxt, cancelButtonTxt);

            // Clearing before adding makes each Init replace the callbacks from the previous call
            // rather than stack onto them. A null argument leaves that button with no callback, so
            // clicking it only hides the panel.
            this.confirmAction = null;
            this.cancelAction = null;
            this.confirmAction += confirmAction;
            this.cancelAction += cancelAction;

            blocker.gameObject.SetActive(enableBlocker);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void ConfirmButtonClicked()
        {
            menuManager.PlayDefaultUIButtonSound();
            // The panel is hidden before the callback runs, so the callback can Init and Show this
            // panel again without it being hidden straight after.
            Show(false);

            if (confirmAction != null)
                confirmAction();
        }

        public void CancelButtonClicked()
        {
            menuManager.PlayDefaultUIButtonSound();
            Show(false);

            if (cancelAction != null)
                cancelAction();
        }
    }
}
