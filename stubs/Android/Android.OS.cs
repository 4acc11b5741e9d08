// Stand-in for the Android API (Android.OS), written from the app's callers:
// WebAuthenticationCallbackActivity (Bundle) and BackPress (Process.KillProcess(Process.MyPid())).
using System;

namespace Android.OS
{
    /// <summary>Saved state handed to OnCreate; nothing is saved here.</summary>
    public sealed class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Killing this process ends the program; an app may kill only its own processes, and there are no others.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Environment.Exit(0);
        }
    }
}
