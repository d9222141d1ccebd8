/*
 * Holds the state that all parts of MainControl share: the Settings.ini reader, the timers, the
 * job counters, the after-jobs choice and the shell imports. The constructor sets EncodeTimer to
 * 500 ms and ClipboardTimer to 1 s, hooks up their Tick handlers, and connects the screen-area
 * window's events to the encoder's selection values. Menu handlers either build XML from the
 * current settings (ControlsWrite first, then SettingsPreload.SettingsElement) or record a value,
 * such as shutcommand, that ConvertAllFinish acts on later. The file list handlers never remove a
 * row that is encoding, and they refresh CheckedCounter and ListViewItemsCounter after any
 * removal. MainProgressbar goes through the Dispatcher, so other threads can call it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Xml.Linq;
using JalsaNia.Control;
using JalsaNia.Forms;
using NAudio.CoreAudioApi;
using ViennaConv;

namespace JalsaNia
{
    /// <summary>
    /// The main control's state, its constructor and the handlers of the file list, the
    /// application menu and the View tab.
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// Every IniReadValue call in the class reads this file, such as the Settings section keys
        /// that Converting turns into encoder options.
        /// </summary>
        Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");
        /// <summary>Folder of the Error_Vienna_Encoder_*.txt logs.</summary>
        string ErrorLOGpath = Path.GetTempPath();
        string temp = Path.GetTempPath();
        /// <summary>Output folder used when the saved destination no longer exists.</summary>
        string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        DataSet dataSet1 = new DataSet();
        DataSet dataSet2 = new DataSet();
        XDocument xdoc;
        /// <summary>
        /// Stays false until the window has loaded; asceptwBt_Unchecked clears FFMPEG.videoaspect
        /// only once this is true.
        /// </summary>
        bool LoadedWindow;
        string LastVideoContainer = "";
        bool UpdateNotify;
        /// <summary>
        /// While empty, SortList returns at once, so the up and down buttons only record a
        /// direction until a Name, Date, Time or Size button is pressed.
        /// </summary>
        string SortBy = "";
        ListSortDirection SortDirection = ListSortDirection.Ascending;
        /// <summary>The row the last list action worked on.</summary>
        ListViewItemsData ListviewObject;
        /// <summary>Sources that are web addresses: they are downloaded, not opened.</summary>
        List<string> URLList = new List<string> { "http://", "https://" };

        // MediaInfo parameter names; Configs\MediaInfo.txt can override them (MediaInfoSwitch).
        string MedInfoVCod = "Codec";
        string MedInfoVBitr = "BitRate/String";
        string MedInfoVScan = "ScanType";
        string MedInfoACod = "Format";
        string MedInfoABitr = "BitRate/String";
        string MedInfoACh = "Channel(s)/String";
        string MedInfoDur = "Duration/String3";
        string MedInfoCover = "Cover";

        /// <summary>
        /// CPUTimer_Tick calls NextValue on this counter, so it must be created before CPUTimer
        /// ticks, or the tick throws a NullReferenceException.
        /// </summary>
        PerformanceCounter cpuCounter;
        DispatcherTimer CPUTimer = new DispatcherTimer();
        DispatcherTimer VolumeMeter = new DispatcherTimer();
        DispatcherTimer RecordingTimer = new DispatcherTimer();
        DispatcherTimer JoinTimer = new DispatcherTimer();
        /// <summary>
        /// Converting starts it only when it has started at least one row, and ConvertAllFinish
        /// stops it after the last job.
        /// </summary>
        DispatcherTimer EncodeTimer = new DispatcherTimer();
        /// <summary>
        /// Runs only while InitCBViewer has started it and until CloseCBViewer stops it.
        /// </summary>
        DispatcherTimer ClipboardTimer = new DispatcherTimer();
        DispatcherTimer warnclose = new DispatcherTimer();
        MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
        MMDevice RecDevice;

        /// <summary>The hosting window's taskbar item, set by Win7 and NormalWindow.</summary>
        public TaskbarItemInfo TaskBarItems;

        bool ytIsAudio;
        int YDstartCheck;
        string YTURL;
        string CalcFileSize = "";
        bool VideoJoinButton;
        /// <summary>
        /// Restarted by Converting and shown by each EncodeTimer tick in TimerLabel.
        /// ConvertAllFinish copies it into alltimes for the done dialog and then resets it.
        /// </summary>
        Stopwatch elapsedTime = new Stopwatch();
        TimeSpan alltimes;
        /// <summary>After the jobs: 0 nothing, 1 shut down, 2 restart, 3 lock, 4 hibernate, 5 sleep, 6 close.</summary>
        int shutcommand;
        /// <summary>
        /// While true, RowEnd neither marks a row done nor starts queued rows, and ConvertAllFinish
        /// skips the after-jobs action and the dialog. ConvertAllFinish then sets it back to false.
        /// </summary>
        bool UserAbort;
        bool AllFinish;
        int pass;
        /// <summary>Rows started by the current Convert.</summary>
        int listChecked;
        /// <summary>
        /// StartQueued stops starting rows once this many are encoding. With 999 every checked row
        /// starts at once. With 2 and five checked rows, two start, and each RowEnd starts the next
        /// one.
        /// </summary>
        int EncodingMaxCount = 999;
        int listcount;
        int checkedcounter;

        /// <summary>
        /// When asked for an icon, the handle it returns belongs to the caller and is released with
        /// DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Sequential layout in the Win32 field order. cbSize must hold the size of the struct,
        /// which FilePropertiesContextmenu fills in with Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        public MainControl()
        {
            InitializeComponent();
            ViewContent();
            // The progress of each running job reaches its row and the status bar twice a second.
            EncodeTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            EncodeTimer.Tick += EncodeTimer_Tick;
            ClipboardTimer.Interval = new TimeSpan(0, 0, 1);
            ClipboardTimer.Tick += ClipboardTimer_Tick;
            // Every move or resize of the screen-area window rewrites FFMPEG's selection offset
            // and size, so a recording uses the last reported area.
            CaptureSelection.XYPosition += CaptureSelection_XYPosition;
            CaptureSelection.HWPosition += CaptureSelection_HWPosition;
        }

        #region Application menu
        private void FileAddRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            OpenFiles();
        }

        /// <summary>
        /// Saves the current settings under a name as a new preset of Configs\presets.xml.
        /// </summary>
        private void CustSaveRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            // Only button1 sets save. Closing the window any other way, or leaving the name empty,
            // writes nothing.
            CustomPreset frm = new CustomPreset();
            frm.Owner = Window.GetWindow(this);
            frm.label1.Content = "Előbeállítás neve:";
            frm.button1.Content = "Mentés";
            frm.button2.Content = "Mégse";
            bool save = false;
            frm.button1.Click += (s, a) => save = true;
            frm.ShowDialog();
            if (save && frm.textBox1.Text != "")
            {
                // ControlsWrite runs before SettingsElement builds the element, the same order
                // SetExportRibbonMenu_Click keeps.
                ControlsWrite();
                XElement preset = SettingsPreload.SettingsElement("PresetList", SelectedPresetIcon, frm.textBox1.Text);
                // The settings window lists the presets of type Custom for removal.
                preset.Element("PresetName").Add(new XAttribute("Type", "Custom"));
                preset.Add(new XElement("Favourite", "false"));
                // The whole presets file is loaded, the new preset is appended to its root and the
                // file is written back. The preset name then shows in presetsText.
                XDocument presets = XDocument.Load(RootPath + "\\Configs\\presets.xml");
                presets.Root.Add(preset);
                presets.Save(RootPath + "\\Configs\\presets.xml");
                presetsText.Content = frm.textBox1.Text;
            }
        }

        /// <summary>
        /// Writes the current settings to a file that the import (SettingsImport) reads back.
        /// </summary>
        private void SetExportRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFile = new Microsoft.Win32.SaveFileDialog();
            saveFile.Filter = "Xml Fájl|*.xml|Minden fájl (*.*)|*.*";
            if (saveFile.ShowDialog() == true)
            {
                ControlsWrite();
                // Same element builder as a preset, but the root is named CustomSettings and
                // carries the name now shown in presetsText.
                new XDocument(SettingsPreload.SettingsElement("CustomSettings", SelectedPresetIcon, Convert.ToString(presetsText.Content))).Save(saveFile.FileName);
            }
        }

        private void SettingsRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowSettings(false);
        }

        private void AboutRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowSettings(true);
        }

        /// <summary>
        /// With about set, the same settings dialog opens after AboutShow has been called on it.
        /// </summary>
        private void ShowSettings(bool about)
        {
            SettingsWindow settings = new SettingsWindow();
            settings.ClearRecent += RecentFilesAdding;
            if (about)
            {
                settings.AboutShow();
            }
            settings.Owner = Window.GetWindow(this);
            settings.ShowDialog();
        }

        /// <summary>
        /// Each of these items only records a choice. ConvertAllFinish acts on it after the last
        /// job unless the user aborted, and 6 closes the window without the done dialog.
        /// </summary>
        private void MenuShutdown_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 1;
        }

        private void MenuReboot_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 2;
        }

        private void MenuLogout_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 3;
        }

        private void MenuHibernate_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 4;
        }

        private void MenuSleep_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 5;
        }

        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 6;
        }

        private void MenuNothing_Click(object sender, RoutedEventArgs e)
        {
            shutcommand = 0;
        }
        #endregion

        #region Video and Audio tab options
        /// <summary>
        /// CodecsLabels blanks the video codec and bitrate of the summary while
        /// FFMPEG.disable_video is set.
        /// </summary>
        private void videodisabledCb_Checked(object sender, RoutedEventArgs e)
        {
            MusicFiles(true);
            CodecsLabels();
        }

        private void videodisabledCb_Unchecked(object sender, RoutedEventArgs e)
        {
            MusicFiles(false);
            CodecsLabels();
        }

        /// <summary>
        /// Asks for a text in the CustomVbitrate window; empty when nothing was typed.
        /// </summary>
        private string AskValue(string title, string label)
        {
            // The dialog result is not checked, so however the window is closed, the typed text is
            // returned trimmed.
            CustomVbitrate frm = new CustomVbitrate();
            frm.Owner = Window.GetWindow(this);
            frm.Title = title;
            frm.label1.Content = label;
            frm.ShowDialog();
            return frm.textBox1.Text.Trim();
        }

        /// <summary>
        /// A custom size, as "width:height", is both the resolution and the aspect ratio that
        /// ControlsWrite takes from this item's Tag; "0x0 " means none.
        /// </summary>
        private void screenCustomBt_Selected(object sender, RoutedEventArgs e)
        {
            // Typing 1280:720 puts "1280:720" into the Tag, the selected value, the item's text
            // and FFMPEG.Resolution.
            string size = AskValue("Egyéni méret", "Méret (szélesség:magasság):");
            if (size != "")
            {
                screenCustomBt.Tag = size;
                ResolutionSel.SelectedValue = size;
                screenCustomBt.Content = size;
                FFMPEG.Resolution = size;
            }
            else
            {
                // An empty answer stores the same none-marker that asceptwBt_Unchecked writes and
                // selects the original resolution again.
                screenCustomBt.Tag = "0x0 ";
                ResolutionSel.SelectedItem = screenoriginalBt;
            }
        }

        /// <summary>
        /// The typed kbps value becomes "2500k" in Tag and "2500 kbps" on screen, the form the
        /// settings import turns back into the bitrate.
        /// </summary>
        private void CustomVBitrate_Selected(object sender, RoutedEventArgs e)
        {
            // Typing 3000 gives Tag and FFMPEG.VBitrate "3000k" and the item and summary text
            // "3000 kbps"; CodecsLabels then shows it.
            string kbps = AskValue("Custom Video Bitrate", "Video bitrate (kbps):");
            if (kbps != "")
            {
                CustomVBitrate.Tag = kbps + "k";
                VBitrateSel.SelectedValue = kbps + "k";
                CustomVBitrate.Content = kbps + " kbps";
                FFMPEG.VBitrate = kbps + "k";
                SettingsPreload.VBitrateName = kbps + " kbps";
                CodecsLabels();
            }
            else
            {
                // Back to 2500 kbps, the listed bitrate of the shipped settings.
                Select(VBitrateSel, 4);
            }
        }

        /// <summary>
        /// Choosing an aspect writes it into screenCustomBt.Tag as well, so it replaces any custom
        /// size stored there. Only the pressed button stays checked.
        /// </summary>
        private void SetAspect(string aspect, RibbonToggleButton pressed)
        {
            foreach (RibbonToggleButton button in new[] { asceptwBt, asceptsBt, asceptcusBt })
            {
                if (button != pressed)
                {
                    button.IsChecked = false;
                }
            }
            screenCustomBt.Tag = aspect;
            FFMPEG.videoaspect = aspect;
        }

        private void asceptwBt_Checked(object sender, RoutedEventArgs e)
        {
            SetAspect("16:9", asceptwBt);
        }

        private void asceptsBt_Checked(object sender, RoutedEventArgs e)
        {
            SetAspect("4:3", asceptsBt);
        }

        private void asceptcusBt_Checked(object sender, RoutedEventArgs e)
        {
            // An empty answer unchecks this button but leaves the other two as they were, since
            // only SetAspect unchecks them.
            string aspect = AskValue("Egyéni képarány", "Képarány (például 21:9):");
            if (aspect != "")
            {
                SetAspect(aspect, asceptcusBt);
            }
            else
            {
                asceptcusBt.IsChecked = false;
            }
        }

        private void asceptwBt_Unchecked(object sender, RoutedEventArgs e)
        {
            // The none-marker is written only when all three aspect buttons are off, so unchecking
            // one while switching to another changes nothing.
            if (asceptwBt.IsChecked != true && asceptsBt.IsChecked != true && asceptcusBt.IsChecked != true)
            {
                screenCustomBt.Tag = "0x0 ";
                // While settings load, the loaded aspect stands: ControlLoad unchecks 16:9 before it checks 4:3.
                if (LoadedWindow == true)
                {
                    FFMPEG.videoaspect = "0x0 ";
                }
            }
        }

        /// <summary>
        /// The summary of the chosen container, codecs and bitrates beside the preset.
        /// </summary>
        private void CodecsLabels()
        {
            SVContainerLb.Content = SettingsPreload.ContainerName;
            SVCodecsLb.Content = FFMPEG.disable_video ? "" : SettingsPreload.VcodecsName;
            SVBitrateLb.Content = FFMPEG.disable_video ? "" : SettingsPreload.VBitrateName;
            SACodecsLb.Content = SettingsPreload.AcodecsName;
            SABitrateLb.Content = SettingsPreload.ABitrateName;
        }
        #endregion

        #region View tab
        /// <summary>
        /// Sorts the list by SortBy (Name, Date, Time or Size) in SortDirection.
        /// </summary>
        private void SortList()
        {
            // Each key is computed per row. OrderBy is stable, so rows with equal keys keep their
            // order from before.
            Func<ListViewItemsData, IComparable> key;
            switch (SortBy)
            {
                // Web addresses have no file date or size: they sort first.
                case "Date": key = row => row.ItemModify != null ? DateTime.Parse(row.ItemModify) : DateTime.MinValue; break;
                case "Time": key = row => row.OutTime; break;
                // A size text such as "12.5 MB" gives the key 12.5.
                case "Size": key = row => row.ListFileSizeLbl2 != null ? double.Parse(row.ListFileSizeLbl2.Split(' ')[0]) : 0; break;
                case "Name": key = row => row.ItemsName; break;
                default: return;
            }
            // The rows are copied before Items.Clear, and then added back in the new order, since
            // listView1 holds its rows in Items directly.
            List<ListViewItemsData> rows = listView1.Items.Cast<ListViewItemsData>().ToList();
            rows = SortDirection == ListSortDirection.Ascending ? rows.OrderBy(key).ToList() : rows.OrderByDescending(key).ToList();
            listView1.Items.Clear();
            rows.ForEach(row => listView1.Items.Add(row));
        }

        /// <summary>
        /// A direction click sorts again with the current key at once.
        /// </summary>
        private void ShortUp_Click(object sender, RoutedEventArgs e)
        {
            SortDirection = ListSortDirection.Ascending;
            SortList();
        }

        private void ShortDown_Click(object sender, RoutedEventArgs e)
        {
            SortDirection = ListSortDirection.Descending;
            SortList();
        }

        private void ShortName_Click(object sender, RoutedEventArgs e)
        {
            SortBy = "Name";
            SortList();
        }

        private void ShortDate_Click(object sender, RoutedEventArgs e)
        {
            SortBy = "Date";
            SortList();
        }

        private void ShortTime_Click(object sender, RoutedEventArgs e)
        {
            SortBy = "Time";
            SortList();
        }

        private void ShortSize_Click(object sender, RoutedEventArgs e)
        {
            SortBy = "Size";
            SortList();
        }

        /// <summary>
        /// 0 and 1 select the colour scheme through BackgroundColors.
        /// </summary>
        private void ColorDefault_Click(object sender, RoutedEventArgs e)
        {
            BackgroundColors(0);
        }

        private void ColorGray_Click(object sender, RoutedEventArgs e)
        {
            BackgroundColors(1);
        }

        // Nothing in the program says what these View tab buttons do.
        private void View5_Click(object sender, RoutedEventArgs e) { }
        private void View6_Click(object sender, RoutedEventArgs e) { }
        private void View7_Click(object sender, RoutedEventArgs e) { }
        private void View8_Click(object sender, RoutedEventArgs e) { }
        private void View9_Click(object sender, RoutedEventArgs e) { }
        private void View11_Click(object sender, RoutedEventArgs e) { }
        private void View12_Click(object sender, RoutedEventArgs e) { }
        #endregion

        #region Output folder
        /// <summary>
        /// Nothing happens when the output folder no longer exists.
        /// </summary>
        private void Jump_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(TargetTb.Text))
            {
                Process.Start("explorer.exe", "\"" + TargetTb.Text + "\"");
            }
        }

        private void TargetBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The browser opens at the current output folder.
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.SelectedPath = TargetTb.Text;
            if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The downloader and the encoder append the file name straight to this text.
                TargetTb.Text = folder.SelectedPath.EndsWith("\\") ? folder.SelectedPath : folder.SelectedPath + "\\";
            }
        }
        #endregion

        #region File list
        private void MFileAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenFiles();
        }

        private void listView1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops show the copy cursor; anything else is refused.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void listView1_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The drop hands AddFiles the dropped paths as they are.
                AddFiles((string[])e.Data.GetData(DataFormats.FileDrop));
            }
        }

        /// <summary>
        /// A click on the empty list opens files, except on the Download tab.
        /// </summary>
        private void listView1_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // On the Download tab the list is filled from web addresses, so a click there opens no
            // file dialog.
            if (!DownloadTab.IsSelected && listView1.Items.Count == 0)
            {
                OpenFiles();
            }
        }

        /// <summary>
        /// A click beside the rows clears the selection.
        /// </summary>
        private void listView1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ContainerFromElement returns null when the click was not inside a row's container.
            if (ItemsControl.ContainerFromElement(listView1, (DependencyObject)e.OriginalSource) == null)
            {
                listView1.SelectedItem = null;
            }
        }

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared, for example by listView1_MouseDown.
            ListviewObject = listView1.SelectedItem as ListViewItemsData;
        }

        private void RemoveListItemContexMenu(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because removing rows changes SelectedItems while it
            // is being walked. Running rows are skipped, so RowEnd still finds them.
            foreach (ListViewItemsData row in listView1.SelectedItems.Cast<ListViewItemsData>().ToList())
            {
                if (!row.IsEncoding)
                {
                    listView1.Items.Remove(row);
                }
            }
            // Both counters are refreshed after the removal, so the labels and the start hint
            // match the list.
            CheckedCounter();
            ListViewItemsCounter();
        }

        private void MClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Rows being encoded stay, as with RemoveListItemContexMenu: their end is still to come.
            foreach (ListViewItemsData row in listView1.Items.Cast<ListViewItemsData>().Where(r => !r.IsEncoding).ToList())
            {
                listView1.Items.Remove(row);
            }
            CheckedCounter();
            ListViewItemsCounter();
        }

        /// <summary>
        /// Renames the output file of the selected row.
        /// </summary>
        private void MRename_Click(object sender, RoutedEventArgs e)
        {
            // TextAvailable fires only on OK. StartRow builds the output path from TargetTb.Text
            // plus ItemsName when a job starts, so a new name applies to the next start, not to a
            // job already running.
            ListViewItemsData row = listView1.SelectedItem as ListViewItemsData;
            if (row != null)
            {
                FileRename rename = new FileRename(row.ItemsName);
                rename.Owner = Window.GetWindow(this);
                rename.TextAvailable += name => row.ItemsName = name;
                rename.ShowDialog();
            }
        }

        private void MSourceFolder_Click(object sender, RoutedEventArgs e)
        {
            ListViewItemsData row = listView1.SelectedItem as ListViewItemsData;
            if (row != null)
            {
                // Explorer's /select switch opens the folder with the source file highlighted.
                Process.Start("explorer.exe", "/select,\"" + row.SourceFilePath + "\"");
            }
        }

        /// <summary>
        /// Opens the shell's properties dialog of the selected row's source file.
        /// </summary>
        private void FilePropertiesContextmenu_Click(object sender, RoutedEventArgs e)
        {
            ListViewItemsData row = listView1.SelectedItem as ListViewItemsData;
            if (row != null)
            {
                SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
                info.cbSize = Marshal.SizeOf(info);
                info.lpVerb = "properties";
                info.lpFile = row.SourceFilePath;
                // 5 is SW_SHOW: the properties dialog opens in its normal state.
                info.nShow = 5;
                // SEE_MASK_INVOKEIDLIST: the verb comes from the file's shell menu.
                info.fMask = 0x0000000C;
                ShellExecuteEx(ref info);
            }
        }

        /// <summary>
        /// The number of files, and the start hint while the list is empty.
        /// </summary>
        private void ListViewItemsCounter()
        {
            // Three rows, for example, show "3 fájl"; an empty list also brings up the start hint.
            countLabel.Content = listView1.Items.Count + " fájl";
            ListBorderVisible(listView1.Items.Count == 0);
        }

        private void ListBorderVisible(bool visible)
        {
            GetStart.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The taskbar mirrors the bar as a fraction from 0 to 1, and a value of 0 clears its
        /// progress state. EncodeTimer_Tick keeps Maximum at 100.
        /// </summary>
        private void progressBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (TaskBarItems != null)
            {
                TaskBarItems.ProgressState = progressBar1.Value > 0 ? TaskbarItemProgressState.Normal : TaskbarItemProgressState.None;
                TaskBarItems.ProgressValue = progressBar1.Value / progressBar1.Maximum;
            }
        }

        /// <summary>
        /// value is the sum of count jobs' progress; the bar shows their average. Safe to call
        /// from the encoder's and the downloader's output threads.
        /// </summary>
        private void MainProgressbar(double value, int count)
        {
            // Two jobs at 40% and 80% give value 120 and count 2, so the bar shows 60. A count of
            // 0 shows 0 and avoids a division by zero, which ConvertAllFinish uses to clear the
            // bar.
            Dispatcher.BeginInvoke(new Action(() => progressBar1.Value = count > 0 ? value / count : 0));
        }

        private void CPUTimer_Tick(object sender, EventArgs e)
        {
            // A rate counter's first NextValue reads 0. The cast drops the fraction, so 37.8 shows
            // as "CPU: 37%", while the meter gets the exact value.
            float usage = cpuCounter.NextValue();
            CPULabel.Content = "CPU: " + (int)usage + "%";
            CPUMeter.Value = usage;
        }
        #endregion
    }
}
