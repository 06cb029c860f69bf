/*
 * Scene state that runs a quiz level. It starts the timer and the level, shows questions one at a
 * time, and ends the round when time or questions run out. Player actions arrive as named events
 * in PlayerEvent. An answer updates the score, the timer and the coins, and the end of its
 * feedback schedules the next question one second later. Each question step is a coroutine on
 * UniRx's MainThreadDispatcher that checks timeUp first, so TimeUp only sets flags and the next
 * step ends the game. EndGameSeq sets newGame back to true and moves to results after a delay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Template.Helpers;
namespace Template.WhoIs
{
    public class SceneStatePlay : SceneStateAny
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string mainPanel;
            public string playButton;
            public string optionsButton;
            public string popUpPoint;
            public float firstQuestionDelay;
            public float endGameDelay;
            public string musicClipName;
        }
        Settings settings;

        Transform settingsButton;
        Timer timer;
        ContentManager contentManager;
        GameManager gameManager;
        TimerGUI timerGUI;
        PlayManager playManager;
        Transform timerPopUpPoint;
        PostcardPanel postcardPanel;
        PopUpManager popUpManager;
       
        [Inject]
        public SceneStatePlay(Settings settings, Timer timer, ContentManager contentManager, GameManager gameManager, TimerGUI timerGUI,
                              PlayManager playManager, PostcardPanel postcardPanel, PopUpManager popUpManager,
                             [Inject(Id = "timerPopUpPoint")] RectTransform timerPopUpPoint) {
            this.settings = settings;
            this.timer = timer;
            this.contentManager = contentManager;
            this.gameManager = gameManager;
            this.timerGUI = timerGUI;
            this.playManager = playManager;
            this.postcardPanel = postcardPanel;
            this.popUpManager = popUpManager;
            this.timerPopUpPoint = timerPopUpPoint;
        }
        /// <summary>
        /// Entering again from the options state with newGame already false resumes without
        /// restarting the level or the timer.
        /// </summary>
        public override void OnStateEnter()
        {
            base.OnStateEnter();
            stateManager.SwitchState(GameState.inGame);
            ShowMenuCommon(false);
            InitMainPanelItems();
            CheckMusic(settings.musicClipName);

            if (gameManager.gameSession.newGame)
            {
                StartNewGame();
            }
        }
        void StartNewGame()
        {
            // newGame is cleared first so that returning from options does not start the level
            // again. isAnimating stays set until an end or exit path clears it.
            gameManager.gameSession.newGame = false;
            gameManager.isAnimating = true;

            // Resets the postcard background to the current unit, passing whether the level type
            // string equals the bonus enum name.
            postcardPanel.ResetBackground(contentManager.levelData.unitId, contentManager.levelData.type == LevelType.bonus.ToString(), true);
            CheckMusic(settings.musicClipName);
            StartPlaying();
        }
        void StartPlaying()
        {
            RestartTimer();

            // The flag is true only for standard levels. SelectAnswer likewise adjusts coins only
            // for those.
            playManager.InitNewLevel(contentManager.levelData, gameManager.gameSession.level.levelData.type.ToEnum<LevelType>() == LevelType.standard);
            NextQuestion(0f);
        }

        void RestartTimer()
        {
            // The seconds come from the session's difficulty set when there is one, otherwise from
            // the default timer settings. For example, 60 s becomes a totalTime of 60000 ms.
            int timerDuration = (gameManager.gameSession.difficultySet != null) ? gameManager.gameSession.difficultySet.time : helpersSettings.timerSettings.timerDuration; //Seconds
            timer.totalTime = timerDuration * 1000; //Milliseconds
            timer.Reset();
            timer.Activate(helpersSettings.timerSettings.timerOn);
            timer.StartTimer();
            timerGUI.Init(timerDuration);
        }
        void NextQuestion(float delay)
        {
            MainThreadDispatcher.StartCoroutine(NextQuestionSeq(delay));
        }
        IEnumerator NextQuestionSeq(float delay)
        {
            yield return new WaitForSeconds(delay);

            // The completion condition is taken before the next item is selected, so it reflects
            // the answers given so far and is what EndGameSeq records.
            CompleteCondition completeCondition = gameManager.CompletionStatus(gameManager.gameSession);

            if (settings.debugOn && contentManager.IsLastItem())
            {
                UnityEngine.Debug.Log("LAST ITEM");
            }

            // Time up takes priority over remaining questions: the game ends without showing
            // another one.
            if (gameManager.gameSession.timeUp)
            {
                MainThreadDispatcher.StartCoroutine(EndGameSeq(settings.endGameDelay, completeCondition));
                yield break;
            }

            QuestionData questionData = contentManager.SelectNextItem();

            // A null item means the questions are exhausted, so input is locked and the end
            // sequence starts.
            if (questionData != null)
            {
                playManager.ShowNextQuestion(questionData, contentManager.questionCounter);
                if (playManager.settings.useCharacterAnimations)
                {
                    playManager.AddCharacterAnimation("talk", 2);
                }
            }
            else
            {
                UnityEngine.Debug.Log("Out of questions");
                playManager.SetInteraction(false);
                MainThreadDispatcher.StartCoroutine(EndGameSeq(settings.endGameDelay, completeCondition));
            }
        }
        #region Player event
        /// <summary>
        /// Casts values by event name. SelectAnswer and AnswerFeedbackCompleted expect an
        /// AnswerItem at index 0, and ActivateHelperOption expects a HelperGUI and a HelperOption
        /// at indexes 0 and 1. Unknown names only log a warning.
        /// </summary>
        public override void PlayerEvent(string eventDescription, params object[] values)
        {
            
            if(settings.debugOn)
            {
                UnityEngine.Debug.Log(eventDescription + " " + ((values != null && values.Length > 0 && values[0] != null) ? values[0].ToString() : ""));
            }

            switch(eventDescription)
            {
                case "SelectAnswer":
                    SelectAnswer((AnswerItem)values[0]);
                    break;
                case "AnswerFeedbackCompleted":
                    AnswerFeedbackCompleted((AnswerItem)values[0]);
                    break;
                case "ActivateHelperOption":
                    ActivateHelperOption((HelperGUI)values[0], (HelperOption)values[1]);
                    break;
                default:
                    UnityEngine.Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }

        }
        /// <summary>
        /// Input is locked and the animation flag set before scoring, so neither a second answer
        /// nor an options click can interleave. On the last item the timer is stopped and not
        /// adjusted.
        /// </summary>
        void SelectAnswer(AnswerItem answerItem)
        {
            gameManager.isAnimating = true;
            playManager.SetInteraction(false);
            if (contentManager.IsLastItem())
            {
                timer.Stop();
            }
            playManager.HideHelperPanel();

            bool isCorrect = answerItem.isCorrect;

            if (isCorrect)
            {
                gameManager.CorrectAnswer();
            }
            else
            {
                gameManager.WrongAnswer();
                // Any wrong answer forfeits the perfect-level bonus that the results state
                // applies.
                gameManager.gameSession.perfectLevel = false;
            }
            playManager.PlayCharacterAnimation(isCorrect ? "yes" : "no", 1);

            if (!contentManager.IsLastItem())
            {
                AdjustTimer(isCorrect);
            }

            if (gameManager.gameSession.level.levelData.type.ToEnum<LevelType>() == LevelType.standard)
            {
                AdjustCoins(isCorrect);
            }
            audioManager.PlayEffectClip(0f, "click", true);
            // The result sound starts 0.1 s after the click sound.
            audioManager.PlayEffectClip(0.1f, isCorrect ? "correct" : "wrong", true);
        }
        void AnswerFeedbackCompleted(AnswerItem answerItem)
        {
            NextQuestion(1.0f);
        }
        void AdjustTimer(bool isCorrect)
        {
            // The reward set's misc string holds the seconds as text, and int.Parse throws if it
            // is not an integer. The same signed value drives both the timer change and the
            // pop-up.
            int adjusTimerSeconds = int.Parse(isCorrect ? gameManager.settings.ReturnRewardSet("correctTimerBonus").misc : gameManager.settings.ReturnRewardSet("wrongTimerPenalty").misc);
            timer.AdjustTimer(adjusTimerSeconds, settings.debugOn);
            Component popUp = popUpManager.CreatePopUpAndReturn(timerPopUpPoint, CollectibleType.Time, adjusTimerSeconds);
            // The pop-up is reparented to the anchor without keeping world position and then
            // centred on it.
            popUp.transform.SetParent(timerPopUpPoint, false);
            popUp.transform.localPosition = Vector2.zero;
        }
        void AdjustCoins(bool isCorrect)
        {
            gameManager.AddReward(RewardType.coins, (isCorrect) ? gameManager.settings.ReturnRewardSet("correctCoinBonus").coins : gameManager.settings.ReturnRewardSet("wrongCoinsPenalty").coins);
            playManager.UpdateLevelCoins(gameManager.report.coins);
        }
        /// <summary>
        /// Using any helper clears perfectLevel. The option described as "dionysus" adds time and
        /// closes the panel here; all other options go to playManager.
        /// </summary>
        void ActivateHelperOption(HelperGUI helperGUI, HelperOption helperOption)
        {
            gameManager.gameSession.perfectLevel = false;
            if (helperOption.settings.description == "dionysus")
            {
                ApplyTimerHelp(helperOption);
                playManager.HideHelperPanel();
            }
            else
            {
                playManager.ApplyHelperOption(helperGUI, helperOption);
            }
        }
        void ApplyTimerHelp(HelperOption helperOption)
        {
            gameManager.gameSession.useTimeHelp = true;
            // Integer arithmetic on the default timer duration, not the difficulty time: 90 s at
            // 15 percent gives 90 * 15 / 100 = 13, truncated from 13.5.
            float percentage = helpersSettings.timerSettings.timerDuration * (int)helperOption.settings.ReturnHelperOptionVariableFloat("timeBonusPercent").value / 100;
            timer.AdjustTimer((int)percentage, settings.debugOn);
        }
        public override void TimeUp()
        {
            base.TimeUp();
            UnityEngine.Debug.Log("Time Up");
            // The flags are set here and the next NextQuestionSeq run, which checks timeUp before
            // anything else, starts EndGameSeq.
            gameManager.gameSession.timeUp = true;
            gameManager.gameSession.perfectLevel = false;
            playManager.SetInteraction(false);
            playManager.AnswerFeedbackCompleted(null);

        }
        public IEnumerator EndGameSeq(float delay, CompleteCondition completeCondition)
        {
            gameManager.isAnimating = true;
            // newGame is set at once, so the next play entry starts a new level.
            gameManager.gameSession.newGame = true;
            gameManager.report.completeCondition = completeCondition.ToString();
            // Incomplete rounds play "no" and any other condition plays "wings".
            playManager.PlayCharacterAnimation((completeCondition == CompleteCondition.incomplete) ? "no" : "wings", 1);
            playManager.SetIdleCharacterAnimation(false);
            yield return new WaitForSeconds(delay);

            // The lock, the play panel and interaction are restored before leaving, so the next
            // state starts unlocked.
            gameManager.isAnimating = false;
            playManager.ShowPlayPanel(false);
            playManager.SetInteraction(true);
            ChangeSceneState(SceneStates.results);
        }
        #endregion Player event
        public void OptionsButtonClicked()
        {
            // Refuses to open options while isAnimating is set, for example during answer feedback
            // or the end sequence.
            if (gameManager.isAnimating)
            {
                UnityEngine.Debug.Log("Wait for the animation to complete to open the Settings panel");
                return;
            }
            ChangeSceneState(SceneStates.options);
        }
        public void ExitToClientScene()
        {
            // Unloads the active scene. When the game runs standalone it also frees unused assets
            // and quits through the menu manager.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            if (gameSettings.gameManagerSettings.runAlone)
            {
                Resources.UnloadUnusedAssets();
                menuManager.ExitGame();
            }
        }
        void InitMainPanelItems()
        {
            if (settingsButton == null)
            {
                settingsButton = menuManager.ReturnMenuPanelItemComponent<Transform>(settingsButton, settings.mainPanel, settings.optionsButton);
            }
        }
        public override void OnStateExit(SceneStates newState)
        {
            ShowMenuCommon(true);
            base.OnStateExit(newState);
        }
        #region Menu events       
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            UnityEngine.Debug.Log(description + " menu event");

            if (description == settings.optionsButton)
            {
                return OptionsButtonClicked;
            }
            return null;
        }

        #endregion Menu events
    }
}
