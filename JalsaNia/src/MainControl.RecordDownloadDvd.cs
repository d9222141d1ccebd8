/*
 * Runs the screen-capture, URL-download and DVD parts of the main control, all through shared
 * static settings on FFMPEG, Youtube, DVDCreate and SettingsPreload. Screen capture copies the
 * ribbon choices into FFMPEG, asks for a target file, then starts the recorder, the volume meter
 * and a timer. A URL goes into listView1 as a placeholder row, and a Youtube info query later
 * fills that row in on the UI thread. MediaDownload starts one download per checked row; progress
 * events update the rows by download ID, and end events mark rows done and show a dialog once
 * every download has finished. DVD creation reads its target from DVDPath and polls DVDCreate's
 * static state once a second.
 */
using System.Windows.Controls.Ribbon;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using NAudio.CoreAudioApi;
using ViennaConv;
using JalsaNia.Forms;
using JalsaNia.Control;
using ViennaEncoderYoutube;

namespace JalsaNia {
    /// <summary>
    /// MainControl.xaml interakciós logikája
    /// </summary>
    public partial class MainControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Copies the codec choices into FFMPEG, matches the save dialog's filter to the codec, and
        /// only after the user confirms does it pick the audio device, start recording and switch
        /// the buttons, meter and timer into capture mode.
        /// </summary>
        private void recCapStart_Click(object sender, RoutedEventArgs e)
        {
            CaptureSelection CpSelect = new CaptureSelection();
            CpSelect.Show();
            // Codec Video
            FFMPEG CpFFMPEG = new FFMPEG();
            // These members are set through the type name, so they are static and shared by every
            // FFMPEG instance, including the one recCapStop_Click creates to stop the capture.
            FFMPEG.VideoRecBitrate = VRecBitrateSel.SelectedValue.ToString();
            FFMPEG.VideoRecCodecs = VRecCodecSel.SelectedValue.ToString();
            // Convert.ToString turns a null selection into an empty string instead of throwing;
            // only the exact placeholder text disables audio, so an empty selection leaves audio
            // enabled.
            if (Convert.ToString(ARecSel.SelectedValue) == "<Nincs Kiválasztva>")
            { 
                FFMPEG.VideoRecAudioDisable = true;
            }
            else
            {
                FFMPEG.VideoRecAudioDisable = false;
            }
            // Save Video
            Microsoft.Win32.SaveFileDialog CapSaveDlg = new Microsoft.Win32.SaveFileDialog();
            // Five filter entries; FilterIndex counts from 1, so the checks below map h264 to 1,
            // libx265 to 2, mpeg4 to 3, libx264 to 4 (the Matroska entry) and the DIVX tagged
            // mpeg4 to 5.
            CapSaveDlg.Filter = "H.264 Avi videó (*.avi)|*.avi|H.265 Avi videó (*.avi)|*.avi|Mpeg 4 (*.mp4)|*.mp4|Matroska file format (*.mkv)|*.mkv|Divix videó (*.avi)|*.avi";
            // The checks are independent and at most one can match; any other codec leaves the
            // dialog's default filter in place.
            if (VRecCodecSel.SelectedValue.ToString() == "h264")
            {
                CapSaveDlg.FilterIndex = 1;
            }
            if (VRecCodecSel.SelectedValue.ToString() == "libx265")
            {
                CapSaveDlg.FilterIndex = 2;
            }
            if (VRecCodecSel.SelectedValue.ToString() == "mpeg4")
            {
                CapSaveDlg.FilterIndex = 3;
            }
            if (VRecCodecSel.SelectedValue.ToString() == "libx264")
            {
                CapSaveDlg.FilterIndex = 4;
            }
            if (VRecCodecSel.SelectedValue.ToString() == "mpeg4 -vtag DIVX")
            {
                CapSaveDlg.FilterIndex = 5;
            }
            // ShowDialog returns a nullable bool, and only true starts recording; on cancel the
            // FFMPEG settings above stay set but nothing is recorded.
            if (CapSaveDlg.ShowDialog() == true)
            {
                //Audio record source
                var RecDevices = devEnum.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                // The device match is a prefix match: each friendly name is cut to the length of
                // the selected text before comparing, so a selection of "Line In" matches "Line In
                // (USB)". The loop doesn't break, so the last matching device wins, and RecDevice
                // keeps its old value if none match.
                for (int i = 0; i < RecDevices.Count; i++)
                {
                    var device = RecDevices[i];
                    var friendName = device.FriendlyName;
                    // Math.Min keeps Substring in range when the friendly name is shorter than the
                    // selected text.
                    friendName = friendName.Substring(0, Math.Min(friendName.Length, ARecSel.SelectedValue.ToString().Length));
                    if (friendName == ARecSel.SelectedValue.ToString())
                    {
                        RecDevice = RecDevices[i];
                    }
                }
                // Record
                CpFFMPEG.ScreenRecord(CapSaveDlg.FileName, VRecInputSel.SelectedValue.ToString(), ARecSel.SelectedValue.ToString(), VRecFpsSel.SelectedValue.ToString());
                // While capturing, only the capture stop button is enabled, so neither a normal
                // recording nor a second capture can start; recCapStop_Click restores these
                // states.
                recStart.IsEnabled = false;
                recStop.IsEnabled = false;
                recCapStart.IsEnabled = false;
                recCapStop.IsEnabled = true;
                // Volumemeter & Timer set and start
                VolumeMeter.Start();
                // The tick handler is attached on every confirmed start and the timer fires every
                // 200 ms, five times a second.
                RecordingTimer.Tick += new EventHandler(RecordingTimer_Tick);
                RecordingTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                RecordingTimer.Start();
                RecordingStateText.Text = "Képernyőrögzítés!";
            }
        }

