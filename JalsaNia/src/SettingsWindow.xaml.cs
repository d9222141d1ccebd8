/*
 * Backs a settings window that loads an INI file and three XML files from the program folder into
 * its controls, and writes them back. The constructor fills the general and update pages, loads
 * the video codec, audio codec and preset documents into xdoc, xdoc2 and xdoc3, and subscribes to
 * the Updates search events. The encoding page is filled lazily by CodecsPageLoad, either when its
 * tab is first opened or when OK is pressed. Most INI keys are written only by okButton_Click. The
 * x264 profile, level, preset and CRF controls write their keys as soon as they change, and codec
 * and preset edits save their XML at once. Update and addon results arrive through Updates events,
 * downloads run through a worker thread and timers, and several UI updates go through
 * Dispatcher.Invoke so other threads can call them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Threading;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Folder of the running assembly. Every settings, config, RTF and codec path in the window
        /// is built from it with backslash separators.
        /// </summary>
        static string RootPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// INI store shared by all pages. Reads and writes go straight through it by section and
        /// key. Booleans are kept as the strings "true" and "false", except TaskbarControl, which
        /// uses "enabled" and "disabled".
        /// </summary>
        Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");
        string downloadx86 = "";
        string downloadx64 = "";
        /// <summary>
        /// One save dialog serves both download buttons. startDownload reads the FileName the
        /// dialog was left with, so the dialog must be shown before a download starts.
        /// </summary>
        Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

        /// <summary>
        /// Video codec list from vcodecs.xml. Saving a new codec replaces it with a freshly loaded
        /// copy.
        /// </summary>
        private XDocument xdoc = new XDocument();
        /// <summary>
        /// Audio codec list from acodecs.xml, handled the same way as xdoc.
        /// </summary>
        private XDocument xdoc2 = new XDocument();
        /// <summary>
        /// Preset list from presets.xml. Only entries marked Custom are shown, and removals are
        /// saved back to this file.
        /// </summary>
        private XDocument xdoc3 = new XDocument();

        string filePath3;
        string filePath;
        string filePath2;

        /// <summary>
        /// True while the audio page is in new-codec mode; the save button then appends an entry
        /// instead of editing the selected one.
        /// </summary>
        bool newacodecs;
        /// <summary>
        /// Same flag for the video page.
        /// </summary>
        bool newvcodecs;
        
        string Beta = "";
        string macska = "\"";

        /// <summary>
        /// Set once the encoding page has been filled. CodecsPageLoad appends thread-count items on
        /// each call, so this flag keeps menu2_Click from running it twice.
        /// </summary>
        bool CondecsLoaded;
        /// <summary>
        /// Selects which of the three update status images UpdateImage shows.
        /// </summary>
        public enum TitleIcons
        {
            None,
            Available,
            Error
        }

        /// <summary>
        /// Raised after the recent-file history file is emptied, by both the clear button and the
        /// restore-defaults button.
        /// </summary>
        public delegate void ClearRecentEventHandler();
        public event ClearRecentEventHandler ClearRecent;

        /// <summary>
        /// Runs in this order: version labels, update checks with their event hookups, update
        /// settings from the INI, then the three XML files and the combo boxes built from them, and
        /// finally presets and the general page.
        /// </summary>
        public SettingsWindow()
        {
            // Must run first, because it creates every named control the rest of the constructor
            // touches.
            InitializeComponent();

            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false);
            string cr = copyright.Copyright;

            if (Assembly.GetExecutingAssembly().GetName().Version.Revision > 0 && Assembly.GetExecutingAssembly().GetName().Version.Revision > -1)
            {
                Beta = " " + SplashWindow.thisMinor + Assembly.GetExecutingAssembly().GetName().Version.Revision + " ";
            }
            footVer.Content = "Verzió: " + SplashWindow.thisVersion + Beta + cr;
            // The download buttons stay hidden until UpdateAviable shows them.
            Download32Button.Visibility = Visibility.Hidden;
            DownloadPortableButton.Visibility = Visibility.Hidden;
            label4.Content = SplashWindow.thisVersion + Beta;
            // Each check is started before its completion handler is attached. UpdateRead then
            // shows whatever state Updates holds at this moment, and SearchComplette refreshes the
            // page when the event fires.
            Updates.VersionCheck();
            Updates.SearchEnd += new System.EventHandler(SearchComplette);

            Updates.AddonsCheck();
            Updates.SearchEnd2 += new System.EventHandler(SearchComplette2);
            UpdateRead();

            // The addon version labels are read from Updates fields here and refreshed by the
            // download-end handlers.
            FFMpegVer.Content = Updates.FFMpegVersions;
            mediaInfoDLLVer.Content = Updates.MediaInfoVersions;
            youtubeDLVer.Content = Updates.YoutubeVersions;

            // The last check time is shown exactly as stored; nothing is parsed here.
            label8.Content = ini.IniReadValue("Updates", "LastUpdateCheck");

            UpdateVer2Lb.Content = Updates.AviableVersion + "  Módosítva: " + Updates.LastVersionModify;

            // A missing interval is stored as "0", so later reads and UpdateNoCheck find a value.
            // Otherwise the stored number is used directly as the combo index, so it must parse as
            // an integer.
            if (ini.IniReadValue("Updates", "UpdateInterval") == "")
            {
                ini.IniWriteValue("Updates", "UpdateInterval", "0");
                UpdateTimeCb.SelectedIndex = 0;
            }
            else
            {

                UpdateTimeCb.SelectedIndex = int.Parse(ini.IniReadValue("Updates", "UpdateInterval"));
            }
            // The notify setting follows the same default-and-index rule.
            if (ini.IniReadValue("Updates", "UpdateNotify") == "")
            {
                ini.IniWriteValue("Updates", "UpdateNotify", "0");
                UpdateNotifyCb.SelectedIndex = 0;
            }
            else
            {
                UpdateNotifyCb.SelectedIndex = int.Parse(ini.IniReadValue("Updates", "UpdateNotify"));
            }
            // Only the exact string "true" ticks the box. Any other value, including a missing
            // key, clears it.
            if (ini.IniReadValue("Updates", "AutoUpdate") == "true")
            {
                AutoUpdCb.IsChecked = true;
            }
            else
            {
                AutoUpdCb.IsChecked = false;
            }
            filePath3 = RootPath + "\\Configs\\presets.xml";
            filePath = RootPath + "\\Configs\\vcodecs.xml";
            filePath2 = RootPath + "\\Configs\\acodecs.xml";
            // XDocument.Load throws if any of the three files is missing or malformed, which
            // aborts construction of the window.
            xdoc = XDocument.Load(filePath);
            xdoc2 = XDocument.Load(filePath2);
            xdoc3 = XDocument.Load(filePath3);

            // Names come from every CodecsName child of every CodecsList element, in document
            // order.
            var codecs = xdoc.Root.Descendants("CodecsList").Elements("CodecsName").Select(x => x.Value).ToList();

            foreach (var item in codecs)
            {
                VcCombobox.Items.Add(item);
                // Index 0 is set on every pass, but only the first pass changes the selection.
                // That change raises VcCombobox_SelectionChanged, which fills the video edit boxes
                // with the first codec. With no CodecsName entries the combo stays empty and
                // nothing is selected.
                VcCombobox.SelectedIndex = 0;
            }
            {
                var codecs2 = xdoc2.Root.Descendants("CodecsList").Elements("CodecsName").Select(x => x.Value).ToList();

                foreach (var item in codecs2)
                {
                    AcCombobox.Items.Add(item);
                    // The audio list works the same way, and its first selection fills CtextBox5
                    // and CtextBox6.
                    AcCombobox.SelectedIndex = 0;
                }

                presetsloading();
                MainPageLoad();
            }
        }
        /// <summary>
        /// Appends only, so any caller that refills SeCombobox must clear it first, as
        /// CusRemButton_Click does. Lists the PresetName elements whose first attribute is
        /// "Custom". If at least one is found, the first is selected and the remove button is
        /// enabled; otherwise the button keeps its state.
        /// </summary>
        void presetsloading()
        {
            foreach (var item in xdoc3.Descendants("PresetName"))
            {
                // Every PresetName must carry an attribute, because FirstAttribute is dereferenced
                // directly.
                if (item.FirstAttribute.Value == "Custom")
                {
                    SeCombobox.Items.Add(item.Value);
                    SeCombobox.SelectedIndex = 0;
                    CusRemButton.IsEnabled = true;
                }
            }
           
        }
        /// <summary>
        /// On load, the first side toggle is checked if the first tab is showing. A missing
        /// youtube-dl.exe under Codecs\Youtube makes Updates show its notice, with this window
        /// passed in.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (tabControl1.SelectedIndex == 0) { Toggle1.IsChecked = true; }

            if (!File.Exists(RootPath + "\\Codecs\\Youtube\\youtube-dl.exe"))
            {
                Updates.NoFileUpdateMessange(this);
            }
        }

        /// <summary>
        /// Sets the two gradient stops of the side strip. The strings are ARGB hex such as
        /// "#FF167614" and are parsed by ColorConverter. The work runs through Dispatcher.Invoke,
        /// so any thread can call this.
        /// </summary>
        void UpdateSideColors(string StartColor, string StopColor)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Color Grad1 = (Color)ColorConverter.ConvertFromString(StartColor);
                Color Grad2 = (Color)ColorConverter.ConvertFromString(StopColor);
                this.SidecolorStart.Color = Grad1;
                this.SidecolorStop.Color = Grad2;
            }));
        }

        /// <summary>
        /// Chooses the update page state from Updates flags. Exactly one of UpdateNone and
        /// UpdateAviable runs. UpdateError, if its flag is set, runs last and overrides the icon,
        /// colors, texts and version label they set. The count badge is shown whenever UpdateNone
        /// is false, including together with an error.
        /// </summary>
        void UpdateRead()
        {
            if (Updates.UpdateNone)
            {
                UpdateNone();
                UpdateVer2Lb.Content = Updates.AviableVersion + "  Módosítva: " + Updates.LastVersionModify;
            }
            if (!Updates.UpdateNone)
            {
                UpdateAviable();
                UpdateVer2Lb.Content = Updates.AviableVersion + "  Módosítva: " + Updates.LastVersionModify;
                UpdateCountBg.Visibility = Visibility.Visible;
            }
            if (Updates.UpdateError)
            {
                UpdateError();
            }
        }
        /// <summary>
        /// Handler for Updates.SearchEnd, whether the check was started by the constructor or by
        /// the check button. It refreshes the page, fills the progress bar and re-enables the
        /// button that UpdateCheckButton_Click disabled.
        /// </summary>
        void SearchComplette(object s, EventArgs e)
        {
            UpdateRead();

            UpdateProgressBar.IsIndeterminate = false;
            UpdateProgressBar.Value = 100;

            UpdateCheckButton.IsEnabled = true;
        }

        /// <summary>
        /// Loads the status image from the resource assembly named in the pack URI. A value outside
        /// the three enum members leaves the icon unchanged.
        /// </summary>
        public void UpdateImage(TitleIcons image)
        {
            switch (image)
            {
                case TitleIcons.None:
                    Uri src5 = new Uri("pack://application:,,,/ViennaResources;Component/Images/update_none.png");
                    UpdateIcon.Source = BitmapFrame.Create(src5);
                    break;
                case TitleIcons.Available:
                    Uri src6 = new Uri("pack://application:,,,/ViennaResources;Component/Images/update_aviable.png");
                    UpdateIcon.Source = BitmapFrame.Create(src6);
                    break;
                case TitleIcons.Error:
                    Uri src7 = new Uri("pack://application:,,,/ViennaResources;Component/Images/update_error.png");
                    UpdateIcon.Source = BitmapFrame.Create(src7);
                    break;
            }
        }
        /// <summary>
        /// Up-to-date state: green strip, hidden download buttons, and no cursor shown over the
        /// text. Each of the three status methods wraps its work in Dispatcher.Invoke, so
        /// background update events can call it.
        /// </summary>
        public void UpdateNone()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateImage(TitleIcons.None);

                label2.Content = "A program naprakész";
                Download32Button.Visibility = Visibility.Hidden;
                DownloadPortableButton.Visibility = Visibility.Hidden;
                UpdateSideColors("#FF167614", "#FF41B23D");
                UpdateContent.Text = "Nem érhető el új verzió :( A legfrissebb kiadást használod!\nKérlek keress később frissítéseket.";
                UpdateContent.Cursor = System.Windows.Input.Cursors.None;
                UpdateVerLb.Visibility = Visibility.Visible;
            }));
        }
        /// <summary>
        /// Update-available state: amber strip, visible download buttons, and a hand cursor over
        /// the text.
        /// </summary>
        public void UpdateAviable()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateImage(TitleIcons.Available);
                UpdateSideColors("#FFF2B100", "#FFFECD48");
                Download32Button.Visibility = Visibility.Visible;
                DownloadPortableButton.Visibility = Visibility.Visible;
                UpdateContent.Text = "Letölthető egy frissebb verzió a calberio.example/vienna weboldaláról.\nA letöltéshez kattints a Letöltés gombra vagy keresd fel a \ncalberio.example/vienna weboldalt!";
                label2.Content = "Új verzió elérhető!";
                UpdateContent.Cursor = System.Windows.Input.Cursors.Hand;
                UpdateVerLb.Visibility = Visibility.Visible;
            }));
        }
        /// <summary>
        /// Error state: red strip, and the available-version label is replaced. The download
        /// buttons keep whatever visibility they already had.
        /// </summary>
        public void UpdateError()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                UpdateImage(TitleIcons.Error);
                UpdateSideColors("#FFAC0100", "#FFDD0100");
                UpdateContent.Text = "Nem lehet csatlakozni a calberio.example weboldalához!\nLehet hogy nincs internetkapcsolat vagy a frissítés-szolgáltatás nem aktív.";
                label2.Content = "Hiba a csatlakozáskor!";
                UpdateVer2Lb.Content = "Nem elérhető";
                UpdateVerLb.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Explains when the next automatic check is due, using LastUpdateCheck and UpdateInterval.
        /// With no stored check time, only label2 changes. DateTime.Parse uses the current culture,
        /// so the stored string must be in a form it accepts.
        /// </summary>
        public void UpdateNoCheck()
        {
            if (ini.IniReadValue("Updates", "LastUpdateCheck") != "")
            {
                this.Dispatcher.Invoke(new Action(() =>
             {
                 UpdateSideColors("#FF00589E", "#FF0082E0");
                 DateTime TimeNow = DateTime.Parse(ini.IniReadValue("Updates", "LastUpdateCheck"));
                 if (ini.IniReadValue("Updates", "UpdateInterval") == "1")
                 {
                     // Monthly interval. A check stored 15 days ago gives a due time about two
                     // weeks ahead, so the monthly text is shown. Once the due time has passed,
                     // the text is left as it was.
                     DateTime updateTime = TimeNow.AddMonths(1);
                     if (updateTime > DateTime.Now)
                     {
                         UpdateContent.Text = "Frissítés egy hónapon belül volt keresve. \nAz automatikus frissítés ütemezve van havi rendszerességgel de ha szeretnéd \nleellenőrizni hogy van e újabb verziójú Vienna Encoder akkor a \nFrissítés ellenőrzése gombbal megteheted!";
                     }

                 }
                 else if (ini.IniReadValue("Updates", "UpdateInterval") == "2")
                 {
                     // Weekly interval, using the same test with seven days. A check three days
                     // old is due in four days, so the weekly text is shown.
                     DateTime updateTime = TimeNow.AddDays(7);
                     if (updateTime > DateTime.Now)
                     {
                         UpdateContent.Text = "Frissítés egy héten belül volt keresve. \nAz automatikus frissítés ütemezve van heti rendszerességgel de ha szeretnéd \nleellenőrizni hogy van e újabb verziójú Vienna Encoder akkor a \nFrissítés ellenőrzése gombbal megteheted!";
                     }
                 }
                 else if (ini.IniReadValue("Updates", "UpdateInterval") == "3")
                 {
                     // Interval "3" always shows the at-startup text, with no time test.
                     UpdateContent.Text = "Frissítés indításkor volt keresve. \nAz automatikus frissítés ütemezve van de ha szeretnéd leellenőrizni hogy van e újabb \nverziójú Vienna Encoder akkor a Frissítés ellenőrzése gombbal megteheted!";
                 }
                 else if (ini.IniReadValue("Updates", "UpdateInterval") == "0")
                 {
                     UpdateContent.Text = "Frissítés nem volt a közelmúltban keresve vagy nincs ütemezve \naz automatikus frissítés! Ha szeretnéd leellenőrizni hogy van e újabb \nverziójú Vienna Encoder akkor a Frissítés ellenőrzése gombbal megteheted!";
                 }
                 // These two lines run for every interval value and hide the available-version
                 // label.
                 label2.Content = "Nincs ellenőrizve frissítés";
                 UpdateVerLb.Visibility = Visibility.Hidden;
             }));
            }
            else
            {
                // This branch sets label2 directly rather than through the Dispatcher, so it must
                // run on the UI thread.
                label2.Content = "Nem volt ellenőrizve frissítés";
            }
        }

        /// <summary>
        /// Starts the setup download (false) or the portable download (true) on a new thread and
        /// saves to the path left in saveFileDialog1. DownloadFileAsync is itself asynchronous, so
        /// the thread only starts the transfer; progress and completion return through the two
        /// handlers below. With an empty FileName, nothing is started.
        /// </summary>
        public void startDownload(bool IsPortable)
        {
            Thread ThreadSart = new Thread(new ThreadStart(() =>
            {
                WebClient client = new WebClient();
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);

                if (IsPortable == true)
                {

                    if (saveFileDialog1.FileName != "")
                    {
                        client.DownloadFileAsync(new Uri(Updates.downloadPortable), saveFileDialog1.FileName);
                    }

                }
                else
                {
                    if (saveFileDialog1.FileName != "")
                    {
                        client.DownloadFileAsync(new Uri(Updates.downloadSetup), saveFileDialog1.FileName);
                    }
                }
            }));
            ThreadSart.Start();
        }

        /// <summary>
        /// Turns the byte counts into a whole percentage. For 5,242,880 of 20,971,520 bytes,
        /// progress is 25.0 and the bar shows 25. The label divides each count by 1024 twice with
        /// integer division, giving 5 and 20.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                double val = double.Parse(e.BytesReceived.ToString());
                double val2 = double.Parse(e.TotalBytesToReceive.ToString());
                double progress = (val / val2) * 100;
                label2.Content = "Letöltés... " + (e.BytesReceived / 1024 / 1024) + "MB a " + (e.TotalBytesToReceive / 1024 / 1024) + "MB-ból";
                // Truncation means a value of 99.9 shows as 99, so the bar reaches 100 only when
                // every byte has arrived.
                UpdateProgressBar.Value = int.Parse(Math.Truncate(progress).ToString());
            }));
        }

        /// <summary>
        /// Re-enables both download buttons that the click handlers disabled before the download
        /// started.
        /// </summary>
        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                label2.Content = "Letöltés Kész!";
                Download32Button.IsEnabled = true;
                DownloadPortableButton.IsEnabled = true;

            }));
        }

        /// <summary>
        /// The seven side toggles act as one choice. Each navigation method clears them all, then
        /// checks the toggle for its tab.
        /// </summary>
        private void ToggleUncheck()
        {
            Toggle1.IsChecked = false;
            Toggle2.IsChecked = false;
            Toggle3.IsChecked = false;
            Toggle4.IsChecked = false;
            Toggle5.IsChecked = false;
            Toggle6.IsChecked = false;
            Toggle7.IsChecked = false;
        }
        /// <summary>
        /// Across the menu handlers, tab indexes 0 to 6 pair with Toggle1 to Toggle7.
        /// </summary>
        private void menu1_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 0;
            ToggleUncheck();
            Toggle1.IsChecked = true;

        }

        private void menu2_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 1;
            ToggleUncheck();
            Toggle2.IsChecked = true;
            // Fills the encoding page only on the first visit, so edits made there survive tab
            // switches.
            if (!CondecsLoaded)
            {
                CodecsPageLoad();
            }
            CondecsLoaded = true;
        }

        private void menu3_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 2;
            ToggleUncheck();
            Toggle3.IsChecked = true;

        }
        private void menu4_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 3;
            ToggleUncheck();
            Toggle4.IsChecked = true;
        }
        private void menu5_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 4;
            ToggleUncheck();
            Toggle5.IsChecked = true;
            // The version history RTF is reloaded on every visit to this tab; the license in
            // menu6_Click is handled the same way.
            HistoryRTFText(RootPath + "\\VersionHistory.rtf");
        }
        private void menu6_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 5;
            ToggleUncheck();
            Toggle6.IsChecked = true;
            AboutRTFText(RootPath + "\\License.rtf");
        }
        /// <summary>
        /// Public entry points for other windows. UpdateShow opens the updates tab (index 3) and
        /// AboutShow opens the about tab (index 5), the same as menu4 and menu6.
        /// </summary>
        public void UpdateShow()
        {
            tabControl1.SelectedIndex = 3;
            ToggleUncheck();
            Toggle4.IsChecked = true;
        }
        public void AboutShow()
        {
            tabControl1.SelectedIndex = 5;
            ToggleUncheck();
            Toggle6.IsChecked = true;
            AboutRTFText(RootPath + "\\License.rtf");
        }
        /// <summary>
        /// Closes without writing the INI, since only okButton_Click saves those values. Codec,
        /// preset and x264 changes made earlier are already saved and stay saved.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The filter offers the setup file's extension plus all files. For a download path ending
        /// in a.exe, the filter starts with "(*.exe)|*.exe" and the suggested name is "a".
        /// </summary>
        private void Download32Button_Click(object sender, RoutedEventArgs e)
        {
	    	string ext = System.IO.Path.GetExtension(Updates.downloadSetup);
            saveFileDialog1.Filter = "(*"+ext+")|*"+ext+"|Minden fájl (*.*)|*.*";
            saveFileDialog1.FileName = System.IO.Path.GetFileNameWithoutExtension(Updates.downloadSetup);

            // Both buttons are disabled only when the user confirms the dialog, and
            // client_DownloadFileCompleted enables them again.
            if (saveFileDialog1.ShowDialog() == true)
            {
                Download32Button.IsEnabled = false;
                DownloadPortableButton.IsEnabled = false;
                startDownload(false);
            }
        }

        /// <summary>
        /// Same flow for the portable package, using Updates.downloadPortable.
        /// </summary>
        private void DownloadPortableButton_Click(object sender, RoutedEventArgs e)
        {
			string ext = System.IO.Path.GetExtension(Updates.downloadPortable);
            saveFileDialog1.Filter = "(*"+ext+")|*"+ext+"|Minden fájl (*.*)|*.*";
            saveFileDialog1.FileName = System.IO.Path.GetFileNameWithoutExtension(Updates.downloadPortable);

            if (saveFileDialog1.ShowDialog() == true)
            {
                Download32Button.IsEnabled = false;
                DownloadPortableButton.IsEnabled = false;
                startDownload(true);
            }
        }

        /// <summary>
        /// Starts a fresh version check. SearchComplette stops the indeterminate bar and re-enables
        /// this button when Updates raises SearchEnd.
        /// </summary>
        private void UpdateCheckButton_Click(object sender, RoutedEventArgs e)
        {
            Updates.MainVersionNowCheck();
            UpdateProgressBar.Visibility = Visibility.Visible;
            UpdateProgressBar.IsIndeterminate = true;
            label2.Content = "Frissítés keresése...";
            UpdateCheckButton.IsEnabled = false;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // OK writes the encoding page as well, so a page never opened is read first.
            if (!CondecsLoaded)
            {
                CodecsPageLoad();
            }

            // The FileExtCB index is stored as a number, matching the int.Parse in MainPageLoad.
            ini.IniWriteValue("Settings", "FileOverWrite", FileExtCB.SelectedIndex.ToString());

            ini.IniWriteValue("Updates", "UpdateInterval", UpdateTimeCb.SelectedIndex.ToString());
            ini.IniWriteValue("Updates", "UpdateNotify", UpdateNotifyCb.SelectedIndex.ToString());
            // These 10 ms pauses block the UI thread between groups of writes.
            Thread.Sleep(10);

            if (HWCheckBox.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "HardwareAcc", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "HardwareAcc", "false");
            }
            if (opencl264Cb.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "Openclx264", "true");
            }
            else
            {
                ini.IniWriteValue("HWAcc", "Openclx264", "false");
            }
            if (opencl265Cb.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "Openclx265", "true");
            }
            else
            {
                ini.IniWriteValue("HWAcc", "Openclx265", "false");
            }
            // The scan-type key is written here and written again further down together with
            // InterlaceType; the later writes give the final values.
            if (ScanTypeRb0.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "false");
            }
            if (ScanTypeRb1.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "auto");
            }
            if (ScanTypeRb2.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "true");
            }

            // Threads items are ComboBoxItems whose Content is the count, so the stored text is a
            // number such as "4". The tuneCb item is stored through ToString.
            if (threadsCb.SelectedItem != null)
            {
                ini.IniWriteValue("Settings", "Threads", ((ComboBoxItem)threadsCb.SelectedItem).Content.ToString());
            }
            if (tuneCb.SelectedItem != null)
            {
                ini.IniWriteValue("Settings", "Tuning", tuneCb.SelectedItem.ToString());
            }
            if (UseCabac.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "x264Cabac", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "x264Cabac", "false");
            }
            if (LastPresetCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "LastPreset", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "LastPreset", "false");
            }
            // MaxProcess is taken from the combo text and is written only while an item is
            // selected.
            if (MaxProcessCb.SelectedItem != null)
            {
                ini.IniWriteValue("Settings", "MaxProcess", MaxProcessCb.Text);
            }

            Thread.Sleep(10);

            if (HidecmdCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "HideCMD", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "HideCMD", "false");
            }
            // TaskbarControl is stored as "enabled" or "disabled", the two values MainPageLoad
            // tests for.
            if (TaskbarControlCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "TaskbarControl", "enabled");
            }
            else
            {
                ini.IniWriteValue("Settings", "TaskbarControl", "disabled");
            }
            Thread.Sleep(10);


            if (DebugCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "Debug", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "Debug", "false");
            }
            if (SleepCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "EnableSleep", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "EnableSleep", "false");
            }
            if (RecentCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "Recent", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "Recent", "false");
            }
            if (EmptyListCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "EmptyListStopButton", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "EmptyListStopButton", "false");
            }
            if (TraybarCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "SMTaskbar", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "SMTaskbar", "false");
            }
            if (LogScrollCb.IsChecked == true)
            {
                ini.IniWriteValue("Settings", "LogScroll", "true");
            }
            else
            {
                ini.IniWriteValue("Settings", "LogScroll", "false");
            }

            if (AutoUpdCb.IsChecked == true)
            {
                ini.IniWriteValue("Updates", "AutoUpdate", "true");
            }
            else
            {
                ini.IniWriteValue("Updates", "AutoUpdate", "false");
            }
            {
                // The five acceleration choices are kept only in SettingsPreload fields, not in
                // the INI. Reading IsChecked.Value requires each box to hold true or false.
                SettingsPreload.dxva2Set = dxva2Cb.IsChecked.Value;
                SettingsPreload.qsvSet = qsvCb.IsChecked.Value;
                SettingsPreload.cudaSet = cudaCb.IsChecked.Value;
                SettingsPreload.nvencSet = nvencCb.IsChecked.Value;
                SettingsPreload.amdvceSet = AmdAppCb.IsChecked.Value;
            }
            // InterlaceType 0, 1 or 2 mirrors which scan-type radio is checked. CodecsPageLoad
            // reads it after HWInterlacedDV, so InterlaceType decides the radios on the next load.
            if (ScanTypeRb0.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "InterlaceType", "0");
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "false");
            }
            if (ScanTypeRb1.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "InterlaceType", "1");
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "auto");
            }

            // Only the interlaced mode stores field order and method. Order is 0 when both order
            // choices are disabled, 1 for top and 2 for bottom. If the choices are enabled but
            // neither is checked, the stored order is left as it was. Method is stored as 1 or 2
            // from the checked method choice.
            if (ScanTypeRb2.IsChecked == true)
            {
                ini.IniWriteValue("HWAcc", "HWInterlacedDV", "true");
                ini.IniWriteValue("HWAcc", "InterlaceType", "2");
                if (interlaceOrderTop.IsEnabled == false && interlaceOrderBottom.IsEnabled == false)
                {
                    ini.IniWriteValue("HWAcc", "InterlaceOrder", "0");
                }
                if (interlaceOrderTop.IsEnabled == true)
                {
                    if (interlaceOrderTop.IsChecked == true)
                    {
                        ini.IniWriteValue("HWAcc", "InterlaceOrder", "1");
                    }
                }
                if (interlaceOrderBottom.IsEnabled == true)
                {
                    if (interlaceOrderBottom.IsChecked == true)
                    {
                        ini.IniWriteValue("HWAcc", "InterlaceOrder", "2");
                    }
                }

                if (InterlaceMethod1.IsEnabled == false && InterlaceMethod1.IsEnabled == false)
                {
                    ini.IniWriteValue("HWAcc", "InterlaceMethod", "0");
                }
                if (InterlaceMethod1.IsEnabled == true)
                {
                    if (InterlaceMethod1.IsChecked == true)
                    {
                        ini.IniWriteValue("HWAcc", "InterlaceMethod", "1");
                    }
                }
                if (InterlaceMethod2.IsEnabled == true)
                {
                    if (InterlaceMethod2.IsChecked == true)
                    {
                        ini.IniWriteValue("HWAcc", "InterlaceMethod", "2");
                    }
                }
            }
            // Closing is the last step, so every write above has finished first.
            this.Close();

        }
        /// <summary>
        /// Finds the codec entries whose CodecsName equals the selected text and copies their name
        /// and parameters into the edit boxes; if several entries share a name, the last one wins.
        /// The extension boxes change only when the entry has a CodecsExt element: its text goes to
        /// CtextBox3 and its first attribute to CtextBox4. Otherwise they keep the previous codec's
        /// values.
        /// </summary>
        private void VcCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string vCodec = VcCombobox.SelectedItem as string;
            // The selection is null while the list is being cleared, and the handler then does
            // nothing.
            if (vCodec != null)
            {
                var codecs = xdoc.Root.Descendants("CodecsList").Where(xNode => xNode.Element("CodecsName").Value == vCodec);

                foreach (var item in codecs)
                {
                    string param = item.Element("CodecsParam").Value;
                    if (item.Element("CodecsExt") != null)
                    {
                        string newExt = item.Element("CodecsExt").Value;
                        CtextBox3.Text = newExt;

                        CtextBox4.Text = item.Element("CodecsExt").FirstAttribute.Value;
                    }
                    CtextBox1.Text = VcCombobox.SelectedItem.ToString();
                    CtextBox2.Text = param;
                }
            }
        }
        /// <summary>
        /// Audio entries carry no extension, so only the name and parameters are copied.
        /// </summary>
        private void AcCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string aCodec = AcCombobox.SelectedItem as string;
            if (aCodec != null)
            {
                var codecs = xdoc2.Root.Descendants("CodecsList").Where(bNode => bNode.Element("CodecsName").Value == aCodec);
                foreach (var item in codecs)
                {
                    string param = item.Element("CodecsParam").Value;

                    CtextBox5.Text = AcCombobox.SelectedItem.ToString();
                    CtextBox6.Text = param;
                }
            }
        }
        /// <summary>
        /// Reacts only when Focus() succeeds on the combo box. The first attribute of the chosen
        /// preset decides the remove button: "Original" disables it, "Custom" enables it, and any
        /// other value leaves it unchanged.
        /// </summary>
        private void SeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var widget = (ComboBox)sender;
            if (widget.Focus())
            {
                string pCodec = SeCombobox.SelectedItem as string;
                if (pCodec != null)
                {
                    var seCodecs = xdoc3.Root.Descendants("PresetList").Where(xNode => xNode.Element("PresetName").Value == pCodec);
                    foreach (var item in seCodecs)
                    {
                        if (item.Element("PresetName").FirstAttribute.Value == "Original")
                        {
                            CusRemButton.IsEnabled = false;
                        }
                        else if (item.Element("PresetName").FirstAttribute.Value == "Custom")
                        {
                            CusRemButton.IsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every PresetList whose PresetName text equals the combo text, saves presets.xml,
        /// then rebuilds the list from xdoc3 and disables the button. presetsloading enables it
        /// again if custom presets remain. An entry without PresetName casts to null and is kept.
        /// </summary>
        private void CusRemButton_Click(object sender, RoutedEventArgs e)
        {
            xdoc3.Descendants("PresetList").Where(node => (string)node.Element("PresetName") == SeCombobox.Text).Remove();
            xdoc3.Save(RootPath + "\\Configs\\presets.xml");
            SeCombobox.Items.Clear();
            presetsloading();
            CusRemButton.IsEnabled = false;
        }

        /// <summary>
        /// The six TextChanged handlers mark required boxes. Empty turns the box salmon and shows
        /// its warning image; non-empty turns it white and hides the image.
        /// </summary>
        private void CtextBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CtextBox1.Text != "")
            {
                CtextBox1.Background = Brushes.White;
                CpictureBox1.Visibility = Visibility.Hidden;
            }
            else
            {
                CtextBox1.Background = Brushes.LightSalmon;
                CpictureBox1.Visibility = Visibility.Visible;
            }
        }
        private void CtextBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CtextBox2.Text != "")
            {
                CtextBox2.Background = Brushes.White;
                CpictureBox2.Visibility = Visibility.Hidden;
            }
            else
            {
                CtextBox2.Background = Brushes.LightSalmon;
                CpictureBox2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Typed text in the extension box is forced to upper case. When CtextBox4 already has
        /// text, it is rewritten as a dot followed by this box's text. An empty CtextBox4 is only
        /// marked, not filled.
        /// </summary>
        private void CtextBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            CtextBox3.CharacterCasing = CharacterCasing.Upper;

            if (CtextBox4.Text != "")
            {
                CtextBox4.Background = Brushes.White;
                CpictureBox5.Visibility = Visibility.Hidden;
                CtextBox4.CharacterCasing = CharacterCasing.Lower;
                CtextBox4.Text = "." + CtextBox3.Text;
            }
            else
            {
                CtextBox4.Background = Brushes.LightSalmon;
                CpictureBox5.Visibility = Visibility.Visible;
            }
        }
        private void CtextBox4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CtextBox4.Text != "")
            {
                CtextBox4.Background = Brushes.White;
                CpictureBox5.Visibility = Visibility.Hidden;
            }
            else
            {
                CtextBox4.Background = Brushes.LightSalmon;
                CpictureBox5.Visibility = Visibility.Visible;
            }
        }
        private void CtextBox5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CtextBox5.Text != "")
            {
                CtextBox5.Background = Brushes.White;
                CpictureBox3.Visibility = Visibility.Hidden;
            }
            else
            {
                CtextBox5.Background = Brushes.LightSalmon;
                CpictureBox3.Visibility = Visibility.Visible;
            }
        }
        private void CtextBox6_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CtextBox6.Text != "")
            {
                CtextBox6.Background = Brushes.White;
                CpictureBox4.Visibility = Visibility.Hidden;
            }
            else
            {
                CtextBox6.Background = Brushes.LightSalmon;
                CpictureBox4.Visibility = Visibility.Visible;
            }
        }      
        /// <summary>
        /// Toggles new-codec mode. The first click empties and marks the boxes and relabels the
        /// button as cancel. The second click leaves the mode and rebuilds the combo from xdoc,
        /// selecting the first codec. Saving a new codec also ends the mode but leaves the button
        /// text and combo list unchanged.
        /// </summary>
        private void VnewButton_Click(object sender, RoutedEventArgs e)
        {
            if (!newvcodecs)
            {
                newvcodecs = true;

                CtextBox1.Text = "";
                CtextBox1.Background = Brushes.LightSalmon;

                CtextBox2.Text = "";
                CtextBox2.Background = Brushes.LightSalmon;

                VcCombobox.Text = "";

                VnewButton.Content = "Mégsem";
            }
            else
            {
                newvcodecs = false;
                VnewButton.Content = "Új Kodek";

                VcCombobox.Items.Clear();
                var codecs = xdoc.Root.Descendants("CodecsList").Elements("CodecsName").Select(x => x.Value).ToList();

                foreach (var item in codecs)
                {
                    VcCombobox.Items.Add(item);
                    VcCombobox.SelectedIndex = 0;
                }
            }
        }

        private void VsaveButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty name saves nothing, in either mode.
            if (CtextBox1.Text != "")
            {
                if (newvcodecs == true)
                {
                    // A new codec is appended to a fresh copy loaded from disk, which then becomes
                    // xdoc, so later edits save it too. New entries get no CodecsExt element.
                    XDocument VcXdoc = XDocument.Load(RootPath + "\\Configs\\vcodecs.xml");
                    XElement VcCodecsList = new XElement("CodecsList");

                    VcCodecsList.Add(new XElement("CodecsName", CtextBox1.Text));
                    VcCodecsList.Add(new XElement("CodecsParam", CtextBox2.Text));

                    VcXdoc.Element("Codecs").Add(VcCodecsList);
                    VcXdoc.Save(RootPath + "\\Configs\\vcodecs.xml");
                    xdoc = VcXdoc;

                    newvcodecs = false;
                }
                else
                {

                    // Edit mode finds entries by the name currently selected, before the new name
                    // is written, which is what lets a rename work. The combo keeps showing the
                    // old name until its list is rebuilt.
                    string vCodec = VcCombobox.SelectedItem as string;
                    if (vCodec != null)
                    {
                        var codecs = xdoc.Root.Descendants("CodecsList").Where(xNode => xNode.Element("CodecsName").Value == vCodec);
                        foreach (var item in codecs)
                        {
                            // The name, parameters and extension of every matching entry are
                            // overwritten, and the file is saved after each one. An entry without
                            // CodecsExt gets one.
                            item.Element("CodecsName").Value = CtextBox1.Text;
                            item.Element("CodecsParam").Value = CtextBox2.Text;
                            item.SetElementValue("CodecsExt", CtextBox3.Text);
                            item.Element("CodecsExt").SetAttributeValue("Value", CtextBox4.Text);

                            xdoc.Save(RootPath + "\\Configs\\vcodecs.xml");

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Audio save. An empty name saves nothing.
        /// </summary>
        private void AsaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (CtextBox5.Text != "")
            {
                if (newacodecs == true)
                {
                    // Audio works like video: new entries go to a freshly loaded copy of the file,
                    // which then becomes xdoc2, and edits go to xdoc2.
                    XDocument AcXdoc = XDocument.Load(RootPath + "\\Configs\\acodecs.xml");
                    XElement AcCodecsList = new XElement("CodecsList");

                    AcCodecsList.Add(new XElement("CodecsName", CtextBox5.Text));
                    AcCodecsList.Add(new XElement("CodecsParam", CtextBox6.Text));

                    AcXdoc.Element("Codecs").Add(AcCodecsList);
                    AcXdoc.Save(RootPath + "\\Configs\\acodecs.xml");
                    xdoc2 = AcXdoc;

                    newacodecs = false;
                }
                else
                {
                    // Edit mode updates only the name and parameters, because audio entries carry
                    // no extension.
                    string aCodec = AcCombobox.SelectedItem as string;
                    if (aCodec != null)
                    {
                        var codecs = xdoc2.Root.Descendants("CodecsList").Where(xNode => xNode.Element("CodecsName").Value == aCodec);
                        foreach (var item in codecs)
                        {
                            item.Element("CodecsName").Value = CtextBox5.Text;
                            item.Element("CodecsParam").Value = CtextBox6.Text;
                            xdoc2.Save(RootPath + "\\Configs\\acodecs.xml");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Audio counterpart of VnewButton_Click, working on xdoc2, AcCombobox and CtextBox5 and
        /// CtextBox6.
        /// </summary>
        private void AnewButton_Click(object sender, RoutedEventArgs e)
        {
            if (!newacodecs)
            {
                newacodecs = true;

                CtextBox5.Text = "";
                CtextBox5.Background = Brushes.LightSalmon;

                CtextBox6.Text = "";
                CtextBox6.Background = Brushes.LightSalmon;

                AcCombobox.Text = "";

                AnewButton.Content = "Mégsem";
            }
            else
            {
                newacodecs = false;
                AnewButton.Content = "Új Kodek";

                AcCombobox.Items.Clear();
                var codecs = xdoc2.Root.Descendants("CodecsList").Elements("CodecsName").Select(x => x.Value).ToList();

                foreach (var item in codecs)
                {
                    AcCombobox.Items.Add(item);
                    AcCombobox.SelectedIndex = 0;
                }
            }
        }
        
        /// <summary>
        /// Runs when a slider drag ends and saves at once. The value 17 shows and stores "Nincs",
        /// which CodecsPageLoad skips when it restores the slider. Any other value, for example 23,
        /// is shown and stored as "23".
        /// </summary>
        private void trackBar1_ValueChanged(object sender, DragCompletedEventArgs e)
        {
            if (trackBar1.Value == 17)
            {
                CodCRFLb.Content = "Nincs";
            }
            else
            {
                CodCRFLb.Content = trackBar1.Value.ToString();
            }
            ini.IniWriteValue("x264_x265", "x264crf", CodCRFLb.Content.ToString());
        }

        /// <summary>
        /// Profile, level and preset choices are saved as soon as they change, whether the window
        /// later closes with OK or cancel. Choosing "none" stores none and also sets the level
        /// combo's text to none.
        /// </summary>
        void x264ProfileCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (x264ProfileCb.SelectedItem.ToString() != "none")
            {
                ini.IniWriteValue("x264_x265", "x264Profile", x264ProfileCb.SelectedValue.ToString());
            }
            else
            {
                ini.IniWriteValue("x264_x265", "x264Profile", "none");
                x264ProfileLevelCb.Text = "none";
            }
        }
        /// <summary>
        /// A level is stored only while the profile is not none. A none level is always stored as
        /// none.
        /// </summary>
        void x264ProfileLevelCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (x264ProfileLevelCb.SelectedItem.ToString() != "none" && x264ProfileCb.SelectedValue.ToString() != "none")
            {
                ini.IniWriteValue("x264_x265", "x264ProfileLevel", x264ProfileLevelCb.SelectedValue.ToString());
            }
            if (x264ProfileLevelCb.SelectedItem.ToString() == "none")
            {
                ini.IniWriteValue("x264_x265", "x264ProfileLevel", "none");
            }
        }
        /// <summary>
        /// The preset selection stores its value, or none.
        /// </summary>
        void h264PresetsCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (h264PresetsCb.SelectedItem.ToString() != "none" && h264PresetsCb.SelectedValue.ToString() != "none")
            {
                ini.IniWriteValue("x264_x265", "x264Presets", h264PresetsCb.SelectedValue.ToString());
            }
            if (h264PresetsCb.SelectedItem.ToString() == "none")
            {
                ini.IniWriteValue("x264_x265", "x264Presets", "none");
            }
        }

        /// <summary>
        /// Fills the encoding page from the INI and from SettingsPreload. It is called once, from
        /// menu2_Click or from okButton_Click.
        /// </summary>
        private void CodecsPageLoad()
        {
            tuneCb.Text = ini.IniReadValue("Settings", "Tuning");
            if (ini.IniReadValue("Settings", "HardwareAcc") == "true")
            {
                HWCheckBox.IsChecked = true;
            }
            else
            {
                HWCheckBox.IsChecked = false;
            }
            if (ini.IniReadValue("HWAcc", "Openclx264") == "true")
            {
                opencl264Cb.IsChecked = true;
            }
            else
            {
                opencl264Cb.IsChecked = false;
            }
            if (ini.IniReadValue("HWAcc", "Openclx265") == "true")
            {
                opencl265Cb.IsChecked = true;
            }
            else
            {
                opencl265Cb.IsChecked = false;
            }
            // HWInterlacedDV sets the scan-type radios first. InterlaceType, read next, overrides
            // them when present and also sets the order and method choices.
            if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "false")
            {
                ScanTypeRb0.IsChecked = true;
                ScanTypeRb1.IsChecked = false;
                ScanTypeRb2.IsChecked = false;
            }
            if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "auto")
            {
                ScanTypeRb0.IsChecked = false;
                ScanTypeRb1.IsChecked = true;
                ScanTypeRb2.IsChecked = false;
            }
            if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "true")
            {
                ScanTypeRb0.IsChecked = false;
                ScanTypeRb1.IsChecked = false;
                ScanTypeRb2.IsChecked = true;
            }
            if (ini.IniReadValue("HWAcc", "InterlaceType") == "0")
            {
                ScanTypeRb0.IsChecked = true;
                ScanTypeRb1.IsChecked = false;
                ScanTypeRb2.IsChecked = false;
                // Progressive and auto modes clear and disable every order and method choice.
                UncheckInterlaced(false);
            }
            if (ini.IniReadValue("HWAcc", "InterlaceType") == "1")
            {
                ScanTypeRb0.IsChecked = false;
                ScanTypeRb1.IsChecked = true;
                ScanTypeRb2.IsChecked = false;
                UncheckInterlaced(false);
            }
            if (ini.IniReadValue("HWAcc", "InterlaceType") == "2")
            {
                ScanTypeRb0.IsChecked = false;
                ScanTypeRb1.IsChecked = false;
                ScanTypeRb2.IsChecked = true;

                // Order 0 unchecks both choices without changing whether they are enabled. Orders
                // 1 and 2 enable both and check top or bottom. Method follows the same pattern.
                if (ini.IniReadValue("HWAcc", "InterlaceOrder") == "0")
                {
                    interlaceOrderTop.IsChecked = false;
                    interlaceOrderBottom.IsChecked = false;
                }
                if (ini.IniReadValue("HWAcc", "InterlaceOrder") == "1")
                {
                    interlaceOrderTop.IsEnabled = true;
                    interlaceOrderBottom.IsEnabled = true;
                    interlaceOrderTop.IsChecked = true;
                    interlaceOrderBottom.IsChecked = false;
                }
                if (ini.IniReadValue("HWAcc", "InterlaceOrder") == "2")
                {
                    interlaceOrderTop.IsEnabled = true;
                    interlaceOrderBottom.IsEnabled = true;
                    interlaceOrderTop.IsChecked = false;
                    interlaceOrderBottom.IsChecked = true;
                }
                if (ini.IniReadValue("HWAcc", "InterlaceMethod") == "0")
                {
                    InterlaceMethod1.IsChecked = false;
                    InterlaceMethod2.IsChecked = false;
                }
                if (ini.IniReadValue("HWAcc", "InterlaceMethod") == "1")
                {
                    InterlaceMethod1.IsEnabled = true;
                    InterlaceMethod2.IsEnabled = true;
                    InterlaceMethod1.IsChecked = true;
                    InterlaceMethod2.IsChecked = false;
                }
                if (ini.IniReadValue("HWAcc", "InterlaceMethod") == "2")
                {
                    InterlaceMethod1.IsEnabled = true;
                    InterlaceMethod2.IsEnabled = true;
                    InterlaceMethod1.IsChecked = false;
                    InterlaceMethod2.IsChecked = true;
                }
            }
            if (ini.IniReadValue("Settings", "x264Cabac") == "true")
            {
                UseCabac.IsChecked = true;
            }
            else
            {
                UseCabac.IsChecked = false;
            }
            // Adds items 0 through ProcessorCount. With 8 processors that is nine items, 0 to 8,
            // and the last ends up selected before the stored Threads text is applied to the
            // combo.
            for (int i = 0; i < Environment.ProcessorCount + 1; i++)
            {
                ComboBoxItem threads = new ComboBoxItem();
                threads.Content = i;
                threadsCb.Items.Add(threads);
                threadsCb.SelectedIndex = i;
            }
            threadsCb.Text = ini.IniReadValue("Settings", "Threads");
            x264ProfileCb.Text = ini.IniReadValue("x264_x265", "x264Profile");
            x264ProfileLevelCb.Text = ini.IniReadValue("x264_x265", "x264ProfileLevel");
            // The label shows the stored CRF text as it is, including "Nincs".
            CodCRFLb.Content = ini.IniReadValue("x264_x265", "x264crf");

            // The slider moves only for a numeric value. "Nincs", empty and "none" leave it where
            // it is.
            if (ini.IniReadValue("x264_x265", "x264crf") != "Nincs" && ini.IniReadValue("x264_x265", "x264crf") != "" && ini.IniReadValue("x264_x265", "x264crf") != "none")
            {
                trackBar1.Value = int.Parse(ini.IniReadValue("x264_x265", "x264crf"));
            }

            h264PresetsCb.Text = ini.IniReadValue("x264_x265", "x264Presets");


            // Each acceleration box is cleared and disabled when SettingsPreload reports the
            // feature unavailable. When the feature is available, the box is checked only if the
            // in-memory choice is set; otherwise it keeps its XAML state.
            if (SettingsPreload.dxva2)
            {
                if (SettingsPreload.dxva2Set) { dxva2Cb.IsChecked = true; }
            }
            else if (!SettingsPreload.dxva2)
            {
                dxva2Cb.IsChecked = false;
                dxva2Cb.IsEnabled = false;
            }
            if (SettingsPreload.qsv)
            {
                if (SettingsPreload.qsvSet) { qsvCb.IsChecked = true; }
            }
            else if (!SettingsPreload.qsv)
            {
                qsvCb.IsChecked = false;
                qsvCb.IsEnabled = false;
            }
            if (SettingsPreload.cuda)
            {
                if (SettingsPreload.cudaSet) { cudaCb.IsChecked = true; }
            }
            else if (!SettingsPreload.cuda)
            {
                cudaCb.IsChecked = false;
                cudaCb.IsEnabled = false;
            }
            if (SettingsPreload.nvenc)
            {
                if (SettingsPreload.nvencSet) { nvencCb.IsChecked = true; }
            }
            else if (!SettingsPreload.nvenc)
            {
                nvencCb.IsChecked = false;
                nvencCb.IsEnabled = false;
            }
            if (SettingsPreload.amdvce)
            {
                if (SettingsPreload.amdvceSet) { AmdAppCb.IsChecked = true; }
            }
            else if (!SettingsPreload.amdvce)
            {
                AmdAppCb.IsChecked = false;
                AmdAppCb.IsEnabled = false;
            }
            MaxProcessCb.Text = ini.IniReadValue("Settings", "MaxProcess");
        }

        /// <summary>
        /// Enables or disables all four interlace choices and sets their checked state to the same
        /// value. Calling it with false clears them.
        /// </summary>
        public void UncheckInterlaced(bool value)
        {
            interlaceOrderTop.IsEnabled = value;
            interlaceOrderBottom.IsEnabled = value;
            interlaceOrderTop.IsChecked = value;
            interlaceOrderBottom.IsChecked = value;

            InterlaceMethod1.IsEnabled = value;
            InterlaceMethod2.IsEnabled = value;
            InterlaceMethod1.IsChecked = value;
            InterlaceMethod2.IsChecked = value;
        }
        /// <summary>
        /// Loads an RTF file into the history box, replacing its whole content. An empty file
        /// leaves the box unchanged. The file must exist, because FileInfo.Length throws for a
        /// missing file before the stream is opened.
        /// </summary>
        public void HistoryRTFText(string text)
        {
            if (new System.IO.FileInfo(text).Length > 0)
            {
                TextRange textRange = new TextRange(HistoryRtb.Document.ContentStart, HistoryRtb.Document.ContentEnd);
                System.IO.FileStream VerHist = new System.IO.FileStream(text, FileMode.OpenOrCreate);
                textRange.Load(VerHist, System.Windows.DataFormats.Rtf);
                VerHist.Close();
            }
        }
        /// <summary>
        /// Same loading, for the license text in AboutRtb.
        /// </summary>
        public void AboutRTFText(string text)
        {
            if (new System.IO.FileInfo(text).Length > 0)
            {
                TextRange textRange = new TextRange(AboutRtb.Document.ContentStart, AboutRtb.Document.ContentEnd);
                System.IO.FileStream VerHist = new System.IO.FileStream(text, FileMode.OpenOrCreate);
                textRange.Load(VerHist, System.Windows.DataFormats.Rtf);
                VerHist.Close();
            }
        }

        /// <summary>
        /// Reads the general-page checkboxes from the INI. It is called once, by the constructor.
        /// </summary>
        private void MainPageLoad()
        {
            // On Windows versions whose major number is below 6, the taskbar option is disabled
            // and stored as disabled, so the check below leaves the box unticked.
            if (Environment.OSVersion.Version.Major < 6)
            {
                TaskbarControlCb.IsEnabled = false;
                ini.IniWriteValue("Settings", "TaskbarControl", "disabled");
                if (Environment.OSVersion.Version.Minor < 1)
                {
                    ini.IniWriteValue("Settings", "TaskbarControl", "disabled");
                    TaskbarControlCb.IsEnabled = false;
                }
            }
            if (ini.IniReadValue("Settings", "LastPreset") == "true")
            {
                LastPresetCb.IsChecked = true;
            }
            else
            {
                LastPresetCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "HideCMD") == "true")
            {
                HidecmdCb.IsChecked = true;
            }
            else
            {
                HidecmdCb.IsChecked = false;
            }
            // A TaskbarControl value other than enabled or disabled, including a missing one,
            // leaves the box in its XAML state.
            if (ini.IniReadValue("Settings", "TaskbarControl") == "enabled")
            {
                TaskbarControlCb.IsChecked = true;
            }
            else if (ini.IniReadValue("Settings", "TaskbarControl") == "disabled")
            {
                TaskbarControlCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "Debug") == "true")
            {
                DebugCb.IsChecked = true;
            }
            else
            {
                DebugCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "EnableSleep") == "true")
            {
                SleepCb.IsChecked = true;
            }
            else
            {
                SleepCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "Recent") == "true")
            {
                RecentCb.IsChecked = true;
            }
            else
            {
                RecentCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "EmptyListStopButton") == "true")
            {
                EmptyListCb.IsChecked = true;
            }
            else
            {
                EmptyListCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "SMTaskbar") == "true")
            {
                TraybarCb.IsChecked = true;
            }
            else
            {
                TraybarCb.IsChecked = false;
            }
            if (ini.IniReadValue("Settings", "LogScroll") == "true")
            {
                LogScrollCb.IsChecked = true;
            }
            else
            {
                LogScrollCb.IsChecked = false;
            }
            // A missing setting reads as "" and leaves the window's default.
            if (ini.IniReadValue("Settings", "FileOverWrite") != "")
            {
                // The stored value becomes the index directly; for example, "1" selects the second
                // item.
                FileExtCB.SelectedIndex = int.Parse(ini.IniReadValue("Settings", "FileOverWrite"));
            }
        }

        /// <summary>
        /// Opens the help page through the shell's default handler.
        /// </summary>
        private void SettingsHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://calberio.example/vienna");
        }

        private void menu7_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex = 6;
            ToggleUncheck();
            Toggle7.IsChecked = true;
        }

        /// <summary>
        /// The link buttons open the address stored under the Links section of the INI, using the
        /// default handler.
        /// </summary>
        private void FFMpegURL_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ini.IniReadValue("Links", "FFMpeg"));
        }

        private void MediaInfoURL_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ini.IniReadValue("Links", "MediaInfo"));
        }

        private void YoutubeDLURL_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ini.IniReadValue("Links", "Youtube-dl"));
        }
        /// <summary>
        /// Empties FileHistory.txt by opening it with Truncate, then raises ClearRecent. The empty
        /// Write leaves the file at zero bytes. If the file does not exist, neither step happens.
        /// </summary>
        private void ClearRecently_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
            {
                string recentFile = RootPath + "\\Configs\\FileHistory.txt";
                using (System.IO.FileStream fs = new System.IO.FileStream(recentFile, FileMode.Truncate))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write("");
                    }
                }
                this.ClearRecent();
            }
        }
        /// <summary>
        /// Copies Settings.default over Settings.ini, clears the history as above, and appends an
        /// empty CustomSettings element under FFMpegPresets in lastpreset.xml. The window's
        /// controls are not reloaded, so pressing OK afterwards writes their current values into
        /// the restored file.
        /// </summary>
        private void RestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            File.Copy(RootPath + "\\Configs\\Settings.default", RootPath + "\\Settings.ini", true);
            if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
            {
                string recentFile = RootPath + "\\Configs\\FileHistory.txt";
                using (System.IO.FileStream fs = new System.IO.FileStream(recentFile, FileMode.Truncate))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write("");
                    }
                }
                this.ClearRecent();
            }
            XDocument xdocLastPreset = XDocument.Load(RootPath + "\\Configs\\lastpreset.xml");
            XElement CustomSettings = new XElement("CustomSettings");
            xdocLastPreset.Element("FFMpegPresets").Add(CustomSettings);
            xdocLastPreset.Save(RootPath + "\\Configs\\lastpreset.xml");
        }

        private void KliteURL_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(ini.IniReadValue("Links", "K-liteCodec"));
        }
        /// <summary>
        /// Shared Checked handler for the three scan-type radios. The null checks cover Checked
        /// events raised before all three radios exist. Only the interlaced radio enables the order
        /// and method choices.
        /// </summary>
        private void ScanTypeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ScanTypeRb0 != null && ScanTypeRb1 != null && ScanTypeRb2 != null)
            {
                if (ScanTypeRb2.IsChecked == true)
                {
                    interlaceOrderTop.IsEnabled = true;
                    interlaceOrderBottom.IsEnabled = true;
                    InterlaceMethod1.IsEnabled = true;
                    InterlaceMethod2.IsEnabled = true;
                }
                else
                {
                    interlaceOrderTop.IsEnabled = false;
                    interlaceOrderBottom.IsEnabled = false;
                    InterlaceMethod1.IsEnabled = false;
                    InterlaceMethod2.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// The order and method choices are kept exclusive by hand: clicking one clears its
        /// partner.
        /// </summary>
        private void interlaceOrderBottom_Click(object sender, RoutedEventArgs e)
        {
            interlaceOrderTop.IsChecked = false;
        }
        private void interlaceOrderTop_Click(object sender, RoutedEventArgs e)
        {
            interlaceOrderBottom.IsChecked = false;
        }
        private void InterlaceMethod1_Click(object sender, RoutedEventArgs e)
        {
            InterlaceMethod2.IsChecked = false;
        }
        private void InterlaceMethod2_Click(object sender, RoutedEventArgs e)
        {
            InterlaceMethod1.IsChecked = false;
        }

        /// <summary>
        /// Starts the FFmpeg addon download and, through timer, copies Updates.ffDownProgressValue
        /// into the bar every 200 ms on the UI thread. ffDownloadEnd stops the timer.
        /// </summary>
        private void FFMpegDown_Click(object sender, RoutedEventArgs e)
        {

            Updates.FFMpegAddonDownload();
            timer.IsEnabled = true;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Start();
            Updates.ffDownloadEnd += new System.EventHandler(ffDownloadEnd);
        }

        /// <summary>
        /// Same pattern for MediaInfo, using timer2 and Updates.mediainfoDownProgressValue.
        /// </summary>
        private void MediaInfoDown_Click(object sender, RoutedEventArgs e)
        {
            Updates.MediaInfoAddonDownload();
            timer2.IsEnabled = true;
            timer2.Tick += new EventHandler(timer2_Tick);
            timer2.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer2.Start();
            Updates.mediainfoDownloadEnd += new System.EventHandler(mediainfoDownloadEnd);
        }

        /// <summary>
        /// The Youtube addon download has no progress timer; only its end event is handled.
        /// </summary>
        private void YoutubeDLDown_Click(object sender, RoutedEventArgs e)
        {
            Updates.YoutubeAddonDownload();
            Updates.YTDownloadEnd += new System.EventHandler(YTDownloadEnd);
        }

        /// <summary>
        /// UI-thread timers that copy addon progress into the bars. They are created with the
        /// window and started by the download buttons.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        DispatcherTimer timer2 = new DispatcherTimer();

        void timer_Tick(object sender, EventArgs e)
        {
            FFDownProgressbar.Value = Updates.ffDownProgressValue;
        }

        void timer2_Tick(object sender, EventArgs e)
        {
            MediaInfoDownProgressBar.Value = Updates.mediainfoDownProgressValue;
        }
        /// <summary>
        /// When the FFmpeg download ends, this stops polling, reruns the version check, waits 200
        /// ms on the calling thread, then sets code 1 on the FFmpeg strip and shows the new
        /// version. It switches to code 3 if Updates reports an error. The codes follow
        /// SearchComplette2: 1 when current, 2 when an update exists, 3 on error.
        /// </summary>
        void ffDownloadEnd(object s, EventArgs e)
        {
            timer.Stop();
            Updates.VersionCheck();
            Thread.Sleep(200);
            Updates.AddonsSideColors(1, FFSide);
            this.Dispatcher.Invoke(new Action(() =>
            {
                FFMpegVer.Content = Updates.FFMpegVersions;
            }));
            if (Updates.FFAddonsUpdateError)
            {
                Updates.AddonsSideColors(3, FFSide);
            }
        }

        /// <summary>
        /// Same sequence for MediaInfo, using timer2 and MedSide.
        /// </summary>
        void mediainfoDownloadEnd(object s, EventArgs e)
        {
            timer2.Stop();
            Updates.VersionCheck();
            Thread.Sleep(200);
            Updates.AddonsSideColors(1, MedSide);
            this.Dispatcher.Invoke(new Action(() =>
            {
                mediaInfoDLLVer.Content = Updates.MediaInfoVersions;
            }));
            if (Updates.MEDAddonsUpdateError)
            {
                Updates.AddonsSideColors(3, MedSide);
            }
        }

        /// <summary>
        /// Same sequence for the Youtube addon, without a timer; its version label is set before
        /// the strip color.
        /// </summary>
        void YTDownloadEnd(object s, EventArgs e)
        {
            Updates.VersionCheck();
            Thread.Sleep(200);
            this.Dispatcher.Invoke(new Action(() =>
            {
                youtubeDLVer.Content = Updates.YoutubeVersions;
            }));
            Updates.AddonsSideColors(1, YTSide);
            if (Updates.YoutubeAddonsUpdateError)
            {
                Updates.AddonsSideColors(3, YTSide);
            }
        }

        /// <summary>
        /// Handler for Updates.SearchEnd2. Each available addon gets strip code 2, shows the plugin
        /// badge and adds one to the count; the others get code 1. If a search error is reported,
        /// all three strips switch to code 3. For example, with FFmpeg and Youtube available the
        /// counter shows 2. With none available, the counter text is left as it was.
        /// </summary>
        void SearchComplette2(object s, EventArgs e)
        {
            int addonsNum = 0;
            if (Updates.FFUpdateAviable)
            {
                Updates.AddonsSideColors(2, FFSide);
                PluginCountBg.Visibility = Visibility.Visible;
                addonsNum = addonsNum + 1;
            }
            else
            {
                Updates.AddonsSideColors(1, FFSide);
            }
            if (Updates.MediaInfoAviable)
            {
                Updates.AddonsSideColors(2, MedSide);
                PluginCountBg.Visibility = Visibility.Visible;
                addonsNum = addonsNum + 1;
            }
            else
            {
                Updates.AddonsSideColors(1, MedSide);
            }
            if (Updates.YoutubeAviable)
            {
                Updates.AddonsSideColors(2, YTSide);
                PluginCountBg.Visibility = Visibility.Visible;
                addonsNum = addonsNum + 1;
            }
            else
            {
                Updates.AddonsSideColors(1, YTSide);
            }
            if (Updates.AddonsUpdateError)
            {
                Updates.AddonsSideColors(3, MedSide);
                Updates.AddonsSideColors(3, FFSide);
                Updates.AddonsSideColors(3, YTSide);
            }
            if (addonsNum > 0)
            {
                PluginCounter.Content = addonsNum.ToString();
            }
        }
    }
}
