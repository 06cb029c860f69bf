namespace Template.Helpers
{
    /// <summary>
    /// What a helper panel needs of the game's scene manager: reporting a player event.
    /// </summary>
    public interface ISceneManager
    {
        void PlayerEvent(string eventDescription, params object[] values);
    }
}
