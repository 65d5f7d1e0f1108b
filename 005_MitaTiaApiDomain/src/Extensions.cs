/*
 * Invokes the handler only when it has subscribers, so callers need no null check.
 */
using System;

namespace MitaTia.Api.Domain
{
    public static class Extensions
    {
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
            where T : EventArgs
        {
            if (handler != null)
                handler(sender, args);
        }
    }
}
