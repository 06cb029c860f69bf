/*
 * Owns the scene states and switches between them. Zenject builds the eight handlers into a list,
 * Initialize enters init, and every later switch goes through ChangeState, which exits the old
 * handler and enters the new one. Frame ticks and UI or player events are forwarded only to the
 * current handler. Arguments for the next state are staged with SendStateArguments before a switch
 * and handed over once.
 */
using System.Collections.Generic;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    public class SceneStateManager : ISceneManager, ITickable, IFixedTickable, IInitializable
    {
        public SceneStateManager.Settings settings;

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;            
        }

        public enum PlayerActionType { SelectAnswer, AnswerFeedbackCompleted, TreasureSpeechCompleted }

        private SceneStates currentState = SceneStates.none;        
        public ISceneState currentStateHandler;

        private List<ISceneState> sceneStates;
        private List<object> arguments;

        /// <summary>
        /// Assigning the property switches state without an equality check, so assigning the
        /// current state exits and re-enters it.
        /// </summary>
        public SceneStates CurrentState { get { return currentState; } set { ChangeState(value); } }

        [Inject]
        public void Construct(Settings settings, SceneStateInit initScene, SceneStateLogin loginScene, SceneStateMenu menuScene, SceneStateLevelSelection levelSelectionScene, SceneStatePlay playScene,
                              SceneStateOptions optionsScene, SceneStateResults resultsScene, SceneStateCollection collectionScene)
        {
            this.settings = settings;
                        
            // List position is the state's index: ChangeState picks sceneStates[(int)newState], so
            // this order must follow the SceneStates values. For example, loginScene is chosen
            // only if (int)SceneStates.login is 1.
            sceneStates = new List<ISceneState>() { initScene, loginScene, menuScene, levelSelectionScene, playScene, optionsScene, resultsScene, collectionScene };
        }

        /// <summary>
        /// Zenject calls this once after construction; entering init starts the whole flow.
        /// </summary>
        public void Initialize()
        {
            CurrentState = SceneStates.init;
        }

        /// <summary>
        /// Zenject per-frame callback; nothing runs until Initialize has set a handler.
        /// </summary>
        public void Tick()
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.Update();
            }
        }

        public void FixedTick()
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.FixedUpdate();
            }
        }

        public void ChangeState(SceneStates newState)
        {
            // Skipped on the first switch, when no handler is current yet.
            if (currentStateHandler != null)
            {
                if (settings.debugOn) { Tools.DebugState(StateFlow.exit, "SceneState", currentState); }

                currentStateHandler.OnStateExit(newState);
                // The leaving handler's arguments are replaced with an empty list, so stale values
                // do not remain on it.
                currentStateHandler.StateArguments(new List<object>());
            }

            currentState = newState;
            currentStateHandler = sceneStates[(int)newState];
            // Pending arguments are passed before OnStateEnter so the new state can read them on
            // entry; until SendStateArguments or a completed switch assigns the field, it is still
            // null.
            currentStateHandler.StateArguments(arguments);

            if (settings.debugOn) { Tools.DebugState(StateFlow.enter, "SceneState", currentState); }

            currentStateHandler.OnStateEnter();
            // Reset after entry, so staged arguments apply to one switch only.
            arguments = new List<object>();
        }

        /// <summary>
        /// The values are not forwarded; handlers receive only the description.
        /// </summary>
        public void GenericEvent(string eventDescription, params object[] values)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.GenericEvent(eventDescription);
            }
        }

        public void PlayerEvent(string eventDescription, params object[] values)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.PlayerEvent(eventDescription, values);
            }
        }

        public void ButtonClicked(string description)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.ButtonClicked(description);
            }
        }

        public void ButtonClickedParameterString(string description)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.ButtonClickedString(description);
            }
        }

        public void ButtonClickedParameterInt(int parameter)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.ButtonClickedInt(parameter);
            }
        }

        public void InputFieldValueChanged(string description)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.InputFieldValueChanged(description);
            }
        }

        public void DropDownListItem(int index)
        {
            
        }

        public void LetterButtonClicked(string txt)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.LetterButtonClicked(txt);
            }
        }

        public void ToggleChanged(bool value)
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.ToggleChanged(value);
            }
        }

        /// <summary>
        /// Must be called before the switch it is meant for. The current state goes first so the
        /// receiver can tell where it came from: passing [5] from the menu state gives [menu, 5].
        /// </summary>
        public void SendStateArguments(List<object> passArguments)
        {
            arguments = new List<object>();

            arguments.Add(CurrentState);

            arguments.AddRange(passArguments);
        }

        public void TimeUp()
        {
            if (currentStateHandler != null)
            {
                currentStateHandler.TimeUp();
            }
        }
    }
}
