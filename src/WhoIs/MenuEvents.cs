/*
 * Receives UI events wired in the editor and forwards them to the SceneStateManager, after playing
 * the default button click sound. Most handlers do nothing when no scene state manager was
 * injected. The exceptions are CloseMenuPanel, which uses only the menu manager, and TimeUp, which
 * calls the scene state manager without a check.
 */
using UnityEngine;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    public class MenuEvents : MonoBehaviour
    {
        // cached references
        private MenuManager menuManager;
        private SceneStateManager sceneStateManager;

        [Inject]
        public void Construct(MenuManager menuManager, SceneStateManager sceneStateManager)
        {
            this.menuManager = menuManager;
            this.sceneStateManager = sceneStateManager;
        }

        /// <summary>
        /// Unlike the other forwarding handlers, this one plays no click sound.
        /// </summary>
        public void GenericEvent(string description)
        {
            if (sceneStateManager != null)
            {
                this.sceneStateManager.ButtonClicked(description);
            }
        }

        public void ButtonClicked(string description)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.ButtonClicked(description);
            }
        }

        public void ButtonClickedParameterString(string description)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.ButtonClickedParameterString(description);
            }
        }

        public void ButtonClickedParameterInt(int parameter)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.ButtonClickedParameterInt(parameter);
            }
        }

        public void InputFieldValueChanged(string description)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.InputFieldValueChanged(description);
            }
        }

        public void DropDownListItem(int value)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.DropDownListItem(value);
            }
        }

        /// <summary>
        /// Sends the event name together with the integer, so one handler can serve several numeric
        /// events.
        /// </summary>
        public void PlayerEventInt(string eventDescription, int value)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.PlayerEvent(eventDescription, value);
            }
        }

        /// <summary>
        /// Goes straight to the menu manager, so it works even without a scene state manager.
        /// </summary>
        public void CloseMenuPanel(string description)
        {
            menuManager.PlayDefaultUIButtonSound();
            menuManager.DeActivatePanel(description);
        }

        public void ToggleChanged(bool value)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                this.sceneStateManager.ToggleChanged(value);
            }
        }

        /// <summary>
        /// No null guard, so an injected scene state manager is required here.
        /// </summary>
        public void TimeUp()
        {
            this.sceneStateManager.TimeUp();
        }
    }
}
