/*
 * A Unity panel of selection buttons that shows localized captions and passes clicks to the scene
 * state manager as player events. InitButtonTexts matches text descriptions to buttons and stores
 * their captions. UpdateButtonTexts writes those captions into the text meshes, and it runs by
 * itself at the lifecycle step chosen in settings or whenever it is called. Captions stored after
 * that step stay hidden until UpdateButtonTexts runs again. A click records the chosen value and
 * raises the configured event with that value, while closing raises the close event with no value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    public class ButtonSelectionPanel : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public string panelName;
            /// <summary>
            /// Only the matching step of Construct, Awake or OnEnable refreshes the texts by
            /// itself; with OnEnable, each Show(true) after a hide refreshes them again.
            /// </summary>
            public FlowStep updateTextStep;
            /// <summary>
            /// Both event names are passed as the first argument of SceneStateManager.PlayerEvent.
            /// </summary>
            [Tooltip("SceneStateManager PlayerEvent")] public string playerEventButtonClick;
            [Tooltip("SceneStateManager PlayerEvent")] public string playerEventCloseButtonClick;
        }

        public List<SelectionButtonText> selectionButtons = new List<SelectionButtonText>();
        public Settings settings = new Settings();

        /// <summary>
        /// Holds the last value given to ButtonClicked, and it is set even when no
        /// SceneStateManager was injected.
        /// </summary>
        public string selectedButton;

        Localization localization;
        GameManager gameManager;
        SceneStateManager sceneStateManager;
        AudioManager audioManager;

        [Inject]
        public void Construct(
            Localization localization,
            GameManager gameManager,
            SceneStateManager sceneStateManager,
            AudioManager audioManager
        )
        {
            this.localization = localization;
            this.gameManager = gameManager;
            this.sceneStateManager = sceneStateManager;
            this.audioManager = audioManager;

            // Runs when Zenject calls this injection method, so the texts are refreshed as soon as
            // the dependencies arrive.
            if(settings.updateTextStep == FlowStep.Construct)
            {
                UpdateButtonTexts();
            }
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        private void Awake()
        {
            if(settings.updateTextStep == FlowStep.Awake)
            {
                UpdateButtonTexts();
            }
        }

        private void OnEnable()
        {
            if(settings.updateTextStep == FlowStep.OnEnable)
            {
                UpdateButtonTexts();
            }
        }

        //Initializes the script with text desciptions for localization.
        public void InitButtonTexts(List<TextDescription> textDescriptions)
        {
            foreach(var textDescription in textDescriptions)
            {
                if(textDescription != null)
                {
                    // Only the first button with an equal description gets the caption; entries
                    // with no match are ignored, and buttons with no entry keep their old caption.
                    var selectionButton = selectionButtons.FirstOrDefault(item => item.description == textDescription.description);
                    if(selectionButton != null)
                    {
                        // Stores the caption only, and the visible text changes on the next
                        // UpdateButtonTexts.
                        selectionButton.captionText = textDescription.text;
                    }
                }
            }
        }

        public void UpdateButtonTexts()
        {
            foreach(var selectionButton in selectionButtons)
            {
                if(selectionButton != null)
                {
                    // Null list entries are skipped so one missing button does not stop the others
                    // from updating.
                    Tools.UpdateText(selectionButton.textMesh, selectionButton.captionText);
                }
            }
        }

        public void ButtonClicked(string value)
        {
            if(settings.debugOn)
            {
                Debug.Log("Selection button: " + value);
            }

            selectedButton = value;

            // Without injection the click is still recorded locally, but no event is raised.
            if(sceneStateManager != null)
            {
                sceneStateManager.PlayerEvent(settings.playerEventButtonClick, value);
            }
        }

        public void CloseButtonClicked()
        {
            if(settings.debugOn)
            {
                Debug.Log("ButtonSelectionPanel: " + settings.panelName + " Close button clicked");
            }

            if(sceneStateManager != null)
            {
                sceneStateManager.PlayerEvent(settings.playerEventCloseButtonClick);
            }
        }
    }
}
