/*
 * Runs the login screen as one scene state. On entry it waits for the intro when a logo scene is
 * used, then shows either a dropdown of saved users or name and password fields, chosen by
 * loginManager.settings.useUserList. Clicks arrive as description strings and are routed through
 * ReturnMenuEventMethod, dropdown picks go to SelectUser, and player events go to PlayerEvent.
 * Creating a user chains the new-user panel, the optional avatar and difficulty panels and
 * NewUserCompleted through NextAction callbacks, ending in LoginButtonClicked. A successful login,
 * new or existing, saves the active user selection, loads its data and switches to the menu state.
 */
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using System;

using static Template.Helpers.EnumExtensions; 

namespace Template.WhoIs
{
    public class SceneStateLogin : SceneStateAny
    {
        /// <summary>
        /// Inspector values. The string fields name items looked up under settings.mainPanel and
        /// are also the descriptions compared in ReturnMenuEventMethod, so a click is handled only
        /// when its description equals one of these strings.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool useLogoScene;
            public string introCompleted;
            public string mainPanel;
            public string loginDropDownList;
            public string loginButton;
            public string newUserButton;
            public string exitButton;
            public string languageButton;
            public string disclaimerButton;
            public string backButton;
            public string playerNameInputField;
            public string playerPasswordInputField;

            /// <summary>
            /// Minimum lengths checked against trimmed input by LoginInputFieldCheck; the password
            /// minimum applies only when a password field exists.
            /// </summary>
            public int minUsernameCharacters;
            public int minPasswordCharacters;

            public string musicClipName;

            /// <summary>
            /// Keys passed to localization.Txt for the confirm dialog; the removeUser text is used
            /// as a string.Format pattern whose {0} receives the selected item's description.
            /// </summary>
            [Header("Confirm panel locale keys")] 
            public string exitGameLocaleKey;
            public string removeUserLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }

        private CustomDropdownList loginDropDownList;
        private Button loginButton;
        private Button newUserButton;
        private Button exitButton;

        private TMP_InputField playerNameInputField;
        private TMP_InputField playerPasswordInputField;

        /// <summary>
        /// Kept across re-entries of this state, so the disclaimer appears once and later entries,
        /// such as after logout from the menu, start without waiting for the intro event.
        /// </summary>
        private bool introCompleted;
        /// <summary>
        /// Index waiting for confirmation of removal; -1 means nothing is pending, and both the
        /// confirm and cancel paths set it back to -1.
        /// </summary>
        private int indexForRemoval = -1;
        /// <summary>
        /// Created fresh for each new-user flow; only userSaveJson.gameDifficulty is filled and
        /// read here.
        /// </summary>
        private UserSavedData newUserData;

        private Settings settings;
        private GameManager gameManager;
        private LoginManager loginManager;
        private NewUserPanel newUserPanel;
        private AvatarPanel avatarPanel;
        private ButtonSelectionPanel gameDifficultyPanel;
        private UITabNavigator uiTabNavigator;
        private LanguagePanel languagePanel;
        private DisclaimerPanel disclaimerPanel;
        private ContentManager contentManager;
        private Localization localization;
        private ConfirmPanel confirmPanel;
        private LocalizationSprite logoErasmus;

        /// <summary>
        /// Zenject constructor; the two Id-tagged parameters pick specific bindings among several
        /// of the same type. It only stores references, because UI items are looked up later in
        /// InitMainPanelItems.
        /// </summary>
        [Inject]
        public SceneStateLogin(Settings settings,
                               GameManager gameManager,
                               LoginManager loginManager,
                               NewUserPanel newUserPanel,
                               AvatarPanel avatarPanel,
                               [Inject(Id = "gameDifficultySelectPanel")] ButtonSelectionPanel gameDifficultyPanel,
                               UITabNavigator uiTabNavigator,
                               LanguagePanel languagePanel,
                               DisclaimerPanel disclaimerPanel,
                               ContentManager contentManager,
                               Localization localization,
                               ConfirmPanel confirmPanel,
                               [Inject(Id = "logoErasmus")] LocalizationSprite logoErasmus)
        {
            this.settings = settings;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.newUserPanel = newUserPanel;
            this.avatarPanel = avatarPanel;
            this.gameDifficultyPanel = gameDifficultyPanel;

            this.uiTabNavigator = uiTabNavigator;
            this.languagePanel = languagePanel;
            this.disclaimerPanel = disclaimerPanel;
            this.contentManager = contentManager;
            this.localization = localization;
            this.confirmPanel = confirmPanel;
            this.logoErasmus = logoErasmus;
        }

