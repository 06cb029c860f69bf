namespace Template.Helpers
{
    /// <summary>
    /// Rewards found by description; misc carries an extra value as text, such as seconds.
    /// </summary>
    [System.Serializable]
    public class RewardSet
    {
        public string description;
        public int score;
        public int coins;
        public int gems;
        public string misc;
    }
}
