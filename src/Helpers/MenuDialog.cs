/*
 * Plays a sequence of dialog steps inside a menu panel. Init stores the owning panel and settings,
 * resets the step counter and shows the first step. Each ContinuePressed advances one step and
 * shows its text, sprite and sound; once the steps run out it closes the owning panel. The
 * continue button is locked after each step until a delay passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class MenuDialog : MonoBehaviour
    {
        [System.Serializable]
        public class Settings : Info
        {
            public float contineButtonEnableDelay;
            public bool typeWriterEffect;
            public List<DialogStep> dialogSteps = new List<DialogStep>();
        }

        [System.Serializable]
        public class DialogStep
        {
            public string message;
            public AudioClip audioClip;
            public Sprite sprite;
        }

        public MenuPanelItem dialogText;
        public Button continueButton;
        MenuPanel menuPanel;
        Settings settings;
        /// <summary>
        /// Init sets it to -1 so the first ContinuePressed moves to step 0.
        /// </summary>
        int stepCounter = -1;

        public void Init(MenuPanel menuPanel, Settings settings)
        {
            this.settings = settings;
            this.menuPanel = menuPanel;
            stepCounter = -1;

            if (settings == null)
                return;

            ContinuePressed();
        }

        public void ContinuePressed()
        {
            // The counter is incremented before the bounds check; with three steps, presses show
            // steps 0, 1 and 2, and the fourth press closes the panel.
            if (ListContinues(settings.dialogSteps, ++stepCounter))
            {
                NextMessage();
            }
            else
            {
                menuPanel.ClosePanel();
            }
        }

        public void NextMessage()
        {
            // The button is locked here and re-enabled by a coroutine after
            // contineButtonEnableDelay seconds, so a fast press cannot skip a step before it is
            // seen.
            continueButton.interactable = false;
            UpdateParts(settings.dialogSteps[stepCounter]);
            StartCoroutine(DelayButtonInteractionSeq(continueButton, settings.contineButtonEnableDelay));
        }

        void UpdateParts(DialogStep dialogStep)
        {
            dialogText.UpdateText(dialogStep.message, settings.typeWriterEffect);
            dialogText.UpdateSprite(dialogStep.sprite);
            PlaySound(dialogStep.audioClip);
        }

        public void PlaySound(AudioClip audioClip)
        {
            menuPanel.PlaySound(audioClip);
        }

        IEnumerator DelayButtonInteractionSeq(Button button, float delay)
        {
            yield return new WaitForSeconds(delay);

            button.interactable = true;
        }

        bool ListContinues<T>(List<T> list, int currentIndex)
        {
            return currentIndex < list.Count;
        }
    }
}
