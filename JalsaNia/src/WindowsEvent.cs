/*
 * Carries out an after-job action chosen by a numeric code, by starting Windows tools:
 * shutdown.exe from the system folder, rundll32 and powercfg.
 */
using System;
using System.Threading;

namespace JalsaNia
{
    class WindowsEvent
    {
        /// <summary>
        /// Codes 1 to 5 shut down, restart, lock, hibernate and sleep. Zero or negative codes skip
        /// the switch, and codes above 5 fall to the empty default.
        /// </summary>
        public static void AfterEvents(int esemeny)
        {
            // shutdown or standby is called here
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            if (esemeny > 0)
            {
                switch (esemeny)
                {
                    default: break;
                    // /s shuts down, /t 0 means no delay, and /f closes programs without asking;
                    // case 2 differs only in using /r to restart.
                    case 1: System.Diagnostics.Process process = System.Diagnostics.Process.Start(dir + @"\shutdown", "/s /t 0 /f"); break;
                    case 2: System.Diagnostics.Process process2 = System.Diagnostics.Process.Start(dir + @"\shutdown", "/r /t 0 /f"); break;
                    case 3: System.Diagnostics.Process process3 = System.Diagnostics.Process.Start("rundll32.exe", "User32.dll,LockWorkStation"); break;
                    case 4: 
                        // Major version 6 and above: hibernation is switched on with powercfg
                        // first, because shutdown /h needs it.
                        if (Environment.OSVersion.Version.Major >= 6) //Vista veztõl
                        {
                            // Each power step waits for the one before it to end.
                            System.Diagnostics.Process processHiber = System.Diagnostics.Process.Start(@"powercfg", @"-hibernate on");
                            processHiber.WaitForExit();
                            System.Diagnostics.Process processHiber1 = System.Diagnostics.Process.Start(dir + @"\shutdown", "/h");
                        } else //XP alatt hibernálás
                        {
                            System.Diagnostics.Process process4 = System.Diagnostics.Process.Start("rundll32.exe", "powrprof.dll,SetSuspendState Hibernate"); break;
                        }
                        break;
                    case 5:
                        if (Environment.OSVersion.Version.Major >= 6) //Vista veztõl
                        {
                            // Hibernation is switched off so that the suspend call sleeps instead
                            // of hibernating. The suspend process is awaited before hibernation is
                            // switched back on.
                            System.Diagnostics.Process processHiber = System.Diagnostics.Process.Start(@"powercfg", @"-hibernate off");
                            processHiber.WaitForExit();
                            System.Diagnostics.Process processSleep = System.Diagnostics.Process.Start("rundll32.exe", "powrprof.dll,SetSuspendState 0,1,0"); //0 ablak, 1 Suspend (kikapcsolt állapot), 0 erõltetett lezárás
                            processSleep.WaitForExit();
                            System.Diagnostics.Process processHiber1 = System.Diagnostics.Process.Start(@"powercfg", @"-hibernate on");
                        }
                        else //XP alatt standby
                        {
                            System.Diagnostics.Process process5 = System.Diagnostics.Process.Start("rundll32.exe", "powrprof.dll,SetSuspendState Sleep"); break;
                        }
                        break;
                    }
            }
        }
    }
}
