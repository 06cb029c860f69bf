/*
 * Drives the in-level play screen. It sets up a level's texts, helpers and panels, shows each
 * question and its answers, and toggles an input blocker. It forwards answer selection,
 * answer-feedback completion and time-up to SceneStateManager as player events. The question shown
 * last is kept in currentQuestionData, and the helper image panel reads it. Character animation
 * calls go to CharacterAnimator only when useCharacterAnimations is on.
 */
using System;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.WhoIs
{
    public class PlayManager : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool useCharacterAnimations;
        }

        public MenuPanel playPanel;
        public Image interactionBlocker;
        public CharacterAnimator characterAnimator;
        public Transform timerParticleTarget;

        /// <summary>
        /// Set from CloneJson on each shown question. It is null until ShowNextQuestion first runs,
        /// so ShowHelperPanelImage must not be called before that.
        /// </summary>
        QuestionData currentQuestionData;

        /// <summary>
        /// Replaced by the injected Settings in Construct.
        /// </summary>
        public Settings settings = new();

        public QuestionGUI questionGUI;
        private AnswerGUI answerGUI;
        private LevelGUI levelGUI;

        private SceneStateManager sceneStateManager;
        private GameManager gameManager;
        private HelperManager helperManager;

        [Inject]
        public void Construct(
            Settings settings, 
            QuestionGUI questionGUI, 
            AnswerGUI answerGUI, 
            LevelGUI levelGUI, 

            SceneStateManager sceneStateManager, 
            GameManager gameManager,
            HelperManager helperManager)
        {
            this.settings = settings;
            this.questionGUI = questionGUI;
            this.answerGUI = answerGUI;
            this.levelGUI = levelGUI;

            this.sceneStateManager = sceneStateManager;
            this.gameManager = gameManager;
            this.helperManager = helperManager;
        }

        public void InitNewLevel(LevelData levelData, bool enableHelpers)
        {
            UpdateLevelTexts(levelData);
            EnableHelpers(enableHelpers);

            // The question scroll is reset immediately and the answer items are deactivated before
            // the panel is shown, so items from a previous level are not visible when it opens.
            questionGUI.ToggleScrollImmediate(false);
            answerGUI.DeActivateAnswerItems();

            ShowPlayPanel(true);
            SetIdleCharacterAnimation(true);
        }

        public void ShowPlayPanel(bool enable)
        {
            playPanel.gameObject.SetActive(enable);
        }

        public void UpdateLevelTexts(LevelData levelData)
        {
            levelGUI.InitLevelTexts(levelData);
        }

        public void EnableHelpers(bool enable)
        {
            helperManager.EnableHelpers(enable);
        }

        public void ShowNextQuestion(QuestionData questionData, int curQuestionNumber)
        {
            currentQuestionData = questionData.CloneJson();
            questionGUI.ShowNextQuestion(true, currentQuestionData.questionText, curQuestionNumber);
            answerGUI.UpdateAnswers(currentQuestionData.answers);
            answerGUI.ShowAnswerItems(true);
            levelGUI.UpdateCurrentQuestionNumberText(curQuestionNumber);

            // Only classic levels show the remaining helper options and load the question's helper
            // image. For other level types the helper UI is left as it was.
            if (gameManager.gameSession.level.levelData.type.ToEnum<LevelType>() == LevelType.classic)
            {
                helperManager.ShowRemainingHelperOptions(true);
                helperManager.UpdateImageOption(questionData.helperImage);
            }
        }

        /// <summary>
        /// Clears the game's animating flag and removes the input blocker, so the player can answer
        /// again.
        /// </summary>
        public void ShowQuestionCompleted()
        {
            gameManager.isAnimating = false;
            SetInteraction(true);
        }

        public void SetInteraction(bool enable)
        {
            // The logic is inverted: enabling interaction hides the blocker image, and disabling
            // it shows the blocker over the screen.
            interactionBlocker.gameObject.SetActive(!enable);
        }

        public void SelectAnswer(AnswerItem answerItem)
        {
            // The action type is passed as its name string through nameof, with the chosen answer
            // item as data.
            sceneStateManager.PlayerEvent(nameof(SceneStateManager.PlayerActionType.SelectAnswer), answerItem);
        }

        public void ClearCharacterAnimation()
        {
            // All the character animation wrappers do nothing when useCharacterAnimations is off.
            if(settings.useCharacterAnimations) characterAnimator.ClearAnimation();
        }

        public void AddCharacterAnimation(string trigger, int repeats)
        {
            if (settings.useCharacterAnimations) characterAnimator.AddTriggerAnimationEvent(new TriggerAnimationEvent(trigger, repeats));
        }

        public void PlayCharacterAnimation(string trigger, int repeats)
        {
            if (settings.useCharacterAnimations) characterAnimator.PlayTriggerAnimationEvent(new TriggerAnimationEvent(trigger, repeats));
        }

        public void SetIdleCharacterAnimation(bool enable)
        {
            // Sets the flag on the animator's settings, so it stays in effect until it is set
            // again.
            if (settings.useCharacterAnimations) characterAnimator.settings.useIdleAnimations = enable;

        }

        public void AnswerFeedbackCompleted(AnswerItem answerItem)
        {
            // The question, answers and helper panel are hidden first, so the scene state manager
            // receives the event after the screen is cleared.
            questionGUI.ShowNextQuestion(false);
            answerGUI.ShowAnswerItems(false);
            HideHelperPanel();
            sceneStateManager.PlayerEvent(nameof(SceneStateManager.PlayerActionType.AnswerFeedbackCompleted), answerItem);
        }

        public void ApplyHelperOption(HelperGUI helperGUI, HelperOption helperOption)
        {
            answerGUI.ApplyHelperOption(helperGUI, helperOption);
            if (settings.useCharacterAnimations) AddCharacterAnimation("look", 1);
        }

        public void ShowHelperPanelInformation(HelperGUI helperGUI, HelperOption helperOption, AnswerItem answerItem)
        {
            helperManager.ShowInformationPanelMessage(helperGUI, helperOption, answerItem);
        }

        public void HideHelperPanel()
        {
            helperManager.HideInformationPanel();
        }

        public void ShowHelperPanelImage(HelperGUI helperGUI, HelperOption helperOption)
        {
            // Uses the helper image of the stored question rather than one passed in.
            helperManager.ShowInformationPanelImage(helperGUI, helperOption, currentQuestionData.helperImage);
        }

        public void UpdateLevelCoins(int coins)
        {
            levelGUI.UpdateLevelCoins(coins);
        }

        public void TimeUp()
        {
            // Forwards time-up straight to the scene state manager.
            sceneStateManager.TimeUp();
        }
    }
}
