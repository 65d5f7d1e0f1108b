// This is the main DLL file.

using System;
using System.Collections.Generic;

namespace RalneLin.YPerms
{
    public class YPermsServerException : ApplicationException
    {
        /// <summary>
        /// The message is used as a string.Format pattern, so literal braces in it must be doubled
        /// even when no arguments are passed.
        /// </summary>
        public YPermsServerException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }

    public class YPermsPropertiesSrv : Dictionary<string, List<string>>
    {
        public YPermsPropertiesSrv()
        {
        }
    }

    /// <summary>
    /// Adds one more level of string keys over the same string-to-list shape as
    /// YPermsPropertiesSrv.
    /// </summary>
    public class YPermsComponentsSrv : Dictionary<string, Dictionary<string, List<string>>>
    {
        public YPermsComponentsSrv()
        {
        }
    }
}
