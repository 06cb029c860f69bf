/*
 * Scene state for the end-of-level results screen. On entry it decides win from the report's
 * completion condition and fills the results GUI. For standard levels it also applies the perfect
 * bonus, the time-help penalty and the difficulty bonus to the report's coins, before SaveReport
 * adds them to the user's data and saves it. The OK button returns to level selection, except
 * after a won bonus level, where it reveals the postcard background and leaves the state
 * unchanged. PlayerEvent accepts ToLevelSelection and CompletedCollectionForFirstTime, and each of
 * these changes the state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
namespace Template.WhoIs
{
    public class SceneStateResults : SceneStateAny
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string mainPanel;
            public string replayButton;
            public string okButton;
        }
        Button replayButton;
        Button okButton;

        Settings settings;
        ResultsGUI resultsGUI;
        GameManager gameManager;
        LoginManager loginManager;
        ContentManager contentManager;
        PostcardPanel postcardPanel;
        Localization localization;

        private bool win = false;

        [Inject]
        public SceneStateResults(Settings settings, ResultsGUI resultsGUI, GameManager gameManager, LoginManager loginManager, ContentManager contentManager, PostcardPanel postcardPanel, Localization localization)
        {
            this.settings = settings;
            this.resultsGUI = resultsGUI;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.contentManager = contentManager;
            this.postcardPanel = postcardPanel;
            this.localization = localization;
        }
        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.results);
            InitMainPanelItems();
            SetButtonList(new List<Button>() { replayButton, okButton });
            // Win means the stored condition string equals the name of
            // CompleteCondition.completed. It selects the finish sound and the OK button branch.
            win = gameManager.report.completeCondition == CompleteCondition.completed.ToString();
            ShowMenuCommon(true);
            ShowMainPanel();
            // UpdateResults must run before SaveReport, because it changes report.coins and
            // SaveReport adds that final amount to the user's coins.
            UpdateResults();
            SaveReport();
            ActivateButtons(true);
            PlayResultMusic();
            PlayFinishSfx();
            postcardPanel.ShowBackground(false);
        }
        public void ShowMainPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, false, false);
        }
        /// <summary>
        /// Non-standard levels get only the standard lines. Standard example with 40 coins, no
        /// perfect, time help used and scorePercentage -10: the penalty is -(40 / 2) = -20, the
        /// difficulty bonus is -1 * ceil(40 * 10 / 100) = -4 giving 36, then -20 is passed to
        /// AddReward and the result is clamped to 0..9999999.
        /// </summary>
        void UpdateResults()
        {
            resultsGUI.DisableExtraResults();
            resultsGUI.UpdateStandardResults(gameManager.report, gameManager.gameSession);
            if (gameManager.gameSession.level.levelData.type.ToEnum<LevelType>() == LevelType.standard)
            {
                resultsGUI.UpdateExtraResultLineValue("coinsCollected", gameManager.report.coins);
                if (gameManager.gameSession.perfectLevel)
                {

                    // The bonus shown comes from gameSettings' reward set, while the amount added
                    // comes from gameManager.settings.
                    resultsGUI.UpdateExtraResultLineValue("perfectBonusCoins", gameSettings.gameManagerSettings.ReturnRewardSet("perfectLevelBonus").coins);
                    gameManager.AddReward(RewardType.coins, gameManager.settings.ReturnRewardSet("perfectLevelBonus").coins);
                }
                if (gameManager.gameSession.useTimeHelp)
                {
                    // Half the coins at this point, rounded toward zero and negated, so 25 coins
                    // give -12. It is computed here but only applied after the difficulty bonus.
                    gameManager.gameSession.coinsPenalty = -(gameManager.report.coins / 2);

                    resultsGUI.UpdateExtraResultLineValue("helpPenaltyCoins", gameManager.gameSession.coinsPenalty);
                }
                // Medium keeps the default label. Other difficulties get a localized label keyed
                // by the description plus "-difficulty-report".
                if (gameManager.gameSession.difficultySet.description != LevelDifficulty.medium.ToString())
                {
                    resultsGUI.UpdateExtraResultLineLabel("difficultyCoins", localization.Txt(gameManager.gameSession.difficultySet.description + "-difficulty-report"));
                }
                if (gameManager.gameSession.difficultySet.scorePercentage != 0)
                {
                    // The sign of scorePercentage times the rounded-up percentage of coins: 45
                    // coins at -10 give -ceil(4.5) = -5, and at +10 give +5. It is added directly
                    // to report.coins, not through AddReward.
                    int difficultyBonus = (gameManager.gameSession.difficultySet.scorePercentage > 0 ? 1 : -1) * Mathf.CeilToInt(gameManager.report.coins * Mathf.Abs(gameManager.gameSession.difficultySet.scorePercentage) / 100f);
                    resultsGUI.UpdateExtraResultLineValue("difficultyCoins", difficultyBonus);
                    gameManager.report.coins += difficultyBonus;
                }
                if (gameManager.gameSession.useTimeHelp)
                {
                    gameManager.AddReward(RewardType.coins, gameManager.gameSession.coinsPenalty);
                }
                gameManager.report.coins = Mathf.Clamp(gameManager.report.coins, 0, 9999999);
                resultsGUI.UpdateExtraResultLineValue("coinsEarned", gameManager.report.coins);
            }
        }
        void SaveReport()
        {
            Report report = gameManager.report;
            // The JSON form of the report is only logged here.
            string json = JsonConvert.SerializeObject(new RootReport(report));
            Debug.Log("Report:\n" + json);


            // Completion is sampled before and after the level update, so the first-time flag is
            // set only on the run that completes the collection.
            bool collectionCompletedBefore = loginManager.activeUserData.LastLevelForCompletion();
            loginManager.activeUserData.coins += report.coins;
            loginManager.UpdateUserDataLevels(report, gameManager.gameSession.perfectLevel);


            loginManager.SaveUserSavedData(loginManager.activeUserData);

            if (!collectionCompletedBefore && loginManager.activeUserData.LastLevelForCompletion())
            {
                postcardPanel.completedCollectionForFirstTime = true;
            }
        }
        void PlayFinishSfx()
        {
            // The clip name is a LevelStatus name: completedPerfect for a perfect win, completed
            // for another win, and incomplete otherwise.
            audioManager.PlayEffectClip(0f, win ? (gameManager.gameSession.perfectLevel ? LevelStatus.completedPerfect.ToString() : LevelStatus.completed.ToString()) : LevelStatus.incomplete.ToString(), true);
        }
        void PlayResultMusic()
        {
            if (audioManager.soundSettings.musicOn)
            {
                // The completion condition string selects the result track.
                audioManager.SelectAndStartMusic(false, gameManager.report.completeCondition.ToString());
            }
        }
        void OkButtonClicked()
        {
            menuManager.DeActivatePanel(settings.mainPanel);
            if (win)
            {
                // The level type is compared as a string against the bonus enum name.
                if (contentManager.levelData.type == LevelType.bonus.ToString())
                {
                    postcardPanel.Show(true);
                    postcardPanel.ShowBackground(true);
                    postcardPanel.FadeInBackground();
                }
                else
                {
                    postcardPanel.DisableBackground();
                    ToLevelSelection();
                }
            }
            else
            {
                ToLevelSelection();
            }
        }
        #region Player event
        public override void PlayerEvent(string eventDescription, params object[] values)
        {
            if (settings.debugOn)
            {
                UnityEngine.Debug.Log(eventDescription + ((values != null && values.Length > 0) ? values[0].ToString() : ""));
            }

            switch (eventDescription)
            {
                case "ToLevelSelection":
                    ToLevelSelection();
                    break;
                case "CompletedCollectionForFirstTime":
                    CompletedCollectionForFirstTime();
                    break;
                default:
                    UnityEngine.Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }

        }

        /// <summary>
        /// Both event handlers restart music with a null selection before changing state, replacing
        /// the result track.
        /// </summary>
        void ToLevelSelection()
        {
            if (audioManager.soundSettings.musicOn)
            {
                audioManager.SelectAndStartMusic(false, null);
            }
            ChangeSceneState(SceneStates.levelSelection);
        }

        void CompletedCollectionForFirstTime()
        {
            if (audioManager.soundSettings.musicOn)
            {
                audioManager.SelectAndStartMusic(false, null);
            }
            ChangeSceneState(SceneStates.collection);
        }
        #endregion Player event
        public override void OnStateExit(SceneStates newState)
        {
            ShowMenuCommon(true);
            base.OnStateExit(newState);
        }
        /// <summary>
        /// The buttons are looked up once and cached across entries.
        /// </summary>
        void InitMainPanelItems()
        {
            if (replayButton == null)
            {
                replayButton = menuManager.ReturnMenuPanelItemComponent<Button>(replayButton, settings.mainPanel, settings.replayButton);
            }
            if (okButton == null)
            {
                okButton = menuManager.ReturnMenuPanelItemComponent<Button>(okButton, settings.mainPanel, settings.okButton);
            }
        }
        #region Menu events       
        /// <summary>
        /// Only the OK button's description maps to a handler. Every other description, including
        /// the replay button's, gets null.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            UnityEngine.Debug.Log(description + " menu event");

            if (description == settings.okButton)
            {
                return OkButtonClicked;
            }
            return null;
        }
        #endregion Menu events
    }
}
