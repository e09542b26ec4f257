namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// A session ends by restart, by logout, or by switching to another session.
    /// </summary>
    public enum AppSessionFinishReason
    {
        Restart = 0,
        Logout = 1,
        Switch = 2
    }
}
