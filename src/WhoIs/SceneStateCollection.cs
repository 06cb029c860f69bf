/*
 * Runs the album or collection screen. On entry it switches the game state to menu, resolves panel
 * widgets by name through MenuManager, and shows the main panel with the shared menu. It shows the
 * treasure button only when every level of the active user is completed, and it opens the treasure
 * panel immediately if postcardPanel flags a first-time completion. Button clicks arrive as
 * description strings that are matched against Settings names, while album item clicks and the end
 * of the speech sequence arrive through PlayerEvent. The treasure panel keeps its exit button
 * hidden until the speech sequence reports completion.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Zenject;
using System;
using Template.Helpers;

namespace Template.WhoIs
{
	public class SceneStateCollection : SceneStateAny
	{
		/// <summary>
		/// The strings are panel and item names resolved through MenuManager. backButton,
		/// showTreasureButton and exitTreasureButton also serve as the click descriptions matched
		/// in ReturnMenuEventMethod.
		/// </summary>
		[System.Serializable]
		public class Settings
		{
			public bool debugOn;
			public string mainPanel;
			public string teamNameTxt;
			public string album;
			public string backButton;
            public string showTreasureButton;
            public string tresurePanel;
            public string exitTreasureButton;
		}

		/// <summary>
		/// Injected here, but InitMainPanelItems looks it up from the main panel whenever the field
		/// is still null.
		/// </summary>
		private Album album;
		private Button backButton;
		private Transform showTreasureButton;
        private Transform exitTreasureButton;
		private TextMeshProUGUI teamNameTxt;
		Settings settings;
		GameManager gameManager;
		LoginManager loginManager;
		ContentManager contentManager;
		LevelManager levelManager;
		PostcardPanel postcardPanel;
        SpeechManager speechManager;

		[Inject]
		public SceneStateCollection (Settings settings, GameManager gameManager, LoginManager loginManager,
			ContentManager contentManager, LevelManager levelManager, Album album, PostcardPanel postcardPanel, SpeechManager speechManager)
		{
			this.settings = settings;
			this.gameManager = gameManager;
			this.loginManager = loginManager;
			this.contentManager = contentManager;
			this.levelManager = levelManager;
			this.album = album;
            this.postcardPanel = postcardPanel;
            this.speechManager = speechManager;
		}

		/// <summary>
		/// InitMainPanelItems must run before showTreasureButton is used. The first-time flag is
		/// cleared after the treasure panel opens, so that panel opens automatically only once.
		/// </summary>
		public override void OnStateEnter ()
		{
            stateManager.SwitchState (GameState.menu);
			InitMainPanelItems ();
			ShowMenuPanel ();
			ShowMenuCommon (true);
            showTreasureButton.gameObject.SetActive(AlbumCompleted());
            album.InitAlbum();
            if (postcardPanel.completedCollectionForFirstTime)
            {
                ShowTreasureButtonClicked();
                postcardPanel.completedCollectionForFirstTime = false;
            }
        }

		void ShowMenuPanel ()
		{
            menuManager.ActivatePanel(settings.mainPanel, true, false);
		}

		
		/// <summary>
		/// Makes backButton the only entry in the button list and enables it.
		/// </summary>
		private void ShowAlbum ()
		{
			SetButtonList (new List<UnityEngine.UI.Button> { backButton });
			ActivateButton (backButton, true);
		}
		
		/// <summary>
		/// Replaces the main panel with the treasure panel and hides the exit button. The player
		/// cannot leave until the speech sequence finishes and TreasureSpeechCompleted shows the
		/// button again.
		/// </summary>
		public void ShowTreasureButtonClicked ()
        {
            menuManager.ClosePanel(settings.mainPanel);
            menuManager.ActivatePanel (settings.tresurePanel, false, false);
            exitTreasureButton.gameObject.SetActive(false);
            speechManager.Init();
            speechManager.StartSequence();
        }

        public void ExitTreasureButtonClicked()
        {
            menuManager.ClosePanel(settings.tresurePanel);
            menuManager.ActivatePanel(settings.mainPanel, false, false);
        }

        public void BackButtonClicked ()
		{
			ChangeSceneState (SceneStates.levelSelection);
		}

		/// <summary>
		/// values[0] is cast without any check, so "AlbumItemClicked" must be raised with an
		/// AlbumItem as its first value.
		/// </summary>
		public override void PlayerEvent (string eventDescription, params object[] values)
		{
			if (settings.debugOn)
				Debug.Log (eventDescription + " " + 
					(values != null && values.Length > 0 && values [0] != null ? values [0].ToString () : ""));
			
			switch (eventDescription) {
			case "AlbumItemClicked":
				AlbumItemClicked ((AlbumItem)values [0]);
				break; 
            case "TreasureSpeechCompleted":
                TreasureSpeechCompleted();
                break;
			default:
				Debug.LogWarning ("PlayerEvent: " + eventDescription + " not exist");
				break;
			}
		}

        /// <summary>
        /// A null item is ignored. Otherwise the active panel is closed, the postcard panel is
        /// shown, and the item's background is set and faded in.
        /// </summary>
        private void AlbumItemClicked(AlbumItem albumItem)
        {
            if (albumItem != null)
            {
                menuManager.CloseActivePanel();
                postcardPanel.Show(true);
                ShowMenuCommon(true);
                postcardPanel.ResetBackground(albumItem.backgroundItem.id, true, false);
                postcardPanel.FadeInBackground();
            }
        }

        /// <summary>
        /// Called when "TreasureSpeechCompleted" arrives and lets the player exit the treasure
        /// panel.
        /// </summary>
        private void TreasureSpeechCompleted ()
        {            
            exitTreasureButton.gameObject.SetActive(true);
        }

        private void BackToCollectionButton ()
        {
            postcardPanel.Show(false);
            menuManager.ActivatePanel(settings.mainPanel, false, false);
        }

		/// <summary>
		/// Returns true when the number of levels whose status contains "completed" equals the
		/// total number of levels. For example, 3 completed out of 4 gives 3 != 4, so false. With
		/// zero levels the comparison is 0 == 0, so true.
		/// </summary>
		private bool AlbumCompleted()
		{
			return loginManager.activeUserData.levels.Where(Item=>Item.status.Contains(LevelStatus.completed.ToString()))
                .Count() == loginManager.activeUserData.levels.Count;
		}

		/// <summary>
		/// Each widget is looked up only while its field is null, so lookups happen once and are
		/// reused on later visits. The exit button lives in the treasure panel, not the main panel,
		/// and is hidden again on every entry.
		/// </summary>
		private void InitMainPanelItems ()
		{
			if (backButton == null)
				backButton = menuManager.ReturnMenuPanelItemComponent<Button> (backButton, settings.mainPanel, settings.backButton);
			if (album == null)
				album = menuManager.ReturnMenuPanelItemComponent<Album> (album, settings.mainPanel, settings.album);
			if (showTreasureButton == null)
				showTreasureButton = menuManager.ReturnMenuPanelItemComponent<Transform> (showTreasureButton, settings.mainPanel, settings.showTreasureButton);
			if (exitTreasureButton == null)
				exitTreasureButton = menuManager.ReturnMenuPanelItemComponent<Transform> (exitTreasureButton, settings.tresurePanel, settings.exitTreasureButton);
			exitTreasureButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Resets the album to its first page so the next visit starts there.
		/// </summary>
		public override void OnStateExit (SceneStates newState)
		{
			base.OnStateExit (newState);
			album.activePageIndex = 0;
			menuManager.DeActivatePanel(settings.mainPanel);
		}

		/// <summary>
		/// Descriptions are compared in order. A string matching none of the three names returns
		/// null, and the base class then ignores the click.
		/// </summary>
		protected override MenuEvent ReturnMenuEventMethod (string description)
		{
			if (settings.debugOn)
				Debug.Log (description + " menu event");
			
			if (description == settings.showTreasureButton) {
				return ShowTreasureButtonClicked;
			} else if (description == settings.exitTreasureButton) {
                return ExitTreasureButtonClicked;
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
