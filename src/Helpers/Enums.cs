namespace Template.Helpers
{
    /// <summary>
    /// Direction of a state change, as logged by Tools.DebugState.
    /// </summary>
    public enum StateFlow { enter, exit }

    /// <summary>
    /// Coarse game state kept by StateManager; the timer only runs inGame.
    /// </summary>
    public enum GameState { intro, menu, inGame, paused, results }

    /// <summary>
    /// Outcome of a level. Reports store the name as a string.
    /// </summary>
    public enum CompleteCondition { completed, incomplete }

    public enum RewardType { score, coins, gems }

    public enum CollectibleType { Time }

    public enum PathFolderType { content, images }

    public enum SaveFileType { userList, userData }

    public enum ColorState { gray, colored }

    /// <summary>
    /// Point of a component's start-up at which a step runs: Zenject's Construct, Unity's Awake or
    /// OnEnable.
    /// </summary>
    public enum FlowStep { Construct, Awake, OnEnable }
}
