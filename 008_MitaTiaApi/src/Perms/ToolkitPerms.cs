/*
 * Gates toolkit features on permissions supplied by an external client assembly, which is loaded
 * at runtime and called only through reflection. Start runs a one-time login sequence under a
 * lock: it reads config, checks for a conflicting executable, loads and version-checks the DLL,
 * starts the client with or without credentials, and caches its property set in _prop. IsPermed
 * and GetValue answer from that cache, and Stop resets the flags so a later Start runs the whole
 * sequence again. When the DisableYperm config value is set, permission checks pass and value
 * lookups return null. GetAppPerm and GetLeastLoadedServers query the client directly on each call
 * instead of using the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;

// import the encapsulated Api.Application namespace
using MitaTia.Api.Application;
using System.Diagnostics;
using MitaTia.Api.Exceptions;


namespace MitaTia.Api.Perms
{
    public class ToolkitPerms
    {
        /// <summary>
        /// Set from config by Start. When true, IsPermed returns true, LoggedIn returns true,
        /// GetValue and GetLeastLoadedServers return null, and Stop does nothing.
        /// </summary>
        private static bool _disableYperm = false;
        /// <summary>
        /// Becomes true as soon as Start begins an attempt, even if a later step fails, so failed
        /// logins are not retried until Stop clears it.
        /// </summary>
        private static bool _attempted = false;
        /// <summary>
        /// Set only after every step of Start succeeds; Stop clears it.
        /// </summary>
        private static bool _loggedIn = false;
        /// <summary>
        /// Guards the flags and _prop across Start, Stop, IsPermed, GetValue and the two
        /// properties.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Used with reflection
        /// </summary>
        private static object _prop = null;
        /// <summary>
        /// Loaded client assembly, set by YpLoadAssembly; every reflective call resolves the client
        /// type from it.
        /// </summary>
        private static Assembly _asm = null;
        /// <summary>
        /// Path of the loaded DLL, kept so LookForBadAppPermClient can read its file version later.
        /// </summary>
        private static string _assemblyFile;

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. {0xAB, 0x01} gives "ab01", so the public key
        /// token can be compared as text.
        /// </summary>
        private static string toHex(byte[] ar)
        {
            var sb = new StringBuilder();
            foreach (var b in ar)
                sb.Append(b.ToString("x2"));

            return sb.ToString();
        }

        /// <summary>
        /// Resolves, verifies and loads the client DLL. Any failure is logged as critical and
        /// reported as false, which makes Start stop early.
        /// </summary>
        private static bool YpLoadAssembly()
        {
            try
            {
                System.IO.Directory.GetCurrentDirectory();
                // IntPtr.Size of 4 means a 32-bit process and selects the x32 build; otherwise the
                // x64 build. The leading backslash is there because the name is appended directly
                // to the directory.
                string assemblyName = IntPtr.Size == 4 ? @"\RalneLin.YPerms.Client_n142x32.dll" : @"\RalneLin.YPerms.Client_n142x64.dll";
                string filename = ConfigSection.GetMimedorBinaryDir() + assemblyName;
                if (!File.Exists(filename))
                {
                    throw new ToolkitException("YPerms DLL (" + filename + ")not found in current directory or MitaTia directory");
                }
                _assemblyFile = filename;

                // GetAssemblyName reads metadata without loading the assembly, so version and
                // token are checked before LoadFrom.
                var an = AssemblyName.GetAssemblyName(filename);
                if (an == null)
                {
                    throw new ToolkitException("Unable to get YPerms AssemblyName from " + filename);
                }

                var sn = toHex(an.GetPublicKeyToken());
                var av = an.Version;

                bool okver = false;
                // Accepts major version 1 with minor 2 or higher plus a fixed token; e.g. 1.5
                // passes while 1.1 and 2.0 fail.
                if (av.Major == 1 && av.Minor >= 2 && sn == "ac88c4a8b22089b4")
                {
                    okver = true;
                }

                if (!okver)
                {
                    string ss = string.Format("Unrecognized YPerms version ({0}/{1}) for {2}", av, sn, filename);
                    MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "{0}", ss);
                    throw new ToolkitException(ss);
                }

                _asm = Assembly.LoadFrom(filename);
                if (_asm == null)
                {
                    throw new ToolkitException("Assembly.LoadFrom returned null");
                }

                return true;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to load YPerms DLL: {0}", exc.Message);
                MessageAppEx.LogException(exc);
                return false;
            }
        }

        /// <summary>
        /// Starts the client without credentials. A WebStart value of "Y" in any case selects the
        /// WebStart method, anything else selects Start; both are called as static methods with two
        /// string arguments. GetLeastLoadedServers also calls this before each query.
        /// </summary>
        private static bool YpStart()
        {
            try
            {
                string method;
                ConfigSection toolkitSection = new ConfigSection("MimedorToolkit");
                string useWebStart = toolkitSection.GetValue("WebStart", "N");
                if (useWebStart.ToLower() == "y")
                    method = "WebStart";
                else
                    method = "Start";

                Type t = _asm.GetType("RalneLin.YPerms.Client");
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Trace, "Calling YPerms Start method: {0}", method);
                // With an exact parameter list GetMethod returns null when nothing matches; Invoke
                // then throws and the catch returns false.
                MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), typeof(string) }, new ParameterModifier[] { });
                m.Invoke(null, new object[] { "TOOLKIT", "" });
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Trace, "Done Calling invoke");
                
                return true;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to start YPerms: {0}", exc.Message);
                MessageAppEx.LogException(exc);
                return false;
            }
        }

        /// <summary>
        /// Same as YpStart but calls the five-string StartWithCreds overload, passing the two fixed
        /// arguments followed by user, domain and password.
        /// </summary>
        private static bool YpStartWithCreds(string user, string domain, string password)
        {
            try
            {
                Type t = _asm.GetType("RalneLin.YPerms.Client");
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Trace, "Calling YPerms Start method: StartWithCreds");
                MethodInfo m = t.GetMethod("StartWithCreds", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) }, new ParameterModifier[] { });
                m.Invoke(null, new object[] { "TOOLKIT", "", user, domain, password }); 
                return true;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to start YPerms: {0}", exc.Message);
                MessageAppEx.LogException(exc);
                return false;
            }
        }

        private static bool YpGetAllProperties()
        {
            try
            {
                // The result is cached in _prop and later read through dynamic as a map from key
                // to an indexed list of strings.
                Type t = _asm.GetType("RalneLin.YPerms.Client");
                MethodInfo m = t.GetMethod("GetAllProperties", BindingFlags.Public | BindingFlags.Static);
                _prop = m.Invoke(null, new object[] { "DOTNETTOOLKIT" });

                return true;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to get YPerms Properties: {0}", exc.Message);
                MessageAppEx.LogException(exc);
                return false;
            }
        }

        /// <summary>
        /// Calls the public parameterless Stop; failures are logged and reported as false, and the
        /// caller ignores that result.
        /// </summary>
        private static bool YpStop()
        {
            try
            {
                Type t = _asm.GetType("RalneLin.YPerms.Client");
                MethodInfo m = t.GetMethod("Stop", new Type[] { });
                m.Invoke(null, new object[] { });

                return true;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to stop YPerms: {0}", exc.Message);
                MessageAppEx.LogException(exc);
                return false;
            }
        }

        
        /// <summary>
        /// Starts without credentials, which selects YpStart.
        /// </summary>
        public static void Start()
        {
            Start(null, null, null);
        }

        /// <summary>
        /// Runs the login steps once per attempt under the lock. A failing step makes Start return
        /// silently with _attempted true and _loggedIn false. An exception from LookForBadService
        /// is not caught here and reaches the caller, also leaving _attempted true.
        /// </summary>
        public static void Start(string user, string domain, string password)
        {
            lock (_lock)
            {
                if (_attempted)
                    return;

                _attempted = true;
                ConfigSection toolkitSection = new ConfigSection("MimedorToolkit");
                _disableYperm = (toolkitSection.GetValue("DisableYperm", "N").ToLower() == "y");
                if (_disableYperm)
                    return;

                // we look for a bad service here
                LookForBadService();

                // load .NET assembly
                if (!YpLoadAssembly())
                    return;

                // A null or empty user selects the credential-less start; otherwise the supplied
                // credentials are used.
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(user))
                {
                    if (!YpStart())
                        return;
                }
                else
                {
                    if (!YpStartWithCreds(user, domain, password))
                        return;
                }

                // Properties are fetched only after the client has started successfully.
                if (!YpGetAllProperties())
                    return;

                // ok
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Info, "ToolkitPerms: logged in ok!");
                _loggedIn = true;
            }
        }

        private static void LookForBadService()
        {
            // It is possible we're left with this file on the machine because of other services
            // like TS3 which have previously been installed.  The YPerms API installer only adds
            // YPERMSVC.EXE, but it does not remove ypermsvc_c10x64.exe.  When both are present,
            // neither gets registered as a service.  It's bad for YPerms in general to have 
            // two services trying to do essentially the same thing, and won't work anyway,
            // so we check at runtime for the presence of the file and disable YPerms if it's present.

            // We can't delete this file at install time because liberty.exe may have the file open,
            // so we will try and force the user to delete it for themselves.
            string filename = System.IO.Path.Combine(ConfigSection.GetMimedorBinaryDir(), @"ypermsvc_c10x64.exe");
            if (File.Exists(filename))
            {
                throw new ToolkitPermsException("Found the file " + filename + ".  This file is present when 64-bit services like TS3 have previously been installed.  The API installer adds YPERMSVC.EXE, but it does not remove this file.  Please delete this file by hand and ensure YPERMSVC.EXE has been registered correctly.");
            }
        }

        /// <summary>
        /// Does nothing when disabled or when no attempt was made. Otherwise it calls the client's
        /// Stop, then clears both flags so the next Start or IsPermed repeats the full login.
        /// </summary>
        public static void Stop()
        {
            lock (_lock)
            {
                // Dispose
                if (_disableYperm)
                    return;
                if (!_attempted)
                    return;

                try
                {
                    MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Info, "ToolkitPerms: calling Client.Stop");
                    YpStop();
                    MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Info, "ToolkitPerms: logged out ok!");
                }
                catch (Exception ex)
                {
                    MessageAppEx.LogException(ex);
                }

                _attempted = false;
                _loggedIn = false;
            }
        }

        /// <summary>
        /// Triggers Start lazily on first use. Disabled means every module is allowed, and not
        /// logged in means denied. Otherwise a module is allowed only when its single value is
        /// exactly "YES", compared case-sensitively.
        /// </summary>
        public static bool IsPermed(string toolkitModule)
        {
            // Start takes the lock itself, so it is called before this method enters the lock.
            if(!_attempted)
                Start();
            
            lock (_lock)
            {
                if (_disableYperm)
                    return true;
                if (!_loggedIn)
                    return false;

                var b = GetValue(toolkitModule);
                var ok = b == "YES";
                return ok;
            }
        }

        /* This function only returns a list if there are values defined, or else returns null.*/
        public static List<string> GetAppPerm(string app, string module)
        {
            // Throws when the client file version is below 1.6.0.0. The call is outside the try,
            // so that exception reaches the caller instead of producing null.
            LookForBadAppPermClient();
            try
            {
                Type t = _asm.GetType("RalneLin.YPerms.Client");
                MethodInfo m = t.GetMethod("GetAllProperties", BindingFlags.Public | BindingFlags.Static);
                // Unlike YpGetAllProperties, this passes the caller's app name and does not cache
                // the result.
                dynamic perm = m.Invoke(null, new object[] { app });
                if (perm != null && perm.ContainsKey(module))
                {
                    dynamic mval = perm[module];
                    List<string> sval = new List<string>();
                    int i = 0;
                    // Copies every entry in order; a module key that is present but has no entries
                    // yields an empty list.
                    while (mval.Count > i)
                    {
                        sval.Add(mval[i]);
                        i++;
                    }

                    return sval;
                }

                return null;
            }
            catch (Exception exc)
            {
                MessageAppEx.LogSev(MitaTia.Api.Application.Severity.Critical, "Unable to get YPerms AppPerm {0} {1}: {2}", app, module, exc.Message);
                MessageAppEx.LogException(exc);
                return null;
            }
        }
        private static void LookForBadAppPermClient()
        {
            try
            {
                Version minClientVersion = new Version("1.6.0.0");

                var svrVer = FileVersionInfo.GetVersionInfo(_assemblyFile);
                // Builds a four-part Version so CompareTo takes all of major, minor, build and
                // private parts into account.
                var cliVer = new Version(svrVer.FileMajorPart, svrVer.FileMinorPart, svrVer.FileBuildPart, svrVer.FilePrivatePart);

                if (cliVer.CompareTo(minClientVersion) < 0)
                    throw new ToolkitPermsException("Cannot check AppPerms with " + _asm.FullName.ToString() + " , which has version " + cliVer.ToString() + " -- version must be at least " + minClientVersion.ToString());

            }
            catch (ToolkitPermsException)
            {
                throw;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only the four listed service names, matched case-insensitively through ToUpper, require
        /// the TRADING permission; any other service returns without a check.
        /// </summary>
        public static void ConfirmPermedForService(string service)
        {
            string svc = service.ToUpper();
            if ((svc == "ORDSRV" || svc == "SOLSRV" || svc == "ACCOUNT_GATEWAY" || svc == "ADMIN_GATEWAY") && !IsPermed("TRADING"))
            {
                throw new ToolkitPermsException("Trading connections not permissioned: YPERMS VALUE DOTNETTOOLKIT/TRADING=YES REQUIRED");
            }
        }

        /// <summary>
        /// Returns the module's value only when its list holds exactly one entry. A missing key,
        /// zero or several entries, the disabled state or not being logged in all give null. Unlike
        /// IsPermed, it never triggers Start.
        /// </summary>
        public static string GetValue(string toolkitModule)
        {
            lock (_lock)
            {
                if (_disableYperm)
                    return null;
                if (!_loggedIn)
                    return null;

                dynamic temp = _prop;
                if (temp.ContainsKey(toolkitModule) && temp[toolkitModule].Count == 1)
                    return temp[toolkitModule][0];
                return null;
            }

        }

        /// <summary>
        /// Also true when disabled, so callers that gate on it go ahead when permissions are
        /// switched off.
        /// </summary>
        public static bool LoggedIn
        {
            get
            {
                lock (_lock)
                {
                    return _disableYperm || _loggedIn;
                }
            }
        }

        /// <summary>
        /// Reports whether a Start attempt has happened, not whether it succeeded.
        /// </summary>
        public static bool PermsAquired
        {
            get
            {
                lock (_lock)
                {
                    return _attempted;
                }
            }
        }

        /// <summary>
        /// Gets the least loaded servers from YPERMS network given a service
        /// e.g. ORDSRV.  Requires having logged in before we can access.
        /// Default is to get the list of all least loaded servers for service in locale
        /// specified in the USERINFO section of the preferences (locale value).
        /// </summary>
        /// <param name="service"></param>
        /// <param name="locale">if null, defaults to USERINFO locale</param>
        /// <param name="maxCount">max # servers to return.  If -1, all servers returned</param>
        /// <returns>null if not accessible, else array of server IP or resolvable url strings</returns>
        public static string[] GetLeastLoadedServers(string service, string locale = null, int maxCount = -1)
        {
            // count -1 no limit
            if (_disableYperm)
                return null;

            // Disabled has already returned, so at this point LoggedIn requires a real login, and
            // the assembly must be loaded.
            if (!LoggedIn || _asm == null)
                return null;

            if(string.IsNullOrWhiteSpace(service))
                return null;

            // if locale is null, use value from the USERINFO section
            if(string.IsNullOrWhiteSpace(locale))
            {
                ConfigSection toolkitSection = ToolkitApp.TheApp.GetConfigSection("USERINFO");
                
                // A missing or blank locale entry makes the method return null.
                locale = toolkitSection.GetValue("locale", string.Empty);
                if(string.IsNullOrWhiteSpace(locale))
                    return null;
            }

            string[] results = null;
            try
            {
                // Restarts the client before each server-list query; a failed start yields null.
                if (!YpStart())
                    return null;


                // method(locale, service) returns IList<string> or null
                MethodInfo m = _asm.GetType("RalneLin.YPerms.Client").GetMethod("GetServerList", 
                                    BindingFlags.Public | BindingFlags.Static, null, 
                                    new[] { typeof(string), typeof(string) }, new ParameterModifier[] { });

                // When the client has no matching GetServerList method, results stays null.
                if (m != null)
                {
                    dynamic objList = m.Invoke(null, new object[] { locale, service });
                    if (objList != null)
                    {
                        var list = new List<string>();
                        IEnumerator<string> enumerator = objList.GetEnumerator();
                        if (enumerator != null)
                        {
                            // A maxCount of zero or less means no limit; e.g. maxCount 2 with five
                            // servers returns the first two in the order the client enumerates
                            // them.
                            while (enumerator.MoveNext() && (maxCount <= 0 || list.Count < maxCount))
                            {
                                list.Add(enumerator.Current);
                            }

                            results = list.ToArray();
                        }

                    }
                }
                
            }
            catch ( Exception ex)
            {
                // Logged only as a warning. Since results is assigned only after the list is fully
                // built, an exception leaves it null.
                MessageAppEx.LogSev(Severity.Warning, "Exception while attempting to get least loaded servers for service {0} locale {1} reason: {2}", service, locale, ex.Message);
            }

            return results;
        }
    }
}