        /// <summary>
        /// Stops the capture through a new FFMPEG instance, restores the button states except
        /// recStop, stops the meter and timer, and zeroes both level bars.
        /// </summary>
        private void recCapStop_Click(object sender, RoutedEventArgs e)
        {
            FFMPEG CpFFMPEGStop = new FFMPEG();
            CpFFMPEGStop.VideoRecStop();
            recStart.IsEnabled = true;
            recStop.IsEnabled = false;
            recCapStart.IsEnabled = true;
            recCapStop.IsEnabled = false;
            VolumeMeter.Stop();
            RecordingTimer.Stop();
            RecordingStateText.Text = "Leállítva";
            VolumeL.Value = 0;
            VolumeR.Value = 0;
        }

        /// <summary>
        /// Sets the static copyvideocodecs flag on FFMPEG, so the checkbox state applies to every
        /// FFMPEG instance.
        /// </summary>
        private void originalcodecsCb_Checked(object sender, RoutedEventArgs e)
        {
            FFMPEG.copyvideocodecs = true;
        }

        /// <summary>
        /// Clears the same static flag that originalcodecsCb_Checked sets.
        /// </summary>
        private void originalcodecsCb_Unchecked(object sender, RoutedEventArgs e)
        {
            FFMPEG.copyvideocodecs = false;
        }

        /// <summary>
        /// The clicked menu item's Tag holds the URL; a sender that is not a RibbonMenuItem, or a
        /// null Tag, throws here.
        /// </summary>
        private void YoutubeRibbonClick(object sender, RoutedEventArgs e)
        {
            string YURL = (sender as RibbonMenuItem).Tag.ToString();
            FirstURLADD(YURL);
        }

