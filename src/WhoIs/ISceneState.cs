using System.Collections.Generic;

namespace Template.WhoIs
{
    /// <summary>
    /// One scene state as SceneStateManager drives it: life cycle, ticks and forwarded UI events.
    /// </summary>
    public interface ISceneState
    {
        void Update();
        void FixedUpdate();
        void OnStateEnter();
        void OnStateExit(SceneStates newState);
        void StateArguments(List<object> arguments);
        void GenericEvent(string description);
        void PlayerEvent(string eventDescription, params object[] values);
        void ButtonClicked(string description);
        void ButtonClickedString(string parameter);
        void ButtonClickedInt(int parameter);
        void InputFieldValueChanged(string description);
        void LetterButtonClicked(string txt);
        void ToggleChanged(bool value);
        void TimeUp();
    }
}
