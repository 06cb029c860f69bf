/*
 * Base class for scene states. It supplies lifecycle hooks that do nothing by default, routes UI
 * events to handler delegates chosen by subclasses, and holds the services that Zenject injects
 * through Construct. Each event entry point asks an overridable lookup for a delegate, stores it
 * in a field, and invokes it only when it is non-null, so unrecognised descriptions are silently
 * ignored. Subclasses read the arguments stored by StateArguments and enable or disable the button
 * list kept by SetButtonList.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Zenject;
using Template.Helpers;

namespace Template.WhoIs
{
    /// <summary>
    /// Subclasses must implement ReturnMenuEventMethod; every other hook either does nothing or
    /// returns null unless overridden.
    /// </summary>
    public abstract class SceneStateAny : ISceneState
    {
        /// <summary>
        /// These hold the delegate from the most recent lookup and are overwritten on each event
        /// call, so they only reflect the last event handled.
        /// </summary>
        protected MenuEvent menuEvent;
        protected MenuEventString menuEventString;
        protected MenuEventInt menuEventInt;
        
        protected StateFlow stateFlow;
        /// <summary>
        /// Holds a copy of the list given to SetButtonList and stays null until that method is
        /// called, in which case ActivateButtons does nothing.
        /// </summary>
        protected List<Button> buttons;
        /// <summary>
        /// Injected with the Id "menuCommon"; ShowMenuCommon tolerates it being null.
        /// </summary>
        protected RectTransform menuCommon;

        public virtual void Update()
        {

        }

        public virtual void FixedUpdate()
        {

        }

        public virtual void OnStateEnter()
        {

        }

        public virtual void OnStateExit(SceneStates newState)
        {

        }

        public virtual void PlayerEvent (string eventDescription, params object[] values)
        {

        }
        
        /// <summary>
        /// Does nothing when IsNullOrEmpty reports the name empty or music is switched off. If the
        /// source is stopped but already holds the requested clip, it is resumed. If it holds a
        /// different clip, the named clip is selected and started. If it is already playing the
        /// same clip, nothing changes.
        /// </summary>
        protected void CheckMusic(string musicClipName)
        {
            if (!musicClipName.IsNullOrEmpty() && helpersSettings.soundSettings.musicOn)
            {
                if (!audioManager.musicSource.isPlaying
                && audioManager.musicSource.clip == audioManager.soundSettings.ReturnMusicClip(musicClipName))
            {
                    audioManager.PauseMusic(false);                
                }
                else if (audioManager.musicSource.clip != audioManager.soundSettings.ReturnMusicClip(musicClipName))
                {
                    audioManager.SelectAndStartMusic(false, musicClipName);
                }                
            }
        }

        protected virtual void ShowMenuCommon (bool enable)
        {
            if (menuCommon != null)
            {
                menuCommon.gameObject.SetActive (enable);
            }
        }

        #region MENU

        protected delegate void MenuEvent ();
        protected delegate void MenuEventInt (int index);
        protected delegate void MenuEventString (string description);

        protected abstract MenuEvent ReturnMenuEventMethod (string description);
        /// <summary>
        /// These defaults return null, so the matching entry points do nothing unless a subclass
        /// overrides the lookup.
        /// </summary>
        protected virtual MenuEventString ReturnMenuEventStringMethod (string description) { return null; }
        protected virtual MenuEvent ReturnMenuEventIndexMethod (int index) { return null; }
        protected virtual MenuEventInt ReturnMenuEventIntMethod (int parameter) { return null; }

        /// <summary>
        /// The handler is looked up and then invoked; a null result means the description is not
        /// handled and the call has no effect.
        /// </summary>
        public virtual void GenericEvent (string description)
        {
            menuEvent = ReturnMenuEventMethod (description);
            if (menuEvent != null) {
                menuEvent ();
            }
        }

        public virtual void ButtonClicked (string description)
        {
            menuEvent = ReturnMenuEventMethod (description);
            if (menuEvent != null) {
                menuEvent ();
            }
        }

        /// <summary>
        /// The same string both selects the handler and is passed to it as its argument.
        /// </summary>
        public virtual void ButtonClickedString (string parameter)
        {
            menuEventString = ReturnMenuEventStringMethod (parameter);
            if (menuEventString != null) {
                menuEventString (parameter);
            }
        }

        /// <summary>
        /// The same int both selects the handler and is passed to it as its argument.
        /// </summary>
        public virtual void ButtonClickedInt (int parameter)
        {
            menuEventInt = ReturnMenuEventIntMethod (parameter);
            if (menuEventInt != null) {
                menuEventInt (parameter);
            }
        }

        public virtual void InputFieldValueChanged (string description)
        {
            menuEvent = ReturnMenuEventMethod (description);
            if (menuEvent != null) {
                menuEvent ();
            }
        }
		
		/// <summary>
		/// ReturnMenuEventIndexMethod returns a parameterless handler, so the index chooses the
		/// action but is not passed to it.
		/// </summary>
		public virtual void IndexValueChanged (int index)
		{
			menuEvent = ReturnMenuEventIndexMethod (index);
			if (menuEvent != null) {
				menuEvent ();
			}
		}
        #endregion

        /// <summary>
        /// Set by StateArguments and null until that call; the list reference is stored as given.
        /// </summary>
        protected List<object> arguments;

		public void StateArguments (List<object> arguments)
        {
            this.arguments = arguments;
        }

        protected SceneStateManager sceneStateManager;
        protected MenuManager menuManager;
        protected AudioManager audioManager;
        protected StateManager stateManager;
		protected HelpersSettings helpersSettings;
		protected GameSettings gameSettings;
		
        /// <summary>
        /// This is Zenject method injection, which runs after the constructor. These fields are
        /// therefore not yet set inside a subclass constructor and should be used from OnStateEnter
        /// onward.
        /// </summary>
        [Inject]
        void Construct (MenuManager menuManager, AudioManager audioManager, SceneStateManager sceneStateManager, 
						StateManager stateManager, GameSettings gameSettings, HelpersSettings helpersSettings, [Inject(Id = "menuCommon")] RectTransform menuCommon)
        {
            this.menuManager = menuManager;
            this.audioManager = audioManager;
            this.sceneStateManager = sceneStateManager;
            this.stateManager = stateManager;
			this.gameSettings = gameSettings;
			this.helpersSettings = helpersSettings;
			this.menuCommon = menuCommon;
        }

        public virtual void ChangeSceneState (SceneStates sceneState)
        {
            sceneStateManager.ChangeState (sceneState);
        }

        public virtual void LetterButtonClicked (string txt)
        {

        }

		public virtual void ToggleChanged (bool value)
		{
			
		}

		public virtual void TimeUp ()
		{

		}

		/// <summary>
		/// ToList makes a copy, so later edits to the caller's list do not change which buttons are
		/// toggled.
		/// </summary>
		public virtual void SetButtonList (List<Button> buttonList)
		{
			buttons = buttonList.ToList ();
		}

		/// <summary>
		/// Null entries in the list are skipped.
		/// </summary>
		public virtual void ActivateButtons (bool enable)
		{
			if (buttons != null) {
				foreach (Button button in buttons) {
					if (button != null)
						button.interactable = enable;
				}
			}
		}

		public virtual void ActivateButton (Button button, bool enable)
		{
			if (button != null) 
				button.interactable = enable;
		}
    }
}
