/*
 * Checks for and installs updates of the application and of its bundled add-ons (FFMpeg,
 * MediaInfo, youtube-dl), and records the installed add-on versions in Settings.ini. VersionCheck
 * reads the local add-on versions into static fields. A BackgroundWorker then downloads the update
 * description file, and client_updateiniCompleted copies its values into more static fields.
 * Versions compares the application's own version and build date with those values and raises
 * SearchEnd. AddonsCheck compares local and offered add-on versions on a second worker. The
 * download methods fetch installers or 7z archives with WebClient, report progress through static
 * int fields and events, and extract or run the result. Nearly all state is static and shared
 * between the UI thread, the workers and the download threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Text.RegularExpressions;
using Ini;
using System.Net;
using System.IO;
using System.ComponentModel;
using JalsaNia.Forms;
using System.Threading;
using System.Diagnostics;
using SharpCompress.Common;
using SharpCompress.IO;
using SharpCompress.Readers;
using SharpCompress;
using SharpCompress.Archives;


namespace JalsaNia
{
    /// <summary>
    /// Static, so every window shares one update state; it also holds the GetLinkerTime extension
    /// method, which a non-generic static class allows.
    /// </summary>
    static class  Updates
    {

        #region Vars
        /// <summary>
        /// Folder of the running assembly; every add-on path (Codecs, DLLs) and the portable
        /// install target are built from it.
        /// </summary>
        private static string RootPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Settings.ini beside the executable holds both user settings (HideCMD, Portable,
        /// UpdateInterval, AutoUpdate) and the recorded add-on versions and last check time.
        /// </summary>
        private static IniFile ini = new IniFile(RootPath + "\\Settings.ini");
        /// <summary>
        /// Worker for the main update check; DoWork only starts the update file download, and the
        /// parsing happens later in client_updateiniCompleted.
        /// </summary>
        private static BackgroundWorker backgroundWorker1 = new BackgroundWorker();

        /// <summary>
        /// Separate worker for comparing add-on versions, so it can run while backgroundWorker1 is
        /// still busy.
        /// </summary>
        private static BackgroundWorker backgroundWorkerAddons = new BackgroundWorker();
        /// <summary>
        /// Path.GetTempPath returns a path with a trailing separator, so paths joined with
        /// "\\vienna-encoder" get a doubled separator, which Windows accepts.
        /// </summary>
        private static string temp = Path.GetTempPath();
        /// <summary>
        /// macska holds a single double-quote character, used to wrap paths that may contain spaces
        /// in process arguments.
        /// </summary>
        private static string macska = "\"";
        /// <summary>
        /// Used as the owner of the settings window that DownClick opens.
        /// </summary>
        private static Window senderwindow;
        /// <summary>
        /// Set by MainVersionCheck when the interval is "3" and AutoUpdate is "true". It makes
        /// client_updateiniCompleted run AddonsCheck and makes the add-on worker download updates;
        /// the add-on worker clears it afterwards.
        /// </summary>
        private static bool AutoAddonUpdate = false;
        #region Vienna Update Check

        /// <summary>
        /// Cleared together with UpdateError when the update file cannot be fetched. Versions only
        /// builds the version text and raises SearchEnd while it is true.
        /// </summary>
        public static bool success = true;
        /// <summary>
        /// Stays null until an update file supplies a non-empty LatestVersion.
        /// </summary>
        private static System.Version newVersion = null;
        /// <summary>
        /// Text placed before the revision number in AviableVersion; see Versions.
        /// </summary>
        private static string minorVersion = "";
        public static string downloadUrl = "";
        private static string publicDate = "";
        public static string downloadSetup = "";
        public static string downloadPortable = "";
        public static string downloadUpdateFile = "";
        public static string SetupNormal = "";
        public static string SetupPortable = "";
        public static string SetupPortableX64 = "";
        /// <summary>
        /// True when MainVersionCheck decides not to contact the server: checks disabled, no last
        /// check time recorded, or the interval has not yet elapsed.
        /// </summary>
        public static bool UpdateNoCheck = true;
        /// <summary>
        /// Starts true; Versions sets it false when a newer version or a newer publish date is
        /// found. UpdateMessange shows the dialog only while it is false.
        /// </summary>
        public static bool UpdateNone = true;
        public static bool UpdateError = false;
        public static bool AviableNewVersionVienna = false;
        public static string AviableVersion = "";
        public static string LastVersionModify = "";
        public static string VersionHistory = "";


        #endregion

        #region Vienna Updater

        /// <summary>
        /// Progress window shown while the missing youtube-dl.exe is downloaded; both NoFile
        /// handlers reach it through this field.
        /// </summary>
        private static ProgressWindow progressfrm;
        /// <summary>
        /// Update dialog instance shared by UpdateMessange, DownClick and the installer progress
        /// handler.
        /// </summary>
        private static Updater updater;
        #endregion

        #region Settings vars

        /// <summary>
        /// Loaded from Settings.ini by VersionCheck; it hides the console window of the youtube-dl
        /// self-update.
        /// </summary>
        public static bool HideCMD = false;
        #endregion

        #region Youtube-DL Updater Vars
        /// <summary>
        /// Last non-empty output line of the youtube-dl self-update; both the output handler and
        /// the exit handler read it.
        /// </summary>
        public static string YoutubeDownloadProgressString = "";
        /// <summary>
        /// Set when the youtube-dl output contains its up-to-date message; re-evaluated when the
        /// process exits.
        /// </summary>
        public static bool YTUptoDate = false;
        public static string YoutubeVersions = "";
        public static string YoutubeVersionAviable = "";
        #endregion

        #region FFMpeg and Mpv Download Progress
        public static string MediaInfoVersions = "";
        public static string FFMpegVersions = "";
        public static string FFMpegVersionAviable = "";
        public static string MediaInfoAviableURL = "";
        public static string MediaInfoVersionAviable = "";
        public static string FFMpegAviableURL = "";


        /// <summary>
        /// Set by the add-on worker when the offered version is higher than the local one.
        /// AddonsCheck resets the FFMpeg and MediaInfo flags but not YoutubeAviable.
        /// </summary>
        public static bool FFUpdateAviable = false;
        public static bool MediaInfoAviable = false;
        public static bool YoutubeAviable = false;
        public static bool AddonsUpdateError = false;
        public static bool FFAddonsUpdateError = false;
        public static bool MEDAddonsUpdateError = false;
        public static bool YoutubeAddonsUpdateError = false;
        /// <summary>
        /// Progress values run 0–100 while downloading and are set to 200 when the add-on is
        /// finished. During extraction they are 100 plus up to 200 times the extracted share; see
        /// client_ffDownloadFileCompleted.
        /// </summary>
        public static int ffDownProgressValue = 0;
        public static int mediainfoDownProgressValue = 0;
        public static int YTDownProgressValue = 0;

        #endregion
        #endregion

        #region Vienna Version Update
        /// <summary>
        /// Gathers local state before the version comparison: the HideCMD setting, the temp folder,
        /// and the installed versions of the three add-ons. It writes each version both to
        /// Settings.ini and to the matching static field that the add-on worker later parses.
        /// </summary>
        public static void VersionCheck()
        {
            string temp = Path.GetTempPath();
            
            #region Local Version Checker

            #region Settings HideCMD
            // Any value other than the exact string "true" counts as false.
            if (ini.IniReadValue("Settings", "HideCMD") == "true")
            {
                HideCMD = true;
            }
            else
            {
                HideCMD = false;
            }
            #endregion

            #region Temp Folders
            // The temp folder must exist before ffmpeg's output is redirected into it below.
            if (!Directory.Exists(temp+"\\vienna-encoder"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder");
            }
            #endregion

            #region Update MediaInfo.dll Version
            // The MediaInfo version comes from the DLL's file version resource; when the DLL is
            // absent, the field keeps its previous value.
            if (File.Exists(RootPath + "\\DLLs\\MediaInfo.dll"))
            {
                FileVersionInfo modiinfo = FileVersionInfo.GetVersionInfo(RootPath + "\\DLLs\\MediaInfo.dll");
                ini.IniWriteValue("Updates", "MediaInfoDLLVersion", modiinfo.FileVersion.ToString());
                Updates.MediaInfoVersions = modiinfo.FileVersion.ToString();
            }
            #endregion

            #region Update Youtube-DL Version Number
            // A zero-length youtube-dl.exe, such as one left by an unfinished download, is
            // skipped, and so is a file without a version resource.
            if (File.Exists(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe") && new FileInfo(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe").Length > 0)
            {
                FileVersionInfo YTVInfo = FileVersionInfo.GetVersionInfo(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe");
                if (YTVInfo.FileVersion != null)
                {
                    ini.IniWriteValue("Updates", "YoutubeDLVersion", YTVInfo.FileVersion.ToString());
                    Updates.YoutubeVersions = YTVInfo.FileVersion.ToString();
                }
            }
            #endregion

            #region Update Check FFMpeg version number
            // ffmpeg has no version resource, so it is run without arguments and its banner,
            // written to stderr, is captured in ffversion.txt.
            if (File.Exists(RootPath + "\\Codecs\\FFMpeg\\ffmpeg.exe"))
            {
                string FFVVersion = "";
                Process detektorKereso = new Process();
                detektorKereso.StartInfo.FileName = "cmd.exe";
                detektorKereso.StartInfo.WorkingDirectory = RootPath + "\\Codecs\\FFMpeg\\";
                // cmd.exe performs the 2> redirection. temp already ends with a separator, so no
                // backslash is added before vienna-encoder.
                detektorKereso.StartInfo.Arguments = "/C ffmpeg.exe 2>\"" + temp + "vienna-encoder\\ffversion.txt\"";
                detektorKereso.StartInfo.CreateNoWindow = true;
                detektorKereso.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                detektorKereso.Start();
                detektorKereso.WaitForExit();
                // WaitForExit above guarantees that cmd has finished writing the file before it is
                // read.
                if (new FileInfo(temp+"vienna-encoder\\ffversion.txt").Length > 0)
                {
                    FFVVersion = File.ReadAllLines(temp+"vienna-encoder\\ffversion.txt").First();
                    if (FFVVersion.Contains("ffmpeg version"))
                    {

                        List<string> sString = FFVVersion.Split(' ').ToList();
                        ini.IniWriteValue("Updates", "FFMpegVersion", sString[2]);
                        Updates.FFMpegVersions = sString[2];
                    }
                }
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Downloads youtube-dl.exe when it is missing, showing a progress window owned by the
        /// given window. Nothing happens when the file exists.
        /// </summary>
        public static void NoFileUpdateMessange(Window window)
        {

          

            #region Youtube-DL

            // Other add-ons are not handled here; only youtube-dl is downloaded when missing.
            if (!File.Exists(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe"))
            {

                // The URL is the base from Settings.ini, then the recorded YoutubeDLVersion, then
                // "/youtube-dl.exe".
                string downloadUrl = ini.IniReadValue("Updates", "YoutubeDLURLFile") + ini.IniReadValue("Updates", "YoutubeDLVersion") + "/youtube-dl.exe";
                try
                {
                        Thread downloadThread = new Thread(() =>
                        {

                            // This sets the protocol process-wide, so later WebClient requests in
                            // the program also use TLS 1.2.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                            WebClient youtubedlClient = new WebClient();
                                    youtubedlClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChangedNoFile);
                                    youtubedlClient.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompletedNoFile);
                                    youtubedlClient.DownloadFileAsync(new Uri(downloadUrl), RootPath + "\\Codecs\\Youtube\\youtube-dl.exe");
                        });

                        // The window is created and shown before the thread starts, because the
                        // progress and completion handlers use progressfrm as soon as events
                        // arrive.
                        progressfrm = new ProgressWindow();
                        progressfrm.Title = "Youtube-DL letöltése...";
                        progressfrm.Owner = System.Windows.Window.GetWindow(window);
                        progressfrm.Show();
                        downloadThread.Start();
                }
                catch (Exception)
                {
                    MessageBox.Show("Nem tölthető le az alábbi fájl: " + downloadUrl, "Letöltési Hiba");
                }

            }

            #endregion





        }

        /// <summary>
        /// Runs on a WebClient callback thread, so the progress bar is updated through the UI
        /// dispatcher.
        /// </summary>
        private static void client_DownloadProgressChangedNoFile(Object sender,DownloadProgressChangedEventArgs e)
        {
            
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double bytesIn, totalBytes, percentage;
                bytesIn = double.Parse(e.BytesReceived.ToString());
                totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                // Example: 512 of 2048 bytes gives 25.0, which is truncated to a bar value of 25.
                percentage = bytesIn / totalBytes * 100;
                progressfrm.progressBar1.Value = int.Parse(Math.Truncate(percentage).ToString());

            }));
        }

        /// <summary>
        /// Closes the progress window on the UI thread however the download ended.
        /// </summary>
        private static void client_DownloadFileCompletedNoFile(object sender, AsyncCompletedEventArgs e)
        {
            
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                progressfrm.Close();
            }));

          
        }

        /// <summary>
        /// Starts the update check at once, with no interval test. RunWorkerAsync throws if the
        /// worker is already busy, so callers check IsBusy first, as AddonsCheck does.
        /// </summary>
        public static void MainVersionNowCheck()
        {
            // Needed so that Cancel can call CancelAsync without an exception.
            backgroundWorker1.WorkerSupportsCancellation = true;
            // Each handler is attached once, however often the check runs.
            backgroundWorker1.DoWork -= backgroundWorker1_DoWork;
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted -= backgroundWorker1_RunWorkerCompleted;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            backgroundWorker1.RunWorkerAsync();
        }
        /// <summary>
        /// This is the main vienna version checker, it will check the vienna update file and seek the vielable different
        /// </summary>
        public static void MainVersionCheck()
        {
            //Here search for new vienna version
            //We need to check the time when we search for an update
            //The time can be 1 month / 1 week / always
            backgroundWorker1.WorkerSupportsCancellation = true;
            // Only DoWork is attached here. The RunWorkerCompleted handler, and with it SearchEnd
            // on completion, comes only from an earlier MainVersionNowCheck call.
            backgroundWorker1.DoWork -= backgroundWorker1_DoWork;
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;


            // UpdateInterval "0" or an empty LastUpdateCheck means no check runs at all, even for
            // interval "3".
            if (ini.IniReadValue("Updates", "UpdateInterval") != "0" && ini.IniReadValue("Updates", "LastUpdateCheck") != "")
            {
                // LastUpdateCheck is written by Versions with ToLongDateString and parsed back
                // here with the current culture.
                DateTime lastDate = DateTime.Parse(ini.IniReadValue("Updates", "LastUpdateCheck"));

                if(ini.IniReadValue("Updates", "UpdateInterval") == "1" && ini.IniReadValue("Updates", "LastUpdateCheck") != "")
                {
                    // Interval "1": the check runs once one month has passed since the last
                    // recorded check.
                    DateTime monthcheck = lastDate.AddMonths(1);
                    //Ha a jelenlegi idő nagyobb mint a hozzáadott egy hónap akkor hívjuk meg az update servert
                    if (monthcheck < DateTime.Now)
                    {
                        if (!backgroundWorker1.IsBusy)
                        {
                            backgroundWorker1.RunWorkerAsync();
                        }
                        UpdateNoCheck = false;
                    }
                    else
                    {
                        UpdateNoCheck = true;
                    }
                }
                else if (ini.IniReadValue("Updates", "UpdateInterval") == "2" && ini.IniReadValue("Updates", "LastUpdateCheck") != "")
                {
                    // Interval "2": the check runs once 7 days have passed; a check exactly 7 days
                    // later in the same second does not qualify, because the test is strict.
                    DateTime weekcheck = lastDate.AddDays(7);
                    //Ha a jelenlegi idő nagyobb mint a hozzáadott egy hét akkor hívjuk meg az update servert
                    if (weekcheck < DateTime.Now)
                    {
                        if (!backgroundWorker1.IsBusy)
                        {
                            backgroundWorker1.RunWorkerAsync();
                        }
                        UpdateNoCheck = false;
                    }
                    else
                    {
                        UpdateNoCheck = true;
                    }
                }
                else if (ini.IniReadValue("Updates", "UpdateInterval") == "3")
                {
                    // Interval "3" checks every time. UpdateNoCheck is cleared even when the
                    // worker was busy and no new run started.
                    if (!backgroundWorker1.IsBusy)
                    {
                        backgroundWorker1.RunWorkerAsync();
                    }
                    UpdateNoCheck = false;
                    #region Autoupdate
                    // Auto-update re-reads the local add-on versions so that the add-on comparison
                    // started after the update file arrives uses current values.
                    if (ini.IniReadValue("Updates", "AutoUpdate") == "true")
                    {
                        VersionCheck();
                        AutoAddonUpdate = true;
                    }
                    #endregion
                }
            }
            else
            {
                // Reached when checks are disabled or no earlier check time is stored.
                UpdateNoCheck = true;
            }

        }

        /// <summary>
        /// Here we show to update messange if the were any new vienna version
        /// </summary>
        public static void UpdateMessange(Window window)
        {
            // Shows the modal update dialog only after Versions has set UpdateNone to false. The
            // RTF history is loaded only if it was downloaded beforehand.
            if (UpdateNone == false)
            {
                updater = new Updater();
                updater.UpdateNow.Click += UpdateClick;

                // The RTF exists only when the update file named a VersionHistoryFile and that
                // download has completed.
                if (File.Exists(temp + "\\vienna-encoder\\Update\\ViennaVersionHistory.rtf"))
                {
                    updater.VersionsRTFText(temp + "\\vienna-encoder\\Update\\ViennaVersionHistory.rtf");
                }


                updater.Download.Click += DownClick;
                // AviableVersion and LastVersionModify are both filled in by Versions.
                updater.verLbl.Content = AviableVersion + " (" + LastVersionModify + ")";
                updater.Owner = Window.GetWindow(window);
                updater.ShowDialog();
            }
        }

        /// <summary>
        /// Closes the update dialog first, then shows the settings window modally on its update
        /// page.
        /// </summary>
        private static void DownClick(object sender, RoutedEventArgs e)
        {

            // UpdateShow is called before ShowDialog so the window opens on its update section.
            SettingsWindow settingsfrm = new SettingsWindow(); 
            settingsfrm.UpdateShow();
            settingsfrm.Owner = senderwindow;
            updater.Close();
            settingsfrm.ShowDialog();
        }

        /// <summary>
        /// Here Update Automatically
        /// </summary>
        private static void UpdateClick(object sender, RoutedEventArgs e)
        {
            // The installer that is run is taken over HTTPS only.
            if (!downloadUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show("Nem tölthető le az alábbi fájl: " + downloadUrl, "Letöltési Hiba");
                return;
            }

            // WebClient raises progress and completion events; both handlers marshal to the UI
            // thread themselves.
            Thread downloadThread = new Thread(() =>
            {

                WebClient client = new WebClient();
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged1);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted1);
                // Installer path downloaded here and run by client_DownloadFileCompleted1.
                client.DownloadFileAsync(new Uri(downloadUrl), temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe");

            });

            downloadThread.Start();

        }

        /// <summary>
        /// Creates the vienna-encoder temp folder and its Thumbnails and Update subfolders. Calling
        /// it again is harmless, since only missing folders are created.
        /// </summary>
        private static void TempFolderCreate()
        {
            #region Create Update Temp Directory

            if (!Directory.Exists(temp + "\\vienna-encoder"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder");
            }
            if (!Directory.Exists(temp + "\\vienna-encoder\\Thumbnails"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder\\Thumbnails");
            }
            if (!Directory.Exists(temp + "\\vienna-encoder\\Update"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder\\Update");
            }


            #endregion
        }

        /// <summary>
        /// Drives the update dialog's progress bar; the arithmetic is the same as in
        /// client_DownloadProgressChangedNoFile.
        /// </summary>
        private static void client_DownloadProgressChanged1(Object sender, DownloadProgressChangedEventArgs e)
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double bytesIn, totalBytes, percentage;
                bytesIn = double.Parse(e.BytesReceived.ToString());
                totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                // Example: 3 MB of 12 MB gives 25.
                percentage = bytesIn / totalBytes * 100;
                updater.UpdateProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
               
            }));
        }

        /// <summary>
        /// Runs the downloaded installer with switches from the update file, then ends this process
        /// with exit code 1. The branches differ only in which switch string is passed, and whether
        /// /DIR is added.
        /// </summary>
        private static void client_DownloadFileCompleted1(object sender, AsyncCompletedEventArgs e)
        {
            
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A failed or cancelled download starts nothing.
                if (e.Error != null || e.Cancelled)
                {
                    MessageBox.Show("Nem tölthető le az alábbi fájl: " + downloadUrl, "Letöltési Hiba");
                    return;
                }
                // Only an exact "true" selects the portable branch.
                if (ini.IniReadValue("Settings", "Portable") != "" && ini.IniReadValue("Settings", "Portable") == "true")
                {
                    // Picks the 64-bit or 32-bit portable switch according to the check on the
                    // running assembly.
                    if (architecture.UnmanagedDllIs64Bit(System.Reflection.Assembly.GetExecutingAssembly().Location) == true)
                    {
                        if (SetupPortableX64 != "")
                        {
                            Process SetProcess = new Process();
                            SetProcess.StartInfo.FileName = temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe";
                            // Arguments are the switch string, then /DIR= with RootPath in double
                            // quotes, so the portable copy is installed over the current folder.
                            SetProcess.StartInfo.Arguments = "" + SetupPortableX64 + " /DIR=" + macska + RootPath + macska + "";
                            SetProcess.Start();
                            Environment.Exit(1);
                        }
                        else
                        {
                            Process.Start(temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe");
                            Environment.Exit(1);
                        }
                    }
                    else
                    {
                        if (SetupPortable != "")
                        {
                            Process SetProcess = new Process();
                            SetProcess.StartInfo.FileName = temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe";
                            SetProcess.StartInfo.Arguments = "" + SetupPortable + " /DIR=" + macska + RootPath + macska + "";
                            SetProcess.Start();
                            Environment.Exit(1);
                        }
                        else
                        {
                            Process.Start(temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe");
                            Environment.Exit(1);
                        }
                    }

                }
                else
                {
                    // Without a switch from the update file, the installer runs with no arguments.
                    if(SetupNormal != "")
                    {
                        Process SetProcess = new Process();
                        SetProcess.StartInfo.FileName = temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe";
                        SetProcess.StartInfo.Arguments = "" + SetupNormal + "";
                        SetProcess.Start();
                        Environment.Exit(1);
                    }
                    else
                    {
                        Process.Start(temp + "\\vienna-encoder\\Update\\ViennaEncoder.exe");
                        Environment.Exit(1);
                    }

                }

            }));
        }

        /// <summary>
        /// Asks the check worker to cancel and blocks the caller until DoWork signals _resetEvent.
        /// </summary>
        public static void Cancel()
        {
            backgroundWorker1.CancelAsync();
            // DoWork sets the event as it ends; an idle worker has nothing to wait for.
            if (backgroundWorker1.IsBusy)
            {
                _resetEvent.WaitOne();
            }
        }

        /// <summary>
        /// Only starts the asynchronous download of the update file and returns; the result is
        /// handled in client_updateiniCompleted on the UI thread. Because of that,
        /// RunWorkerCompleted, and its SearchEnd, can fire before the file has arrived.
        /// </summary>
        private static void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            string udpateIni = "";

            // A non-empty UpdateURL in Settings.ini replaces the built-in address.
            if(ini.IniReadValue("Updates", "UpdateURL") != "")
            {
                udpateIni = ini.IniReadValue("Updates", "UpdateURL");
            }
            else
            {
                udpateIni = "https://updates.example/download/viennaUpdate.vuf";
            }

            try
            {
                #region Update Folder Temp Creating and download update file
                #region Create Update Temp Directory

                // The Update subfolder must exist before WebClient writes the file into it.
                TempFolderCreate();
                

                #endregion


                // new Uri throws on a malformed address, and that exception is handled by the
                // catch below like a download failure.
                using (WebClient wc = new
                WebClient())
                {
                    var json = new Uri(udpateIni);
                    // The update data names the installer and its switches, so it is read over
                    // HTTPS only.
                    if (json.Scheme != Uri.UriSchemeHttps)
                    {
                        throw new WebException(udpateIni);
                    }
                    // The completed handler does the parsing, so it has to be attached before the
                    // download starts.
                    wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_updateiniCompleted);
                    wc.DownloadFileAsync(
                    json,
                    temp + "\\vienna-encoder\\Update\\viennaUpdate.ini");

                }
                #endregion
            }
            catch (Exception)
            {
                // Any failure here marks the check as failed, and Versions then skips building the
                // version text.
                UpdateError = true;
                success = false;
            }

            // Inside DoWork the worker is always busy, so this only sets CancellationPending.
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
            }
            // Set on every run, whether or not it failed, so that a Cancel call waiting on the
            // event is released.
            _resetEvent.Set();
        }

        /// <summary>
        /// Parses the downloaded update file into the static fields, then hands over to Versions,
        /// directly or after the version history download. If the file is empty, nothing further
        /// happens: no SearchEnd from Versions and no add-on check.
        /// </summary>
        private static void client_updateiniCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download is an update error, as in DoWork.
            if (e.Error != null || e.Cancelled)
            {
                UpdateError = true;
                success = false;
                return;
            }
          
            // Parsing and the later UI work run on the dispatcher, because Versions and
            // AddonsCheck touch state that the UI reads.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                #region Update ini File Completed and find the new version

                IniFile updateFile;
                string updateFilePath = temp+"vienna-encoder\\Update\\viennaUpdate.ini";

                // A zero-length file is ignored and the earlier values stay in place.
                if (new FileInfo(updateFilePath).Length > 0)
                {
                    // Short pause before the freshly written file is opened through IniFile.
                    System.Threading.Thread.Sleep(100);
                    updateFile = new IniFile((updateFilePath));

                    minorVersion = updateFile.IniReadValue("Update", "Minor");
                    downloadUrl = updateFile.IniReadValue("Download", "url");
                    publicDate = updateFile.IniReadValue("Update", "modify");
                    downloadSetup = updateFile.IniReadValue("Download", "url");
                    downloadPortable = updateFile.IniReadValue("Download", "portablex86");
                    
                    // newVersion is replaced only when LatestVersion is present; Version's
                    // constructor throws on text it cannot parse.
                    if (updateFile.IniReadValue("Update", "LatestVersion") != "")
                    {
                        newVersion = new System.Version(updateFile.IniReadValue("Update", "LatestVersion"));
                    }
                    SetupNormal = updateFile.IniReadValue("Setup", "NormalSwitch");
                    SetupPortable = updateFile.IniReadValue("Setup", "PortableSwitch");
                    SetupPortableX64 = updateFile.IniReadValue("Setup", "PortableSwitchX64");
                    YoutubeVersionAviable = updateFile.IniReadValue("YTDownloader", "Version");
                    FFMpegVersionAviable = updateFile.IniReadValue("FFMPeg", "Version");
                    MediaInfoVersionAviable = updateFile.IniReadValue("MediaInfo", "Version");
                    FFMpegAviableURL = updateFile.IniReadValue("FFMPeg", "url");
                    MediaInfoAviableURL = updateFile.IniReadValue("MediaInfo", "url");
                    VersionHistory = updateFile.IniReadValue("Update", "VersionHistoryFile");


                    // versionclient is used only when a history file is named.
                    WebClient versionclient = new WebClient();

                    // With a history file, Versions runs from the download's completion handler;
                    // without one, it runs immediately.
                    if(VersionHistory != "")
                    {
                        var json = new Uri(VersionHistory);
                        versionclient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_versionhistoryfileCompleted);
                        versionclient.DownloadFileAsync(
                        json,
                        temp + "\\vienna-encoder\\Update\\ViennaVersionHistory.rtf");
                        versionclient.Dispose();
                    }
                    else
                    {
                        // No history file, so nothing is left to wait for.
                        Versions();
                    }

                }
                else
                {
                    return;
                }
                #endregion
                // AddonsCheck runs right after the history download starts, so it may run before
                // Versions.
                if (AutoAddonUpdate)
                {
                    AddonsCheck();
                }
            }));
        }

        /// <summary>
        /// Decides whether an update is offered and builds the version text shown to the user. It
        /// compares the assembly version with LatestVersion, and the build date with the publish
        /// date; either one being newer counts as an update.
        /// </summary>
        private static void Versions()
        {
            #region Find out the actual vienna version
            System.Version localVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            int revision = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
            #endregion

            #region Show Update
            //Incase of was some differences between local version and the update file we can start to build the messange
            DateTime buildDate = System.Reflection.Assembly.GetExecutingAssembly().GetLinkerTime();
            // The linker time is cut to its date and formatted, then parsed again below, so the
            // time of day plays no part in the comparison.
            string builddate = buildDate.Date.ToString("yyyy.MM.dd");
            if (publicDate != null && publicDate != "")
            {
                if (localVersion.CompareTo(newVersion) < 0 || DateTime.Parse(publicDate) > DateTime.Parse(builddate))
                {
                    AviableVersion = newVersion.ToString();
                    LastVersionModify = publicDate.ToString();
                    ini.IniWriteValue("Updates", "LastUpdateCheck", DateTime.Now.ToLongDateString());
                    AviableNewVersionVienna = true;
                    UpdateNone = false;
                }
                else
                {
                    if (success == true)
                    {
                        UpdateNone = true;
                        AviableNewVersionVienna = false;
                    }
                }
            }
            


            if (success == true)
            {
                string oldVersion = newVersion.ToString();

                // \d+$ matches only the final group of digits, which is the revision.
                var csr = new Regex(@"\d+$");
                var majorVersion1 = csr.Replace(oldVersion, "");
                string majorVersion2 = majorVersion1.TrimEnd(majorVersion1[majorVersion1.Length - 1]);
                string majorVersion3 = Regex.Replace(majorVersion2, @"(\.0)+$", "");
                string latestrevision = "";
                // Only a revision of 1 or higher adds the minorVersion suffix.
                if (newVersion.Revision > 0 && newVersion.Revision > -1)
                {
                    latestrevision = " " + minorVersion + newVersion.Revision.ToString() + "";
                }

                AviableVersion = majorVersion3 + "" + latestrevision;
                LastVersionModify = publicDate.ToString();
                ini.IniWriteValue("Updates", "LastUpdateCheck", DateTime.Now.ToLongDateString());

                // SearchEnd is raised here after parsing, in addition to the worker's
                // RunWorkerCompleted.
                if (SearchEnd != null)
                    SearchEnd(null, EventArgs.Empty);
            }
            #endregion
            backgroundWorker1.Dispose();
        }

        /// <summary>
        /// Runs after the RTF history download, so UpdateMessange can load it; then it calls
        /// Versions on the UI thread.
        /// </summary>
        private static void client_versionhistoryfileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Versions();
            }));
        }

        /// <summary>
        /// SearchEnd reports the end of the main check and SearchEnd2 the end of the add-on check.
        /// Both are raised with a null sender.
        /// </summary>
        public static event EventHandler SearchEnd;
        public static event EventHandler SearchEnd2;
        /// <summary>
        /// Attached only by MainVersionNowCheck. It fires once DoWork has started the download, not
        /// when parsing is done.
        /// </summary>
        private static void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


            if (SearchEnd != null)
                SearchEnd(null, EventArgs.Empty);
        }
        #endregion


        #region Addons Updates Check
        /// <summary>
        /// Gives a panel one of four two-stop vertical gradients, chosen by Color 0 to 3; any other
        /// value leaves the background unchanged. It goes through the dispatcher, so it can be
        /// called from any thread.
        /// </summary>
        public static void AddonsSideColors(int Color, StackPanel PanelControl)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Each branch builds the same top-to-bottom brush, with StartPoint (0,0) and
                // EndPoint (0,1), and only the two colours differ.
                if (Color == 0)
                {
                    Color color1 = (Color)ColorConverter.ConvertFromString("#FF00589E");
                    Color color2 = (Color)ColorConverter.ConvertFromString("#FF0082E0");

                    LinearGradientBrush gradientBrush = new LinearGradientBrush();
                    gradientBrush.StartPoint = new Point(0, 0);
                    gradientBrush.EndPoint = new Point(0, 1);

                    GradientStop gradientStop1 = new GradientStop();
                    gradientStop1.Color = color1;
                    gradientStop1.Offset = 0.0;
                    gradientBrush.GradientStops.Add(gradientStop1);

                    GradientStop gradientStop2 = new GradientStop();
                    gradientStop2.Color = color2;
                    gradientStop2.Offset = 1.0;
                    gradientBrush.GradientStops.Add(gradientStop2);

                    PanelControl.Background = gradientBrush;

                }

                if (Color == 1)
                {
                    Color color1 = (Color)ColorConverter.ConvertFromString("#FF167614");
                    Color color2 = (Color)ColorConverter.ConvertFromString("#FF41B23D");

                    LinearGradientBrush gradientBrush = new LinearGradientBrush();
                    gradientBrush.StartPoint = new Point(0, 0);
                    gradientBrush.EndPoint = new Point(0, 1);

                    GradientStop gradientStop1 = new GradientStop();
                    gradientStop1.Color = color1;
                    gradientStop1.Offset = 0.0;
                    gradientBrush.GradientStops.Add(gradientStop1);

                    GradientStop gradientStop2 = new GradientStop();
                    gradientStop2.Color = color2;
                    gradientStop2.Offset = 1.0;
                    gradientBrush.GradientStops.Add(gradientStop2);

                    PanelControl.Background = gradientBrush;

                }

                if (Color == 2)
                {
                    Color color1 = (Color)ColorConverter.ConvertFromString("#FFF2B100");
                    Color color2 = (Color)ColorConverter.ConvertFromString("#FFFECD48");

                    LinearGradientBrush gradientBrush = new LinearGradientBrush();
                    gradientBrush.StartPoint = new Point(0, 0);
                    gradientBrush.EndPoint = new Point(0, 1);

                    GradientStop gradientStop1 = new GradientStop();
                    gradientStop1.Color = color1;
                    gradientStop1.Offset = 0.0;
                    gradientBrush.GradientStops.Add(gradientStop1);

                    GradientStop gradientStop2 = new GradientStop();
                    gradientStop2.Color = color2;
                    gradientStop2.Offset = 1.0;
                    gradientBrush.GradientStops.Add(gradientStop2);

                    PanelControl.Background = gradientBrush;

                }

                if (Color == 3)
                {
                    Color color1 = (Color)ColorConverter.ConvertFromString("#FFAC0100");
                    Color color2 = (Color)ColorConverter.ConvertFromString("#FFDD0100");

                    LinearGradientBrush gradientBrush = new LinearGradientBrush();
                    gradientBrush.StartPoint = new Point(0, 0);
                    gradientBrush.EndPoint = new Point(0, 1);

                    GradientStop gradientStop1 = new GradientStop();
                    gradientStop1.Color = color1;
                    gradientStop1.Offset = 0.0;
                    gradientBrush.GradientStops.Add(gradientStop1);

                    GradientStop gradientStop2 = new GradientStop();
                    gradientStop2.Color = color2;
                    gradientStop2.Offset = 1.0;
                    gradientBrush.GradientStops.Add(gradientStop2);

                    PanelControl.Background = gradientBrush;
                }

            }));

        }

        /// <summary>
        /// Compares installed and offered add-on versions on backgroundWorkerAddons and raises
        /// SearchEnd2 when done. It first makes sure a main check is running, because the offered
        /// versions come from the update file.
        /// </summary>
        public static void AddonsCheck()
        {

            //Search Updates
            if (!backgroundWorker1.IsBusy)
            {
                // Starts a fresh update check when none is running, so the offered versions get
                // refreshed.
                MainVersionNowCheck();

            }

            // The 200 ms pause gives the main worker time to start; it does not wait for the
            // update file to arrive.
            System.Threading.Thread.Sleep(200);

            // Clears the results of the previous run before the worker sets them again.
            FFUpdateAviable = false;
            MediaInfoAviable = false;
            AddonsUpdateError = false;

            backgroundWorkerAddons.WorkerSupportsCancellation = true;
            // When an add-on check is already running, this call starts nothing new.
            if (!backgroundWorkerAddons.IsBusy)
            {
                // Each handler is attached once, however often the check runs.
                backgroundWorkerAddons.DoWork -= backgroundWorkerAddons_DoWork;
                backgroundWorkerAddons.DoWork += backgroundWorkerAddons_DoWork;
                backgroundWorkerAddons.RunWorkerCompleted -= backgroundWorkerAddons_RunWorkerCompleted;
                backgroundWorkerAddons.RunWorkerCompleted += backgroundWorkerAddons_RunWorkerCompleted;
                backgroundWorkerAddons.RunWorkerAsync();
            }


        }

        /// <summary>
        /// Parses the six version strings and sets the availability flags. In auto-update mode it
        /// also starts the downloads. An empty or malformed string, such as the one left when an
        /// add-on is not installed, makes Version.Parse throw, and the whole comparison is reported
        /// as AddonsUpdateError.
        /// </summary>
        private static void backgroundWorkerAddons_DoWork(object sender, DoWorkEventArgs e)
        {


            try
            {
                // All six values must parse, or none of the flags below is set.
                System.Version ffcurrentversion = System.Version.Parse(FFMpegVersions);
                System.Version ffaviableversion = System.Version.Parse(FFMpegVersionAviable);

                System.Version mediacurrentversion = System.Version.Parse(MediaInfoVersions);
                System.Version mediaaviableversion = System.Version.Parse(MediaInfoVersionAviable);

                System.Version youtubecurrentversion = System.Version.Parse(YoutubeVersions);
                System.Version youtubeaviableversion = System.Version.Parse(YoutubeVersionAviable);

                // Example: installed 4.2.1 against offered 4.3 gives CompareTo < 0, so an FFMpeg
                // update is flagged.
                if (ffcurrentversion.CompareTo(ffaviableversion) < 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        FFUpdateAviable = true;

                    }));
                }
                else
                {
                    FFUpdateAviable = false;
                }

                if (mediacurrentversion.CompareTo(mediaaviableversion) < 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MediaInfoAviable = true;

                    }));
                }
                else
                {
                    MediaInfoAviable = false;
                }


                if (youtubecurrentversion.CompareTo(youtubeaviableversion) < 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        YoutubeAviable = true;

                    }));
                }
                else
                {
                    YoutubeAviable = false;
                }

            }
            catch (Exception)
            {
                // The flags keep the values they had before the exception; AddonsCheck set the
                // FFMpeg and MediaInfo flags to false.
                AddonsUpdateError = true;
            }

            #region Autoupdate Addons
            // Auto-update installs MediaInfo only when it is newer, while youtube-dl always runs
            // its own -U self-update, which decides for itself. FFMpeg is not downloaded in this
            // mode.
            if (AutoAddonUpdate)
            {

                if (MediaInfoAviable == true)
                {
                    MediaInfoAddonDownload();
                }
                // The youtube-dl update runs as a separate process and is not awaited here.
                YoutubeAddonDownload();

                AutoAddonUpdate = false;
            }
            #endregion
            if (backgroundWorkerAddons.IsBusy)
            {
                backgroundWorkerAddons.CancelAsync();
            }
        }

        /// <summary>
        /// Signals subscribers that the add-on flags and error state are final for this run.
        /// </summary>
        private static void backgroundWorkerAddons_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


            if (SearchEnd2 != null)
                SearchEnd2(null, EventArgs.Empty);
        }

        /// <summary>
        /// Records the installed youtube-dl version, then runs "youtube-dl.exe -U" through cmd. Its
        /// output is streamed to ytdownloader_DataReceived, and youtubeproc_Exited reports the
        /// result. Any failure while starting sets YoutubeAddonsUpdateError.
        /// </summary>
        public static void YoutubeAddonDownload()
        {
            try
            {
                // The version recorded here is the one from before the self-update, and it is not
                // read again after the process exits.
                if (File.Exists(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe"))
                {
                    FileVersionInfo YTVInfo = FileVersionInfo.GetVersionInfo(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe");
                    ini.IniWriteValue("Updates", "YoutubeDLVersion", YTVInfo.FileVersion.ToString());
                    YoutubeVersions = YTVInfo.FileVersion.ToString();
                }

                Process YoutubeDLProcess = new Process();
                YoutubeDLProcess.StartInfo.FileName = "cmd.exe";
                // The exe path is wrapped in macska quotes because RootPath may contain spaces.
                YoutubeDLProcess.StartInfo.Arguments = "/C " + macska + RootPath + "\\Codecs\\Youtube\\youtube-dl.exe" + macska + " -U";

                YoutubeDLProcess.EnableRaisingEvents = true;
                if (HideCMD == true)
                {
                    YoutubeDLProcess.StartInfo.CreateNoWindow = true;
                    YoutubeDLProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }

                // Redirecting output requires UseShellExecute false.
                YoutubeDLProcess.StartInfo.UseShellExecute = false;
                YoutubeDLProcess.StartInfo.RedirectStandardOutput = true;
                YoutubeDLProcess.StartInfo.RedirectStandardError = true;

                // stdout and stderr share one handler, so the last line kept may come from either
                // stream.
                YoutubeDLProcess.OutputDataReceived += ytdownloader_DataReceived;
                YoutubeDLProcess.ErrorDataReceived += ytdownloader_DataReceived;
                YoutubeDLProcess.Exited += youtubeproc_Exited;

                YoutubeDLProcess.Start();
                YoutubeDLProcess.BeginOutputReadLine();
                YoutubeDLProcess.BeginErrorReadLine();

            }
            catch (Exception)
            {
                YoutubeAddonsUpdateError = true;
            }
        }

        public static event EventHandler YTDownloadProgress;

        /// <summary>
        /// Raises YTDownloadProgress for every line, including the final null that marks end of
        /// stream, and keeps the last non-empty line for the up-to-date test.
        /// </summary>
        private static void ytdownloader_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string eData = e.Data;

            if (YTDownloadProgress != null)
                YTDownloadProgress(null, EventArgs.Empty);
            // The end-of-stream call carries null, so the last real line is not overwritten.
            if (!string.IsNullOrEmpty(eData))
            {
                YoutubeDownloadProgressString = eData;
            }
            // Once set, it stays true until the exit handler decides again.
            if (YoutubeDownloadProgressString.Contains("youtube-dl is up-to-date"))
            {
                YTUptoDate = true;
            }
        }

        public static event EventHandler YTDownloadEnd;

        /// <summary>
        /// Raised because EnableRaisingEvents is true. It decides YTUptoDate from the last output
        /// line, then reports completion.
        /// </summary>
        private static void youtubeproc_Exited(object sender, EventArgs e)
        {
            if (YoutubeDownloadProgressString.Contains("youtube-dl is up-to-date"))
            {
                YTUptoDate = true;
            }
            else
            {
                YTUptoDate = false;
            }

            // 200 is the finished value shared by all add-on progress fields.
            YTDownProgressValue = 200;
            if (YTDownloadEnd != null)
                YTDownloadEnd(null, EventArgs.Empty);

        }

        /// <summary>
        /// Downloads the FFMpeg 7z archive from the URL in the update file into the temp Update
        /// folder. client_ffDownloadFileCompleted then extracts it.
        /// </summary>
        public static void FFMpegAddonDownload()
        {
            try
            {
                #region Create Update Temp Directory

                TempFolderCreate();

                #endregion
                // The catch here covers only the folder creation and the thread start; the
                // download runs on its own thread.
                Thread downloadThread = new Thread(() =>
                {

                    WebClient client = new WebClient();
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_ffDownloadProgressChanged);
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_ffDownloadFileCompleted);
                    client.DownloadFileAsync(new Uri(FFMpegAviableURL), temp + "\\vienna-encoder\\Update\\FFMpeg.7z");

                });

                downloadThread.Start();
            }
            catch (Exception)
            {
                FFAddonsUpdateError = true;
            }
        }

        /// <summary>
        /// Writes the 0–100 download percentage to ffDownProgressValue for the UI to poll; the
        /// calculation is the same as in the other progress handlers.
        /// </summary>
        public static void client_ffDownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double bytesIn, totalBytes, percentage;
                bytesIn = double.Parse(e.BytesReceived.ToString());
                totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                percentage = bytesIn / totalBytes * 100;
                // Example: 30 of 40 MB gives 75.
                ffDownProgressValue = int.Parse(Math.Truncate(percentage).ToString());
            }));
        }

        public static event EventHandler ffDownloadEnd;
        /// <summary>
        /// Extracts the binaries for the running architecture from the downloaded archive into
        /// Codecs\FFMpeg on a new thread. ffDownloadEnd is raised after a failed download, and
        /// after extraction when the archive reports complete.
        /// </summary>
        private static void client_ffDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download leaves the add-on as it was and shows the error.
            if (e.Error != null || e.Cancelled)
            {
                FFAddonsUpdateError = true;
                if (ffDownloadEnd != null)
                    ffDownloadEnd(null, EventArgs.Empty);
                return;
            }
            // The archive is opened on the UI thread, and the extraction itself is moved to its
            // own thread so the UI stays responsive.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The archive object is shared with the extraction thread started below.
                var archive = SharpCompress.Archives.SevenZip.SevenZipArchive.Open(temp + "\\vienna-encoder\\Update\\FFMpeg.7z");
                // totalSize counts every file entry of both architectures, while completed counts
                // only the extracted ones. The extraction value therefore ends below the full
                // range: with 40 of 100 MB matching, it reaches 0.4*200+100 = 180 before being set
                // to 200.
                double totalSize = archive.Entries.Where(f => !f.IsDirectory).Sum(f => f.Size);
                long completed = 0;
                // Selects the x64 or 64bit entries when the check on the running assembly returns
                // true, and the x86, x32 or 32bit entries otherwise.
                if (architecture.UnmanagedDllIs64Bit(System.Reflection.Assembly.GetExecutingAssembly().Location) == true)
                {
                    Thread ffmpegthread = new Thread(delegate() 
                    {

                        foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                        {

                            // The match is made on the start of the entry's string form; other
                            // entries are skipped.
                            if (entry.ToString().StartsWith("x64") || entry.ToString().StartsWith("64bit"))
                            {
                                // ExtractFullPath false writes the file straight into the target
                                // folder without the archive's subfolders, and Overwrite replaces
                                // the installed file.
                                entry.WriteToDirectory(RootPath + "\\Codecs\\FFMpeg", new ExtractionOptions()
                                {
                                    ExtractFullPath = false,
                                    Overwrite = true
                                });

                                completed += entry.Size;
                                // completed is a long and totalSize a double, so the division is
                                // fractional. The result is scaled to 0–200 and then offset by 100
                                // above the download phase.
                                double percentage = (completed / totalSize) * 200;
                                ffDownProgressValue = int.Parse(Math.Truncate(percentage).ToString()) + 100;
                            }

                        }
                        // Completion is reported only when the archive says it is complete;
                        // otherwise the progress value is left as it is and no event fires.
                        if (archive.IsComplete)
                        {
                            ffDownProgressValue = 200;
                            System.Threading.Thread.Sleep(180);
                            if (ffDownloadEnd != null)
                                ffDownloadEnd(null, EventArgs.Empty);
                        }
                        
                    });
                    ffmpegthread.Start();
                }
                else
                {
                    Thread ffmpeg32thread = new Thread(delegate()
                    {
                        foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                        {

                            if (entry.ToString().StartsWith("x86") || entry.ToString().StartsWith("x32")  || entry.ToString().StartsWith("32bit"))
                            {
                                entry.WriteToDirectory(RootPath + "\\Codecs\\FFMpeg", new ExtractionOptions()
                                {
                                    ExtractFullPath = false,
                                    Overwrite = true
                                });
                                completed += entry.Size;
                                double percentage = (completed / totalSize) * 200;
                                ffDownProgressValue = int.Parse(Math.Truncate(percentage).ToString()) + 100;
                            }




                        }
                        if (archive.IsComplete)
                        {
                            ffDownProgressValue = 200;
                            System.Threading.Thread.Sleep(180);
                            if (ffDownloadEnd != null)
                                ffDownloadEnd(null, EventArgs.Empty);
                        }
                       
                    });
                    ffmpeg32thread.Start();
                }

            }));
        }

        /// <summary>
        /// Same flow as FFMpegAddonDownload, for the MediaInfo archive.
        /// </summary>
        public static void MediaInfoAddonDownload()
        {
            try
            {
                #region Create Update Temp Directory

                TempFolderCreate();

                #endregion
                Thread downloadThread = new Thread(() =>
                {

                    WebClient client = new WebClient();
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_mediainfoDownloadProgressChanged);
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_mediainfoDownloadFileCompleted);
                    client.DownloadFileAsync(new Uri(MediaInfoAviableURL), temp + "\\vienna-encoder\\Update\\MediaInfo.7z");

                });

                downloadThread.Start();
            }
            catch (Exception)
            {
                MEDAddonsUpdateError = true;
            }
        }

        public static event EventHandler mediainfoDownloadEnd;

        /// <summary>
        /// Same extraction as client_ffDownloadFileCompleted, but the matching entries go into
        /// RootPath itself and progress goes to mediainfoDownProgressValue.
        /// </summary>
        private static void client_mediainfoDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                MEDAddonsUpdateError = true;
                if (mediainfoDownloadEnd != null)
                    mediainfoDownloadEnd(null, EventArgs.Empty);
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Opened on the UI thread; the entries are written on the thread created below.
                var archive = SharpCompress.Archives.SevenZip.SevenZipArchive.Open(temp + "\\vienna-encoder\\Update\\MediaInfo.7z");
                double totalSize = archive.Entries.Where(f => !f.IsDirectory).Sum(f => f.Size);
                long completed = 0;
                if (architecture.UnmanagedDllIs64Bit(System.Reflection.Assembly.GetExecutingAssembly().Location) == true)
                {
                    Thread ffmpegthread = new Thread(delegate()
                    {

                        foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                        {

                            if (entry.ToString().StartsWith("x64") || entry.ToString().StartsWith("64bit"))
                            {
                                // Files go flat into the application folder, because
                                // ExtractFullPath is false.
                                entry.WriteToDirectory(RootPath, new ExtractionOptions()
                                {
                                    ExtractFullPath = false,
                                    Overwrite = true
                                });

                                completed += entry.Size;
                                double percentage = (completed / totalSize) * 200;
                                // Same 100 + share*200 scale as the FFMpeg extraction.
                                mediainfoDownProgressValue = int.Parse(Math.Truncate(percentage).ToString()) + 100;
                            }

                        }
                        if (archive.IsComplete)
                        {
                            mediainfoDownProgressValue = 200;
                            System.Threading.Thread.Sleep(180);
                            if (mediainfoDownloadEnd != null)
                                mediainfoDownloadEnd(null, EventArgs.Empty);
                        }
                        
                    });
                    ffmpegthread.Start();
                }
                else
                {
                    Thread ffmpeg32thread = new Thread(delegate()
                    {
                        foreach (var entry in archive.Entries.Where(entry => !entry.IsDirectory))
                        {

                            if (entry.ToString().StartsWith("x86") || entry.ToString().StartsWith("x32") || entry.ToString().StartsWith("32bit"))
                            {
                                entry.WriteToDirectory(RootPath, new ExtractionOptions()
                                {
                                    ExtractFullPath = false,
                                    Overwrite = true
                                });
                                completed += entry.Size;
                                double percentage = (completed / totalSize) * 200;
                                mediainfoDownProgressValue = int.Parse(Math.Truncate(percentage).ToString()) + 100;
                            }




                        }
                        if (archive.IsComplete)
                        {
                            mediainfoDownProgressValue = 200;
                            System.Threading.Thread.Sleep(180);
                            if (mediainfoDownloadEnd != null)
                                mediainfoDownloadEnd(null, EventArgs.Empty);
                        }
                        
                    });
                    ffmpeg32thread.Start();
                }

            }));
        }

        /// <summary>
        /// Writes the MediaInfo download percentage, 0–100, for the UI to poll.
        /// </summary>
        public static void client_mediainfoDownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double bytesIn, totalBytes, percentage;
                bytesIn = double.Parse(e.BytesReceived.ToString());
                totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                percentage = bytesIn / totalBytes * 100;
                mediainfoDownProgressValue = int.Parse(Math.Truncate(percentage).ToString());
            }));
        }
        #endregion

        /// <summary>
        /// Auto-reset, starting unset. Each DoWork run sets it, and one WaitOne in Cancel consumes
        /// it. A signal set while nobody waits stays until the next WaitOne.
        /// </summary>
        public static AutoResetEvent _resetEvent = new AutoResetEvent(false);

  
        
        #region GET Linker Time of the program
        /// <summary>
        /// Reads the link time from the PE header of the assembly's file and converts it to the
        /// target time zone, or the local zone if none is given; Versions uses it as the build
        /// date.
        /// </summary>
        public static DateTime GetLinkerTime(this Assembly assembly, TimeZoneInfo target = null)
        {
            var filePath = assembly.Location;
            // PE format: offset 60 (0x3C) holds the position of the PE header, and the 32-bit
            // timestamp sits 8 bytes after it, following the 4-byte signature and two 2-byte
            // fields.
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            // Only the first 2048 bytes are read, so the PE header has to start early enough that
            // the timestamp falls within them.
            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, 2048);

            // The PE header offset is little-endian, as BitConverter reads it on x86 and x64.
            var offset = BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            // The timestamp is seconds since 1970-01-01 UTC and is read as a signed 32-bit value.
            var secondsSince1970 = BitConverter.ToInt32(buffer, offset + c_LinkerTimestampOffset);
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

            // With no target given, the result is in the machine's local time zone.
            var tz = target ?? TimeZoneInfo.Local;
            var localTime = TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);

            return localTime;
        }
        #endregion

    }
}
