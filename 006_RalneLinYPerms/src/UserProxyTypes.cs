namespace RalneLin.YPerms
{
    /// <summary>
    /// State of a user proxy; the native proxy's tagYPermsStates value cast as it is.
    /// </summary>
    public enum UserState
    {
        Uninitialized,
        LoggedIn,
        Terminated,
        NotRegistered
    }

    /// <summary>
    /// Result of a proxy operation; the native tagYPermOpsFailure value cast as it is.
    /// </summary>
    public enum YPermsFailure
    {
        YPERM_NO_ERROR,
        YPERM_ACCESS_DENIED
    }

    public enum tagYPermOpsFailure
    {
        YPERM_NO_ERROR,
        YPERM_ACCESS_DENIED
    }

    public delegate void DlgProxyStateChanged(object sender, UserState prevState, UserState curState);

    /// <summary>
    /// What the native event receiver calls on its proxy.
    /// </summary>
    public interface IUserProxyEvents
    {
        event DlgProxyStateChanged evtProxyStateChanged;

        void FireStateChanged(object sender, UserState prevState, UserState curState);
    }
}