        /// <summary>
        /// URL feldolgozás
        /// </summary>
        /// <param name="url">URL</param>
        private void FirstURLADD(string url)
        {
            // The static thumbnail flag is set before the Youtube instance is made, so the info
            // query below sees it.
            Youtube.IsThumbnail = true;
            Youtube yt = new Youtube();
            // Rejects a URL already in the list by exact comparison with each row's
            // SourceFilePath; a duplicate shows a 10-second notice and returns before any row is
            // added or any query starts.
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];
                if (ListviewObject != null && url == ListviewObject.SourceFilePath)
                {
                    ErrorMessages(url, "A link már hozzá van adva", 10);
                    return;
                }
            }
            // Statusikon ALAP
            string statimg = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";
            // Initcialize Thumbnail ALAP
            string thumbnail = "pack://application:,,,/ViennaResources;Component/Images/URLThumb.png";
            // Items name = URL
            string numbers = url;
            // Idő 0 - ra álltás
            string TimeNumbers = "0:00";
            // Fájlméret / audio méret
            string outfilesize;
            // An empty format string means the original format, shown as "Eredeti"; MediaDownload
            // applies the same rule when it sets IsOriginal.
            if (SettingsPreload.VideoDownloaderFormats == "")
            {
                outfilesize = "Eredeti";
            }
            else { outfilesize = SettingsPreload.VideoDownloaderFormats; }
            // The spinner image stays on the row until YoutubeURLAdd clears loadingCircle once the
            // info arrives.
            BitmapImage loadingCircleBM = new BitmapImage();
            loadingCircleBM.BeginInit();
            loadingCircleBM.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/loading_circle24.png");
            loadingCircleBM.EndInit();

            string outtimelbl = TimeNumbers;
            // The placeholder row uses the URL as ItemsName, and YoutubeURLAdd later finds the row
            // by ItemsName == URL, so the row must keep this name until the info arrives. Setting
            // ListCheck to "True" selects the row for MediaDownload.
            listView1.Items.Add(new ListViewItemsData
            {
                ItemsName = numbers,
                SourceFilePath = url,
                ListImage_Thumbnail = thumbnail,
                ListTimeLbl = TimeNumbers,
                FullDurationTime = outtimelbl,
                ElapsedTime = "00:00:00",
                RemainTime = "00:00:00",
                Percent = "0%",
                IsEncoding = false,
                IsPaused = false,
                listCutButtonVis = "Hidden",
                listStartIcovis = "Hidden",
                listEndIcovis = "Hidden",
                listVidIcovis = "Hidden",
                listAudIcovis = "Hidden",
                listFileIcovis = "Visible",
                listOuttimeIcovis = "Hidden",
                ListOutFileSizeLbl = outfilesize,
                ListFileSizeLbl = "Várj!",
                StatusIcon = statimg,
                ListCheck = "True",
                SubtitleAddLB = "Letöltési formátum:",
                loadingCircle = loadingCircleBM

            });
            // Refreshes the checked and total counters right after the row is added.
            CheckedCounter();
            ListViewItemsCounter();

            // Each call makes a new Youtube instance and attaches its own info handler, before
            // the query can end.
            yt.YouTubeInfoEnd += new EventHandler<ViennaEncoderYoutube.Youtube.ListEventArgs>(YoutubeInfoEvent);
            // videó infó betöltése
            yt.VideoInfo(url);
            // YTURL holds the most recently added URL.
            YTURL = url;
        }

        /// <summary>
        /// Video beillesztése
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YoutubeURLBt_Click(object sender, RoutedEventArgs e)
        {
            // Only a click raised by the button itself is handled, not one routed up from a child
            // element; the button's Tag holds the URL.
            if (sender == e.Source)
            {
                string YURL = YoutubeURLBt.Tag.ToString();
                FirstURLADD(YURL);
            }
        }
        /// <summary>
        /// Video Info adatfeldolgozás/URL változás
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        void YoutubeInfoEvent(object s, ViennaEncoderYoutube.Youtube.ListEventArgs e)
        {
            string urls = ViennaEncoderYoutube.Youtube.Infodata[e.Data][0];
            string videoThumb = "";
            string videoduration = "";
            string videoname = "";
            if (ViennaEncoderYoutube.Youtube.Infodata[e.Data].Count >= 2)
            {
                videoname = ViennaEncoderYoutube.Youtube.Infodata[e.Data][1];
            }
            if (ViennaEncoderYoutube.Youtube.Infodata[e.Data].Count >= 3)
            {
                if (ViennaEncoderYoutube.Youtube.Infodata[e.Data][2].StartsWith("http://") || ViennaEncoderYoutube.Youtube.Infodata[e.Data][2].StartsWith("https://"))
                {
                    videoThumb = ViennaEncoderYoutube.Youtube.Infodata[e.Data][2];
                }
                else
                {
                    videoduration = ViennaEncoderYoutube.Youtube.Infodata[e.Data][2];
                }
            }
            if (ViennaEncoderYoutube.Youtube.Infodata[e.Data].Count >= 4)
            {
                videoThumb = ViennaEncoderYoutube.Youtube.Infodata[e.Data][3];
            }
            // BeginInvoke runs the list update on the UI thread whichever thread raised the event,
            // and the values are captured into locals first.
            Dispatcher.BeginInvoke(new ThreadStart(() => YoutubeURLAdd( urls, videoname, videoduration, videoThumb)));
        }
        /// <summary>
        /// Youtube URL videók hozzáadása a listához
        /// </summary>
        /// <param name="URL"></param>
        /// <param name="videoName"></param>
        /// <param name="videoDuration"></param>
        /// <param name="videoThumb"></param>
        private void YoutubeURLAdd(string URL, string videoName, string videoDuration, string videoThumb)
        {
            // The loop runs backwards so that RemoveAt(i) only shifts rows already visited. Any
            // row whose SourceFilePath has no http or https scheme, such as a local file from
            // conversion mode, is dropped.
            if (listView1.Items.Count > 0)
            {
                for (int i = listView1.Items.Count - 1; i >= 0; i--)
                {
                    bool no = false;
                    ListviewObject = (ListViewItemsData)listView1.Items[i];
                    if (ListviewObject != null)
                    {
                        if (!ListviewObject.SourceFilePath.StartsWith("http://") && !no && !ListviewObject.SourceFilePath.StartsWith("https://"))
                        {
                            listView1.Items.RemoveAt(i);
                            no = true;
                        }
                        // Only a row still holding its placeholder name (the URL) is updated; once
                        // renamed, it no longer matches. The name and duration take the received
                        // values even when empty, and only the thumbnail keeps the default image
                        // when none arrived.
                        if (ListviewObject.ItemsName == URL)
                        {
                            // Thumbnail Initiate
                            string statimg = "pack://application:,,,/ViennaResources;Component/Images/URLThumb.png";
                            // Videoname Initiate
                            string name = URL;
                            // Duration Initiate
                            string duration = "0:00:00";
                            // Initcialize Thumbnail
                            if (videoThumb != "")
                            {
                                statimg = videoThumb;
                            }
                            name = videoName;
                            duration = videoDuration;
                            ListviewObject.FullDurationTime = duration;
                            ListviewObject.ItemsName = name;
                            ListviewObject.ListImage_Thumbnail = statimg;
                            ListviewObject.ListTimeLbl = duration;
                            // Clearing loadingCircle removes the spinner set in FirstURLADD, and
                            // the status goes back to waiting until a download starts.
                            ListviewObject.loadingCircle = null;
                            ListviewObject.ListFileSizeLbl = "";
                            ListviewObject.MetaData = "Hidden";
                            ListviewObject.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";
                        }
                    }
                }
                // Refresh redraws the rows from the changed item properties, then the item counter
                // is updated.
                listView1.Items.Refresh();
                ListViewItemsCounter();
            }
        }
        /// <summary>
        /// Letöltés és konvertálás indítása
        /// </summary>
        private void MediaDownload()
        {
            // YDstartCheck counts the downloads started in this run; MainProgressbar gets it
            // alongside the summed percentages, and YTEnd resets it once all downloads finish.
            YDstartCheck = 0;
            Youtube.IsThumbnail = true;
            Youtube YTDown = new Youtube();
            // Every download setting is static on Youtube and is set before the loop, so all rows
            // in one run share the same bitrate, format, cover and original flags.
            Youtube.AudioBitrate = YoutubeAudioBitrate.SelectedValue.ToString();
            Youtube.OnlyAudio = ytIsAudio;
            if (ytIsAudio == true)
            {
                Youtube.AudioFormat = SettingsPreload.VideoDownloaderFormats;
            }
            else
            {
                Youtube.VideoFormat = SettingsPreload.VideoDownloaderFormats;
            }
            // IsChecked.Value requires the cover checkbox to have a non-null state.
            Youtube.AudioCover = YTAudioCoverCb.IsChecked.Value;
            if (SettingsPreload.VideoDownloaderFormats == "")
            {
                Youtube.IsOriginal = true;
            }
            else
            {
                Youtube.IsOriginal = false;
            }
            // Each checked row starts a download on the one shared YTDown instance. The row's ID
            // is read from the static YTDownID right after its own call, and that ID is how
            // yt_DownCheck and YTEnd find the row later.
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];
                if (ListviewObject.ListCheck == "True")
                {
                    YTDown.YoutubeDownload(ListviewObject.SourceFilePath, TargetTb.Text);
                    ListviewObject.ID = Youtube.YTDownID;
                    ListviewObject.ProgressbarMaximumValue = "100";
                    ListviewObject.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/down.png";

                    YDstartCheck = YDstartCheck + 1;
                }
            }
            // The end and progress handlers are attached after every download in the run has been
            // started.
            YTDown.YouTubeEnd += new EventHandler(yt_YouTubeEnd);
            listView1.Items.Refresh();
            YTDown.YouTubeData += new EventHandler(yt_DownCheck);

        }
        /// <summary>
        /// Youtube letöltése
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void yt_DownCheck(object sender, EventArgs e)
        {
            double processValue = 0;
            // The sender's ToString is the download ID, and int.Parse throws if it is not numeric.
            // processValue adds up every row's Percent, and the matched row counts with its value
            // before this update: rows at "40%" and "10%" give 50.
            int downloadID = int.Parse(sender.ToString());
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];
                // TrimEnd('%') assumes every row's Percent is a number followed by %, as
                // FirstURLADD sets it ("0%").
                processValue = processValue + double.Parse(ListviewObject.Percent.TrimEnd('%'));
                if (downloadID == ListviewObject.ID)
                {
                    // All per-download values come from static Youtube dictionaries keyed by the
                    // row's ID.
                    ListviewObject.ListFileSizeLbl = Youtube.YoutubeConvertMSG[ListviewObject.ID];
                    int toconvert = Convert.ToInt32(Youtube.YTProgress[ListviewObject.ID]);
                    ListviewObject.ProgressbarValue = toconvert.ToString();
                    ListviewObject.RemainTime = Youtube.YoutubeRemain[ListviewObject.ID];
                    ListviewObject.ListOutTimeLbl = Youtube.YoutubeDownSpeed[ListviewObject.ID];
                    ListviewObject.Percent = toconvert.ToString() + @"%";
                    ListviewObject.ListOutFileSizeLbl = Youtube.YoutubeFilesize[ListviewObject.ID];
                    // Until the download ends, the bar is indeterminate whenever Youtube reports
                    // no progress data. At the end it becomes determinate, and ListCheck is set to
                    // lowercase "false", so MediaDownload's exact "True" test skips the row in
                    // later runs.
                    if (!Youtube.DownloadEnd[ListviewObject.ID])
                    {
                        ListviewObject.ProgressbarIndeterminate = Youtube.YTIsNoData[ListviewObject.ID];
                    }
                    if (Youtube.DownloadEnd[ListviewObject.ID])
                    {
                        ListviewObject.ProgressbarIndeterminate = false;
                        ListviewObject.ListCheck = "false";
                        ListviewObject.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_done.png";
                    }
                }
            }
            MainProgressbar(processValue, YDstartCheck);
        }
        private void yt_YouTubeEnd(object sender, EventArgs e)
        {
            // Moves the end handling onto the UI thread, passing the finished download's ID parsed
            // from the sender.
            Dispatcher.BeginInvoke(new ThreadStart(() => YTEnd(int.Parse(sender.ToString()))));
        }
        private void YTEnd(int ID)
        {
            // sendw stays true only if no DownloadEnd entry is false, meaning every tracked
            // download has finished.
            bool sendw = true;
            if (Youtube.DownloadEnd.Values.Contains(false))
            {
                sendw = false;
            }
            int endIndex = -1;
            ListViewItemsData ListviewItem;
            // Rows with an ID above zero get their status text refreshed; if several rows share
            // the finished ID, the last one found is used.
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewItem = (ListViewItemsData)listView1.Items[i];
                if (ListviewItem.ID > 0)
                {
                    ListviewItem.ListFileSizeLbl = Youtube.YoutubeConvertMSG[ListviewItem.ID];
                    if (ListviewItem.ID == ID)
                    {
                        endIndex = i;
                    }
                }
            }
            // If no item carries the finished ID, endIndex stays -1 and no item is marked.
            ListViewItemsData endItem = endIndex >= 0 ? (ListViewItemsData)listView1.Items[endIndex] : null;
            // The finished row is marked done only if Youtube reports its download as ended; its
            // bar and percentage are then forced to 100.
            if (endItem != null && Youtube.DownloadEnd[endItem.ID])
            {
                endItem.ProgressbarIndeterminate = false;
                endItem.ListCheck = "false";
                endItem.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_done.png";
                endItem.ListFileSizeLbl = Youtube.YoutubeConvertMSG[endItem.ID];
                endItem.ProgressbarValue = "100";
                endItem.Percent = "100%";
            }
            // Once everything has finished, every checked row gets the done icon, every row is
            // unchecked and made determinate, and the stored progress values are summed (rows
            // without one are skipped) for the final progress update.
            if (sendw)
            {
                double processValue = 0;
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    ListviewObject = (ListViewItemsData)listView1.Items[i];
                    if (ListviewObject.ListCheck == "True")
                    {
                        ListviewObject.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_done.png";
                    }
                    ListviewObject.ProgressbarIndeterminate = false;
                    ListviewObject.ListCheck = "false";
                    if (ListviewObject.ProgressbarValue != null)
                    {
                        processValue = processValue + double.Parse(ListviewObject.ProgressbarValue);
                    }
                }
                MainProgressbar(processValue, YDstartCheck);
                WPFTaskDialog WPFDialog = new WPFTaskDialog("Információ", "Letöltve!", "A letöltés és a konvertálás befejeződött.", WPFTaskDialog.Icons.SecuritySuccess);
                WPFDialog.cancelButton.Content = "OK";
                WPFDialog.Owner = Window.GetWindow(this);
                WPFDialog.TitleImage(WPFTaskDialog.TitleIcons.Info);
                // ShowDialog is modal, so the list refresh and the counter reset only run after
                // the user closes the dialog.
                WPFDialog.ShowDialog();
                listView1.Items.Refresh();
                YDstartCheck = 0;
            }
        }
        /// <summary>
        /// Hibaüzenet megjelenítése
        /// </summary>
        private void ErrorMessages(string Message, string Title, int CloseTime)
        {
            // Each call creates a new timer in warnclose that fires after CloseTime seconds. An
            // empty message hides the panel and stops that timer straight away, and an empty title
            // is replaced with the default heading.
            WarnDetails.Text = Message;
            ErrorPanel.Visibility = Visibility.Visible;
            WarningMainInfo.Text = Title;
            warnclose = new System.Windows.Threading.DispatcherTimer();
            warnclose.Interval = new TimeSpan(0, 0, CloseTime);
            warnclose.Tick += new EventHandler(warnclose_Tick);
            warnclose.Start();
            if (Message == "")
            {
                WarnDetails.Text = "";
                ErrorPanel.Visibility = Visibility.Hidden;
                warnclose.Stop();
            }
            if (Title == "")
            {
                WarningMainInfo.Text = "Hibát találtam";
            }
        }

        /// <summary>
        /// Switches the control between download mode and conversion mode: it changes the button
        /// texts and images, the preset panel and the clipboard viewer, and in download mode it
        /// takes the format and audio flag from the checked format toggle.
        /// </summary>
        private void Ribbon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BitmapImage btConvImage = new BitmapImage();
            BitmapImage startbtImage = new BitmapImage();
            if (DownloadTab.IsSelected)
            {
                ConvertBtText.Text = "Letöltés indítása";
                btConvImage.BeginInit();
                btConvImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/media_down.png");
                btConvImage.EndInit();
                startbtImage.BeginInit();
                startbtImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/url_icon48.png");
                startbtImage.EndInit();
                ConvertBtImage.Source = btConvImage;
                presetStpanel.IsEnabled = false;
                InitCBViewer();
                startText.Text = "Videó vagy zeneletöltéséhez az URL cím beillesztése gombbal adj hozzá érvényes webcímet. \r\nMegj.: Ha szürke az URL cím beillesztése gomb, akkor nem jó a webcím vagy nem támogatott!";
                startImage.Source = startbtImage;
                listView1.Cursor = null;
                // Every child of ydformatsPanel must be a RibbonToggleButton, since the as cast
                // gives null otherwise. If no toggle is checked, the previous format stays. A null
                // Content leaves ytIsAudio unchanged here, unlike ydFormat_Click, which clears it.
                for (int i = 0; i < ydformatsPanel.Children.Count; i++)
                {
                    RibbonToggleButton RBT = ydformatsPanel.Children[i] as RibbonToggleButton;
                    if (RBT.IsChecked == true)
                    {
                        SettingsPreload.VideoDownloaderFormats = RBT.Tag.ToString();
                        if (RBT.Content != null)
                        {
                            if (RBT.Content.ToString() == "audio")
                            {
                                ytIsAudio = true;
                            }
                            else { ytIsAudio = false; }
                        }
                    }
                }
            }
            else
            {
                btConvImage.BeginInit();
                btConvImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/Convert24.png");
                btConvImage.EndInit();
                startbtImage.BeginInit();
                startbtImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/video_music.png");
                startbtImage.EndInit();
                ConvertBtText.Text = "Konvertálás";
                startText.Text = "Kattints vagy húzzd ide a videó, zenefájlokat.";
                startImage.Source = startbtImage;
                ConvertBtImage.Source = btConvImage;
                presetStpanel.IsEnabled = true;
                CloseCBViewer();
                listView1.Cursor = System.Windows.Input.Cursors.Hand;
                // When conversion mode opens with an empty list, the border is shown.
                if (listView1.Items.Count <= 0)
                {
                    ListBorderVisible(true);
                }
            }
        }

        /// <summary>
        /// Checked and Unchecked both copy the button's current state into
        /// SettingsPreload.amdvceSet and enable or disable the image to match.
        /// </summary>
        private void amdAMF_bt_Checked(object sender, RoutedEventArgs e)
        {
            bool? FirstC = amdAMF_bt.IsChecked;
            SettingsPreload.amdvceSet = FirstC.Value;
            amfbtImage.IsEnabled = amdAMF_bt.IsChecked.Value;
        }

        private void amdAMF_bt_Unchecked(object sender, RoutedEventArgs e)
        {
            bool? FirstC = amdAMF_bt.IsChecked;
            SettingsPreload.amdvceSet = FirstC.Value;
            amfbtImage.IsEnabled = amdAMF_bt.IsChecked.Value;
        }

        /// <summary>
        /// Choosing an ISO file sets it as the DVD target, adds a remove button, and disables
        /// DVDWrite. StartDVDCreate_Click reads DVDWrite.IsEnabled as the burn flag, so an ISO
        /// target means no burning.
        /// </summary>
        private void ISOSelectBt_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog ISOSaveDlg = new Microsoft.Win32.SaveFileDialog();
            ISOSaveDlg.FileName = "";
            ISOSaveDlg.Filter = "ISO Fájl (*.iso)|*.iso|Minden fájl (*.*)|*.*";
            if (ISOSaveDlg.ShowDialog() == true)
            {
                DVDPath.Content = ISOSaveDlg.FileName;
                DVDPath.ToolTip = ISOSaveDlg.FileName;
                DVDPathDelButton();
                DVDWrite.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds a small remove button after the path in DVDPathStackPanel, and each call adds
        /// another one; its click clears the target through DVDFileRemove_Click.
        /// </summary>
        private void DVDPathDelButton()
        {
            RibbonButton rb = new RibbonButton();
            BitmapImage DelImg = new BitmapImage();
            DelImg.BeginInit();
            DelImg.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/remove.png");
            rb.SmallImageSource = DelImg;
            DelImg.EndInit();
            rb.Click += new RoutedEventHandler(DVDFileRemove_Click);
            rb.Width = 20;
            rb.Height = 16;
            DVDPathStackPanel.Children.Add(rb);
        }

        private void DVDFileRemove_Click(object sender, RoutedEventArgs e)
        {
            DVDPath.Content = "";
            // The remove button is the third child of DVDPathStackPanel, after the caption and
            // the path.
            DVDPathStackPanel.Children.RemoveAt(2);
            // Disabling DVDWrite also clears the burn flag that StartDVDCreate_Click reads.
            DVDWrite.IsEnabled = false;
        }
        /// <summary>
        /// DVD - R/RW Meghajtók gomb
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CDSelectClick2(object sender, RoutedEventArgs e)
        {
            // The chosen drive's header becomes the target, and enabling DVDWrite turns on burning
            // for StartDVDCreate_Click.
            DVDPath.Content = (sender as RibbonMenuItem).Header;
            DVDPath.ToolTip = (sender as RibbonMenuItem).Header;
            DVDPathDelButton();
            DVDWrite.IsEnabled = true;
            DVDWriteCat.Command = System.Windows.Input.ApplicationCommands.Print;
            DVDWriteCat.Command = null;
        }

        /// <summary>
        /// Makes a DVD of the selected (or first) file: an ISO image at the chosen path, or the
        /// disc in the chosen drive at the chosen write speed.
        /// </summary>
        private void StartDVDCreate_Click(object sender, RoutedEventArgs e)
        {
            // Uses the selected row, or the first row if none is selected, and does nothing when
            // the list is empty or no target has been chosen.
            ListViewItemsData row = listView1.SelectedItem as ListViewItemsData ?? listView1.Items.Cast<ListViewItemsData>().FirstOrDefault();
            if (row == null || Convert.ToString(DVDPath.Content) == "")
            {
                return;
            }
            // The DVD standard comes from the selected value of the gallery that is the first item
            // of DVDVideoRes.
            RibbonGallery standard = (RibbonGallery)DVDVideoRes.Items[0];
            DVDCreate.DvdStandard = Convert.ToString(standard.SelectedValue);
            DVDCreate.BurnDVD = DVDWrite.IsEnabled;
            DVDCreate.Target = DVDPath.Content.ToString();
            if (DVDWriteCat.SelectedValue != null)
            {
                // The write speed is set only when one is selected; otherwise the static
                // WriteSpeed keeps its earlier value. A non-numeric value makes int.Parse throw.
                DVDCreate.WriteSpeed = int.Parse(DVDWriteCat.SelectedValue.ToString());
            }
            DVDCreate.HideCMD = FFMPEG.HideCMD;
            // Progress is reset before encoding so the polling timer below can't see a "100%" left
            // over from an earlier run.
            DVDCreate.Progress = null;
            // The intermediate VOB file goes into the vienna-encoder folder under temp and is
            // named after the row's ItemsName.
            new DVDCreate().DVDEncoding(row.SourceFilePath, temp + "vienna-encoder\\" + row.ItemsName + ".vob");
            row.StatusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";
            // Once a second, the timer copies the static length and size into the row. It stops
            // only when Progress is exactly "100%", then shows the done icon and a 20-second
            // notice naming the target; if that value never comes, polling goes on.
            System.Windows.Threading.DispatcherTimer dvdTimer = new System.Windows.Threading.DispatcherTimer();
            dvdTimer.Interval = new TimeSpan(0, 0, 1);
            dvdTimer.Tick += (s, a) =>
            {
                row.ListOutTimeLbl = DVDCreate.dvdLenght;
                row.ListOutFileSizeLbl = DVDCreate.DvdFileSize;
                if (DVDCreate.Progress == "100%")
                {
                    dvdTimer.Stop();
                    row.StatusIcon = DoneIcon;
                    ErrorMessages(DVDCreate.Target, "DVD Kész!", 20);
                }
            };
            dvdTimer.Start();
        }
        /// <summary>
        /// Fájlméret kiszámítása
        /// </summary>
        /// <param name="fullduration">Filmidő másodpercben</param>
        /// <param name="bitrate">Hozzávett bitráta</param>
        /// <param name="IsAudio">Ha hang only</param>
        /// <returns></returns>
        private string CalculateSize(double fullduration, double bitrate, bool IsAudio)
        {
            // Video size is bitrate × duration / 8 / 1024 / 1.048, and audio size is bitrate ×
            // duration / 1024 / 8. Both are rounded to two decimals, formatted with the current
            // culture, and also stored in CalcFileSize. For example, audio at 128 for 240 s gives
            // 30720 / 1024 / 8 = 3.75, and video at 1000 for 60 s gives 7500 / 1024 / 1.048 ≈
            // 6.99.
            double FinalCalc = 0;
            if (IsAudio == false)
            {
                FinalCalc = bitrate * fullduration / 8 / 1024 / 1.048;

                CalcFileSize = Math.Round(FinalCalc,2).ToString();
                return CalcFileSize;
            }
            else if (IsAudio == true)
            {
                FinalCalc = bitrate * fullduration / 1024 / 8;

                CalcFileSize = Math.Round(FinalCalc, 2).ToString();
                return CalcFileSize;
            }
            return CalcFileSize;
        }
        /// <summary>
        /// Letöltési formátumválasztása
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ydFormat_Click(object sender, RoutedEventArgs e)
        {
            // Makes the format toggles act like radio buttons: the clicked one is checked, all
            // others are unchecked, and nothing happens until the four named format buttons all
            // exist.
            if (ydMP3 != null && ydMP4 != null && ydOrig != null && ydWEBM != null)
            {
                for (int i = 0; i < ydformatsPanel.Children.Count; i++)
                {
                    RibbonToggleButton RBT = ydformatsPanel.Children[i] as RibbonToggleButton;
                    // Toggles are matched by Name. The clicked one's Tag becomes the download
                    // format, and every row's output label is relabelled, with an empty Tag shown
                    // as "Eredeti".
                    if ((sender as RibbonToggleButton).Name == RBT.Name)
                    {
                        RBT.IsChecked = true;
                        SettingsPreload.VideoDownloaderFormats = RBT.Tag.ToString();
                        for (int v = 0; v < listView1.Items.Count; v++)
                        {
                            string outSettings = SettingsPreload.VideoDownloaderFormats;
                            if (SettingsPreload.VideoDownloaderFormats == "")
                            {
                                outSettings = "Eredeti";
                            }
                            ListviewObject = (ListViewItemsData)listView1.Items[v];
                            ListviewObject.ListOutFileSizeLbl = outSettings;
                        }
                        // Content "audio" switches to audio-only downloads; any other Content, or
                        // none, switches back to video.
                        if (RBT.Content != null)
                        {
                            if (RBT.Content.ToString() == "audio")
                            {
                                ytIsAudio = true;
                            }
                            else { ytIsAudio = false; }
                        }
                        else { ytIsAudio = false; }
                    }
                    else
                    {
                        RBT.IsChecked = false;
                    }
                }
            }
        }
    }
}
