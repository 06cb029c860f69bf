namespace Template.WhoIs
{
    /// <summary>
    /// The scene states in the order of SceneStateManager's list, which ChangeState indexes with
    /// the value; none lies outside it.
    /// </summary>
    public enum SceneStates { none = -1, init, login, menu, levelSelection, play, options, results, collection }

    /// <summary>
    /// Upper-cased, the names are the lessons of the content's levels.
    /// </summary>
    public enum GameDifficulty { easy, medium, hard }

    /// <summary>
    /// Ordered from lowest to highest, so a saved status only rises.
    /// </summary>
    public enum LevelStatus { incomplete, completed, completedPerfect }

    /// <summary>
    /// Ordered from lowest to highest; the names are the difficulty sets' descriptions.
    /// </summary>
    public enum LevelDifficulty { easy, medium, hard }

    /// <summary>
    /// The names are the content's level types.
    /// </summary>
    public enum LevelType { standard, bonus, classic }

    public enum UnlockPanelMode { ok, confirm }

    public enum AlbumItemState { empty, filled }
}
