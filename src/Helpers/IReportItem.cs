namespace Template.Helpers
{
    /// <summary>
    /// One entry of a Report; ReturnValues()[0] holds the item id.
    /// </summary>
    public interface IReportItem
    {
        object[] ReturnValues();
    }
}
