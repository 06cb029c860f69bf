/*
 * Coordinates a scene's helper widgets (HelperGUI) and their confirmation panels, so that only one
 * confirmation is open at a time and the chosen helper's result is shown in its panel. Calls come
 * in from the helpers: ActivateHelperOption records the helper in use, hides the other helpers'
 * remaining options and reports the event to the scene state manager. Later,
 * ShowInformationPanelMessage or ShowInformationPanelImage fills that helper's confirmation panel
 * with the result. HideInformationPanel closes it again, using the helper recorded at activation.
 * The settings flag multipleHelpsPerQuestion decides whether an OK button appears after a result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using Zenject;
using System;

namespace Template.WhoIs
{
    public class HelperManager : MonoBehaviour
    {

        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// Not read by any method here.
            /// </summary>
            public bool debugOn;
            public bool multipleHelpsPerQuestion;
        }

        // inspector variables
        public List<HelperGUI> helperGUIs = new List<HelperGUI>();
        public Settings settings = new Settings();

        // cached references
        private SceneStateManager sceneStateManager;
        private ContentManager contentManager;
        private HelperGUI activeHelperGUI;
        private Localization localization;

        [Inject]
        public void Construct(Settings settings, SceneStateManager sceneStateManager, ContentManager contentManager, Localization localization)
        {
            // Replaces the inspector-assigned settings with the injected instance, so inspector
            // values take effect only if the binding supplies them.
            this.settings = settings;

            this.sceneStateManager = sceneStateManager;
            this.contentManager = contentManager;
            this.localization = localization;
        }

        void Awake()
        {
            CheckReferences();
        }

        public void EnableHelpers(bool enable)
        {
            foreach (HelperGUI helper in helperGUIs)
            {
                if (helper != null)
                {
                    helper.Enable(enable);
                }
            }
        }

        // used when confirmation panel is finished
        public void ShowRemainingHelperOptions(bool enable)
        {
            foreach (HelperGUI helper in helperGUIs)
            {
                if (helper != null)
                {
                    // Only helpers whose own settings are enabled are touched; disabled helpers
                    // keep their current option visibility.
                    if (helper.settings.enable)
                    {
                        helper.ShowRemainingHelperOptions(enable);
                    }
                }
            }
        }

        public void UpdateImageOption(string spriteName)
        {
            // The cast throws if the helper described as "athena" is not an AthenaGUI, and athenaGUI
            // is null when no helper has that description.
            AthenaGUI athenaGUI = (AthenaGUI)ReturnHelperGUI("athena");
            athenaGUI.UpdateHelperOptionImage(spriteName);
        }
        /// <summary>
        /// Closes every open confirmation panel except the one belonging to newHelperGUI; a null
        /// argument closes nothing at all.
        /// </summary>
        public void DisableOtherConfirmations(HelperGUI newHelperGUI)
        {
            foreach (HelperGUI helper in helperGUIs)
            {
                if (helper != null && newHelperGUI != null)
                {
                    if (helper != newHelperGUI)
                    {
                        if (helper.confirmPanel.IsOpen())
                        {
                            helper.confirmPanel.ShowPanel(false);
                        }
                    }
                }
            }
        }

        public void DisableOpenConfirmation()
        {
            foreach (HelperGUI helper in helperGUIs)
            {
                if (helper != null)
                {
                    if (helper.confirmPanel.IsOpen())
                    {
                        helper.confirmPanel.ShowPanel(false);
                    }
                }
            }
        }

        public void ActivateHelperOption(HelperGUI helperGUI, HelperOption helperOption)
        {
            // Remembered so HideInformationPanel can close this helper's panel later; it stays set
            // across later calls.
            activeHelperGUI = helperGUI;

            // Hides the remaining options before the scene state manager is notified, so the state
            // change runs with the options already hidden.
            ShowRemainingHelperOptions(false);
            sceneStateManager.PlayerEvent("ActivateHelperOption", helperGUI, helperOption);
        }

        public void ShowInformationPanelMessage(HelperGUI helperGUI, HelperOption helperOption, AnswerItem answerItem)
        {
            // With an answer, the option's text key named "correctMessage" or "wrongMessage"
            // (chosen by isCorrect) is localized and used as a format string with the answer text
            // as {0}; the option must define both keys. Without an answer, the generic "help-used"
            // text is shown.
            string txt = answerItem != null ? string.Format(localization.Txt(helperOption.settings.ReturnHelperOptionVariableTextKey(answerItem.isCorrect ? "correctMessage" : "wrongMessage").value), answerItem.answerTxt.text) : localization.Txt("help-used");
            helperGUI.confirmPanel.UpdateMessage(txt);
            helperGUI.confirmPanel.ShowConfirmButtons(false);
            // The OK button appears only when several helps per question are allowed; otherwise
            // the panel is left with no buttons.
            helperGUI.confirmPanel.ShowOkButton(settings.multipleHelpsPerQuestion);
        }

        public void ShowInformationPanelImage(HelperGUI helperGUI, HelperOption helperOption, string spriteName)
        {
            // The path is the images folder path with spriteName appended; if no sprite loads, the
            // panel is left as it was.
            Sprite sprite = Template.Helpers.Tools.LoadResourceSprite(contentManager.dataManager.ReturnFolderPath(PathFolderType.images) + spriteName);

            if (sprite != null)
            {
                helperGUI.confirmPanel.UpdateImage(sprite);
                helperGUI.confirmPanel.ShowConfirmButtons(false);
                helperGUI.confirmPanel.ShowOkButton(settings.multipleHelpsPerQuestion);
            }
        }

        public void HideInformationPanel()
        {
            // Before any helper has been activated, falls back to closing whichever confirmation
            // panels are open.
            if (activeHelperGUI != null)
            {
                activeHelperGUI.confirmPanel.ShowPanel(false);
            }
            else
            {
                DisableOpenConfirmation();
            }
        }

        public HelperGUI ReturnHelperGUI(string description)
        {
            // Returns the first helper with a matching description, or null if none matches. Empty
            // slots are skipped, as in the loops above.
            return helperGUIs.FirstOrDefault(item => item != null && item.settings.description == description);
        }

        void CheckReferences()
        {
        }
    }
}
