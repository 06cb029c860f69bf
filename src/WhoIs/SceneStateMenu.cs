/*
 * Runs the main menu as a scene state: on entry it looks up the panel items, shows the panel with
 * the active user's name and starts its music. Clicks arrive as description strings and are mapped
 * in ReturnMenuEventMethod to handlers that lead to level selection, options, login (logout), the
 * help panel or an exit dialog. On exit the main panel is hidden unless the game session is
 * flagged as a new game.
 */
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;
using System.Collections.Generic;
using TMPro;
using System;

namespace Template.WhoIs
{
    public class SceneStateMenu : SceneStateAny
    {
        /// <summary>
        /// Item names looked up under mainPanel and compared with click descriptions; titleText and
        /// versionTxt are not read in this class.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;

            public string mainPanel;

            public string titleText;
            public string usernameTxt;
            public string playButton;
            public string logoutButton;
            public string exitButton;
            public string optionsButton;
            public string versionTxt;

            public string testPanel;

            public string helpPanel;
            public string helpButton;
            public string closeHelpButton;

            public string musicClipName;

            [Header("Confirm panel locale keys")] 
            public string exitGameLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }

        private Button playButton;
        private Button logoutButton;
        private Button exitButton;

        private TextMeshProUGUI usernameTxt;

        private Settings settings;
        private GameManager gameManager;
        private LoginManager loginManager;
        private ConfirmPanel confirmPanel;
        private Localization localization;

        [Inject]
        public SceneStateMenu(Settings settings, GameManager gameManager, LoginManager loginManager, ConfirmPanel confirmPanel, Localization localization)
        {
            this.settings = settings;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.confirmPanel = confirmPanel;
            this.localization = localization;
        }

        /// <summary>
        /// Entry order: game state set to menu, items looked up before the panel uses them, then
        /// the common menu parts and music.
        /// </summary>
        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.menu);

            InitMainPanelItems();
            ShowMenuPanel();
            ShowMenuCommon(true);
            CheckMusic(settings.musicClipName);
        }

        private void ShowMenuPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, true, false);
            // Only play and exit go into the button list; logout stays outside it and is just
            // shown or hidden according to useLoginManager.
            SetButtonList(new List<Button>() { playButton, exitButton });
            ActivateButton(exitButton, true);
            ActivateButton(playButton, true);
            logoutButton.gameObject.SetActive(gameSettings.gameManagerSettings.useLoginManager);

            UpdateSelectedUser();
        }

        /// <summary>
        /// Without the login manager the configured default name is shown. ForceUpdateCanvases
        /// makes Unity rebuild canvas layout at once, so the new text is laid out immediately.
        /// </summary>
        public void UpdateSelectedUser()
        {
            usernameTxt.text = gameSettings.gameManagerSettings.useLoginManager ? loginManager.ReturnActiveUserName() : gameSettings.gameManagerSettings.defaultUserName;
            Canvas.ForceUpdateCanvases();
        }

        public void PlayButtonClicked()
        {
            // The listed buttons are disabled before the switch to level selection.
            ActivateButtons(false);
            ChangeSceneState(SceneStates.levelSelection);
        }

        public void OptionsButtonClicked()
        {
            // Options cannot open while gameManager reports an animation; the click is logged and
            // dropped.
            if (gameManager.isAnimating)
            {
                Debug.Log("Wait for the animation to complete to open the Settings panel");
                return;
            }

            ChangeSceneState(SceneStates.options);
        }

        private void HelpButtonClicked()
        {
            // Help is activated with flags false, true, unlike the main panel's true, false;
            // CloseHelpButtonClicked closes it and makes the main panel active again.
            menuManager.ActivatePanel(settings.helpPanel, false, true);
        }

        private void CloseHelpButtonClicked()
        {
            menuManager.ClosePanel(settings.helpPanel);
            menuManager.SetActivePanel(settings.mainPanel);
        }

        /// <summary>
        /// Returns to the login state, whose entry resets the login UI; because that state
        /// remembers the intro was completed, it starts at once.
        /// </summary>
        public void LogoutButtonClicked()
        {
            ChangeSceneState(SceneStates.login);
        }

        public void ExitButtonClicked()
        {
            confirmPanel.Init(localization.Txt(settings.exitGameLocaleKey), localization.Txt(settings.confirmLocaleKey), localization.Txt(settings.cancelLocaleKey), ExitToClientScene, null, true);
            confirmPanel.Show(true);
        }

        /// <summary>
        /// Quits only when the game runs alone; otherwise confirming leaves the menu as it is.
        /// </summary>
        public void ExitToClientScene()
        {
            if (gameSettings.gameManagerSettings.runAlone)
            {
                menuManager.ExitGame();
            }
        }

        /// <summary>
        /// Each item is looked up once and cached; usernameTxt must be found before
        /// UpdateSelectedUser writes to it.
        /// </summary>
        private void InitMainPanelItems()
        {
            if (playButton == null) { playButton = menuManager.ReturnMenuPanelItemComponent<Button>(playButton, settings.mainPanel, settings.playButton); }
            if (exitButton == null) { exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton); }
            if (logoutButton == null) { logoutButton = menuManager.ReturnMenuPanelItemComponent<Button>(logoutButton, settings.mainPanel, settings.logoutButton); }

            if (usernameTxt == null) { usernameTxt = menuManager.ReturnMenuPanelItemComponent<TextMeshProUGUI>(usernameTxt, settings.mainPanel, settings.usernameTxt); }
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);
           
            // When the session is flagged as a new game, the main panel is left active as the
            // state changes.
            if (!gameManager.gameSession.newGame)
            {
                menuManager.DeActivatePanel(settings.mainPanel);
            }

            // The test panel is deactivated only when the test UI is enabled.
            if (gameSettings.gameManagerSettings.enableTestUI)
            {
                menuManager.DeActivatePanel(settings.testPanel);
            }
        }

        /// <summary>
        /// Maps click descriptions to handlers by equality with the Settings strings; the first
        /// match wins and unknown descriptions return null.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            if (settings.debugOn) { Debug.Log(description + " menu event"); }

            if (description == settings.playButton)
            {
                return PlayButtonClicked;
            }
            
            else if (description == settings.logoutButton)
            {
                return LogoutButtonClicked;
            }

            else if (description == settings.helpButton)
            {
                return HelpButtonClicked;
            }

            else if (description == settings.closeHelpButton)
            {
                return CloseHelpButtonClicked;
            }

            else if (description == settings.optionsButton)
            {
                return OptionsButtonClicked;
            }
            
            else if (description == settings.exitButton)
            {
                return ExitButtonClicked;
            }

            return null;
        }

        /// <summary>
        /// The menu handles no string, index or int events.
        /// </summary>
        protected override MenuEventString ReturnMenuEventStringMethod(string description)
        {
            return null;
        }

        protected override SceneStateAny.MenuEvent ReturnMenuEventIndexMethod(int index)
        {
            return null;
        }

        protected override SceneStateAny.MenuEventInt ReturnMenuEventIntMethod(int parameter)
        {
            return null;
        }
    }
}
