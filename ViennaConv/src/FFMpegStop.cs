using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ViennaConv
{
    /// <summary>
    /// Ends encoder processes. A recording is stopped with a console Ctrl+C, so the encoder still
    /// writes the end of its file.
    /// </summary>
    public static class FFMpegStop
    {
        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        [DllImport("kernel32.dll")]
        private static extern bool SetConsoleCtrlHandler(IntPtr HandlerRoutine, bool Add);

        [DllImport("kernel32.dll")]
        private static extern bool GenerateConsoleCtrlEvent(int dwCtrlEvent, int dwProcessGroupId);

        private const int CTRL_C_EVENT = 0;

        /// <summary>
        /// The recording processes FFMPEG started, so that StopProgram can wait until their output
        /// has been read to the end.
        /// </summary>
        internal static Dictionary<int, Process> Recordings = new Dictionary<int, Process>();

        public static void StopProgram(int pid)
        {
            Process process;
            if (!Recordings.TryGetValue(pid, out process))
            {
                try
                {
                    process = Process.GetProcessById(pid);
                }
                catch (ArgumentException)
                {
                    return;
                }
            }
            Recordings.Remove(pid);

            // A process can be attached to one console only. Our own process ignores the Ctrl+C
            // while it shares the recorder's console.
            FreeConsole();
            if (AttachConsole(pid))
            {
                SetConsoleCtrlHandler(IntPtr.Zero, true);
                GenerateConsoleCtrlEvent(CTRL_C_EVENT, 0);
                process.WaitForExit();
                FreeConsole();
                SetConsoleCtrlHandler(IntPtr.Zero, false);
            }
            process.WaitForExit();
        }

        /// <summary>
        /// Ends every encoder process left over, for example from a run that did not close.
        /// </summary>
        public static void StopAllFFMPEG()
        {
            foreach (Process proc in Process.GetProcesses())
            {
                if (proc.ProcessName == "ffmpeg")
                {
                    proc.Kill();
                }
            }
        }
    }
}
