using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Threading;
using JalsaNia.Control;
using ViennaConv;
using ViennaEncoderYoutube;

namespace JalsaNia
{
    /// <summary>
    /// The jobs that the Convert button, Pause, the log, the DVD tab, the clipboard watcher of the
    /// Download tab and the screen-area window start.
    /// </summary>
    public partial class MainControl : UserControl
    {
        const string PauseIcon = "pack://application:,,,/ViennaResources;Component/Images/Pause-Normal.png";
        const string CutIcon = "pack://application:,,,/ViennaResources;Component/Images/cutMenuIcon.png";
        const string DoneIcon = "pack://application:,,,/ViennaResources;Component/Images/status_done.png";

        /// <summary>
        /// On the Download tab the checked rows are downloaded. Elsewhere each checked row is
        /// encoded with its own options, at most EncodingMaxCount at once; EncodeTimer starts the
        /// rest as the running ones end.
        /// </summary>
        private void Converting()
        {
            Youtube.HideCMD = FFMPEG.HideCMD = ini.IniReadValue("Settings", "HideCMD") != "false";
            if (DownloadTab.IsSelected)
            {
                MediaDownload();
                return;
            }
            FFMPEG.Logging = ini.IniReadValue("Settings", "Debug") == "true";
            FFMPEG.LogPath = ErrorLOGpath + "\\Vienna_Encoder_Log_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
            int threads;
            FFMPEG.Threads = int.TryParse(ini.IniReadValue("Settings", "Threads"), out threads) ? threads.ToString() : "";
            // Tune, profile and CABAC are H.264 options; CABAC off means the plain CAVLC entropy coder.
            bool h264 = FFMPEG.VCodec.Contains("264");
            string tuning = ini.IniReadValue("Settings", "Tuning");
            FFMPEG.tuning = tuning != "none" && tuning != "Nincs" && h264 ? tuning : "";
            string profile = ini.IniReadValue("x264_x265", "x264Profile");
            FFMPEG.x264Profile = profile != "none" && h264 ? profile : "";
            FFMPEG.CommandFFMpeg = ini.IniReadValue("Settings", "x264Cabac") == "false" && h264 ? "-coder 0 " : "";

            elapsedTime.Restart();
            StartQueued();
            if (listChecked > 0)
            {
                EncodeTimer.Start();
            }
        }

        /// <summary>
        /// Starts checked rows that are not running, while fewer than EncodingMaxCount run.
        /// </summary>
        private void StartQueued()
        {
            foreach (ListViewItemsData row in listView1.Items.Cast<ListViewItemsData>().ToList())
            {
                if (listView1.Items.Cast<ListViewItemsData>().Count(r => r.IsEncoding) >= EncodingMaxCount)
                {
                    return;
                }
                if (row.ListCheck == "True" && !row.IsEncoding)
                {
                    StartRow(row);
                    listChecked++;
                }
            }
        }

        /// <summary>
        /// Hands the row's own options to the encoder and starts it into the output folder.
        /// </summary>
        private void StartRow(ListViewItemsData row)
        {
            FFMPEG.EffectFadeIn = row.EffectFadeInValue ?? "";
            FFMPEG.EffectFadeOut = row.EffectFadeOutValue ?? "";
            FFMPEG.EffectFadeAudio = row.EffectFadeAudio;
            FFMPEG.EffectBW = row.EffectBWValue ?? "";
            FFMPEG.EffectSepia = row.EffectSepiaValue ?? "";
            FFMPEG.Brightness = row.Brightness_value;
            FFMPEG.Contrast = row.Contrast_value;
            FFMPEG.Saturation = row.Saturation_value;
            // The editor numbers 180° as 2 and -90° as 3; the encoder the other way round.
            FFMPEG.vidRotate = row.RotateValue == 2 ? "3" : row.RotateValue == 3 ? "2" : row.RotateValue.ToString();
            FFMPEG.AudioPath = row.MusicFilePath ?? "";
            FFMPEG.vDelay = row.VieoDelay ?? "";
            FFMPEG.subtitle = row.subtitleTb ?? "";
            FFMPEG.SubDisable = row.SubtitleDisable;
            FFMPEG.MetaData = row.MetaData ?? "";
            // A cover picture goes into sound files only; a video keeps its own picture.
            FFMPEG.cover = row.IsCover && row.listVidIcovis == "Hidden" ? "\"" + row.ListImage_Thumbnail + "\"" : "";
            if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "auto")
            {
                FFMPEG.HWInterlacedDV = row.InterlaceType == "Interlaced" || row.InterlaceType == "MBAFF";
            }

