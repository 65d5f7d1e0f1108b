// Stand-in for the native half of RalneLin.YPerms: the native operator new and delete of the
// mixed-mode assembly's <Module>. Compiled into the library the way the mixed-mode assembly held them.

using System;
using System.Runtime.InteropServices;

namespace RalneLin.YPerms
{
    internal static unsafe class Module1
    {
        public static void* @new(ulong size)
        {
            return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
        }

        public static void delete(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}
