namespace Template.Helpers
{
    /// <summary>
    /// Project-wide service for reports, bound once in the project context by ProjectInstaller.
    /// </summary>
    public class ReportManager
    {
    }
}
