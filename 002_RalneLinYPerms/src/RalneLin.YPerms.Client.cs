/*
 * Wraps a native client singleton, reached through the CClient.Instance pointer, in static managed
 * calls that stop it, report its state, look up error text and check its login. Native failures
 * become YPermsClientException, while State and ErrorDescription return a fallback value instead.
 * GetClient is the shared guard that fetches the instance and throws when it is missing.
 * ServerList holds the values it was built with and enumerates its server names.
 */
namespace RalneLin.YPerms;

using System;
using System.Collections;
using System.Collections.Generic;
using global::System.Reflection;
using System.Runtime.InteropServices;

[DefaultMemberAttribute("Item")]
public class YPermsProperties: Dictionary<string, List<string>>
{
}

[DefaultMemberAttribute("Item")]
public class YPermsComponents: Dictionary<string, Dictionary<string, List<string>>>
{
}

public class YPermsClientException : ApplicationException
{
    /// <summary>
    /// The message is a composite format string filled from args, so literal braces in it must be
    /// doubled or string.Format throws.
    /// </summary>
    public YPermsClientException(string message, params object[] args)
      : base(string.Format(message, args))
    {
    }
}

public class ServerList : IEnumerable<string>
{
    public ServerList(string thisstatus,
                      string thisfailCode,
                      string thislocale,
                      string thispreferredSite,
                      string thisactualSite,
                      List<string> thisservers,
                      string thisservice)
    {
        status = thisstatus;
        failCode = thisfailCode;
        locale = thislocale;
        preferredSite = thispreferredSite;
        actualSite = thisactualSite;
        servers = thisservers;
        service = thisservice;
    }

    string status;
    public string Status
    {
        get { return status; }
    }

    string failCode;
    public string FailCode
    {
        get { return failCode; }
    }

    string locale;
    public string Locale
    {
        get { return locale; }
    }

    string preferredSite;

    string actualSite;

    List<string> servers;

    string service;
    public string Service
    {
        get { return service; }
    }

    /// <summary>
    /// Walks the list that was passed to the constructor; if that list was null, enumeration throws
    /// a NullReferenceException.
    /// </summary>
    public virtual IEnumerator<string> GetEnumerator()
    {
        return servers.GetEnumerator();
    }

    public virtual IEnumerator GetEnumerator2()
    {
        return (IEnumerator)servers.GetEnumerator();
    }

    /// <summary>
    /// The non-generic enumerator goes through GetEnumerator2, so both forms walk the same list.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator2();
    }
}

public partial class Client
{
    /// <summary>
    /// Any nonzero result from the native Stop throws, so a returned value is always 0; GetClient
    /// throws first when no instance exists.
    /// </summary>
    unsafe public static int Stop(bool bNotifyPeers)
    {
        int result;

        if (Stop(GetClient(), bNotifyPeers) != 0)
        {
            throw new YPermsClientException("Unable to stop Yperms");
        }

        return result = 0;
    }

    unsafe public static int Stop()
    {
        int result;

        if (Stop(GetClient()) != 0)
        {
            throw new YPermsClientException("Unable to stop Yperms");
        }

        return result = 0;
    }

    /// <summary>
    /// The two entry points differ only in the 1 or 2 handed to the shared internal routine.
    /// </summary>
    public static string SelectServerComponents(List<string> compnames)
    {
        return SelectServerComponentsInternal(compnames, 1);
    }

    public static string SelectServerComponents2(List<string> compnames)
    {
        return SelectServerComponentsInternal(compnames, 2);
    }

    unsafe public static string ErrorDescription(int failurecode)
    {
        sbyte* sZ = YPermsErrorDescription(failurecode);
        string result;
        // A null pointer from the native lookup yields null rather than an empty string; otherwise
        // the bytes are read as an ANSI string up to the terminator.
        result = (sZ != null) ? Marshal.PtrToStringAnsi(new IntPtr(sZ)) : null;
        return result;
    }

    unsafe public static YPermsState State()
    {
        CClient* pClient = CClient.Instance;
        YPermsState result;

        if (pClient != null)
        {
            switch (pClient->_State)
            {
                case tagYPermsStates.Uninitialized:
                    result = YPermsState.Uninitialized;
                    break;
                case tagYPermsStates.LoggedIn:
                    result = YPermsState.LoggedIn;
                    break;
                case tagYPermsStates.Terminated:
                    result = YPermsState.Terminated;
                    break;
                case tagYPermsStates.NotRegistered:
                    result = YPermsState.NotRegistered;
                    break;
                // Native states not listed here are reported as Unknown rather than throwing.
                default:
                    result = YPermsState.Unknown;
                    break;
            }
        }
        else
        {
            // A missing instance is reported as Uninitialized, so State never throws on an absent
            // client.
            result = YPermsState.Uninitialized;
        }

        return result;
    }

    unsafe static CClient* GetClient()
    {
        CClient* pClient = CClient.Instance;

        if (pClient == null)
        {
            throw new YPermsClientException("Couldn't get RalneLin::YPerms::CClient::Instance");
        }

        return pClient;
    }

    unsafe private static void MakeSureClientLoggedOn(CClient* client)
    {

        int result;
        if (client == null)
        {

            throw new YPermsClientException("NULL RalneLin::YPerms::CClient::Instance");
        }

        // Logs in with true, then accepts a return of 0 or 29 only when the client's state has
        // actually become LoggedIn; any other return code throws.
        switch (result = client->login(true))
        {
            case 0:
            case 29:
                if (client->_State != tagYPermsStates.LoggedIn)
                {
                    throw new YPermsClientException("Didn't login Yperm yet.");
                }
                return;
        }

        throw new YPermsClientException("Cannot login Yperms.");
    }
}
