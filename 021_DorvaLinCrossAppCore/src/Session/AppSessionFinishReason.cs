namespace DorvaLin.CrossApp.Core.Session
{
    /// <summary>
    /// Restart and Logout are the two ways a session can end.
    /// </summary>
    public enum AppSessionFinishReason
    {
        Restart = 0,
        Logout = 1
    }
}
