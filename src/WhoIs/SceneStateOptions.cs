/*
 * Scene state for the options menu. On entry it shows the options GUI with the current sound
 * settings and switches the game state to paused. It also hides the exit button when no level is
 * in progress, which is when newGame is true. Menu clicks go through ReturnMenuEventMethod to
 * resume or exit, and both paths save the settings file first. Exit asks for confirmation, and
 * only the confirm callback closes the play panel and marks the session for a fresh start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;
namespace Template.WhoIs
{
    public class SceneStateOptions : SceneStateAny
    {
        [Serializable]
        public class Settings
        {
            public string mainPanel;
            public string resumeButton;
            public string exitButton;
            public string versionTxt;

            [Header("Confirm panel locale keys")]
            public string titleLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }
        Button exitButton;
        Settings settings;
        GameManager gameManager;
        GameInfo gameInfo;
        PlayManager playManager;
        OptionsPanel optionsGUI;
        SaveUtility saveUtility;
        GameSavedSettings gameSavedSettings;
        ConfirmPanel confirmPanel;
        Localization localization;
        [Inject]
        public void Construct(Settings settings,
        GameManager gameManager,
        GameInfo gameInfo,
        PlayManager playManager,
        OptionsPanel optionsGUI,
        SaveUtility saveUtility,
        GameSavedSettings gameSavedSettings,
        ConfirmPanel confirmPanel,
        Localization localization
        )
        {
            this.settings = settings;
            this.gameManager = gameManager;
            this.gameInfo = gameInfo;
            this.playManager = playManager;
            this.optionsGUI = optionsGUI;
            this.saveUtility = saveUtility;
            this.gameSavedSettings = gameSavedSettings;
            this.confirmPanel = confirmPanel;
            this.localization = localization;
        }
        public override void OnStateEnter()
        {
            base.OnStateEnter();
            InitMainPanelItems();
            optionsGUI.Init(helpersSettings.soundSettings);
            optionsGUI.Show(true);
            stateManager.SwitchState(GameState.paused);
        }
        public void ShowMainPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, false, true);
        }
        void UpdateGameVersion()
        {
            gameInfo.LoadInfoFiles();
        }
        public void ResumeButtonClicked()
        {
            gameSavedSettings.SaveSettingsToDefaultFile();
            // A session still flagged newGame has no level running, so resume goes to level
            // selection. Otherwise it returns to play, where the level continues instead of
            // restarting.
            ChangeSceneState((gameManager.gameSession.newGame) ? SceneStates.levelSelection : SceneStates.play);
        }
        public void ExitButtonClicked()
        {
            // ConfirmExit is the confirm action; no cancel action is given.
            confirmPanel.Init(
            localization.Txt(settings.titleLocaleKey),
            localization.Txt(settings.confirmLocaleKey),
            localization.Txt(settings.cancelLocaleKey),
            ConfirmExit,
            null,
            true
            );
            confirmPanel.Show(true);
        }
        void ConfirmExit()
        {
            gameSavedSettings.SaveSettingsToDefaultFile();
            confirmPanel.Show(false);
            // The animation lock, the play panel and interaction are reset here because the play
            // state's own end sequence will not run after an exit.
            gameManager.isAnimating = false;
            playManager.ShowPlayPanel(false);
            playManager.SetInteraction(true);
            // Setting newGame makes the next entry into the play state start a new level rather
            // than resume.
            gameManager.gameSession.newGame = true;
            ChangeSceneState(SceneStates.levelSelection);
        }
        void InitMainPanelItems()
        {
            // The button is looked up on the first entry and cached; later entries only update its
            // visibility.
            if (exitButton == null)
            {
                exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton);
            }

            exitButton.gameObject.SetActive(!gameManager.gameSession.newGame);
        }
        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);
            menuManager.DeActivatePanel(settings.mainPanel);
        }
        #region Menu events       
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            UnityEngine.Debug.Log(description + " menu event");

            // Maps a menu item description to its handler. Any description other than the resume
            // or exit button names gets null.
            if (description == settings.resumeButton)
            {
                return ResumeButtonClicked;
            }
            else if (description == settings.exitButton)
            {
                return ExitButtonClicked;
            }
            return null;
        }
        #endregion Menu events
    }
}
