using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// Shows the answers of the current question. A chosen answer goes to PlayManager, shows its
    /// feedback for a while (a right one sends a particle to the timer) and then reports the
    /// feedback completed. Answer helpers act on the answers here.
    /// </summary>
    public class AnswerGUI : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public float feedbackDuration;
            public GameObject timerParticlePrefab;
        }

        public List<AnswerItem> answerItems = new List<AnswerItem>();

        Settings settings;
        PlayManager playManager;
        ParticleTarget.Factory particleTargetFactory;

        [Inject]
        public void Construct(Settings settings, PlayManager playManager, ParticleTarget.Factory particleTargetFactory)
        {
            this.settings = settings;
            this.playManager = playManager;
            this.particleTargetFactory = particleTargetFactory;
        }

        public void DeActivateAnswerItems()
        {
            foreach (AnswerItem answerItem in answerItems)
                answerItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Items past the last answer are left without data and stay hidden.
        /// </summary>
        public void UpdateAnswers(List<AnswerData> answers)
        {
            for (int i = 0; i < answerItems.Count; i++)
            {
                if (i < answers.Count)
                {
                    answerItems[i].Init(answers[i]);
                }
                else
                {
                    answerItems[i].answerData = null;
                    answerItems[i].gameObject.SetActive(false);
                }
            }
        }

        public void ShowAnswerItems(bool enable)
        {
            foreach (AnswerItem answerItem in answerItems.Where(item => item.answerData != null))
                answerItem.gameObject.SetActive(enable);
        }

        public void AnswerClicked(AnswerItem answerItem)
        {
            if (settings.debugOn) Debug.Log("Answer: " + answerItem.answerData.answerText);

            foreach (AnswerItem item in answerItems)
                item.button.interactable = false;

            playManager.SelectAnswer(answerItem);
            answerItem.ShowFeedback();
            if (answerItem.isCorrect)
                particleTargetFactory.Create().Init(answerItem.transform, playManager.timerParticleTarget);

            StartCoroutine(FeedbackSeq(answerItem));
        }

        IEnumerator FeedbackSeq(AnswerItem answerItem)
        {
            yield return new WaitForSeconds(settings.feedbackDuration);
            playManager.AnswerFeedbackCompleted(answerItem);
        }

        /// <summary>
        /// The image helper shows the question's helper image; any other helper picks one of the
        /// answers still open and tells whether it is right.
        /// </summary>
        public void ApplyHelperOption(HelperGUI helperGUI, HelperOption helperOption)
        {
            if (helperGUI is AthenaGUI)
            {
                playManager.ShowHelperPanelImage(helperGUI, helperOption);
                return;
            }

            var openItems = answerItems.Where(item => item.answerData != null && item.button.interactable).ToList();
            AnswerItem answerItem = openItems.Any() ? openItems.RandomOption() : null;
            if (answerItem != null)
                answerItem.ShowHint();
            playManager.ShowHelperPanelInformation(helperGUI, helperOption, answerItem);
        }
    }
}
