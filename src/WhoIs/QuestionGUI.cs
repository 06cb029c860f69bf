/*
 * Shows the current question on a scroll that animates open and closed, and plays a page sound
 * each time. On opening, the text is set first but revealed only when ScrollToggled reports the
 * scroll open. That call also tells the PlayManager the question is shown. On closing, the text is
 * hidden at once, before the animation.
 */
using UnityEngine;
using TMPro;
using Template.Helpers;
using Zenject;
using System;

namespace Template.WhoIs
{
    public class QuestionGUI : MonoBehaviour
    {

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
        }

        public Settings settings = new Settings();

        // inspector variables
        public TextMeshProUGUI questionTxt;
        public ScrollGUI scrollGUI;

        // cached references
        private AudioManager audioManager;
        private PlayManager playManager;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager, PlayManager playManager)
        {
            this.settings = settings;

            this.audioManager = audioManager;
            this.playManager = playManager;
        }

        public void ShowNextQuestion(bool openScroll, string txt = null, int questionNumber = 0)
        {
            if (openScroll)
            {
                UpdateQuestionText(txt, questionNumber);
            }
            else
            {
                ShowQuestionText(false);
            }

            // The page sound plays whether the scroll opens or closes.
            ToggleScroll(openScroll);
            audioManager.PlayEffectClip(0f, "page");
        }

        /// <summary>
        /// Shows the text at the same moment, with no callback, so
        /// PlayManager.ShowQuestionCompleted is not called on this path.
        /// </summary>
        public void ToggleScrollImmediate(bool enable)
        {
            if (scrollGUI != null)
            {
                scrollGUI.ToggleImmediate(enable);
            }
            ShowQuestionText(enable);
        }

        public void ToggleScroll(bool enable)
        {
            if (scrollGUI != null)
            {
                // Uses the scroll's configured start delay and passes the name of ScrollToggled
                // below.
                scrollGUI.Toggle(scrollGUI.settings.startDelay, enable, "ScrollToggled");
            }
        }
        public void ScrollToggled(bool isOpen)
        {
            if (settings.debugOn)
            {
                Debug.Log("Scroll IsOpen: " + isOpen.ToString());
            }
            // Closing needs no work here, because the text was already hidden before the scroll
            // closed.
            if (isOpen)
            {
                ShowQuestionText(true);
                playManager.ShowQuestionCompleted();
            }
        }
        public void ShowQuestionText(bool enable)
        {
            questionTxt.enabled = enable;
        }

        public void UpdateQuestionText(string txt, int questionNumber)
        {
            if (settings.debugOn)
            {
                Debug.Log("Question: " + questionNumber.ToString() + ". " + txt);
            }
            Template.Helpers.Tools.UpdateText(questionTxt, txt);
        }
    }
}