            FFMPEG encoder = new FFMPEG();
            encoder.ConvertingEnd += (s, e) => Dispatcher.BeginInvoke(new Action(() => RowEnd((int)s)));
            encoder.ErrorEvent += (s, e) => Dispatcher.BeginInvoke(new Action(() => RowError((int)s)));
            encoder.StartEncode(row.SourceFilePath, TargetTb.Text + row.ItemsName, row.FullDurationTime, row.ListStartCutLbl ?? "", row.ListEndCutLbl ?? "");
            row.ID = FFMPEG.ConvertID;
            row.IsEncoding = true;
            row.IsPaused = false;
            row.CutButtonText = "Szünet";
            row.CutButtonIcon = PauseIcon;
            row.ProgressbarIndeterminate = !FFMPEG.FFProgressKnow.ContainsKey(row.ID) || !FFMPEG.FFProgressKnow[row.ID];
        }

        /// <summary>
        /// A job that the error table restarted goes on under the retry's process ID.
        /// </summary>
        private static int CurrentJob(int id)
        {
            int next;
            while (FFMPEG.ErrorID.TryGetValue(id, out next) && next > 0)
            {
                id = next;
            }
            return id;
        }

        private void RowError(int id)
        {
            string error;
            foreach (ListViewItemsData row in listView1.Items.Cast<ListViewItemsData>().Where(r => r.ID == id))
            {
                if (FFMPEG.ErrorCode.TryGetValue(id, out error))
                {
                    row.ListFileSizeLbl = error;
                }
            }
        }

        private void RowEnd(int id)
        {
            ListViewItemsData row = listView1.Items.Cast<ListViewItemsData>().FirstOrDefault(r => r.IsEncoding && (r.ID == id || CurrentJob(r.ID) == id));
            // The end of a job that the error table restarted: its row waits for the retry.
            if (row == null || FFMPEG.ErrorID.ContainsKey(id))
            {
                return;
            }
            row.IsEncoding = false;
            row.IsPaused = false;
            row.ListCheck = "False";
            row.CutButtonText = "Szerkesztés";
            row.CutButtonIcon = CutIcon;
            row.ProgressbarIndeterminate = false;
            if (!UserAbort)
            {
                row.StatusIcon = DoneIcon;
                row.Percent = "100%";
                row.ProgressbarValue = row.ProgressbarMaximumValue;
                StartQueued();
            }
            if (!listView1.Items.Cast<ListViewItemsData>().Any(r => r.IsEncoding))
            {
                ConvertAllFinish();
            }
        }

        /// <summary>
        /// After the last job, as JoinAllFinish does after a join.
        /// </summary>
        private void ConvertAllFinish()
        {
            EncodeTimer.Stop();
            AllFinish = true;
            alltimes = elapsedTime.Elapsed;
            elapsedTime.Reset();
            MainProgressbar(0.00, 0);
            if (!UserAbort)
            {
                if (shutcommand == 6)
                {
                    Window.GetWindow(this).Close();
                    return;
                }
                WindowsEvent.AfterEvents(shutcommand);
                WPFTaskDialog dialog = new WPFTaskDialog("Információ", "Konvertálás Kész!",
                    listChecked + " fájl konvertálása befejeződött " + alltimes.ToString(@"hh\:mm\:ss") + " alatt.",
                    WPFTaskDialog.Icons.SecuritySuccess);
                dialog.cancelButton.Content = "OK";
                dialog.Owner = Window.GetWindow(this);
                dialog.TitleImage(WPFTaskDialog.TitleIcons.Info);
                dialog.ShowDialog();
            }
            listChecked = 0;
            UserAbort = false;
        }

