/*
 * Drives level selection. On entry it sets the menu game state, resolves the panel widgets, fills
 * in the user name, coins and difficulty label, rebuilds the level list for the user's difficulty
 * and starts the configured music. Clicking a level trims its question list to a random subset and
 * primes the report and session on gameManager. A standard level then opens the difficulty panel,
 * while any other level type is used directly as the difficulty and play begins. Buttons in the
 * difficulty panel feed PlayerEvent: choosing one records the difficulty and starts play, and
 * closing the panel clears the difficulty. The back button returns to the menu, and the collection
 * button goes to the collection state.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using System;

namespace Template.WhoIs
{
	public class SceneStateLevelSelection : SceneStateAny
	{
		/// <summary>
		/// difficultyLocaleKeyVar is a localized format string that takes the difficulty name.
		/// backButton and collectionButton also serve as the descriptions matched in
		/// ReturnMenuEventMethod.
		/// </summary>
		[System.Serializable]
		public class Settings
		{
			public bool debugOn;
			public string mainPanel;
			public string usernameTxt;
			public string coinsTxt;
			public string difficultyTxt;
            public string difficultyLocaleKeyVar;
			public string backButton;
			public string confirmPanel;
			public string confirmUnlock;
			public string cancelUnlock;
            public string collectionButton;
            public string difficultySelectionPanel;
            public string easyButtonText;
            public string mediumButtonText;
            public string hardButtonText;
            public string musicClipName;
        }
        
		private Button backButton;
		private TextMeshProUGUI usernameTxt;
		private TextMeshProUGUI coinsTxt;
		private TextMeshProUGUI difficultyTxt;
		/// <summary>
		/// Injected with the Id "difficultySelectionPanel"; its buttons supply the descriptions and
		/// text keys used by InitSelectionButtons.
		/// </summary>
		ButtonSelectionPanel difficultySelectionPanel;
		Settings settings;
		GameManager gameManager;
        LoginManager loginManager;
		ContentManager contentManager;
        LevelManager levelManager;
        Localization localization;

		[Inject]
		public SceneStateLevelSelection (Settings settings, GameManager gameManager, LoginManager loginManager,
			ContentManager contentManager, LevelManager levelManager,
            [Inject(Id = "difficultySelectionPanel")] ButtonSelectionPanel difficultySelectionPanel, Localization localization)
		{
			this.settings = settings;
			this.gameManager = gameManager;
			this.loginManager = loginManager;
			this.contentManager = contentManager;
            this.levelManager = levelManager;
			this.difficultySelectionPanel = difficultySelectionPanel;
            this.localization = localization;
        }

		public override void OnStateEnter ()
		{
            stateManager.SwitchState(GameState.menu);
			InitMainPanelItems ();
			ShowLevelSelectionPanel ();
            ShowMenuCommon(true);
            CheckMusic(settings.musicClipName);
        }

		/// <summary>
		/// Level interaction is switched on last, after UpdateLevelsStatus has rebuilt the levels.
		/// </summary>
		void ShowLevelSelectionPanel ()
		{
            menuManager.ActivatePanel (settings.mainPanel, true, false);
			UpdateSelectedUser ();
			SetButtonList (new List<UnityEngine.UI.Button> { backButton });
			ActivateButton (backButton, true);
            UpdateLevelsStatus();
			levelManager.SetInteraction(true);
        }
        
        /// <summary>
        /// When useLoginManager is on, each field comes from the logged-in user. Otherwise the
        /// values are defaults taken from the settings or from gameManager. The difficulty label
        /// inserts the localized name of the resolved difficulty set into the localized format
        /// string.
        /// </summary>
        public void UpdateSelectedUser()
        {
            usernameTxt.text = gameSettings.gameManagerSettings.useLoginManager ? loginManager.ReturnActiveUserName() : gameSettings.gameManagerSettings.defaultUserName;
            coinsTxt.text = gameSettings.gameManagerSettings.useLoginManager ? loginManager.activeUserData.coins.ToString() : gameManager.userCoins.ToString();
            GameDifficultySet gameDifficultySettings = gameManager.settings.ReturnGameDifficultySet
                (gameSettings.gameManagerSettings.useLoginManager 
                ? loginManager.activeUserData.userSaveJson.gameDifficulty.ToEnum<GameDifficulty>() : gameManager.settings.defaultGameDifficulty);
            difficultyTxt.text = string.Format(localization.Txt(settings.difficultyLocaleKeyVar), localization.Txt(gameDifficultySettings.localeKey));
        }

		/// <summary>
		/// Order matters here. The content manager first prepares the levels for the user's
		/// difficulty. Then levelManager is reset, given those levels, updated with the user's
		/// progress, and finally redrawn.
		/// </summary>
		private void UpdateLevelsStatus ()
		{
            contentManager.PrepareDifficultyLevels(loginManager.activeUserData.userSaveJson.gameDifficulty.ToEnum<GameDifficulty>());
			levelManager.Init ();
			levelManager.InitLevels (contentManager.difficultyLevels);
            levelManager.UpdateLevels(loginManager.activeUserData);
			levelManager.UpdateLevelGUI ();
		}
        
		/// <summary>
		/// values[0] is used without checks. "levelButtonClicked" needs a Level, and
		/// "difficultyButtonClicked" needs a value whose ToString gives a difficulty description.
		/// </summary>
		public override void PlayerEvent (string eventDescription, params object[] values)
		{
			if (settings.debugOn)
				Debug.Log ("PlayerEvent: " + eventDescription + ", " + 
					(values != null && values.Any () && values [0] != null ? values [0].ToString () : ""));
			switch (eventDescription) {
			case "levelButtonClicked":
				LevelButtonClicked ((Level)values [0]);
				break; 
			case "difficultyButtonClicked":
				DifficultyButtonClicked (values [0].ToString ());
				break;
            case "closeDifficultyPanelButtonClicked":
                CloseDifficultyPanelButtonClicked();
                break;
            default:
				Debug.LogWarning ("PlayerEvent not exist");
				break;
			}
		}

		public void LevelButtonClicked (Level level)
		{
            if (settings.debugOn)
				Debug.Log("Select unitId: " + level.levelData.unitId + ", difficulty: " 
				          + level.levelData.lessons + ", type: " + level.levelData.type);

            menuManager.PlayDefaultUIButtonSound();

			LoadContentData (level);
		}

		/// <summary>
		/// A null level only logs a warning. A standard level waits for a choice in the difficulty
		/// panel before play starts. Any other type string is passed to SetDifficulty as a
		/// difficulty description, and play starts at once.
		/// </summary>
		private void LoadContentData(Level level)
		{
			if (level != null) 
			{
				PrepareContent (level.levelData);
				gameManager.ResetValues ();
				gameManager.report.lessonId = level.levelData.contentId;
				gameManager.gameSession.level = level;
                if (level.levelData.type == LevelType.standard.ToString())
                {
					ShowSelectDifficultyPanel (true);
				} 
				else 
				{
					SetDifficulty(level.levelData.type);
					StartLevel ();
				}
			} 
			else 
			{
				Debug.LogWarning("Error loading content: level is null");
			}
		}

        /// <summary>
        /// Keeps at most gameManager.settings.totalQuestions questions, chosen by
        /// ReturnRandomSubList, and assigns the result back to levelData.questions. For example, 12
        /// questions with a limit of 10 keep 10, and 6 questions with a limit of 10 keep 6. If
        /// there are no questions, or the limit is zero or less, nothing changes and PrepareLesson
        /// is not called.
        /// </summary>
        private void PrepareContent (LevelData levelData)
        {
            int totalQuestions = Mathf.Min (levelData.questions.Count, gameManager.settings.totalQuestions);
            if (totalQuestions > 0 && totalQuestions <= levelData.questions.Count) {
                levelData.questions = levelData.questions.ReturnRandomSubList (totalQuestions, true).ToList ();
                contentManager.PrepareLesson (levelData);
            }
        }

        private void BackButtonClicked()
		{
			ChangeSceneState (SceneStates.menu);
		}

		/// <summary>
		/// Button texts are rebuilt only when the panel opens.
		/// </summary>
		private void ShowSelectDifficultyPanel(bool enable)
		{
			if (enable)
				InitSelectionButtons ();
            
			difficultySelectionPanel.Show (enable);
		}
		
		/// <summary>
		/// For each non-null button whose description resolves to a difficulty set, the button's
		/// localized text is formatted with the set's time and score bonus. A bonus of 0 becomes
		/// the localized "no", 15 becomes "+15%", and -10 becomes "-10%", with the minus sign
		/// coming from the number itself. Buttons without a matching set get no entry.
		/// </summary>
		public void InitSelectionButtons ()
		{
			List<TextDescription> textDescriptions = new List<TextDescription> ();
			foreach (SelectionButtonText button in difficultySelectionPanel.selectionButtons) {
				if (button != null) {
					DifficultySet difficultySet = gameManager.settings.ReturnDifficultySet (button.description);
					if (difficultySet != null) {
						TextDescription textDescription = new TextDescription (
						difficultySet.description,
							string.Format(localization.Txt( button.textKey ), difficultySet.time, 
						              difficultySet.scorePercentage == 0 ? localization.Txt("no") : 
						              (difficultySet.scorePercentage > 0 ? "+" : "") + difficultySet.scorePercentage + "%"));
						textDescriptions.Add (textDescription);
					}
				}
			}
			difficultySelectionPanel.InitButtonTexts (textDescriptions);
		}

		/// <summary>
		/// The report takes its description from the resolved set, so this step must follow
		/// SetDifficulty. The panel is hidden before the state changes to play.
		/// </summary>
		private void DifficultyButtonClicked (string description)
		{
            menuManager.PlayDefaultUIButtonSound();
			
            SetDifficulty(description);
            gameManager.report.completedDifficulty = gameManager.gameSession.difficultySet.description;

            difficultySelectionPanel.Show (false);
            StartLevel ();
        }

        /// <summary>
        /// Cancel path. The session difficulty is resolved from an empty description and the
        /// report's difficulty is cleared. No level starts, and the session level set by
        /// LoadContentData stays as it is.
        /// </summary>
        private void CloseDifficultyPanelButtonClicked()
        {
            menuManager.PlayDefaultUIButtonSound();

            SetDifficulty("");
            gameManager.report.completedDifficulty = null;

            difficultySelectionPanel.Show(false);
        }

        /// <summary>
        /// Whatever ReturnDifficultySet gives for the description is stored in the session,
        /// replacing any earlier choice.
        /// </summary>
        private void SetDifficulty(string difficultySet)
        {
            gameManager.gameSession.difficultySet = gameManager.settings.ReturnDifficultySet(difficultySet);
        }

        private void StartLevel ()
		{
            ChangeSceneState(SceneStates.play);
		}
		
		private void CollectionButtonClicked()
		{
			ChangeSceneState(SceneStates.collection);
        }
        
        /// <summary>
        /// Each widget is looked up only while its field is null, then cached for later visits.
        /// </summary>
        private void InitMainPanelItems ()
		{
			if (backButton == null)
				backButton = menuManager.ReturnMenuPanelItemComponent<Button> (backButton, settings.mainPanel, settings.backButton);
			if (usernameTxt == null)
				usernameTxt = menuManager.ReturnMenuPanelItemComponent<TextMeshProUGUI> (usernameTxt, settings.mainPanel, settings.usernameTxt);
			if (coinsTxt == null)
				coinsTxt = menuManager.ReturnMenuPanelItemComponent<TextMeshProUGUI> (coinsTxt, settings.mainPanel, settings.coinsTxt);
			if (difficultyTxt == null)
				difficultyTxt = menuManager.ReturnMenuPanelItemComponent<TextMeshProUGUI> (difficultyTxt, settings.mainPanel, settings.difficultyTxt);
		}

		public override void OnStateExit (SceneStates newState)
		{
			base.OnStateExit (newState);
			menuManager.DeActivatePanel (settings.mainPanel);
		}

		/// <summary>
		/// Descriptions that match neither name return null, and the click is left unhandled.
		/// </summary>
		protected override MenuEvent ReturnMenuEventMethod (string description)
		{
			if (settings.debugOn)
				Debug.Log (description + " menu event");
			
			if (description == settings.collectionButton) {
				return CollectionButtonClicked;
			} else if (description == settings.backButton) {
                return BackButtonClicked;
            }
			
			return null;
		}

		protected override MenuEventString ReturnMenuEventStringMethod (string description)
		{
			return null;
		}

		protected override MenuEvent ReturnMenuEventIndexMethod (int index)
		{
			return null;
		}

		protected override MenuEventInt ReturnMenuEventIntMethod (int parameter)
		{
			return null;
		}
	}
}