        /// <summary>
        /// Entry order: game state set to intro, music checked, then the login UI reset, which
        /// either starts the state at once or leaves it waiting for the introCompleted menu event.
        /// </summary>
        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.intro);

            CheckMusic(settings.musicClipName);

            CheckLoginStatus();
        }

        private void CheckLoginStatus()
        {
            ResetLogin();
        }

        private void ResetLogin()
        {
            // Items are looked up first because the field reset below writes to the input fields.
            InitMainPanelItems();

            // In typed-name mode the fields are emptied and re-enabled, and the check then
            // disables the login button, since empty text is shorter than any minimum above zero.
            if (!loginManager.settings.useUserList)
            {
                ClearInputFields();
                ActivateInputFields(true);
                LoginInputFieldCheck();
            }

            // Same as !useLogoScene || introCompleted: with a logo scene the first entry stops
            // here, and StartState runs only when the introCompleted menu event arrives.
            if ((settings.useLogoScene && introCompleted) || !settings.useLogoScene)
            {
                StartState();
            }
        }

        /// <summary>
        /// Reached either directly from ResetLogin or as the handler of the introCompleted menu
        /// event.
        /// </summary>
        public void StartState()
        {
            // The disclaimer is shown only on the first start; the flag is set right after, so
            // later calls skip it.
            if (!introCompleted)
            {
                disclaimerPanel.Show(true);
            }

            introCompleted = true;

            // Levels are built here only when none exist yet; LanguageSelected rebuilds them
            // regardless.
            if (!contentManager.allLevels.Any()) 
            {
                PrepareDifficultyLevels();
            }

            // Without the login manager the login screen is skipped and the menu state is entered
            // directly.
            if (gameSettings.gameManagerSettings.useLoginManager)
            {
                InitMainPanelItems();
                ShowLoginPanel();
                ShowMenuCommon(true);
            }
            else
            {
                ChangeSceneState(SceneStates.menu);
            }
        }

        /// <summary>
        /// Shows one of two login modes: the dropdown alone, or the name and password fields alone.
        /// </summary>
        private void ShowLoginPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, true, false);

            SetButtonList(new List<Button>() { loginButton, newUserButton, exitButton });

            loginDropDownList.gameObject.SetActive(loginManager.settings.useUserList);

            if (playerNameInputField != null) 
            {
                playerNameInputField.gameObject.SetActive(!loginManager.settings.useUserList);
            }

            if (playerPasswordInputField != null)
            {
                playerPasswordInputField.gameObject.SetActive(!loginManager.settings.useUserList);
            }

            // In dropdown mode the login button starts enabled; in typed mode it starts disabled
            // and is enabled by LoginInputFieldCheck as the user types.
            ActivateButton(loginButton, loginManager.settings.useUserList);

            if (loginManager.settings.useUserList)
            {
                InitUserList();
            }
            else
            {
                InitInputTexts();
            }
        }

        /// <summary>
        /// Reloads the saved users and preselects the one loginManager reports as active, which
        /// SelectUser then sets as active again.
        /// </summary>
        private void InitUserList()
        {
            loginManager.LoadUserList();

            PopulateDropDownList(loginDropDownList, loginManager.ReturnActiveUserIndex());
        }

        private void InitInputTexts()
        {
            ClearInputFields();
            // Login acts on the saved active user, so the list is loaded here as the dropdown does.
            loginManager.Init();
            uiTabNavigator.SortSelectables();            

            // The name field receives focus on non-mobile platforms only.
            if (!Tools.IsMobilePlatform(Application.platform))
            {
                playerNameInputField.Select();
            }            
        }

        /// <summary>
        /// Enables login when the trimmed name reaches minUsernameCharacters and, if a password
        /// field exists, its trimmed text reaches minPasswordCharacters. With a minimum of 3, " ab
        /// " trims to length 2 and the button stays disabled.
        /// </summary>
        private void LoginInputFieldCheck()
        {
            bool enable = ((playerNameInputField.text.Trim().Length >= settings.minUsernameCharacters) &&
                          ((playerPasswordInputField != null) ? playerPasswordInputField.text.Trim().Length >= settings.minPasswordCharacters : true));

            ActivateButton(loginButton, enable);
        }

        /// <summary>
        /// Keyboard submit is polled only in typed mode, since dropdown mode shows no text fields.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (!loginManager.settings.useUserList)
            {
                CheckKeyboardEnter();
            }
        }

        private void CheckKeyboardEnter()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) 
            {
                // Enter logs in only while one of the fields has focus and the button is
                // interactable, so it obeys the same length rule as a click.
                if (playerNameInputField.isFocused || playerPasswordInputField.isFocused)
                {
                    if (loginButton.interactable)
                    {
                        LoginButtonClicked();
                    }
                }
            }
        }

        private void ActivateInputFields(bool enable)
        {
            if (playerNameInputField != null) 
            {
                playerNameInputField.interactable = enable;
            }

            if (playerPasswordInputField != null)
            {
                playerPasswordInputField.interactable = enable;
            }
        }

        private void ClearInputFields()
        {
            if (playerNameInputField != null) 
            {
                playerNameInputField.text = "";
            }

            if (playerPasswordInputField != null)
            {
                playerPasswordInputField.text = "";
            }
        }

        /// <summary>
        /// Rebuilds the dropdown from loginManager.ReturnUserNames, skipping null or empty names,
        /// then selects selectedIndex, which also makes that user active.
        /// </summary>
        public void PopulateDropDownList(CustomDropdownList dropDownList, int selectedIndex)
        {
            List<CustomDropdownItem.Settings> items = new List<CustomDropdownItem.Settings>();
            List<string> userNames = loginManager.ReturnUserNames().ToList();

            foreach (string s in userNames)
            {
                if (!Tools.IsNullOrEmpty(s))
                {
                    items.Add(new CustomDropdownItem.Settings(s));
                }
            }

            dropDownList.ClearItems();
            dropDownList.AddItems(items);

            SelectUser(selectedIndex);
        }

        /// <summary>
        /// Also the handler for dropdown picks. It reads the name back from the selected item and
        /// passes both name and index to loginManager, so the index is a position in the dropdown's
        /// item order.
        /// </summary>
        public void SelectUser(int usernameIndex)
        {
            if (loginDropDownList != null)
            {
                loginDropDownList.SelectItem(usernameIndex);

                string username = loginDropDownList.selectedItem.settings.text;

                if (settings.debugOn) { Debug.Log("Selected user: " + username); }

                loginManager.SetActiveUser(username, usernameIndex);
            }
        }

        /// <summary>
        /// Confirm callback of the removal dialog. After a successful removal the list is rebuilt
        /// and its first entry becomes the active user; on failure the list is left as it was.
        /// </summary>
        private void RemoveUser()
        {
            if (indexForRemoval < 0)
            {
                Debug.Log("Invalid user index: " + indexForRemoval);
                return;
            }

            if (loginDropDownList != null)
            {
                if (loginManager.RemoveUser(indexForRemoval))
                {
                    PopulateDropDownList(loginDropDownList, 0);
                } 
                else
                {
                    Debug.LogWarning("Failed to Remove User with index: " + indexForRemoval);
                }
            }

            indexForRemoval = -1;
        }

        public void CancelUserRemove()
        {
            indexForRemoval = -1;
        }

        /// <summary>
        /// Builds the step run after the new-user panel: the avatar panel if avatars are used,
        /// otherwise the difficulty panel if difficulty select is on, otherwise NewUserCompleted
        /// directly. With both features on, the order is new user, avatar, difficulty, completion.
        /// </summary>
        public void NewUserButtonClicked()
        {
            newUserData = new UserSavedData();

            Action<bool> nextAction = NewUserCompleted;

            if (gameManager.settings.useAvatarManager)
            {
                nextAction = ShowAvatarPanel;
            }
            else if (gameManager.settings.useGameDifficultySelect)
            {
                nextAction = ShowGameDifficultyPanel;
            }

            newUserPanel.SetNextAction(new NextAction(nextAction, false));          
            newUserPanel.ShowPanel(true);
        }

        /// <summary>
        /// The bool only fits the Action&lt;bool&gt; signature and is not read; after the avatar
        /// step comes the difficulty panel or completion.
        /// </summary>
        public void ShowAvatarPanel(bool dummy)
        {
            Action<bool> nextAction = !gameManager.settings.useGameDifficultySelect ? NewUserCompleted : ShowGameDifficultyPanel;

            avatarPanel.SetNextAction(new NextAction(nextAction, true));

            avatarPanel.CreateAvatars();
            avatarPanel.ShowPanel(true);
        }

        /// <summary>
        /// The flow continues when the gameDifficultyButtonClicked player event arrives and
        /// PlayerEvent passes it to GameDifficultyButtonClicked.
        /// </summary>
        public void ShowGameDifficultyPanel(bool dummy)
        {
            gameDifficultyPanel.Show(true);
        }

        public override void PlayerEvent(string eventDescription, params object[] values)
        {
            if (settings.debugOn)
            {
                // Logs only the first value, or nothing when values is null, empty or starts with
                // null.
                Debug.Log(eventDescription + " " + ((values != null && values.Length > 0 && values[0] != null) ? values[0] : ""));
            }

            switch (eventDescription)
            {
                // Listed so that closing the panel does not reach the default warning; it has no
                // other effect.
                case "closegameDifficultyPanelButtonClicked":
                    break;

                case "LanguageSelected":
                    LanguageSelected();
                    break;

                case "gameDifficultyButtonClicked":
                    // The casts need values[0] to be a string for this event and an int for
                    // RemoveUser.
                    GameDifficultyButtonClicked((string)values[0]);
                    break;

                case "RemoveUser":
                    // The index is stored and confirmation requested; the removal itself runs only
                    // from the confirm callback.
                    indexForRemoval = (int)values[0];
                    UserRemoveConfirmPanel();
                    break;

                default:
                    Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }
        }

        /// <summary>
        /// Records the chosen difficulty on the pending new user and builds the levels for it, then
        /// completes the user with test data off.
        /// </summary>
        public void GameDifficultyButtonClicked(string gameDifficulty)
        {
            menuManager.PlayDefaultUIButtonSound();

            newUserData.userSaveJson.gameDifficulty = gameDifficulty;
            gameDifficultyPanel.Show(false);

            contentManager.PrepareDifficultyLevels(gameDifficulty.ToEnum<GameDifficulty>());
            NewUserCompleted(false);
        }

        /// <summary>
        /// Final step of the new-user chain. The avatar id and difficulty are applied only when
        /// their features are on, and one SaveActiveUserData call follows both updates. On success
        /// the new-user panel is cleared and closed and LoginButtonClicked moves to the menu; if
        /// AddUser fails, only an error is logged and the panel stays open.
        /// </summary>
        public void NewUserCompleted(bool useNewUserTestData)
        {
            if (loginManager.AddUser(newUserPanel.username, true))
            {
                // The bool received from the chain is forwarded here; GameDifficultyButtonClicked
                // always passes false.
                loginManager.LoadActiveUserData(useNewUserTestData);
                loginManager.SaveActiveUserSelection();

                if (gameManager.settings.useAvatarManager)
                {
                    loginManager.UpdateUserAvatar(avatarPanel.selectedAvatar.id, false);
                }

                if (gameManager.settings.useGameDifficultySelect)
                {
                    loginManager.UpdateUserGameDifficulty(newUserData.userSaveJson.gameDifficulty, false);
                }

                loginManager.SaveActiveUserData();

                newUserPanel.ClearInputFields(true);
                newUserPanel.ShowPanel(false); // Close

                LoginButtonClicked();
            }

            else
            {
                Debug.LogError("Error Add New User: " + newUserPanel.username);
            }
        }

        /// <summary>
        /// The main panel is hidden while the language panel is open; LanguageSelected shows it
        /// again.
        /// </summary>
        private void LanguageButtonClicked() 
        {
            menuManager.DeActivatePanel(settings.mainPanel);
            languagePanel.Init(sceneStateManager);
            languagePanel.ShowPanel(true);
        }

        private void DisclaimerButtonClicked()
        {
            disclaimerPanel.Show(true);
        }

        /// <summary>
        /// Reached through the LanguageSelected player event: levels are rebuilt, the logo sprite
        /// follows the selected language, and the main panel is activated again.
        /// </summary>
        private void LanguageSelected() 
        {
            PrepareDifficultyLevels();

            logoErasmus.UpdateImageByLanguage(localization.selectedLanguage);
            menuManager.ActivatePanel(settings.mainPanel, false, false);
        }

        /// <summary>
        /// Reloads task sets and builds levels for the active user's saved difficulty. It falls
        /// back to enum value 0 when there is no active user or when IsEnum rejects the saved
        /// string.
        /// </summary>
        private void PrepareDifficultyLevels()
        {
            contentManager.LoadTaskSets();

            GameDifficulty selectedLevel = loginManager.activeUserData != null &&
                                loginManager.activeUserData.userSaveJson.gameDifficulty.IsEnum<GameDifficulty>() ?
                                loginManager.activeUserData.userSaveJson.gameDifficulty.ToEnum<GameDifficulty>() : 0;
              
            contentManager.PrepareDifficultyLevels(selectedLevel);
        }

        /// <summary>
        /// Adds the trimmed typed name as a user. On success the selection is saved and the panel
        /// rebuilt, which clears the fields in typed mode; on failure only the fields are cleared.
        /// </summary>
        public void AddNewUserButtonClicked()
        {
            if (loginManager.AddUser(playerNameInputField.text.Trim(), true))
            {
                loginManager.SaveActiveUserSelection();
                ShowLoginPanel();
            }

            else
            {
                ClearInputFields();
            }
        }

        public void BackButtonClicked()
        {
            menuManager.ActivatePanel(settings.mainPanel, true, false);
        }

        /// <summary>
        /// Works only when loginManager has an active user name; otherwise it logs a warning and
        /// the screen stays as it is.
        /// </summary>
        public void LoginButtonClicked()
        {
            if (!string.IsNullOrEmpty(loginManager.ReturnActiveUserName()))
            {
                loginManager.SaveActiveUserSelection();
                loginManager.LoadActiveUserData(false);

                ChangeSceneState(SceneStates.menu);
            }

            else
            {
                Debug.LogWarning("Selected user empty");
            }
        }

        /// <summary>
        /// Confirming leads to ExitToClientScene; no cancel callback is given.
        /// </summary>
        public void ExitButtonClicked()
        {
            confirmPanel.Init(localization.Txt(settings.exitGameLocaleKey), localization.Txt(settings.confirmLocaleKey), localization.Txt(settings.cancelLocaleKey), ExitToClientScene, null, true);
            confirmPanel.Show(true);
        }

        /// <summary>
        /// The dialog text names the dropdown's currently selected item, while the removal itself
        /// uses indexForRemoval from the event.
        /// </summary>
        public void UserRemoveConfirmPanel()
        {
            confirmPanel.Init(string.Format(localization.Txt(settings.removeUserLocaleKey), loginDropDownList.selectedItem.settings.description), localization.Txt(settings.confirmLocaleKey), localization.Txt(settings.cancelLocaleKey), RemoveUser, CancelUserRemove, true);
            confirmPanel.Show(true);
        }

        /// <summary>
        /// Quits only when the game runs alone; otherwise confirming has no effect here.
        /// </summary>
        public void ExitToClientScene()
        {
            if (gameSettings.gameManagerSettings.runAlone)
            {
                menuManager.ExitGame();
            }
        }

        /// <summary>
        /// Looks up each item under settings.mainPanel once and caches it; an item that is still
        /// null is looked up again on the next call, so ResetLogin and StartState can both call
        /// this.
        /// </summary>
        private void InitMainPanelItems()
        {
            if (loginButton == null) { loginButton = menuManager.ReturnMenuPanelItemComponent<Button>(loginButton, settings.mainPanel, settings.loginButton); }
            if (newUserButton == null) { newUserButton = menuManager.ReturnMenuPanelItemComponent<Button>(newUserButton, settings.mainPanel, settings.newUserButton); }          
            if (exitButton == null) { exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton); }
            if (loginDropDownList == null) { loginDropDownList = menuManager.ReturnMenuPanelItemComponent<CustomDropdownList>(loginDropDownList, settings.mainPanel, settings.loginDropDownList); }
            if (playerNameInputField == null) { playerNameInputField = menuManager.ReturnMenuPanelItemComponent<TMP_InputField>(playerNameInputField, settings.mainPanel, settings.playerNameInputField); }
            if (playerPasswordInputField == null) { playerPasswordInputField = menuManager.ReturnMenuPanelItemComponent<TMP_InputField>(playerPasswordInputField, settings.mainPanel, settings.playerPasswordInputField); }
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);

            // Only the main panel is hidden on exit.
            menuManager.DeActivatePanel(settings.mainPanel);
        }

        /// <summary>
        /// Adds nothing to the base handling.
        /// </summary>
        public override void GenericEvent(string description)
        {
            base.GenericEvent(description);
        }

        /// <summary>
        /// Maps a menu event description to its handler by comparing it with the Settings strings;
        /// the first match wins and unknown descriptions return null. The introCompleted string
        /// maps to StartState, which is how the logo scene hands over control.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            if (settings.debugOn) { Debug.Log(description + " menu event"); }

            if (description == settings.introCompleted)
            {
                return StartState;
            }
            
            else if (description == settings.loginButton)
            {
                return LoginButtonClicked;
            }
            
            else if (description == settings.newUserButton)
            {
                return NewUserButtonClicked;
            }
            
            else if (description == settings.exitButton)
            {
                return ExitButtonClicked;
            }

            else if (description == settings.languageButton)
            {
                return LanguageButtonClicked;
            }

            else if (description == settings.disclaimerButton)
            {
                return DisclaimerButtonClicked;
            }

            else if (description == settings.backButton)
            {
                return BackButtonClicked;
            }
                       
            return null;
        }

        /// <summary>
        /// This screen handles no string events and no index events.
        /// </summary>
        protected override MenuEventString ReturnMenuEventStringMethod(string description)
        {
            return null;
        }

        protected override SceneStateAny.MenuEvent ReturnMenuEventIndexMethod(int index)
        {
            return null;
        }

        /// <summary>
        /// Every int event is routed to SelectUser whatever its value, so a dropdown pick becomes
        /// the active user.
        /// </summary>
        protected override SceneStateAny.MenuEventInt ReturnMenuEventIntMethod(int parameter)
        {
            if (settings.debugOn) { Debug.Log("Selected: " + parameter + " from DDList"); }

            return SelectUser;
        }

        /// <summary>
        /// Reruns the length check on every change to either field; the description is not used.
        /// </summary>
        public override void InputFieldValueChanged(string description)
        {            
            LoginInputFieldCheck();
        }
    }
}