        /// <summary>
        /// Copies each running job's progress from the encoder into its row and the status bar.
        /// </summary>
        private void EncodeTimer_Tick(object sender, EventArgs e)
        {
            double percents = 0;
            int running = 0;
            foreach (ListViewItemsData row in listView1.Items.Cast<ListViewItemsData>().Where(r => r.IsEncoding))
            {
                int id = CurrentJob(row.ID);
                row.ID = id;
                double progress, maximum;
                string text;
                if (FFMPEG.FFProgress.TryGetValue(id, out progress) && FFMPEG.FFProgressMax.TryGetValue(id, out maximum) && maximum > 0)
                {
                    row.ProgressbarValue = progress.ToString();
                    row.ProgressbarMaximumValue = maximum.ToString();
                    percents += progress / maximum * 100;
                }
                if (FFMPEG.FFPercent.TryGetValue(id, out text)) row.Percent = text;
                if (FFMPEG.FFRemain.TryGetValue(id, out text)) row.RemainTime = text;
                if (FFMPEG.FFElapsedTime.TryGetValue(id, out text)) row.ElapsedTime = text;
                if (FFMPEG.FFCalcSize.TryGetValue(id, out text)) row.ListOutFileSizeLbl = text;
                if (FFMPEG.FFFilesize.TryGetValue(id, out text)) row.ListFileSizeLbl = text;
                if (FFMPEG.FFconvertInfo.TryGetValue(id, out text)) convertInfoLabel.Text = text;
                running++;
            }
            TimerLabel.Content = elapsedTime.Elapsed.ToString(@"hh\:mm\:ss");
            progressBar1.Maximum = 100;
            MainProgressbar(percents, running);
        }

        /// <summary>
        /// Pauses every running job, or resumes them all when they are all paused.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            var running = listView1.Items.Cast<ListViewItemsData>().Where(r => r.IsEncoding).ToList();
            bool pause = running.Any(r => !r.IsPaused);
            foreach (ListViewItemsData row in running)
            {
                if (pause && !row.IsPaused)
                {
                    SuspendExitProcess.SuspendProcess(row.ID);
                    row.IsPaused = true;
                    row.CutButtonText = "Folytatás";
                    row.CutButtonIcon = "pack://application:,,,/ViennaResources;Component/Images/remuseIcon.png";
                }
                else if (!pause && row.IsPaused)
                {
                    SuspendExitProcess.ResumeProcess(row.ID);
                    row.IsPaused = false;
                    row.CutButtonText = "Szünet";
                    row.CutButtonIcon = PauseIcon;
                }
            }
        }

        /// <summary>
        /// The encoder's command and output of the selected row.
        /// </summary>
        private void Log_Click(object sender, RoutedEventArgs e)
        {
            ListViewItemsData row = listView1.SelectedItem as ListViewItemsData;
            if (row != null && FFMPEG.FFMpegDict.ContainsKey(row.ID))
            {
                LogWindow log = new LogWindow();
                log.ID = row.ID;
                log.Switch = FFMPEG.FFMpegCommands.ContainsKey(row.ID) ? FFMPEG.FFMpegCommands[row.ID] : "";
                log.Scroll = ini.IniReadValue("Settings", "LogScroll") == "true";
                log.IsLog += open => row.IsLog = open;
                log.Owner = Window.GetWindow(this);
                row.IsLog = true;
                log.Show();
            }
        }

        /// <summary>
        /// While the Download tab is open, a supported web address on the clipboard becomes the
        /// address that the URL button adds.
        /// </summary>
        private void InitCBViewer()
        {
            ClipboardTimer_Tick(null, EventArgs.Empty);
            ClipboardTimer.Start();
        }

        private void CloseCBViewer()
        {
            ClipboardTimer.Stop();
        }

        private void ClipboardTimer_Tick(object sender, EventArgs e)
        {
            string text;
            try
            {
                text = Clipboard.ContainsText() ? Clipboard.GetText().Trim() : "";
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // Another program holds the clipboard; the next tick reads it.
                return;
            }
            bool supported = URLList.Any(prefix => text.StartsWith(prefix));
            if (supported)
            {
                YoutubeURLBt.Tag = text;
                YoutubeURLBt.ToolTip = text;
            }
            YoutubeURLBt.IsEnabled = supported;
        }

        // The screen-area window reports its place and size: the "selection" recording input.
        private void CaptureSelection_XYPosition(double X, double Y)
        {
            FFMPEG.SelectionOffsetX = ((int)X).ToString();
            FFMPEG.SelectionOffsetY = ((int)Y).ToString();
        }

        private void CaptureSelection_HWPosition(double height, double width)
        {
            // Even sizes, which the video encoders need.
            FFMPEG.SelectionSize = ((int)width / 2 * 2) + "x" + ((int)height / 2 * 2);
        }
    }
}
