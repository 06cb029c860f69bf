namespace Template.Helpers
{
    /// <summary>
    /// Whether levels are timed, and the default level time in seconds.
    /// </summary>
    [System.Serializable]
    public class TimerSettings
    {
        public bool timerOn;
        public int timerDuration;
    }
}
