/*
 * Shows a splash window that fades in, checks the program's files and then hands over to the main
 * window. On load it shows the version, starts a background worker that animates the "Indítás"
 * label, and starts a 30 ms fade timer. At full opacity the fade timer starts a 100 ms timer that
 * checks one file per tick, from Configs\FileList.txt if that file exists or else from a built-in
 * list. When the list is done it stops FFmpeg, checks for updates and hardware acceleration,
 * reports missing files, may download youtube-dl, and closes. Closing opens the main window chosen
 * by the Windows version.
 */
using System;
using System.Windows;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using ViennaConv;
using JalsaNia.Control;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : System.Windows.Window
    {
        /// <summary>
        /// Window_Loaded fills this with the shortened version text, such as "2" for 2.0.0.5. It is
        /// static so code outside this window can read it.
        /// </summary>
        public static string thisVersion = "";
        /// <summary>
        /// Prefix of the revision label, so revision 5 shows as "RC5".
        /// </summary>
        public static string thisMinor = "RC";
        /// <summary>
        /// The Windows version is read once here; the constructor copies its Version into vs, which
        /// WindowsCheck tests.
        /// </summary>
        OperatingSystem os = Environment.OSVersion;
        Version vs;
        /// <summary>
        /// Set once the youtube-dl download thread is launched. While it is true the splash stays
        /// open after checking, and the completion handler closes it instead.
        /// </summary>
        bool downloadStarting;

        static string RootPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Shared by all splash instances and read for the youtube-dl download address in the
        /// Updates section.
        /// </summary>
        static Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");

        /// <summary>
        /// Only wires up the worker and the timers; nothing runs until Window_Loaded starts the
        /// worker and the fade timer.
        /// </summary>
        public SplashWindow()
        {
            InitializeComponent();

            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.WorkerSupportsCancellation = true;
            timer1.Tick += new EventHandler(timer1_Tick);
            // One file is checked per 100 ms tick, so the built-in list of twelve entries takes
            // about 1.2 s.
            timer1.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timer2.Tick += new EventHandler(timer2_Tick);
            // Fade steps of 0.1 opacity every 30 ms give roughly a third of a second of fade-in.
            timer2.Interval = new TimeSpan(0, 0, 0, 0, 30);
            vs = os.Version;
            VersionInfo.Text = "© 2014 - 2020 Norrafen. Minden jog fenntartva. Ez a program teljesen ingyenes és ingyenes kiegészítőket használ. Bármilyen fizetős terjesztése szigorúan tilos!";
        }
        public string Version
        {
            get
            {
                Assembly Asm = Assembly.GetExecutingAssembly();
                System.Version AppVer = Asm.GetName().Version;
                return AppVer.ToString();
            }
        }
        /// <summary>
        /// Called from Window_Closing to open the main window that suits the OS version. The three
        /// tests are separate ifs, not an else chain, so each is checked in turn: 6.0 and any
        /// version with minor 1 get Win7, major 5 or lower gets a message and shutdown, and major 6
        /// with minor 2 or above gets NormalWindow.
        /// </summary>
        private void WindowsCheck()
        {
            if (vs.Minor == 1 || (vs.Minor == 0 && vs.Major == 6)) //Windows 7, 2008 R2
            {
                Win7 fe = new Win7();
                fe.AddControl();
                fe.Show();
                MinimizeOnStart(fe);
            }
            if (vs.Major <= 5) //Windows Vista alatt nem használható!
            {
                MessageBox.Show("Nem támogatott operációs rendszert használ!\nWindows Vista, Windows 7 vagy újabb ajánlott!", "Windows XP", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                System.Windows.Application.Current.Shutdown();
            }
            if (vs.Minor >= 2 && vs.Major == 6)
            {
                NormalWindow nw = new NormalWindow();
                nw.AddControl();
                nw.Show();
                MinimizeOnStart(nw);
            }
        }
        /// <summary>
        /// Started with /StartMinimized: OnStateChanged then puts the window in the tray when
        /// SMTaskbar is on.
        /// </summary>
        private static void MinimizeOnStart(Window window)
        {
            // The stored argument must be exactly "/StartMinimized"; null or any other value
            // leaves the window in its normal state.
            if ((string)System.Windows.Application.Current.Properties["Arguments"] == "/StartMinimized")
            {
                window.WindowState = WindowState.Minimized;
            }
        }
        /// <summary>
        /// Drives only the label animation and does none of the checking.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Animation step counter shared with worker_ProgressChanged.
        /// </summary>
        int n;
        /// <summary>
        /// Runs off the UI thread. Because RunWorkerAsync is called from the UI thread, each
        /// ReportProgress raises ProgressChanged back on it, so the handler can set the label
        /// directly.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(500);                      // 0,5*10=5 mp
                worker.ReportProgress(i);// hívja a worker_ProgressChanged()-et
            }
        }

        /// <summary>
        /// Cycles the label through four texts. n is raised before the tests, so it reads 1, 2 and
        /// 3 for one to three dots; at 4 it resets to 0 and shows no dots, and the next report
        /// shows one dot again.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            n++;
            if (n == 0)
            {
                txtlabel.Text = "Indítás";
            }
            if (n == 1)
            {
                txtlabel.Text = "Indítás.";
            }
            if (n == 2)
            {
                txtlabel.Text = "Indítás..";
            }
            if (n == 3)
            {
                txtlabel.Text = "Indítás...";
            }
            if (n == 4)
            {
                n = 0;
                txtlabel.Text = "Indítás";
            }
        }

        DispatcherTimer timer1 = new System.Windows.Threading.DispatcherTimer();
        DispatcherTimer timer2 = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Fallback list used when Configs\FileList.txt is missing. Paths are relative to RootPath,
        /// and only existence is tested, not size.
        /// </summary>
        string[] checkfiles =
            {
                "MediaInfo.dll",
                "Settings.ini",
                "ViennaYoutube.dll",
                "NAudio.dll",
                "Configs\\vcodecs.xml",
                "RibbonControlsLibrary.dll",
                "Microsoft.Windows.Shell.dll",
                "ViennaYoutube.dll",
                "Configs\\acodecs.xml",
                "ViennaResources.dll",
                "Codecs\\FFMpeg\\ffmpeg.exe",
                "Codecs\\FFMpeg\\ffprobe.exe",
            };
        /// <summary>
        /// Index of the last checked entry, shared by both branches of timer1_Tick. Starting at -1
        /// makes the first tick check entry 0.
        /// </summary>
        int i = -1;
        /// <summary>
        /// Relative paths of missing files (and, from FileList.txt, empty files), gathered across
        /// ticks and shown together at the end.
        /// </summary>
        List<string> errorfiles = new List<string>();
        /// <summary>
        /// Checks one file per tick until the list is used up, then runs the startup steps once and
        /// stops itself. FileList.txt is read again on every tick, so the progress bar maximum
        /// follows its current line count.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (System.IO.File.Exists(RootPath + "\\Configs\\FileList.txt"))
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(RootPath + "\\Configs\\FileList.txt");
                var allLines = File.ReadLines(RootPath + "\\Configs\\FileList.txt").ToList();
                CheckProgressBar.Maximum = allLines.Count;
               
                if (i < allLines.Count - 1)
                {
                    i++;
                    string checkfil = allLines[i];
                    // A listed file counts as missing if it is absent or zero bytes long.
                    if (!File.Exists(RootPath + "\\" + checkfil) || new System.IO.FileInfo(RootPath + "\\" + checkfil).Length == 0)
                    {
                        errorfiles.Add(checkfil);
                    }
                    //Ez egy milliszekundumos dolog amlyen gyorsan átlagosan lefut.
                    CheckProgressBar.Value = i + 1;
                }
                else
                {
                    FFMpegStop.StopAllFFMPEG();
                    Updates.MainVersionCheck();
                    SettingsPreload.HWAccCheck();
                    timer1.Stop();
                    if (errorfiles.Count > 0)
                    {
                        string errors = string.Join("\n", errorfiles);
                        WPFTaskDialog dialog = new WPFTaskDialog("Figyelem", "Az alábbi fájlok nem találhatóak", errors, WPFTaskDialog.Icons.SecurityError)
                        {
                            cancelButton =
                            {
                                Content = "OK"
                            },
                            Owner = this
                        };
                        // ShowDialog blocks until the user dismisses the list, so the download
                        // below starts only after that.
                        dialog.ShowDialog();
                        for (int h = 0; h < errorfiles.Count; h++)
                        {
                            // Only youtube-dl is fetched again; other missing files are just
                            // reported.
                            if (errorfiles[h] == "Codecs\\Youtube\\youtube-dl.exe")
                            {
                                Thread thread;
                                // The address joins the Updates values YoutubeDLURLFile and
                                // YoutubeDLVersion, then "/youtube-dl.exe"; with base B and
                                // version V it becomes B + V + "/youtube-dl.exe".
                                string downloadUrl = ini.IniReadValue("Updates", "YoutubeDLURLFile") + ini.IniReadValue("Updates", "YoutubeDLVersion") + "/youtube-dl.exe";
                                try
                                {
                                    // A malformed address throws here, where the catch sees it.
                                    Uri downloadUri = new Uri(downloadUrl);
                                    // Keeps a second download from starting if the file appears in
                                    // the list more than once.
                                    if (!downloadStarting)
                                    {
                                        // The thread only starts the asynchronous download and
                                        // then ends. Progress and completion come back through the
                                        // two handlers, which go through the dispatcher before
                                        // touching controls.
                                        thread = new Thread(() =>
                                        {
                                            // Sets TLS 1.2 for all ServicePointManager connections
                                            // in the process before the request is made.
                                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                            WebClient webclient = new WebClient();
                                            webclient.DownloadProgressChanged += client_DownloadProgressChanged1;
                                            webclient.DownloadFileCompleted += client_DownloadFileCompleted1;
                                            webclient.DownloadFileAsync(downloadUri, RootPath + "\\Codecs\\Youtube\\youtube-dl.exe");
                                        });
                                        downloadStarting = true;
                                        // The bar is reused as a 0 to 100 percent download gauge.
                                        CheckProgressBar.Value = 0;
                                        CheckProgressBar.Maximum = 100;
                                        thread.Start();
                                    }
                                }
                                catch (Exception)
                                {
                                    MessageBox.Show("Nem tölthető le az alábbi fájl: " + downloadUrl, "Letöltési Hiba");
                                }
                            }
                        }
                    }

                    worker.Dispose();
                    worker.CancelAsync();
                    // While a download is running the window stays open;
                    // client_DownloadFileCompleted1 closes it instead.
                    if (downloadStarting == false)
                    {
                        // Closing raises Window_Closing, which opens the main window.
                        this.Close();
                    }
                }
            }
            else
            {
                // Fallback branch with the same flow as above, using the built-in list. It has no
                // zero-length test and no downloadStarting guard around the download start.
                CheckProgressBar.Maximum = checkfiles.Length;

                if (i < checkfiles.Length - 1)
                {
                    i++;
                    string checkfil = checkfiles[i];
                    if (!File.Exists(RootPath + "\\" + checkfil))
                    {
                        errorfiles.Add(checkfil);
                    }
                    //Ez egy milliszekundumos dolog amlyen gyorsan átlagosan lefut.
                    CheckProgressBar.Value = i + 1;
                }
                else
                {
                    timer1.Stop();
                    FFMpegStop.StopAllFFMPEG();
                    Updates.MainVersionCheck();
                    SettingsPreload.HWAccCheck();
                    if (errorfiles.Count > 0)
                    {
                        string errors = string.Join("\n", errorfiles);
                        WPFTaskDialog dialog = new WPFTaskDialog("Figyelem", "Az alábbi fájlok nem találhatóak", errors, WPFTaskDialog.Icons.SecurityError)
                        {
                            cancelButton =
                            {
                                Content = "OK"
                            },
                            Owner = this
                        };
                        dialog.ShowDialog();
                        for (int h = 0; h < errorfiles.Count; h++)
                        {
                            if (errorfiles[h] == "Codecs\\Youtube\\youtube-dl.exe")
                            {
                                Thread thread;
                                string downloadUrl = ini.IniReadValue("Updates", "YoutubeDLURLFile") + ini.IniReadValue("Updates", "YoutubeDLVersion") + "/youtube-dl.exe";
                                try
                                {
                                    Uri downloadUri = new Uri(downloadUrl);
                                    thread = new Thread(() =>
                                    {
                                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                                        WebClient webclient = new WebClient();
                                        webclient.DownloadProgressChanged += client_DownloadProgressChanged1;
                                        webclient.DownloadFileCompleted += client_DownloadFileCompleted1;
                                        webclient.DownloadFileAsync(downloadUri, RootPath + "\\Codecs\\Youtube\\youtube-dl.exe");
                                    });
                                    downloadStarting = true;
                                    CheckProgressBar.Value = 0;
                                    CheckProgressBar.Maximum = 100;
                                    thread.Start();
                                }
                                catch (Exception)
                                {
                                    MessageBox.Show("Nem tölthető le az alábbi fájl: " + downloadUrl, "Letöltési Hiba");
                                }
                            }
                        }
                    }

                    worker.Dispose();
                    worker.CancelAsync();
                    if (downloadStarting == false)
                    {
                        this.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the main version check as a parameterless static method, the shape a ThreadStart
        /// delegate needs.
        /// </summary>
        static void UpdateCheckWorkerThreadProc()
        {
            Updates.MainVersionCheck();
        }

        /// <summary>
        /// Example: 512 of 2048 bytes gives 25, so the bar shows 25 of 100.
        /// </summary>
        private void client_DownloadProgressChanged1(object sender, DownloadProgressChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                double receive = double.Parse(e.BytesReceived.ToString());
                double total = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = receive / total * 100;
                CheckProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
                txtlabel.Text = "Youtube-dl letöltése...";
            }));
        }
        /// <summary>
        /// Runs however the download ends. After the file check it closes the splash, which opens
        /// the main window through Window_Closing.
        /// </summary>
        private void client_DownloadFileCompleted1(object sender, AsyncCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A failed, cut off or empty download leaves no file behind.
                string youtubedl = RootPath + "\\Codecs\\Youtube\\youtube-dl.exe";
                bool failed = e.Error != null || e.Cancelled;
                if (failed)
                {
                    MessageBox.Show("Nem tölthető le az alábbi fájl: " + "Codecs\\Youtube\\youtube-dl.exe", "Letöltési Hiba");
                }
                // A download that completes but is zero bytes is removed too, so no empty
                // executable is left in place.
                if (File.Exists(youtubedl) && (failed || new System.IO.FileInfo(youtubedl).Length == 0))
                {
                    System.IO.File.Delete(youtubedl);
                }
                Close();
            }));
        }

        /// <summary>
        /// Each tick adds 0.1 opacity. The &gt;= .9 test catches sums that land just under a round
        /// value in floating point, and setting the opacity to 1 covers the last step. File
        /// checking begins only here.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            this.Opacity += .1;
            if (this.Opacity == 1 || this.Opacity >= .9)
            {
                timer1.Start();
                timer2.Stop();
                this.Opacity = 1;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            /*A verziókezelést ebben a String-ben adom meg x.x.x.x vagy xx.x.x.x*/
            string s = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Regex SuppR = new Regex(@"\d+$");
            string noRevision = SuppR.Replace(s, "");
            // TrimEnd takes the last character, here the dot, and removes every trailing copy of
            // it.
            string noTrim = noRevision.TrimEnd(noRevision[(noRevision.Length - 1)]);
            // Trailing zero parts go ("2.0.0" is shown as "2"), the zero of a number stays ("1.10").
            string edit_phrase = Regex.Replace(noTrim, @"(\.0)+$", "");
            // The revision number goes to its own label after the thisMinor prefix.
            BetaLabel.Content = thisMinor + Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();
            VersionLabel.Content = edit_phrase;
            thisVersion = edit_phrase;
            // The animation starts at once while the window is still transparent; file checking
            // waits for the fade to finish.
            worker.RunWorkerAsync();
            this.Opacity = 0;
            timer2.Start();
        }

        /// <summary>
        /// Every way the splash closes except ExitImage passes through here, so the main window
        /// opens whether or not a download ran.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WindowsCheck();
        }

        private void ExitImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ends the process at once with code 1, so Window_Closing never runs and no main
            // window opens.
            Environment.Exit(1);
        }
    }
}
