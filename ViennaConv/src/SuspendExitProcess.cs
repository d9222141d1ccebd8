/*
 * Suspends and resumes every thread of a process, given its ID, through the native
 * NtSuspendProcess and NtResumeProcess calls. Each call opens a handle with only the
 * suspend/resume right and closes it again afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ViennaConv
{
    /// <summary>
    /// Pauses and resumes a running encoder process, identified by its process ID.
    /// </summary>
    public static class SuspendExitProcess
    {
        private const int PROCESS_SUSPEND_RESUME = 0x0800;

        [DllImport("kernel32.dll")]
        private static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("ntdll.dll")]
        private static extern int NtSuspendProcess(IntPtr processHandle);

        [DllImport("ntdll.dll")]
        private static extern int NtResumeProcess(IntPtr processHandle);

        public static void SuspendProcess(int pid)
        {
            IntPtr handle = OpenProcess(PROCESS_SUSPEND_RESUME, false, pid);
            // A zero handle (no such process, or access refused) makes the call do nothing and
            // report nothing. The status returned by the ntdll call is not read either.
            if (handle != IntPtr.Zero)
            {
                NtSuspendProcess(handle);
                // Closing the handle does not undo the suspension: the process stays paused until
                // ResumeProcess is called.
                CloseHandle(handle);
            }
        }

        public static void ResumeProcess(int pid)
        {
            IntPtr handle = OpenProcess(PROCESS_SUSPEND_RESUME, false, pid);
            if (handle != IntPtr.Zero)
            {
                NtResumeProcess(handle);
                CloseHandle(handle);
            }
        }
    }
}
