/*
 * A Unity dialog for a Unit's unlock flow that shows a message with either Yes and No buttons
 * (confirm mode) or one OK button (ok mode). UpdatePanel sets the message and buttons and then
 * opens the panel. Each button handler reports back to the assigned unit and then hides the panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    public class UnlockPanel : MonoBehaviour
    {
        public TextMeshProUGUI messageTxt;

        public Button yesButton;
        public Button noButton;
        public Button okButton;

        /// <summary>
        /// This must be assigned before any button is clicked, because every handler calls into it.
        /// </summary>
        public Unit unit;

        LevelManager levelManager;

        [Inject]
        public void Construct(
            LevelManager levelManager
        )
        {
            this.levelManager = levelManager;
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void UpdatePanel(UnlockPanelMode mode, string message, int unitId)
        {
            Tools.UpdateText(messageTxt, message);

            yesButton.gameObject.SetActive(mode == UnlockPanelMode.confirm);
            noButton.gameObject.SetActive(mode == UnlockPanelMode.confirm);
            // Any mode other than confirm or ok hides all three buttons.
            okButton.gameObject.SetActive(mode == UnlockPanelMode.ok);
            
            Show(true);
        }

        public void OkButtonClicked()
        {
            unit.CloseUnlockPanel();
            Show(false);
        }

        public void YesNoButtonClicked(bool accept)
        {
            unit.ConfirmUnlock(accept);
            Show(false);
        }
    }
}
