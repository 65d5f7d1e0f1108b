namespace RalneLin.YPerms;

/// <summary>
/// Login state of the client as Client.State() reports it.
/// </summary>
public enum YPermsState
{
    Uninitialized,
    LoggedIn,
    Terminated,
    NotRegistered,
    Unknown
}

/// <summary>
/// Login state as the native client holds it; Client.State() maps it to YPermsState.
/// </summary>
public enum tagYPermsStates
{
    Uninitialized,
    LoggedIn,
    Terminated,
    NotRegistered
}
