/*
 * Handles the converter window's file list. Files come in from a dialog or drag and drop, the
 * video editor returns one row per cut, and child windows send back effects and metadata;
 * conversion is started and stopped here too. AddFiles and VideoCutText probe each file with
 * MediaInfo through the MedInfo* parameter-name fields, which MediaInfoSwitch can replace from an
 * INI file. They then build a ListViewItemsData row with sizes, durations, a thumbnail and an
 * estimated output size. Rows are found again by list index or by matching SourceFilePath. Several
 * handlers overwrite the shared ListviewObject field, so it only holds the row touched last.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MediaInfoLib;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using Ini;
using JalsaNia.Control;
using JalsaNia.Forms;
using ViennaConv;
using JalsaNia;
using ViennaEncoderYoutube;
using Application = System.Windows.Application;
using File = System.IO.File;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using TabControl = System.Windows.Controls.TabControl;
namespace JalsaNia
{
    public partial class MainControl
    {
        //Stop button
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            // Resets pass, takes a snapshot of all running processes and stops EncodeTimer before
            // anything is killed; a process started after this snapshot is not seen by the loop
            // below.
            pass = 0;
            var AllID = Process.GetProcesses();
            EncodeTimer.Stop();
        
            // UserAbort is set even when no job is running; ConvertButton_Click clears it again
            // before the next run.
            UserAbort = true;
            // Only the encoders this program started (the jobs FFMPEG keeps) are killed; one that
            // has already ended, or may not be killed, is passed over. Then the list is cleared,
            // the bar reset and the dialog shown once. With no job running, nothing here happens.
            bool stopped = false;
            foreach (Process proc in AllID)
            {
                if (proc.ProcessName == "ffmpeg" && FFMPEG.FFMpegDict.ContainsKey(proc.Id))
                {
                    try
                    {
                        proc.Kill();
                        stopped = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // If every Kill throws, stopped stays false and the list, bar and dialog are left as
            // they were, just as when nothing ran.
            if (stopped)
            {
                statusprocess = 1;
                // The list is only emptied when the setting reads exactly "true"; any other value
                // or a missing key keeps the rows.
                if (ini.IniReadValue("Settings", "EmptyListStopButton") == "true")
                {
                    listView1.Items.Clear();
                }
                progressBar1.Maximum = 100;
                progressBar1.Value = 0;
                var dialog = new WPFTaskDialog("Figyelmeztetés", "A konvertálást a felhasználó megszakította!",
                                            "Konvertálás Kész (Megszakítva!)",
                                             WPFTaskDialog.Icons.SecurityWarning) {cancelButton = {Content = "OK"}};
                // Setting Owner keeps the dialog tied to the window that hosts this control, and
                // ShowDialog blocks until it is dismissed.
                dialog.Owner=Window.GetWindow(this);
                dialog.ShowDialog();
            }
        }
        //ExitRibbonMenu
        private void ExitRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            // EncodeTimer is stopped first, then the window containing this control is found
            // through Window.GetWindow and closed.
            EncodeTimer.Stop();
            Window window = Window.GetWindow(this);
            window.Close();
        }
        // CutList1
        private void CutList1(object sender, MouseButtonEventArgs e)
        {
            // The click may land on a text block or image inside the row template, so the walk
            // climbs the visual tree with VisualTreeHelper.GetParent until it reaches the
            // enclosing ListViewItem. If it reaches the root without one, as on empty space or a
            // header, dep is null and nothing is removed.
            var dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            if (dep != null)
            {
                // IndexFromContainer gives the row's position in Items, so RemoveAt deletes
                // exactly the clicked row and the rows below it shift up by one.
                int index = listView1.ItemContainerGenerator.IndexFromContainer(dep);
                listView1.Items.RemoveAt(index);
            }
        }
        //CutList Menu
        private void CutList(object sender, RoutedEventArgs e)
        {

            // Same visual tree walk as in CutList1, finding the row whose button raised the event.
            var dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            // The list's context menu lies outside the rows: it edits the selected row.
            if (dep == null && listView1.SelectedItem != null)
            {
                // ContainerFromItem can return null when the selected row has no generated
                // container, and then nothing below happens.
                dep = listView1.ItemContainerGenerator.ContainerFromItem(listView1.SelectedItem);
            }
            if (dep != null)
            {
                int index = listView1.ItemContainerGenerator.IndexFromContainer(dep);
                // The row is stored in the shared ListviewObject field, which the branches below
                // read.
                ListviewObject = (ListViewItemsData)listView1.Items[index];

                // The editor window is created on every click but only shown when the row is not
                // being encoded.
                var window = new VideoEditor();
                
               // For an idle row the editor opens modeless on the row's source file. Its CutAdd
               // event calls VideoCutText and its EffectAdd event calls EffectAdd, and both of
               // those find rows again by this same path.
               if (ListviewObject != null && !ListviewObject.IsEncoding)
                {
                    window.FileNameText = ListviewObject.SourceFilePath;
                    window.CutAdd += new VideoEditor.CutAddEventHandler(VideoCutText);
                    window.EffectAdd += new VideoEditor.EffectAddEventHandler(EffectAdd);
                    // Existing cut points are handed over only when the row already has a start or
                    // end cut, together with the full uncut duration kept in FullDurationTime, so
                    // the editor starts from them.
                    if (ListviewObject.ListEndCutLbl != "" || ListviewObject.ListStartCutLbl != "")
                    {
                        window.ExistCutTotal = ListviewObject.FullDurationTime;

                        window.ExistCutStart = ListviewObject.ListStartCutLbl;
                        window.ExistCutEnd = ListviewObject.ListEndCutLbl;
                    }
                    window.Show(); 
                }
                // For a row being encoded, the same button pauses and resumes. SuspendExitProcess
                // is called with the row's ID, IsPaused records the state, and the button text and
                // icon switch to the other action. The two branches exclude each other, so one
                // click makes exactly one transition.
                if (ListviewObject.IsEncoding && !ListviewObject.IsPaused)
                {
                    SuspendExitProcess.SuspendProcess(ListviewObject.ID);
                    ListviewObject.IsPaused = true;
                    ListviewObject.CutButtonText ="Folytatás";
                    ListviewObject.CutButtonIcon ="pack://application:,,,/ViennaResources;Component/Images/remuseIcon.png";

                }
                else if (ListviewObject.IsEncoding && ListviewObject.IsPaused)
                {
                    SuspendExitProcess.ResumeProcess(ListviewObject.ID);
                    ListviewObject.IsPaused = false;
                    ListviewObject.CutButtonText = "Szünet";
                    ListviewObject.CutButtonIcon = "pack://application:,,,/ViennaResources;Component/Images/Pause-Normal.png";
                }
               
            }
        }
        //metaBt_Click
        private void metaBt_Click(object sender, RoutedEventArgs e)
        {
            // Finds the row of the clicked metadata button, as the other row handlers do.
            var dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (dep != null)
            {
                int index = listView1.ItemContainerGenerator.IndexFromContainer(dep);
                ListviewObject = (ListViewItemsData)listView1.Items[index];

                // A row whose source starts with any entry of URLList gets no metadata dialog: the
                // method returns before MediaInfo is opened. A null URLList skips this test.
                if (URLList != null)
                {
                    for (int i = 0; i < URLList.Count; i++)
                    {
                        if (ListviewObject.SourceFilePath.StartsWith(URLList[i]))
                        {
                            return;
                        }
                    }
                }
                // MediaInfo is asked for the general stream's cover field through the MedInfoCover
                // name. Only the exact answer "Yes" passes the row's current thumbnail to the
                // dialog as its cover.
                var MI = new MediaInfo();
                MI.Open(Path.GetFullPath(ListviewObject.SourceFilePath));
                string CoverData = MI.Get(StreamKind.General, 0, MedInfoCover);

                var window = new MetadataForm();
                if (ListviewObject != null && !ListviewObject.IsEncoding)
                {
                    window.FileNameText = ListviewObject.SourceFilePath;
                    // The row's list index goes to the dialog and comes back as the ID argument of
                    // MetaData_TextAvailable, which uses it to find the same row. Because
                    // ShowDialog is modal, the user cannot edit the list through this window while
                    // the dialog is open.
                    window.ID = index;
                    if (CoverData == "Yes")
                    {
                        window.CoverPath = ListviewObject.ListImage_Thumbnail;
                    }
                    //Get the current 'MainWindow' instance that we are in.
                    window.Owner = Window.GetWindow(this);
                    window.MetaDataAvailable += new MetadataForm.TextAvailableEventHandler(MetaData_TextAvailable);
                    window.ShowDialog();    
                }
            }
        }
        //Add MetaDatas
        private void MetaData_TextAvailable(string MetaData,string CoverPath,int ID)
        {
                // ID is a position in listView1.Items, as handed out by metaBt_Click.
                ListviewObject = (ListViewItemsData)listView1.Items[ID];

                ListviewObject.MetaData = MetaData;

                // An empty cover path clears IsCover and puts back the placeholder image; any
                // other value becomes the row's thumbnail.
                if (CoverPath != "")
                {
                    ListviewObject.IsCover = true;
                    ListviewObject.ListImage_Thumbnail = CoverPath;
                }
                else
                {
                    ListviewObject.IsCover = false;
                    ListviewObject.ListImage_Thumbnail = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
            // Items.Refresh rebuilds the displayed rows so the new thumbnail and metadata appear.
            listView1.Items.Refresh();
        }
        //EffectAdd
        private void EffectAdd(
                string OriginalFileName,
                string FadeIn,string FadeOut,bool FadeAudio,
                string EffectBW,string EffectSepia,
                double Brightness,double Contrast, double Saturation,
                int Rotate, string MusicfilePath,string VidDelay,string SubtitleFilePath,bool DisableSub
             ) 
        {
            // Every row with the same source path gets the effect values, so all cut rows made
            // from one file share them. The comparison is an exact string match, so the path must
            // arrive in the same form the rows store, which is the full path from
            // Path.GetFullPath.
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];

                if (OriginalFileName == ListviewObject.SourceFilePath)
                {
                    ListviewObject.EffectFadeInValue = FadeIn;
                    ListviewObject.EffectFadeOutValue = FadeOut;
                    ListviewObject.EffectBWValue = EffectBW;
                    ListviewObject.EffectSepiaValue = EffectSepia;
                    ListviewObject.RotateValue = Rotate;
                    ListviewObject.MusicFilePath = MusicfilePath;
                    ListviewObject.EffectFadeAudio = FadeAudio;
                    ListviewObject.Brightness_value = Brightness;
                    ListviewObject.Contrast_value = Contrast;
                    ListviewObject.Saturation_value = Saturation;
                    ListviewObject.VieoDelay = VidDelay;

                    ListviewObject.subtitleTb = SubtitleFilePath;
                    ListviewObject.SubtitleDisable = DisableSub;
                }
            }
        }
        //VideoCutText
        private void VideoCutText(
                int count,
                string[] FileName,
                string[] StartPoz, string[] EndPoz, string[] CutSum,
                string OriginalFileName,
                string[] FadeIn, string[] FadeOut, bool[] FadeAudio,
                string[] EffectBW, string[] EffectSepia,
                double[] Brightness, double[] Contrast, double[] Saturation,
                int[] Rotate, string[] MusicfilePath,string[] VidDelay,
                string[] SubtitleFilePath, bool[] DisableSub
                )
        { 
            //Definite Empty Without Video
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                // Before the cut rows are added, every existing row of the same source is set
                // unchecked (ListCheck "False"), so the uncut original stays in the list but
                // unchecked.
                ListviewObject = (ListViewItemsData)listView1.Items[i];

                if (OriginalFileName == ListviewObject.SourceFilePath)
                {
                    ListviewObject.ListCheck = "False";
                }
            }
            //Add Rows Count
            for (int j = 0; j < count; j++)
            {
                // One row is added per cut, and each parallel array must have at least count
                // entries, since index j is read from all of them. Size and MediaInfo data come
                // from the original file again for every cut, so each cut row shows the whole
                // file's size and streams.
                string[] sizes = { "B", "KB", "MB", "GB" };
                var FileSizeDouble = (double)new FileInfo(Path.GetFullPath(OriginalFileName)).Length;
                // The division by 1024 is done on the long before the cast, so the kB figure drops
                // the remainder: 1,536 bytes gives "1 kB", while the scaled size below gives "1.5
                // KB".
                var FileSizeDouble2 = (double)(new FileInfo(Path.GetFullPath(OriginalFileName)).Length / 1024);
                int order = 0;
                // Divides by 1024 until the value is below 1024 or the unit table ends at GB.
                // Example: 3,000,000 bytes passes through KB to 2.861 MB and formats with "0.##"
                // as "2.86 MB"; 5,368,709,120 bytes gives "5 GB".
                while (FileSizeDouble >= 1024 && order + 1 < sizes.Length)
                {
                    order++;
                    FileSizeDouble = FileSizeDouble / 1024;
                }
                string FileSize = String.Format("{0:0.##} {1}", FileSizeDouble, sizes[order]);
                string FileSize2 = FileSizeDouble2 + " kB";

                string FileName2 = Path.GetFileName(OriginalFileName);
                string FilePath = Path.GetFullPath(OriginalFileName);
                var MI = new MediaInfo();
                MI.Open(Path.GetFullPath(OriginalFileName));
                // MedInfoDur and the other MedInfo* fields hold MediaInfo parameter names that
                // MediaInfoSwitch may replace. An empty answer becomes "N/A", which later turns
                // off the size estimate and forces the placeholder thumbnail.
                var MediaDuration = MI.Get(StreamKind.General, 0, MedInfoDur);
                if (MediaDuration == "")
                {
                    MediaDuration = "N/A";

                }
                string VideoCodec = MI.Get(StreamKind.Video, 0, MedInfoVCod);
                // Width and height are joined with "X"; when no width is reported, the size is
                // left empty rather than a lone "X".
                string VideoSize = MI.Get(StreamKind.Video, 0, "Width") + "X" + MI.Get(StreamKind.Video, 0, "Height");
                if (MI.Get(StreamKind.Video, 0, "Width") == "")
                {
                    VideoSize = "";
                }
                
                string VideoBitrate = MI.Get(StreamKind.Video, 0, MedInfoVBitr);
                string AudioCodec = MI.Get(StreamKind.Audio, 0, MedInfoACod);
                string AudioBitrate = MI.Get(StreamKind.Audio, 0, MedInfoABitr);
                string AudioChannel = MI.Get(StreamKind.Audio, 0, MedInfoACh);
                var ModificDate = new FileInfo(Path.GetFullPath(OriginalFileName)).LastWriteTime.ToString();
                string VideoIconVisibility = "Visible";
                string AudioIconVisibility = "Visible";
                // A stream counts as absent only when both its bitrate and its codec come back
                // empty. These two flags drive the row icons, the audio-only case and the size
                // estimate.
                if (MI.Get(StreamKind.Video, 0, MedInfoVBitr) == "" && MI.Get(StreamKind.Video, 0, MedInfoVCod) == "")
                {
                    VideoIconVisibility = "Hidden";
                }
                if (MI.Get(StreamKind.Audio, 0, MedInfoABitr) == "" && MI.Get(StreamKind.Audio, 0, MedInfoACod) == "")
                {
                    AudioIconVisibility = "Hidden";
                }
                //Check Video File's Scan Type (progressive or Interlaced)

                string isVideoScanned = "";
                string InterlaceType = "";
                //Check If Media is Audio Only
                if (VideoIconVisibility == "Hidden" && AudioIconVisibility == "Visible")
                {
                    // Audio-only means no video stream but an audio stream. VideoThumb.Audio is a
                    // static flag that is read when the thumbnail is made below, and the current
                    // container is saved in LastVideoContainer before MusicFiles(true) runs.
                    VideoThumb.Audio = true;
                    LastVideoContainer = SettingsPreload.ContainerName;
                    MusicFiles(true);

                }
                else
                {
                    VideoThumb.Audio = false;
                    MusicFiles(false);
                    // Scan type is only read for files with video and only when the HWInterlacedDV
                    // setting is "auto"; otherwise InterlaceType stays empty.
                    if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "auto")
                    {
                        InterlaceType = MI.Get(StreamKind.Video, 0, MedInfoVScan);
                    }
                }

                // If MediaInfo reports this text in place of a codec, the audio-only setting is
                // undone so the file is handled as video.
                if (VideoCodec == "Unable to load MediaInfo library")
                {
                    VideoThumb.Audio = false;
                    MusicFiles(false);
                }

                // VideoThumb.Cut is set to the cut index before the thumbnail is made, and the
                // cut's end position is passed where a duration would go. ThumbPath then names the
                // image file used for this row.
                VideoThumb.Cut = j;
                VideoThumb.ThumbnailCreate(FilePath, EndPoz[j]);
                isVideoScanned = VideoThumb.ThumbPath;
                // With OnLoad caching the whole image is read in EndInit, so a missing or
                // unreadable file throws here and the placeholder is used.
                try
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.UriSource = new Uri(isVideoScanned, UriKind.RelativeOrAbsolute);
                    bi.EndInit();
                }
                catch (Exception)
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                // The checks below run in order and later ones win. A missing file gives the
                // placeholder, a missing file for an audio-only source gives the audio icon
                // instead, and an unknown duration gives the placeholder over both. Example: an
                // audio file with a known duration but no thumbnail ends with the audio icon.
                if (!File.Exists(VideoThumb.ThumbPath))
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                if (!File.Exists(VideoThumb.ThumbPath) && VideoThumb.Audio)
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/onlyAudioIcon.png";
                }
                if (MediaDuration == "N/A" || MediaDuration == "")
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                //Calculate OutFile Size for Select HW 
                //Hardware -> None
                var EstimatedFileSize = "N/A";
                // The estimate is only made for a known duration; otherwise it stays "N/A". The
                // audio figure is the selected value with a trailing 'k' trimmed ("192k" gives
                // "192"), except that the values "0" through "9" are replaced by the fixed numbers
                // below.
                if ((MediaDuration != "") && (MediaDuration != "N/A"))
                {
                    var TotalBitrate = ABitrateSel.SelectedValue.ToString().TrimEnd('k');
                    if (ABitrateSel.SelectedValue.ToString() == "0")
                    {
                        TotalBitrate = "245";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "1")
                    {
                        TotalBitrate = "225";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "2")
                    {
                        TotalBitrate = "190";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "3")
                    {
                        TotalBitrate = "175";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "4")
                    {
                        TotalBitrate = "165";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "5")
                    {
                        TotalBitrate = "130";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "6")
                    {
                        TotalBitrate = "115";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "7")
                    {
                        TotalBitrate = "100";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "8")
                    {
                        TotalBitrate = "85";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "9")
                    {
                        TotalBitrate = "65";
                    }
                    var BitrateSum = 0.0;
                    // For a cut row the estimate uses the cut length CutSum[j], not the whole
                    // file, so CutSum[j] must parse as a TimeSpan here.
                    TimeSpan MediaTime = TimeSpan.Parse(CutSum[j]);
                    // Audio-only sources use the audio figure alone; others add the selected video
                    // bitrate with its 'k' trimmed. Example: audio "192k" and video "2000k" give
                    // 2192, which goes to CalculateSize with the seconds and false, and "MB" is
                    // appended to its result.
                    if (VideoIconVisibility == "Hidden" && AudioIconVisibility == "Visible")
                    {
                        BitrateSum = double.Parse(TotalBitrate);
                        EstimatedFileSize = CalculateSize(MediaTime.TotalSeconds,BitrateSum, true) + "MB";
                    }
                    else
                    {
                        BitrateSum = double.Parse(TotalBitrate);
                        BitrateSum += double.Parse(VBitrateSel.SelectedValue.ToString().TrimEnd('k'));
                        EstimatedFileSize = CalculateSize(MediaTime.TotalSeconds, BitrateSum, false) + "MB";

                    }
                    
                }
                // Output container and audio codec come from the current settings, not from the
                // source file.
                string VideoContainerOut = SettingsPreload.ContainerName;
                 string AudioCodecOut = ViennaConv.FFMPEG.ACodec;
                
                string ConvertStatus = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";
                string MediaDurationNew = MediaDuration;
                var VisibleDurationTime = new TimeSpan(0);
                // Durations are shortened for display: whole hours appear only when nonzero,
                // minutes and seconds as two digits, and fractions are dropped. Example:
                // "01:05:03.123" gives "1:05:03", "00:04:07" gives "04:07", and "1.02:00:00" gives
                // "26:00:00" because TotalHours is used. The unformatted text stays in
                // FullDurationTime, and OutTime keeps the parsed TimeSpan.
                if (MediaDuration != "" && MediaDuration != "N/A")
                {
                    VisibleDurationTime = TimeSpan.Parse(MediaDuration);
                    TimeSpan MedDur = TimeSpan.Parse(MediaDuration);
                    var MedDurString = new StringBuilder();
                    if ((int)MedDur.TotalHours > 0)
                    {
                        MedDurString.Append((int)MedDur.TotalHours);
                        MedDurString.Append(":");
                    }
                    MedDurString.Append(MedDur.Minutes.ToString("d2"));
                    MedDurString.Append(":");
                    MedDurString.Append(MedDur.Seconds.ToString("d2"));
                    MediaDuration = MedDurString.ToString();
                }
                // CutSum[j] is reformatted the same way and written back into the caller's array;
                // a cut row's OutTime then becomes the cut length instead of the full duration.
                if (CutSum[j] != "")
                {
                    VisibleDurationTime = TimeSpan.Parse(CutSum[j]);
                    TimeSpan MedDur = TimeSpan.Parse(CutSum[j]);
                    var MedDurString = new StringBuilder();
                    if ((int)MedDur.TotalHours > 0)
                    {
                        MedDurString.Append((int)MedDur.TotalHours);
                        MedDurString.Append(":");
                    }
                    MedDurString.Append(MedDur.Minutes.ToString("d2"));
                    MedDurString.Append(":");
                    MedDurString.Append(MedDur.Seconds.ToString("d2"));
                    CutSum[j] = MedDurString.ToString();
                }

                // The codec column is overwritten with the file extension, e.g. "clip.mkv" gives
                // "MKV"; the MediaInfo codec only served the tests above.
                VideoCodec = Path.GetExtension(OriginalFileName).ToUpper().TrimStart('.');

                // Cut rows carry their start and end points with visible icons, are checked, start
                // idle with zeroed progress, and take this cut's effect and subtitle values from
                // index j.
                listView1.Items.Add(new ListViewItemsData
                {
                    ItemsName = FileName[j],
                    SourceFilePath = FilePath,
                    ListImage_Thumbnail = isVideoScanned,
                    ListFileSizeLbl = FileSize,
                    ListFileSizeLbl2 = FileSize2,
                    ListTimeLbl = MediaDuration,
                    FullDurationTime = MediaDurationNew,
                    VidCodInfoLbl = VideoCodec,
                    VidSizeInfoLbl = VideoSize,
                    VidBitrInfoLbl = VideoBitrate,
                    AudCodInfoLbl = AudioCodec,
                    AudBitrInfoLbl = AudioBitrate,
                    AudChInfoLbl = AudioChannel,
                    ListStartCutLbl = StartPoz[j],
                    listStartIcovis = "Visible",
                    ListEndCutLbl = EndPoz[j],
                    listEndIcovis = "Visible",
                    ListCheck = "True",
                    listVidIcovis = VideoIconVisibility,
                    listAudIcovis = AudioIconVisibility,
                    ItemModify = ModificDate,
                    ListOutFileSizeLbl = EstimatedFileSize,
                    ListOutTimeLbl = CutSum[j],
                    VidOutCodInfoLbl = VideoContainerOut,
                    AudOutCodInfoLbl = AudioCodecOut ,
                    ElapsedTime = "0:00:00",
                    RemainTime = "0:00:00",
                    Percent = "0%",
                    OutTime = VisibleDurationTime,
                    IsEncoding = false,
                    IsPaused = false,
                    StatusIcon = ConvertStatus,
                    CutButtonIcon = "pack://application:,,,/ViennaResources;Component/Images/cutMenuIcon.png",
                    CutButtonText = "Szerkesztés",
                    subtitleTb = SubtitleFilePath[j], 
                    InterlaceType = InterlaceType,
                    RotateValue = Rotate[j],
                    EffectFadeInValue = FadeIn[j],EffectFadeOutValue = FadeOut[j],
                    EffectBWValue = EffectBW[j],EffectSepiaValue = EffectSepia[j],
                    MusicFilePath = MusicfilePath[j],
                    EffectFadeAudio = FadeAudio[j],
                    Brightness_value = Brightness[j],Contrast_value = Contrast[j],
                    Saturation_value = Saturation[j],
                    VieoDelay = VidDelay[j],

                    SubtitleDisable = DisableSub[j]
                });
                // The recent list, checked counter and item counter are all updated after each cut
                // row.
                RecentItemWrite(FilePath);
                CheckedCounter();
                ListViewItemsCounter();
            }
                  
        }
        //Open Files
        private void OpenFiles()
        {
            // Multi-select lets several files be chosen at once; cancelling the dialog adds
            // nothing.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Videófájlok|*.avi;*.mkv;*.mp4;*.mpg;*.3g2;*.3gp;*.mov;*.vob;*.flv;*.mpeg;*.mjpeg;*.wmv;*.dav;*.ts|Hangfájlok|*.mp3;*.m4a;*.wma;*.wav;*.ogg;*.ac3;*.mp2|Minden fájl (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog() == true)
            {
                AddFiles(openFileDialog.FileNames);
            }
        }
        //MediaInfo Read
        private void MediaInfoSwitch(string Path)
        {
            // The parameter named Path hides System.IO.Path inside this method. Each key that
            // reads non-empty replaces the matching MediaInfo parameter name. A missing or empty
            // key keeps the current name, so a file can override only some of them.
            var Md = new IniFile(Path);
            if (Md.IniReadValue("Video", "Codec") != "")
            {
                MedInfoVCod = Md.IniReadValue("Video", "Codec");
            }
            if (Md.IniReadValue("Video", "Bitrate") != "")
            {
                MedInfoVBitr = Md.IniReadValue("Video", "Bitrate");
            }
            if (Md.IniReadValue("Video", "ScanType") != "")
            {
                MedInfoVScan = Md.IniReadValue("Video", "ScanType");
            }
            if (Md.IniReadValue("Audio", "Codec") != "")
            {
                MedInfoACod = Md.IniReadValue("Audio", "Codec");
            }
            if (Md.IniReadValue("Audio", "Bitrate") != "")
            {
                MedInfoABitr = Md.IniReadValue("Audio", "Bitrate");
            }
            if (Md.IniReadValue("Audio", "Channel") != "")
            {
                MedInfoACh = Md.IniReadValue("Audio", "Channel");
            }
            if (Md.IniReadValue("General", "Duration") != "")
            {
                MedInfoDur = Md.IniReadValue("General", "Duration");
            }
        }
        //Add Files - DragAndDrop
        private void AddFiles(string[] OpenFilename)
        {
            // Builds one row per given path, in order, with no test for duplicates, so adding a
            // file twice gives two rows. Size figures are derived as in VideoCutText.
            foreach (var VideoFile in OpenFilename)
            {
                string[] sizes = { "B", "KB", "MB", "GB" };
                var FileSizeDouble = (double)new FileInfo(Path.GetFullPath(VideoFile)).Length;
                var FileSizeDouble2 = (double)(new FileInfo(Path.GetFullPath(VideoFile)).Length / 1024);
                int order = 0;
                while (FileSizeDouble >= 1024 && order + 1 < sizes.Length)
                {
                    order++;
                    FileSizeDouble = FileSizeDouble / 1024;
                }
                string FileSize = String.Format("{0:0.##} {1}", FileSizeDouble, sizes[order]);
                string FileSize2 = FileSizeDouble2 + " kB";
                string FileName2 = Path.GetFileName(VideoFile);
                // The row name is the file name without its extension, e.g. "clip.mkv" gives
                // "clip".
                string FileName = Path.GetFileNameWithoutExtension(VideoFile);
                string FilePath = Path.GetFullPath(VideoFile);
                //Video Properties Search
                var MI = new MediaInfo();
                MI.Open(Path.GetFullPath(VideoFile));

                var MediaDuration = MI.Get(StreamKind.General, 0, MedInfoDur);
                // Since an empty duration has just become "N/A", the next test is true whenever
                // MediaInfo gave none, and ffprobe is tried instead.
                if (MediaDuration == "")
                {
                    MediaDuration = "N/A";
                }
                if (MediaDuration == "" || MediaDuration == "N/A")
                {
                    //FFprobe -> Metadata
                    var InfoRead = new ViennaConv.FFMPEG();
                    // ffprobeInfo reports through the static InfoKnow and InfoLenght fields. This
                    // method waits 200 ms before reading them, and an unknown result leaves "N/A".
                    InfoRead.ffprobeInfo(Path.GetFullPath(VideoFile));
                    Thread.Sleep(200);
                    if (ViennaConv.FFMPEG.InfoKnow == false)
                    {
                        MediaDuration = "N/A";
                    }
                    else
                    {
                        MediaDuration = ViennaConv.FFMPEG.InfoLenght;
                    }
                }
              
                // The cover answer is stored in the static VideoThumb.Cover before ThumbnailCreate
                // runs below; only the exact value "Yes" sets it.
                string isCover = MI.Get(StreamKind.General, 0, MedInfoCover);
                if (isCover == "Yes")
                {
                    ViennaConv.VideoThumb.Cover = true;
                }
                else
                {
                    ViennaConv.VideoThumb.Cover = false;
                }
                string VideoCodec = MI.Get(StreamKind.Video, 0, MedInfoVCod);
                string VideoSize = MI.Get(StreamKind.Video, 0, "Width") + "X" + MI.Get(StreamKind.Video, 0, "Height");
                if (MI.Get(StreamKind.Video, 0, "Width") == "")
                {
                    VideoSize = "";
                }
                string VideoBitrate = MI.Get(StreamKind.Video, 0, MedInfoVBitr);
                string AudioCodec = MI.Get(StreamKind.Audio, 0, MedInfoACod);
                string AudioBitrate = MI.Get(StreamKind.Audio, 0, MedInfoABitr);
                string AudioChannel = MI.Get(StreamKind.Audio, 0, MedInfoACh);
                var ModificDate = new FileInfo(Path.GetFullPath(VideoFile)).LastWriteTime.ToString();
                string VideoIconVisibility = "Visible";
                string AudioIconVisibility = "Visible";
                if (MI.Get(StreamKind.Video, 0, MedInfoVBitr) == "" && MI.Get(StreamKind.Video, 0, MedInfoVCod) == "")
                {
                    VideoIconVisibility = "Hidden";
                }
                if (MI.Get(StreamKind.Audio, 0, MedInfoABitr) == "" && MI.Get(StreamKind.Audio, 0, MedInfoACod) == "")
                {
                    AudioIconVisibility = "Hidden";
                }
                //Check Video File's Scan Type (progressive or Interlaced)

                string isVideoScanned = "";
                string InterlaceType = "";
                //Check If Media is Audio Only
                if (VideoIconVisibility == "Hidden" && AudioIconVisibility == "Visible")
                {
                    VideoThumb.Audio = true;
                    LastVideoContainer = SettingsPreload.ContainerName;
                    MusicFiles(true);
                }
                else
                {
                    VideoThumb.Audio = false;
                    MusicFiles(false);
                    if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "auto")
                    {
                        InterlaceType = MI.Get(StreamKind.Video, 0, MedInfoVScan);
                    }
                }

                if (VideoCodec == "Unable to load MediaInfo library")
                {
                    VideoThumb.Audio = false;
                    MusicFiles(false);
                }

                // For a whole file, the thumbnail call gets the full duration text, which may be
                // "N/A".
                VideoThumb.ThumbnailCreate(FilePath, MediaDuration);
                isVideoScanned = VideoThumb.ThumbPath;
                // Same thumbnail fallback order as for cut rows: a failed load, a missing file,
                // audio-only and unknown duration are checked in turn.
                try
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.UriSource = new Uri(isVideoScanned, UriKind.RelativeOrAbsolute);
                    bi.EndInit();
                }
                catch (Exception)
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                if (!File.Exists(VideoThumb.ThumbPath))
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                if (!File.Exists(VideoThumb.ThumbPath) && VideoThumb.Audio)
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/onlyAudioIcon.png";
                }
                if (MediaDuration == "N/A" || MediaDuration == "")
                {
                    isVideoScanned = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
                }
                //Calculate OutFile Size for Select HW 
                //Hardware -> None
                var EstimatedFileSize = "N/A";
                // Same bitrate table and estimate as for cut rows, using the whole file's
                // duration.
                if ((MediaDuration != "") && (MediaDuration != "N/A"))
                {
                    var TotalBitrate = ABitrateSel.SelectedValue.ToString().TrimEnd('k');
                    if (ABitrateSel.SelectedValue.ToString() == "0")
                    {
                        TotalBitrate = "245";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "1")
                    {
                        TotalBitrate = "225";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "2")
                    {
                        TotalBitrate = "190";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "3")
                    {
                        TotalBitrate = "175";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "4")
                    {
                        TotalBitrate = "165";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "5")
                    {
                        TotalBitrate = "130";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "6")
                    {
                        TotalBitrate = "115";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "7")
                    {
                        TotalBitrate = "100";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "8")
                    {
                        TotalBitrate = "85";
                    }
                    if (ABitrateSel.SelectedValue.ToString() == "9")
                    {
                        TotalBitrate = "65";
                    }
                    var BitrateSum = 0.0;
                    TimeSpan MediaTime = TimeSpan.Parse(MediaDuration);
                    if (VideoIconVisibility == "Hidden" && AudioIconVisibility == "Visible")
                    {
                        BitrateSum = double.Parse(TotalBitrate);
                        EstimatedFileSize = CalculateSize(MediaTime.TotalSeconds, BitrateSum, true) + "MB";
                    }
                    else
                    {
                        BitrateSum = double.Parse(TotalBitrate);
                        BitrateSum += double.Parse(VBitrateSel.SelectedValue.ToString().TrimEnd('k'));
                        EstimatedFileSize = CalculateSize(MediaTime.TotalSeconds, BitrateSum, false) + "MB";
                    }
                   
                }
                string VideoContainerOut = SettingsPreload.ContainerName;
               
                string AudioCodecOut = ViennaConv.FFMPEG.ACodec;
                
                string ConvertStatus = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";
                string MediaDurationNew = MediaDuration;
                var VisibleDurationTime = new TimeSpan(0);
                // Same display format as for cut rows; the shortened text fills both the duration
                // and the output time columns.
                if (MediaDuration != "" && MediaDuration != "N/A")
                {
                    VisibleDurationTime = TimeSpan.Parse(MediaDuration);
                    TimeSpan MedDur = TimeSpan.Parse(MediaDuration);
                    var MedDurString = new StringBuilder();
                    if ((int)MedDur.TotalHours > 0)
                    {
                        MedDurString.Append((int)MedDur.TotalHours);
                        MedDurString.Append(":");
                    }
                    MedDurString.Append(MedDur.Minutes.ToString("d2"));
                    MedDurString.Append(":");
                    MedDurString.Append(MedDur.Seconds.ToString("d2"));
                    MediaDuration = MedDurString.ToString();
                }

                VideoCodec = Path.GetExtension(VideoFile).ToUpper().TrimStart('.');

                // Whole-file rows have no cut points, hidden cut icons and an empty subtitle path,
                // and their effect fields keep their defaults.
                listView1.Items.Add(new ListViewItemsData
                {
                    ItemsName = FileName,
                    SourceFilePath = FilePath,
                    ListImage_Thumbnail = isVideoScanned,
                    ListFileSizeLbl = FileSize,
                    ListFileSizeLbl2 = FileSize2,
                    ListTimeLbl = MediaDuration,
                    FullDurationTime = MediaDurationNew,
                    VidCodInfoLbl = VideoCodec,
                    VidSizeInfoLbl = VideoSize,
                    VidBitrInfoLbl = VideoBitrate,
                    AudCodInfoLbl = AudioCodec,
                    AudBitrInfoLbl = AudioBitrate,
                    AudChInfoLbl = AudioChannel,
                    ListStartCutLbl = "",
                    listStartIcovis = "Hidden",
                    ListEndCutLbl = "",
                    listEndIcovis = "Hidden",
                    ListCheck = "True",
                    listVidIcovis = VideoIconVisibility,
                    listAudIcovis = AudioIconVisibility,
                    ItemModify = ModificDate,
                    ListOutFileSizeLbl = EstimatedFileSize,
                    ListOutTimeLbl = MediaDuration,
                    VidOutCodInfoLbl = VideoContainerOut,
                    AudOutCodInfoLbl = AudioCodecOut,
                    ElapsedTime ="0:00:00",
                    RemainTime ="0:00:00",
                    Percent="0%",
                    OutTime = VisibleDurationTime,
                    IsEncoding=false,
                    IsPaused = false,
                    StatusIcon = ConvertStatus,
                    CutButtonIcon = "pack://application:,,,/ViennaResources;Component/Images/cutMenuIcon.png",
                    CutButtonText = "Szerkesztés",
                    subtitleTb ="",
                    InterlaceType = InterlaceType,
                    
                });
                RecentItemWrite(FilePath);
                CheckedCounter();
            }
            // The item counter runs once after the loop, unlike VideoCutText, which calls it after
            // every cut.
            ListViewItemsCounter();
        }
        //Convert ...
        private void ConvertButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the flags left by a previous stop or finish before settings are read and the
            // run starts.
            UserAbort = false;
            AllFinish = false;
            ViennaConv.FFMPEG.DeleteTMP = false;
            // int.Parse throws if the setting holds something that is not a number. The fallback
            // value 2 is used when the setting is missing (the read returns "").
            if (ini.IniReadValue("Settings", "FileOverWrite") != "")
            {
                ViennaConv.FFMPEG.OutfileAccess = int.Parse(ini.IniReadValue("Settings", "FileOverWrite"));
            }
            else
            {
                ViennaConv.FFMPEG.OutfileAccess = 2;
            }
            // HWAccel, X264_X265_Read and ControlsWrite run in this order before the list is
            // scanned, and Converting is called only after all of them.
            HWAccel();
            X264_X265_Read();
            ControlsWrite();

            // listChecked restarts at 0 for this run.
            listChecked = 0;

      
            int isInt = 0;
            // EncodingMaxCount takes MaxProcess when it parses as a whole number; a missing or
            // non-numeric value gives 999.
            var parseIsInt = Int32.TryParse(ini.IniReadValue("Settings", "MaxProcess"), out isInt);
            if (parseIsInt)
            {
                EncodingMaxCount = int.Parse(ini.IniReadValue("Settings", "MaxProcess"));
            }
            else
            {
                EncodingMaxCount = 999;
            }
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];
                // Rows whose progress value is exactly "100" from a previous run get their percent
                // and progress reset so they show as new; other rows keep their values.
                if (ListviewObject.ProgressbarValue == "100")
                {
                    ListviewObject.Percent = "0%";
                    ListviewObject.ProgressbarMaximumValue = "0";
                    ListviewObject.ProgressbarValue = "0";
                }
            }
            // Converting starts the run with the flags, settings and counters prepared above.
            Converting();

        }
    }
}
