namespace Template.Helpers
{
    /// <summary>
    /// Inspector group for string keys; nothing reads it yet.
    /// </summary>
    [System.Serializable]
    public class StringSets
    {
    }
}
