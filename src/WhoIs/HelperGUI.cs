/*
 * Triggering an option stores it as selectedOption, closes the other helpers' confirmations
 * through HelperManager, and opens the panel with the option's localized confirmation text and the
 * confirm and cancel buttons. Confirm marks the option used and passes this helper and the option
 * to HelperManager.ActivateHelperOption. Cancel or ok closes the panel. ConfirmButtonClicked reads
 * selectedOption, so HelperOptionTriggered must have run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// One helper with its options. A chosen option is confirmed on the helper's panel first and
    /// can then not be used again in the level.
    /// </summary>
    public class HelperGUI : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public string description;
            public bool enable;
        }

        public Settings settings = new Settings();
        public HelperConfirmPanel confirmPanel;
        public List<HelperOption> helperOptions = new List<HelperOption>();

        HelperOption selectedOption;
        HelperManager helperManager;
        Localization localization;

        [Inject]
        public void Construct(HelperManager helperManager, Localization localization)
        {
            this.helperManager = helperManager;
            this.localization = localization;
        }

        /// <summary>
        /// Enabling starts the helper afresh, with every option available.
        /// </summary>
        public void Enable(bool enable)
        {
            settings.enable = enable;
            gameObject.SetActive(enable);
            // If the panel was open, closing it makes HelperManager show the remaining options;
            // the loop after it then sets every option's button to match enable, so with enable
            // false all the buttons still end up hidden.
            selectedOption = null;
            confirmPanel.ShowPanel(false);
            foreach (HelperOption helperOption in helperOptions)
            {
                helperOption.SetAvailable(true);
                helperOption.ShowButton(enable);
            }
        }

        /// <summary>
        /// Only options not yet used are shown or hidden.
        /// </summary>
        public void ShowRemainingHelperOptions(bool enable)
        {
            foreach (HelperOption helperOption in helperOptions)
            {
                // Used options are left as they are; for example, after the first option was
                // confirmed, showing again brings back only the others.
                if (helperOption.settings.available)
                    helperOption.ShowButton(enable);
            }
        }

        public void HelperOptionTriggered(HelperOption helperOption)
        {
            helperManager.DisableOtherConfirmations(this);
            selectedOption = helperOption;
            confirmPanel.UpdateMessage(localization.Txt(helperOption.settings.confirmationTxtKey));
            confirmPanel.ShowConfirmButtons(true);
            confirmPanel.ShowOkButton(false);
            confirmPanel.ShowPanel(true);
        }

        public void ConfirmButtonClicked()
        {
            // The option is marked used before activation, so when the panel later closes,
            // ShowRemainingHelperOptions skips it.
            selectedOption.SetAvailable(false);
            confirmPanel.ShowConfirmButtons(false);
            helperManager.ActivateHelperOption(this, selectedOption);
        }

        public void CancelButtonClicked()
        {
            selectedOption = null;
            confirmPanel.ShowPanel(false);
        }

        public void OkButtonClicked()
        {
            confirmPanel.ShowPanel(false);
        }
    }
}
