/*
 * Startup state that logs the product name and version and copies the timer switch from settings.
 * It then loads saved settings or creates defaults for them and moves straight on to the login
 * state or the menu state, depending on useLoginManager. It handles no menu events.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
	public class SceneStateInit : SceneStateAny
	{
		TimerSettings timerSettings;
		Timer timer;
		ContentManager contentManager;
		SaveUtility saveUtillity;
		GameSavedSettings gameSavedSettings;
		GameInfo gameInfo;

		/// <summary>
		/// This is Zenject method injection and runs in addition to the base class Construct, which
		/// supplies audioManager, helpersSettings and gameSettings.
		/// </summary>
		[Inject]
        public void Construct(TimerSettings timerSettings, Timer timer, ContentManager contentManager,
		                       SaveUtility saveUtillity, GameSavedSettings gameSavedSettings, GameInfo gameInfo)
		{
			this.timerSettings = timerSettings;
			this.timer = timer;
			this.contentManager = contentManager;
			this.saveUtillity = saveUtillity;
			this.gameSavedSettings = gameSavedSettings;
			this.gameInfo = gameInfo;
        }
        
        public override void OnStateEnter()
		{
            base.OnStateEnter();
			Debug.Log(Application.productName + " " + gameInfo.ReturnEntry("version"));
			timer.timerOn = timerSettings.timerOn;
            LoadGameSettings();
            // The state is left at once. When useLoginManager is off, the login state is skipped.
            ChangeSceneState(gameSettings.gameManagerSettings.useLoginManager ? SceneStates.login: SceneStates.menu);
		}

        /// <summary>
        /// A null settingsDictionaries after loading means no saved settings are available, so
        /// defaults are built from the sound settings. Otherwise the saved values are merged with
        /// the sound settings and the audio manager's volumes are refreshed. The settings are
        /// written back to the default file in both cases.
        /// </summary>
        private void LoadGameSettings()
        {
            gameSavedSettings.LoadSettingsFromDefaultFile();
            if (gameSavedSettings.settingsDictionaries == null)
            {
                gameSavedSettings.InitDefaultSettings(helpersSettings.soundSettings);
            }
            else
            {
                gameSavedSettings.UpdateDefaultAudioSettings(helpersSettings.soundSettings);
                gameSavedSettings.UpdateSoundSettings(helpersSettings.soundSettings);
                audioManager.UpdateVolumesFromSoundSettings();
            }
            gameSavedSettings.SaveSettingsToDefaultFile();
        }

        public override void OnStateExit(SceneStates newState)
		{
			base.OnStateExit(newState);
        }

		protected override MenuEvent ReturnMenuEventMethod (string description)
		{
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
