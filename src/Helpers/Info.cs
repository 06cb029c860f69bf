namespace Template.Helpers
{
    /// <summary>
    /// Base of settings entries that are looked up by description.
    /// </summary>
    [System.Serializable]
    public class Info
    {
        public string description;
    }
}
