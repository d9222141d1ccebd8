/*
 * Starts the main control and provides its smaller UI helpers. When the control loads, it wires
 * timers, clears and recreates the temp folders, and fills the codec galleries, settings, preset,
 * recent files, optical drives and recording devices. It also builds the jump list and then acts
 * on a launch argument. Taskbar thumbnail buttons and jump list tasks both lead back to existing
 * ribbon buttons: thumbnails invoke them through automation peers, and jump list tasks start a new
 * instance with a switch. The recent-files menu is rebuilt from a history text file under
 * RootPath's Configs folder. Failures while loading codecs or history are appended to a log file
 * under ErrorLOGpath when that folder exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System;
using ViennaConv;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Interop;
using NAudio.CoreAudioApi;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls.Ribbon;
using System.Data;
using JalsaNia.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalsaNia;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Runs once when the control loads and performs the start-up steps in the order written.
        /// Later steps read state that earlier ones set, such as the presets loaded before
        /// ContainerName is read.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The counter reads processor time for the "_Total" instance, and CPUTimer_Tick polls
            // it every 1000 ms.
            cpuCounter = new PerformanceCounter();
            cpuCounter.CategoryName = "Processor Information";
            cpuCounter.CounterName = "% Processor Time";
            cpuCounter.InstanceName = "_Total";
            CPUTimer.Tick += new EventHandler(CPUTimer_Tick);
            CPUTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            CPUTimer.Start();

            // The warning area starts with zero height and no text. ErrorMessages gets empty
            // strings and 0, the same call YTDownloadProgress makes once the downloader is
            // current.
            WarnDetails.Height = 0;
            WarnDetails.Text = "";
            ErrorPanel.Visibility = System.Windows.Visibility.Collapsed;
            ErrorMessages("", "", 0);

            // Bindings in the XAML resolve against the hosting window's properties, not this
            // control's.
            this.DataContext = Window.GetWindow(this);
            ViewTab.ContextualTabGroupHeader = null;

            // Thumbnails and loose files from an earlier run are removed first, then the three
            // working folders are created again, so each session starts without leftovers.
            DeleteTemp();
            TempFolderCreate();
            CodecsListLoad();
            SettingsPreload.LastPresetsLoad();
            // LastPresetsLoad must run first, or this would read the container before the saved
            // preset sets it.
            LastVideoContainer = SettingsPreload.ContainerName;
            SettingsLoad();
            ControlLoad();
            CodecsLabels();
            RecentFilesAdding();

            SettingsPreload.PathRead();

            // The preset name and icon are applied only when a saved value exists. The icon path
            // is relative to RootPath, and Tag keeps that relative form next to the loaded
            // picture.
            if (SettingsPreload.PresetName != null)
            {
                presetsText.Content = SettingsPreload.PresetName;
            }
            if (SettingsPreload.PresetIcon != null)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(RootPath + SettingsPreload.PresetIcon);
                bitmap.EndInit();
                SelectedPresetIcon.Source = bitmap;
                SelectedPresetIcon.Tag = SettingsPreload.PresetIcon;

            }

            // A MediaInfo.txt in the Configs folder is handed to MediaInfoSwitch only when it is
            // present.
            if (File.Exists(RootPath + "\\Configs\\MediaInfo.txt"))
            {
                MediaInfoSwitch(RootPath + "\\Configs\\MediaInfo.txt");
            }
            // Each optical drive gets one menu item whose Tag is its index in this filtered list,
            // as a string. With two drives, the items carry "0" and "1", and CDSelectClick2
            // receives the click.
            var driveList = DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.CDRom);
            for (int i = 0; i < driveList.ToList().Count; i++)
            {
                RibbonMenuItem CDmenuitem = new RibbonMenuItem();
                CDmenuitem.Header = driveList.ToList()[i].ToString();
                BitmapImage driveicon = new BitmapImage();
                driveicon.BeginInit();
                driveicon.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/cdDrive16.png");
                driveicon.EndInit();
                CDmenuitem.ImageSource = driveicon;
                CDmenuitem.Tag = i.ToString();
                CDmenuitem.Click += new RoutedEventHandler(CDSelectClick2);
                DVDSoureBt.Items.Add(CDmenuitem);
            }

            LoadedWindow = true;

            // SearchComplette runs each time the update search ends; its UpdateNotify flag keeps
            // the notice to one showing.
            Updates.SearchEnd += new EventHandler(SearchComplette);

            //LOAD THUMBNAIL
            if (ini.IniReadValue("Settings", "TaskbarControl") == "enabled")
            {
                TaskbarControl();
            }

            // English is the only language item added. Its flag icon sits under RootPath, and
            // "en-US" becomes the Tag that LangItem_Click passes on.
            LanguageAdd("English", "/Configs/Language/lng-Us.png", "en-US");

            //init-audioGrabber
            FFMPEG RecDeviceAdd = new FFMPEG();
            // AudioRecDevices fills the static FFMPEG.RecDevices that the gallery loop below
            // reads.
            RecDeviceAdd.AudioRecDevices();

            if (FFMPEG.RecDevices.Length != 0)
            {
                // Every pass sets the selection, so the last device in the list ends up selected;
                // with three devices, the third is chosen.
                for (int i = 0; i < FFMPEG.RecDevices.Length; i++)
                {
                    RibbonGalleryItem RecList = new RibbonGalleryItem();
                    RecList.Content = FFMPEG.RecDevices[i];
                    RecList.Tag = FFMPEG.RecDevices[i];
                    ARecList.Items.Add(RecList);
                    ARecSel.SelectedItem = RecList;
                    ARecSel.SelectedValue = FFMPEG.RecDevices[i];
                }
            }

            // The meter timer is wired with a 10 ms interval but not started here.
            VolumeMeter.Tick += new EventHandler(VolumeMeterTimer_Tick);
            VolumeMeter.Interval = new TimeSpan(0, 0, 0, 0, 10);

            // The AMD button is checked only when amdvce and amdvceSet are both true. When amdvce
            // is false, the button is cleared and disabled.
            if (SettingsPreload.amdvce== true)
            {
                if (SettingsPreload.amdvceSet == true)
                {
                    amdAMF_bt.IsChecked = true;
                }
            }
            else if (SettingsPreload.amdvce == false)
            {
                amdAMF_bt.IsChecked = false;
                amdAMF_bt.IsEnabled = false;
            }

            // The button state is written back, so a false amdvce also turns amdvceSet off.
            SettingsPreload.amdvceSet = (bool)amdAMF_bt.IsChecked;

            // Downloader update progress and completion are reported only when AutoUpdate is
            // "true".
            if (ini.IniReadValue("Updates", "AutoUpdate") == "true")
            {
                Updates.YTDownloadEnd += new EventHandler(YTDownloadEnd);
                Updates.YTDownloadProgress += new EventHandler(YTDownloadProgress);
            }
            SettingsPreload.VideoDownloaderFormats = "";

            CreateJumpList();
            // A file to add comes after the loading steps: the galleries, ffmpeg's path and the
            // temp folder are ready by now.
            if (Application.Current.Properties["ArgumentsName"] != null)
            {
                // "/StartMinimized" and the jump list's "/open" and "/convert" are launch switches,
                // not files. Any other single argument is handed to AddFiles as one path.
                if (!new[] { "/StartMinimized", "/open", "/convert" }.Contains(Application.Current.Properties["ArgumentsName"].ToString()))
                {
                    String[] Filenames;
                    Filenames = new String[] { Application.Current.Properties["ArgumentsName"].ToString() };
                    AddFiles(Filenames);
                }
            }
            // "/open" and "/convert" come from the jump list tasks. "/convert" clicks the Convert
            // button with null event arguments.
            if (Convert.ToString(Application.Current.Properties["ArgumentsName"]) == "/open")
            {
                OpenFiles();
            }
            if (Convert.ToString(Application.Current.Properties["ArgumentsName"]) == "/convert")
            {
                ConvertButton_Click(ConvertButton, null);
            }
        }

        /// <summary>
        /// Reports completion only when the downloader was not already current. The message gets 20
        /// as its third argument, against 10 for progress messages.
        /// </summary>
        private void YTDownloadEnd(object s, EventArgs e)
        {
            if (Updates.YTUptoDate == false)
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate //runs this code on UI thread.
                {
                    ErrorMessages("Youtube letöltő frissült", "Youtube-DL Frissítve", 20);

                }));
            }
        }

        /// <summary>
        /// While the downloader is not current, each progress event shows
        /// Updates.YoutubeDownloadProgressString. Otherwise the panel is reset with empty text and
        /// 0.
        /// </summary>
        private void YTDownloadProgress(object s, EventArgs e)
        {
            if (Updates.YTUptoDate == false)
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate //runs this code on UI thread.
                {
                    ErrorMessages(Updates.YoutubeDownloadProgressString, "Youtube-DL Frissítés", 10);

                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate //runs this code on UI thread.
                {
                    ErrorMessages("", "", 0);

                }));
            }
        }

        /// <summary>
        /// Once UpdateNotify is true, later search results do nothing. Mode "1" opens the update
        /// dialog owned by the window, and mode "2" shows the version and change text in the panel.
        /// The flag is set in either mode even when no newer version exists, and any other mode
        /// leaves it false.
        /// </summary>
        private void SearchComplette(object s, EventArgs e)
        {
            if (UpdateNotify == false)
            {
                if (ini.IniReadValue("Updates", "UpdateNotify") == "1")
                {
                    UpdateNotify = true;
                    if (Updates.AviableNewVersionVienna)
                    {
                        Updates.UpdateMessange(Window.GetWindow(this));
                    }
                }
                if (ini.IniReadValue("Updates", "UpdateNotify") == "2")
                {
                    UpdateNotify = true;
                    if (Updates.AviableNewVersionVienna)
                    {
                        ErrorPanel.Visibility = System.Windows.Visibility.Visible;
                        ErrorMessages(Updates.AviableVersion + "\n" + Updates.LastVersionModify, "Frissítés elérhető!", 180);
                    }
                }
            }
        }

        /// <summary>
        /// Acts as a one-shot timer: it stops itself, hides the panel and restores the default
        /// heading text.
        /// </summary>
        private void warnclose_Tick(object sender, EventArgs e)
        {
            warnclose.Stop();
            ErrorPanel.Visibility = System.Windows.Visibility.Collapsed;
            WarningMainInfo.Text = "Hibát találtam!";
        }

        /// <summary>
        /// Each task relaunches the entry assembly with "/open" or "/convert", which a new instance
        /// reads back through ArgumentsName in UserControl_Loaded. Items added after SetJumpList
        /// take effect only through Apply at the end.
        /// </summary>
        private void CreateJumpList()
        {
            JumpList jumpList1 = new JumpList();
            JumpList.SetJumpList(System.Windows.Application.Current, jumpList1);

            {
                JumpTask jumpTask1 = new JumpTask();
                jumpTask1.Title = "Megnyitás";
                jumpTask1.Description = "Fájlok hozzáadása...";
                jumpTask1.ApplicationPath = Assembly.GetEntryAssembly().Location;
                jumpTask1.Arguments = "/open";
                jumpList1.JumpItems.Add(jumpTask1);
            }

            {
                JumpTask jumpTask2 = new JumpTask();
                jumpTask2.Title = "Konvertálás";
                jumpTask2.Description = "Konvertálás indítása.";
                jumpTask2.ApplicationPath = Assembly.GetEntryAssembly().Location;
                jumpTask2.IconResourcePath = RootPath + "\\JalsaNia.exe";
                // The convert task takes the icon at index 1 inside JalsaNia.exe under RootPath.
                jumpTask2.IconResourceIndex = 1;
                jumpTask2.Arguments = "/convert";
                jumpList1.JumpItems.Add(jumpTask2);
            }


            jumpList1.Apply();
        }

        /// <summary>
        /// Shows the given text in a message box and does nothing else.
        /// </summary>
        public void ProcessAction(string actionString)
        {
            MessageBox.Show(actionString);
        }

        /// <summary>
        /// Cuts one strip image into 16 by 16 tiles by x offset: 48 for convert, 16 for stop, 32
        /// for pause and 64 for open. The tile at x 0 is not used.
        /// </summary>
        private void TaskbarControl()
        {
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/taskbarButtons.png");
            src.EndInit();

            CroppedBitmap cropped_Convert = new CroppedBitmap();
            cropped_Convert.BeginInit();
            cropped_Convert.Source = src;
            cropped_Convert.SourceRect = new System.Windows.Int32Rect(48, 0, 16, 16);
            cropped_Convert.EndInit();

            CroppedBitmap cropped_Stop = new CroppedBitmap();
            cropped_Stop.BeginInit();
            cropped_Stop.Source = src;
            cropped_Stop.SourceRect = new System.Windows.Int32Rect(16, 0, 16, 16);
            cropped_Stop.EndInit();

            CroppedBitmap cropped_Pause = new CroppedBitmap();
            cropped_Pause.BeginInit();
            cropped_Pause.Source = src;
            cropped_Pause.SourceRect = new System.Windows.Int32Rect(32, 0, 16, 16);
            cropped_Pause.EndInit();

            CroppedBitmap cropped_Open = new CroppedBitmap();
            cropped_Open.BeginInit();
            cropped_Open.Source = src;
            cropped_Open.SourceRect = new System.Windows.Int32Rect(64, 0, 16, 16);
            cropped_Open.EndInit();

            ThumbButtonInfoCollection thumbInfoCollection = new ThumbButtonInfoCollection();
            ThumbButtonInfo thumbPlay = new ThumbButtonInfo();
            ThumbButtonInfo thumbStop = new ThumbButtonInfo();
            ThumbButtonInfo thumbpause = new ThumbButtonInfo();
            ThumbButtonInfo thumbplus = new ThumbButtonInfo();

            thumbPlay.Description = "Konvertálás";
            thumbPlay.ImageSource = cropped_Convert;
            thumbPlay.Click += new EventHandler(ThumbConvertClick);

            thumbStop.Description = "Stop";
            thumbStop.ImageSource = cropped_Stop;
            thumbStop.Click += new EventHandler(ThumbStopClick);

            thumbpause.Description = "Szünet";
            thumbpause.ImageSource = cropped_Pause;
            thumbpause.Click += new EventHandler(ThumbPauseClick);

            thumbplus.Description = "Megnyitás";
            thumbplus.ImageSource = cropped_Open;
            thumbplus.Click += new EventHandler(ThumbOpenClick);

            // The order of adding sets the order of the buttons on the taskbar thumbnail.
            thumbInfoCollection.Add(thumbPlay);
            thumbInfoCollection.Add(thumbStop);
            thumbInfoCollection.Add(thumbpause);
            thumbInfoCollection.Add(thumbplus);

            TaskBarItems.ThumbButtonInfos = thumbInfoCollection;
        }

        /// <summary>
        /// The automation peer's Invoke raises ConvertButton's click as a user click would, so the
        /// taskbar button runs the same code as the ribbon. The other three thumbnail handlers do
        /// the same for StopBt, PauseBt and QATButton2.
        /// </summary>
        private void ThumbConvertClick(object sender, EventArgs e)
        {
            var ThumbButtonWrapper = new
                System.Windows.Automation.Peers.ButtonAutomationPeer(ConvertButton);

            var invokeProv = ThumbButtonWrapper.GetPattern(
                System.Windows.Automation.Peers.PatternInterface.Invoke)
                as System.Windows.Automation.Provider.IInvokeProvider;

            invokeProv.Invoke();
        }

        private void ThumbStopClick(object sender, EventArgs e)
        {
            var ThumbButtonWrapper = new
                System.Windows.Automation.Peers.ButtonAutomationPeer(StopBt);

            var invokeProv = ThumbButtonWrapper.GetPattern(
                System.Windows.Automation.Peers.PatternInterface.Invoke)
                as System.Windows.Automation.Provider.IInvokeProvider;

            invokeProv.Invoke();
        }

        private void ThumbPauseClick(object sender, EventArgs e)
        {
            var ThumbButtonWrapper = new
                System.Windows.Automation.Peers.ButtonAutomationPeer(PauseBt);

            var invokeProv = ThumbButtonWrapper.GetPattern(
                System.Windows.Automation.Peers.PatternInterface.Invoke)
                as System.Windows.Automation.Provider.IInvokeProvider;

            invokeProv.Invoke();
        }

        private void ThumbOpenClick(object sender, EventArgs e)
        {
            var ThumbButtonWrapper = new
                System.Windows.Automation.Peers.ButtonAutomationPeer(QATButton2);

            var invokeProv = ThumbButtonWrapper.GetPattern(
                System.Windows.Automation.Peers.PatternInterface.Invoke)
                as System.Windows.Automation.Provider.IInvokeProvider;

            invokeProv.Invoke();
        }

        /// <summary>
        /// UpdateShow is called before the dialog opens. Setting Owner keeps the modal settings
        /// window tied to the main window.
        /// </summary>
        private void DownClick(object sender, RoutedEventArgs e)
        {
            SettingsWindow settings = new SettingsWindow();
            settings.UpdateShow();
            settings.Owner = Window.GetWindow(this);
            settings.ShowDialog();

        }

        /// <summary>
        /// Icon is appended to RootPath, so it must start with a slash. Tag carries the culture
        /// name used on click.
        /// </summary>
        private void LanguageAdd(string LanguageName, string Icon, string Tag)
        {
            // Creating a menuItem     
            RibbonApplicationMenuItem menuItem = new RibbonApplicationMenuItem();
            menuItem.Header = LanguageName;
            menuItem.Tag = Tag;

            menuItem.Click += LangItem_Click;
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri(RootPath + Icon);
            logo.EndInit();
            menuItem.ImageSource = logo;
            LanguageRibbonMenu.Items.Add(menuItem);
        }

        private void LangItem_Click(object sender, RoutedEventArgs e)
        {
            // After the switch, only RecentFilesLabel is refreshed here, from SetLanguage.Strings.
            SetLanguage.ChangeLanguage((sender as RibbonApplicationMenuItem).Tag.ToString());
            RecentFilesLabel.Text = SetLanguage.Strings.RecentFilesText;
        }

        /// <summary>
        /// Reads the current peak levels of RecDevice on each meter tick.
        /// </summary>
        private void VolumeMeterTimer_Tick(object sender, EventArgs e)
        {
            // PeakValues are in the range 0 to 1 and are scaled to a 0 to 100 bar. For example,
            // 0.347 gives 34.7, which rounds to 35. A one-channel device shows its one value on
            // both bars. With no capture device matched, the meter stands still.
            if (RecDevice == null)
            {
                return;
            }
            var peaks = RecDevice.AudioMeterInformation.PeakValues;
            VolumeL.Value = (int)System.Math.Round((peaks[0] * 100));
            VolumeR.Value = (int)System.Math.Round((peaks[peaks.Count > 1 ? 1 : 0] * 100));
        }

        /// <summary>
        /// Runs when the window closes: it stops encoding, closes the viewer, clears temp files and
        /// saves the sort order. The destination is written only when the box is not empty, so a
        /// blank box keeps the saved path. The preset icon and name are saved last.
        /// </summary>
        public void ClosingWindow()
        {
            EncodeTimer.Stop();
            CloseCBViewer();
            DeleteTemp();
            ini.IniWriteValue("Settings", "Sort", SortBy);
            if (TargetTb.Text != "")
                ini.IniWriteValue("Settings", "DestinationPath", TargetTb.Text);
            SettingsPreload.LastPresetSave(SelectedPresetIcon, presetsText.Content.ToString());
        }

        /// <summary>
        /// Scheme 0 sets a light blue background and full ribbon brushes for hover, pressed,
        /// checked and focused states. Scheme 1 changes only the background and border, so the
        /// other brushes keep their earlier values. Any other number changes nothing.
        /// </summary>
        private void BackgroundColors(int colorNum)
        {
            BrushConverter converter = new BrushConverter();

            if (colorNum == 0)
            {
                Color foregroundcolorConvert = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFE4ECF5");
                BGColor.Color = foregroundcolorConvert;
                BGColor2.Color = foregroundcolorConvert;
                MainRibbon.Background = (Brush)converter.ConvertFromString("#FFDFE9F5");
                MainRibbon.BorderBrush = (Brush)converter.ConvertFromString("#FFB9C9DA");

                // Each gradient runs from point (0,0) to (0,1), so it goes from top to bottom.
                LinearGradientBrush b1 = new LinearGradientBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFEFBF4"),
(Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFEBAA"),
new System.Windows.Point(0, 0),
new System.Windows.Point(0, 1));
                MainRibbon.MouseOverBackground = b1;
                MainRibbon.MouseOverBorderBrush = (Brush)converter.ConvertFromString("#FFFFB700");

                LinearGradientBrush b2 = new LinearGradientBrush(Color.FromRgb(227, 192, 133),
Color.FromRgb(243, 226, 141),
new System.Windows.Point(0, 0),
new System.Windows.Point(0, 1));
                MainRibbon.PressedBackground = b2;
                MainRibbon.PressedBorderBrush = (Brush)converter.ConvertFromString("#FFC29B29");

                LinearGradientBrush b3 = new LinearGradientBrush(Color.FromRgb(255, 220, 160),
Color.FromRgb(255, 209, 120),
new System.Windows.Point(0, 0),
new System.Windows.Point(0, 1));
                MainRibbon.CheckedBackground = b3;
                MainRibbon.CheckedBorderBrush = (Brush)converter.ConvertFromString("#FFC29B29");


                // The focused state reuses the hover gradient b1.
                MainRibbon.FocusedBackground = b1;
                MainRibbon.FocusedBorderBrush = (Brush)converter.ConvertFromString("#FFFFB700");
            }
            if (colorNum == 1)
            {
                Color foregroundcolorConvert = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF808080");
                BGColor.Color = foregroundcolorConvert;
                BGColor2.Color = foregroundcolorConvert;
                MainRibbon.Background = (Brush)Brushes.DimGray;
                MainRibbon.BorderBrush = (Brush)converter.ConvertFromString("#FFB9C9DA");
            }
        }

        /// <summary>
        /// Builds one row per history line: a wide button labelled with the file name, carrying the
        /// full path in Tag and ToolTip, and a narrow remove button whose Tag is the line index.
        /// When the history file is missing, an empty one is created instead.
        /// </summary>
        public void RecentFilesAdding()
        {
            recentFileItems.Items.Clear();
            try
            {
                if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
                {
                    List<string> linestring = File.ReadLines(RootPath + "\\Configs\\FileHistory.txt").ToList();
                    for (int recent = 0; recent < linestring.Count; recent++)
                    {
                        StackPanel recentItemGrid = new StackPanel();
                        recentItemGrid.Orientation = Orientation.Horizontal;
                        RibbonButton recentMenuItem = new RibbonButton();

                        recentMenuItem.Label = Path.GetFileName(linestring[recent]);
                        recentMenuItem.Tag = linestring[recent];
                        recentMenuItem.Height = 21;
                        recentMenuItem.ToolTip = recentMenuItem.Tag.ToString();
                        recentMenuItem.Padding = new Thickness(0, 0, 0, 0);
                        recentMenuItem.Width = 276;

                        RibbonButton recentMenuItemRemove = new RibbonButton();
                        BitmapImage removeIcon = new BitmapImage();
                        removeIcon.BeginInit();
                        removeIcon.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/historyRemoveMenuIcon.png");
                        recentMenuItemRemove.SmallImageSource = removeIcon;
                        removeIcon.EndInit();
                        recentMenuItemRemove.Width = 24;
                        recentMenuItemRemove.Height = 21;
                        recentMenuItemRemove.Tag = recent;
                        recentMenuItemRemove.ToolTip = linestring[recent];

                        // Existing files get their shell icon and open on click. Missing files
                        // show the remove picture and are disabled, yet their remove button still
                        // works.
                        if (File.Exists(linestring[recent]))
                        {
                            MainControl.SHFILEINFO shinfo = new MainControl.SHFILEINFO();
                            // SHGFI_ICON (0x100) together with SHGFI_SMALLICON (0x1) asks the
                            // shell for a small icon handle for the path.
                            SHGetFileInfo(linestring[recent], 0, ref shinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shinfo), 0x000000000 | 0x000000100 | 0x000000001);
                            ImageSource fileIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
shinfo.hIcon,
System.Windows.Int32Rect.Empty,
System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                            // The picture is a copy, so the shell's icon handle is freed.
                            DestroyIcon(shinfo.hIcon);
                            recentMenuItem.SmallImageSource = fileIcon;
                            recentMenuItem.Click += recentItem_Click;
                        }
                        else
                        {
                            BitmapImage removeimg = new BitmapImage();
                            removeimg.BeginInit();
                            removeimg.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/remove.png");
                            removeimg.EndInit();
                            recentMenuItem.SmallImageSource = removeimg;
                            recentMenuItem.IsEnabled = false;
                        }

                        recentMenuItemRemove.Click += new RoutedEventHandler(recentItemRemove_Click);

                        recentItemGrid.Children.Add(recentMenuItem);
                        recentItemGrid.Children.Add(recentMenuItemRemove);


                        recentFileItems.Items.Add(recentItemGrid);
                    }
                }
                else
                {
                    File.Create(RootPath + "\\Configs\\FileHistory.txt").Dispose();
                }
            }
            catch (Exception ew)
            {
                if (System.IO.Directory.Exists(ErrorLOGpath))
                {
                    string filename = ErrorLOGpath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    File.AppendAllText(filename, "Message :" + ew.Message + Environment.NewLine + "StackTrace :" + ew.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string linefeed = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(filename, linefeed);
                }
            }
        }

        /// <summary>
        /// Opens the clicked entry by passing its full path from Tag to AddFiles.
        /// </summary>
        private void recentItem_Click(object sender, RoutedEventArgs e)
        {
            String[] Filenames;
            Filenames = new String[] { (sender as RibbonButton).Tag.ToString() };
            AddFiles(Filenames);
        }

        private void recentItemRemove_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(RootPath + "\\Configs\\FileHistory.txt"))
            {
                // Every history line that is the ToolTip path is dropped, so repeated entries of
                // one path go together. The menu is then rebuilt from the file, which also
                // renumbers the remove buttons' Tag indexes.
                RecentItemRemove((sender as RibbonButton).ToolTip.ToString());
                recentFileItems.Items.Clear();
                RecentFilesAdding();
            }
        }

        /// <summary>
        /// Creates the vienna-encoder folder under temp and its Thumbnails and Update subfolders,
        /// skipping any that already exist.
        /// </summary>
        private void TempFolderCreate()
        {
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
        }

        /// <summary>
        /// Deletes the Thumbnails folder with its contents and the loose files directly inside
        /// vienna-encoder. The Update folder and any other subfolders stay in place.
        /// </summary>
        private void DeleteTemp()
        {
            if (Directory.Exists(temp + "\\vienna-encoder\\Thumbnails"))
            {
                Directory.Delete(temp + "\\vienna-encoder\\Thumbnails", true);
            }

            if (Directory.Exists(temp + "\\vienna-encoder"))
            {
                System.IO.DirectoryInfo di = new DirectoryInfo(temp + "\\vienna-encoder");

                foreach (System.IO.FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// A saved destination that no longer exists falls back to docs. A trailing backslash is
        /// added, so "C:\Videos" becomes "C:\Videos\".
        /// </summary>
        public void SettingsLoad()
        {
            if (ini.IniReadValue("Settings", "DestinationPath") != null)
            {
                TargetTb.Text = ini.IniReadValue("Settings", "DestinationPath");
                if (Directory.Exists(TargetTb.Text) == false)
                {
                    TargetTb.Text = docs;
                }
                if (!TargetTb.Text.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    TargetTb.Text = TargetTb.Text + "\\";
                }
            }
            // With EnableSleep set to "false", ES_CONTINUOUS with ES_SYSTEM_REQUIRED asks Windows
            // to keep the system from sleeping.
            if (ini.IniReadValue("Settings", "EnableSleep") == "false")
            {
                NativeMethods.SetThreadExecutionState(NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED);
            }
            // SortBy is read here and written back by ClosingWindow.
            SortBy = ini.IniReadValue("Settings", "Sort");
        }

        /// <summary>
        /// Fills the video and audio codec galleries from the first table of each XML file, with
        /// column 0 as the label and column 1 as the Tag. Both files are read before either gallery
        /// is filled, so a missing acodecs.xml leaves both galleries untouched and also skips
        /// ErrorCodes.xml. The failure is logged.
        /// </summary>
        public void CodecsListLoad()
        {
            try
            {
                dataSet1.ReadXml(RootPath + "\\Configs\\vcodecs.xml");
                dataSet2.ReadXml(RootPath + "\\Configs\\acodecs.xml");
                if (dataSet1.Tables != null)
                {
                    // The gallery is cleared before filling, so a repeat call does not stack items
                    // in the UI.
                    VcodecList.Items.Clear();
                    for (int count = 0; count < dataSet1.Tables[0].Rows.Count; count++)
                    {
                        DataRow dataRow = dataSet1.Tables[0].Rows[count];
                        RibbonGalleryItem VcodecListItem = new RibbonGalleryItem();
                        VcodecListItem.Content = dataRow[0].ToString();
                        VcodecListItem.Tag = dataRow[1].ToString();
                        VcodecListItem.IsEnabled = true;
                        VcodecList.Items.Add(VcodecListItem);
                    }
                }

                if (dataSet2.Tables != null)
                {
                    AcodecList.Items.Clear();
                    for (int count = 0; count < dataSet2.Tables[0].Rows.Count; count++)
                    {
                        DataRow dataRow = dataSet2.Tables[0].Rows[count];
                        RibbonGalleryItem AcodecListItem = new RibbonGalleryItem();
                        AcodecListItem.Content = dataRow[0].ToString();
                        AcodecListItem.Tag = dataRow[1].ToString();
                        AcodecListItem.IsEnabled = true;
                        AcodecList.Items.Add(AcodecListItem);
                    }
                }

                // The FFmpeg error code table is loaded only after both galleries are filled.
                FFMPEG.ErorCodeDatabase.ReadXml(RootPath + "\\Configs\\FFMpeg\\ErrorCodes.xml");
            }
            catch (Exception ew)
            {
                if (System.IO.Directory.Exists(ErrorLOGpath))
                {
                    string filename = ErrorLOGpath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    File.AppendAllText(filename, "Message :" + ew.Message + Environment.NewLine + "StackTrace :" + ew.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string linefeed = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(filename, linefeed);
                }
            }
        }

        /// <summary>
        /// Opens the help page in the system's default handler through Process.Start.
        /// </summary>
        private void HelpClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://encoder-help.example/vienna");
        }


        /// <summary>
        /// The bound command is always allowed to run.
        /// </summary>
        private void CommonCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }

}
