namespace Template.Helpers
{
    /// <summary>
    /// An animation trigger to play a number of times in a row.
    /// </summary>
    public class TriggerAnimationEvent
    {
        public string trigger;
        public int repeats;

        public TriggerAnimationEvent(string trigger, int repeats)
        {
            this.trigger = trigger;
            this.repeats = repeats;
        }
    }
}
