/*
 * Event handlers of the main control copy the ribbon's video and audio choices into static fields
 * of FFMPEG, keep display names in SettingsPreload, and recompute each list item's estimated
 * output size. ControlLoad works in the other direction and pushes the stored FFMPEG values back
 * into the selectors and checkboxes. A join takes every listed file, asks for an output path,
 * starts FFMPEG.MediaJoin and polls FFMPEG.FFProgress on a timer until ConvertingEnd returns
 * control to the UI thread to stop the timer and report. Audio recording starts and stops an
 * FFMPEG capture, with a timer copying its length and size into text boxes. Several handlers
 * overwrite the shared ListviewObject field while walking the list, so it holds whichever item was
 * touched last.
 */
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ViennaConv;
namespace JalsaNia
{
    /// <summary>
    /// MainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainControl : UserControl
    {
        //Ribbon Events
        #region Ribbon
        private void VideoTabComboboxs_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The colour space and frame rate galleries keep the encoder value in their own Tag.
            if ((sender == ColorspaceSet || sender == FPSSet) && e.NewValue is RibbonGalleryItem)
            {
                ((RibbonGallery)sender).Tag = ((RibbonGalleryItem)e.NewValue).Tag;
            }
            // Nothing is stored until LoadedWindow is true, so selection events raised while the
            // window is still building its controls do not push half-set values into FFMPEG or
            // recompute sizes.
            if (LoadedWindow == true)
            {
                try
                {
                    if (ContainerCombobox.Text != null && ContainerCombobox.Text != "")
                    {
                        // The container is taken only while the video container list is enabled.
                        // MusicFiles disables that list in audio mode, so an audio container never
                        // replaces LastVideoContainer, which is the value restored when audio mode
                        // is left.
                        if (videoContainerList.IsEnabled == true)
                        {
                            FFMPEG.Extension = ContainerSel.SelectedValue.ToString();
                            SettingsPreload.ContainerName = ContainerCombobox.Text;
                            LastVideoContainer = SettingsPreload.ContainerName;
                        }
                    }
                    // Each pair below keeps the combobox text in SettingsPreload for display and
                    // the selector's SelectedValue in FFMPEG for the encoder. An empty text skips
                    // the pair and leaves the previous FFMPEG value in place.
                    if (ResCombobox.Text != null && ResCombobox.Text != "")
                    {
                        SettingsPreload.ResolutionName = ResCombobox.Text;
                        FFMPEG.Resolution = ResolutionSel.SelectedValue.ToString();
                    }
                    if (ribbonVidBitrate.Text != null && ribbonVidBitrate.Text != "")
                    {
                        SettingsPreload.VBitrateName = ribbonVidBitrate.Text;
                        FFMPEG.VBitrate = VBitrateSel.SelectedValue.ToString();
                    }

                    // Colour space and frame rate take their display text from SelectedValue and
                    // their encoder value from the gallery Tag. That Tag is set at the top of this
                    // method, so the copy there must run before these lines read it.
                    if (ColorspaceSet.SelectedValue != null && ColorspaceSet.SelectedValue.ToString() != "")
                    {
                        SettingsPreload.ColorspaceName = ColorspaceSet.SelectedValue.ToString();
                        FFMPEG.colorspace = ColorspaceSet.Tag.ToString();
                    }
                    if (FPSSet.SelectedValue != null && FPSSet.SelectedValue.ToString() != "")
                    {
                        SettingsPreload.FPSName = FPSSet.SelectedValue.ToString();
                        FFMPEG.fps = FPSSet.Tag.ToString();
                    }
                    // Each flag follows its checkbox. An unchecked box, or one in the
                    // indeterminate state where IsChecked is null, sets the flag to false.
                    if (CompressionTypeCb.IsChecked == true && CompressionTypeCb.IsChecked == true)
                    {
                        FFMPEG.IsPass = true;
                    }
                    else
                    {
                        FFMPEG.IsPass = false;
                    }
                    if (originalcodecsCb.IsChecked == true && originalcodecsCb.IsChecked == true)
                    {
                        FFMPEG.copyvideocodecs = true;
                    }
                    else
                    {
                        FFMPEG.copyvideocodecs = false;
                    }
                    if (onlyaudioCb.IsChecked == true && onlyaudioCb.IsChecked == true)
                    {
                        FFMPEG.disable_video = true;
                    }
                    else
                    {
                        FFMPEG.disable_video = false;
                    }
                    if (screenCustomBt.Tag.ToString() != "0x0 ")
                    {
                        FFMPEG.videoaspect = screenCustomBt.Tag.ToString();
                    }
                    else
                    {
                        FFMPEG.videoaspect = screenCustomBt.Tag.ToString();
                    }
                    // Each item is selected in turn only so it can be read back through
                    // SelectedItem. When the loop ends, the last item stays selected and
                    // ListviewObject holds it.
                    for (int i = 0; i < listView1.Items.Count; i++)
                    {
                        listView1.SelectedIndex = i;
                        listView1.SelectedItem = listView1.Items[i];
                        ListviewObject = (ListViewItemsData)listView1.SelectedItem;

                        // Every row shows the currently chosen container name, whether or not its
                        // size can be estimated.
                        ListviewObject.VidOutCodInfoLbl = SettingsPreload.ContainerName;
                        string VidSize = "N/A";
                        // A size is estimated only when the item has an output duration. An empty
                        // or "N/A" duration leaves the label at "N/A".
                        if (ListviewObject.ListOutTimeLbl != "" && ListviewObject.ListOutTimeLbl != "N/A")
                        {
                            // The audio rate is the selected value with any trailing 'k' removed,
                            // so "192k" gives 192. A value of "0" through "9" is then replaced by
                            // the fixed number in the checks below. A value that does not parse
                            // throws, and the catch below logs it.
                            double abitr = Double.Parse(ABitrateSel.SelectedValue.ToString().TrimEnd('k'));
                            if (ABitrateSel.SelectedValue.ToString() == "0")
                            {
                                abitr = 245;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "1")
                            {
                                abitr = 225;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "2")
                            {
                                abitr = 190;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "3")
                            {
                                abitr = 175;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "4")
                            {
                                abitr = 165;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "5")
                            {
                                abitr = 130;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "6")
                            {
                                abitr = 115;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "7")
                            {
                                abitr = 100;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "8")
                            {
                                abitr = 85;
                            }
                            if (ABitrateSel.SelectedValue.ToString() == "9")
                            {
                                abitr = 65;
                            }

                            double vbit = 0;
                            TimeSpan ts = ListviewObject.OutTime;
                            // An item whose video icon is hidden and whose audio icon is visible
                            // counts as audio only and is sized from the audio rate alone. Any
                            // other item adds the video rate, so "128k" audio with "2000k" video
                            // gives 2128. That total goes to CalculateSize with the output length
                            // in seconds.
                            if (ListviewObject.listVidIcovis == "Hidden" && ListviewObject.listAudIcovis == "Visible")
                            {
                                vbit = abitr;
                                VidSize = CalculateSize(ts.TotalSeconds, vbit, true) + "MB";
                            }
                            else
                            {
                                vbit = abitr + double.Parse(VBitrateSel.SelectedValue.ToString().TrimEnd('k'));
                                VidSize = CalculateSize(ts.TotalSeconds, vbit, false) + "MB";
                            }

                        }
                        ListviewObject.ListOutFileSizeLbl = VidSize;
                        // Refresh redraws the list so the changed size labels appear.
                        listView1.Items.Refresh();
                    }

                }
                catch (Exception error)
                {
                    // Errors are appended to one file per minute, named from the current time.
                    // Each entry holds the message, the stack trace and the time, followed by a
                    // dashed separator. If the log folder does not exist, the error is dropped
                    // without any notice.
                    if (Directory.Exists(ErrorLOGpath))
                    {
                        string fileName2 = ErrorLOGpath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                        File.AppendAllText(fileName2, "Message :" + error.Message + Environment.NewLine + "StackTrace :" + error.StackTrace +
                           Environment.NewLine + "Date :" + DateTime.Now.ToString());
                        string separator =
                        Environment.NewLine +
                        "-----------------------------------------------------------------------------" + Environment.NewLine;
                        File.AppendAllText(fileName2, separator);
                    }
                }
                // CodecsLabels sits outside the try, so it still runs when storing a setting
                // failed partway.
                CodecsLabels();
            }
        }
        /// <summary>
        /// Stores the audio codec, bitrate, sample rate and channel choices in the same way as the
        /// video handler. Text goes to SettingsPreload and the selected value goes to FFMPEG. It
        /// then re-estimates the size of a single list item.
        /// </summary>
        private void AudioTabComboboxs_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (LoadedWindow == true)
            {
                try
                {
                    if (ACCombobox.Text != null && ACCombobox.Text != "")
                    {
                        SettingsPreload.AcodecsName = ACCombobox.Text;
                        FFMPEG.ACodec = AcodecSel.SelectedValue.ToString();
                    }
                    if (ABCombobox.Text != null && ABCombobox.Text != "")
                    {
                        SettingsPreload.ABitrateName = ABCombobox.Text;
                        FFMPEG.ABitrate = ABitrateSel.SelectedValue.ToString();
                    }
                    if (ASampleCb.Text != null && ASampleCb.Text != "")
                    {
                        SettingsPreload.ASampleName = ASampleCb.Text;
                        FFMPEG.Asample = ASampleSel.SelectedValue.ToString();
                    }
                    if (ACcB.Text != null && ACcB.Text != "")
                    {
                        SettingsPreload.AChannelName = ACcB.Text;
                        FFMPEG.AChannels = AchannelSel.SelectedValue.ToString();
                    }
                    // disable_audio follows the audio-off checkbox. An unchecked or null state
                    // sets it to false.
                    if (audiodisabledCb.IsChecked == true && audiodisabledCb.IsChecked == true)
                    {
                        FFMPEG.disable_audio = true;
                    }
                    else
                    {
                        FFMPEG.disable_audio = false;
                    }
                    if (audiodisabledCb.IsChecked == true && audiodisabledCb.IsChecked == true)
                    {
                        FFMPEG.disable_audio = true;
                    }
                    else
                    {
                        FFMPEG.disable_audio = false;
                    }

                    string VidSize = "N/A";
                    // Only the item in ListviewObject is re-sized here, whichever item the last
                    // list walk or click left there. A null ListviewObject throws into the catch.
                    // The bitrate rules and the audio-only test match
                    // VideoTabComboboxs_SelectionChanged.
                    if (ListviewObject.ListOutTimeLbl != "" && ListviewObject.ListOutTimeLbl != "N/A")
                    {
                        double abitr = Double.Parse(ABitrateSel.SelectedValue.ToString().TrimEnd('k'));
                        if (ABitrateSel.SelectedValue.ToString() == "0")
                        {
                            abitr = 245;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "1")
                        {
                            abitr = 225;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "2")
                        {
                            abitr = 190;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "3")
                        {
                            abitr = 175;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "4")
                        {
                            abitr = 165;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "5")
                        {
                            abitr = 130;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "6")
                        {
                            abitr = 115;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "7")
                        {
                            abitr = 100;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "8")
                        {
                            abitr = 85;
                        }
                        if (ABitrateSel.SelectedValue.ToString() == "9")
                        {
                            abitr = 65;
                        }

                        double vbit = 0;
                        TimeSpan ts = ListviewObject.OutTime;
                        if (ListviewObject.listVidIcovis == "Hidden" && ListviewObject.listAudIcovis == "Visible")
                        {
                            vbit = abitr;
                            VidSize = CalculateSize(ts.TotalSeconds, vbit, true) + "MB";
                        }
                        else
                        {
                            vbit = abitr + double.Parse(VBitrateSel.SelectedValue.ToString().TrimEnd('k'));
                            VidSize = CalculateSize(ts.TotalSeconds, vbit, false) + "MB";
                        }

                    }
                    ListviewObject.ListOutFileSizeLbl = VidSize;
                }
                catch (Exception error)
                {
                    if (Directory.Exists(ErrorLOGpath))
                    {
                        string fileName2 = ErrorLOGpath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                        File.AppendAllText(fileName2, "Message :" + error.Message + Environment.NewLine + "StackTrace :" + error.StackTrace +
                           Environment.NewLine + "Date :" + DateTime.Now.ToString());
                        string separator =
                        Environment.NewLine +
                        "-----------------------------------------------------------------------------" + Environment.NewLine;
                        File.AppendAllText(fileName2, separator);
                    }
                }
                CodecsLabels();
            }
        }
        /// <summary>
        /// Writes the stored FFMPEG settings back into the ribbon controls, the reverse of what the
        /// two selection handlers do. Any exception is logged the same way and ends the restore at
        /// that point.
        /// </summary>
        private void ControlLoad()
        {
            try
            {
                if (SettingsPreload.VcodecsName != null || SettingsPreload.VcodecsName != "")
                {
                    VcodecSel.SelectedValue = FFMPEG.VCodec;
                }
                if (SettingsPreload.AcodecsName != null || SettingsPreload.AcodecsName != "")
                {
                    // The audio codec and audio bitrate are set through SelectedItem,
                    // SelectedValue and the combobox text. This way the visible text and the
                    // encoder value both match what was stored.
                    AcodecSel.SelectedItem = SettingsPreload.AcodecsName;
                    AcodecSel.SelectedValue = FFMPEG.ACodec;
                    ACCombobox.Text = SettingsPreload.AcodecsName;
                    AcodecSel.SelectedValue = FFMPEG.ACodec;
                }
                if (SettingsPreload.ContainerName != null || SettingsPreload.ContainerName != "")
                {
                    ContainerSel.SelectedValue = FFMPEG.Extension;
                }
                if (SettingsPreload.ResolutionName != null || SettingsPreload.ResolutionName != "")
                {
                    ResolutionSel.SelectedValue = FFMPEG.Resolution;
                }
                if (SettingsPreload.VBitrateName != null || SettingsPreload.VBitrateName != "")
                {
                    // The saved video bitrate gets a new gallery item, with the saved name as
                    // content and the FFMPEG value as Tag. This lets it be selected even when no
                    // existing item carries that value. Each call adds another such item.
                    RibbonGalleryItem ribbonVBitr = new RibbonGalleryItem();
                    ribbonVBitr.Content = SettingsPreload.VBitrateName;
                    ribbonVBitr.Tag = FFMPEG.VBitrate;
                    ribbonVidBitrateG.Items.Add(ribbonVBitr);


                    VBitrateSel.SelectedItem = SettingsPreload.VBitrateName;
                    VBitrateSel.SelectedValue = FFMPEG.VBitrate;
                }

                if (SettingsPreload.ABitrateName != null || SettingsPreload.ABitrateName != "")
                {
                    ABitrateSel.SelectedItem = SettingsPreload.ABitrateName;
                    ABitrateSel.SelectedValue = FFMPEG.ABitrate;
                    ABCombobox.Text = SettingsPreload.ABitrateName;
                    ABitrateSel.SelectedValue = FFMPEG.ABitrate;
                }
                if (SettingsPreload.ASampleName != null || SettingsPreload.ASampleName != "")
                {
                    ASampleSel.SelectedValue = FFMPEG.Asample;
                }
                if (SettingsPreload.AChannelName != null || SettingsPreload.AChannelName != "")
                {
                    AchannelSel.SelectedValue = FFMPEG.AChannels;
                }
                if (SettingsPreload.ColorspaceName != null || SettingsPreload.ColorspaceName != "")
                {
                    // Colour space and frame rate restore only the gallery Tag, which is the field
                    // the video handler reads into FFMPEG.
                    ColorspaceSet.Tag = FFMPEG.colorspace;
                }
                if (SettingsPreload.FPSName != null || SettingsPreload.FPSName != "")
                {
                    FPSSet.Tag = FFMPEG.fps;
                }
                // These checkboxes are only ever checked here. A false flag leaves the box in
                // whatever state it already had.
                if (FFMPEG.copyvideocodecs == true)
                {
                    originalcodecsCb.IsChecked = true;
                }
                if (FFMPEG.copyaudiocodecs == true)
                {
                    audiocopyCb.IsChecked = true;
                }
                if (FFMPEG.disable_video == true)
                {
                    onlyaudioCb.IsChecked = true;
                }
                if (FFMPEG.disable_audio == true)
                {
                    audiodisabledCb.IsChecked = true;
                }
                // "16:9" checks asceptwBt and "4:3" checks asceptsBt. Any other aspect value, a
                // custom size included, leaves both unchecked.
                if (FFMPEG.videoaspect == "16:9")
                {
                    asceptwBt.IsChecked = true;
                }
                else
                {
                    asceptwBt.IsChecked = false;
                }

                if (FFMPEG.videoaspect == "4:3")
                {
                    asceptsBt.IsChecked = true;
                }
                else
                {
                    asceptsBt.IsChecked = false;
                }
            }
            catch (Exception error)
            {
                if (Directory.Exists(ErrorLOGpath))
                {
                    string fileName2 = ErrorLOGpath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                    File.AppendAllText(fileName2, "Message :" + error.Message + Environment.NewLine + "StackTrace :" + error.StackTrace +
                       Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string separator =
                    Environment.NewLine +
                    "-----------------------------------------------------------------------------" + Environment.NewLine;
                    File.AppendAllText(fileName2, separator);
                }
            }

        }

        /// <summary>
        /// Loads the hardware acceleration flags into FFMPEG. The interlace and OpenCL settings
        /// come from the "HWAcc" section of the INI file, and the decoder and encoder choices come
        /// from SettingsPreload.
        /// </summary>
        private void HWAccel()
        {
            if (ini.IniReadValue("HWAcc", "HWInterlacedDV") == "true")
            {
                FFMPEG.HWInterlacedDV = true;
                // Scan order and method are read only when interlaced handling is on and
                // InterlaceType is "2". int.Parse throws on non-numeric text, and nothing in this
                // method catches it.
                if (ini.IniReadValue("HWAcc", "InterlaceType") == "2")
                {
                    FFMPEG.InterlacedScanOrder = int.Parse(ini.IniReadValue("HWAcc", "InterlaceOrder"));
                    FFMPEG.InterlacedScanMethod = int.Parse(ini.IniReadValue("HWAcc", "InterlaceMethod"));
                }
            }
            // Only the exact text "true" turns an OpenCL flag on. A missing or differently cased
            // value leaves it off.
            FFMPEG.HWOpenCLX264 = ini.IniReadValue("HWAcc", "Openclx264") == "true";
            FFMPEG.HWOpenCLX265 = ini.IniReadValue("HWAcc", "Openclx265") == "true";
            FFMPEG.HWDxVa2 = SettingsPreload.dxva2Set;
            FFMPEG.HWIntelQSync = SettingsPreload.qsvSet;
            FFMPEG.HWCuda = SettingsPreload.cudaSet;
            FFMPEG.HWNvenc = SettingsPreload.nvencSet;
            FFMPEG.HWAMDvce = SettingsPreload.amdvceSet;
        }
        private void ARecCodecSel_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }
        #endregion
        #region List Events
        private void ARecBitrateSel_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }
        private void ListImageThumbnail_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click can land on any element inside a row, so the visual tree is walked upward
            // until the ListViewItem that holds it is found. A click outside every row reaches
            // null and does nothing.
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is ListViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (dep == null)
            {
                return;
            }
            int index = listView1.ItemContainerGenerator.IndexFromContainer(dep);
            ListviewObject = (ListViewItemsData)listView1.Items[index];
            VideoPlayer FFCVP = new VideoPlayer();
            if (ListviewObject != null)
            {
                FFCVP.FileNameText = ListviewObject.SourceFilePath;
                // Existing cut points go to the player when either the start or the end label is
                // non-empty. The item's full duration is passed with them.
                if (ListviewObject.ListEndCutLbl != "" || ListviewObject.ListStartCutLbl != "")
                {
                    FFCVP.ExistCutTotal = ListviewObject.FullDurationTime;
                    FFCVP.ExistCutStart = ListviewObject.ListStartCutLbl;
                    FFCVP.ExistCutEnd = ListviewObject.ListEndCutLbl;
                }
                FFCVP.Show();
            }
        }
        private void VideoJoinBt_Click(object sender, RoutedEventArgs e)
        {
            // With an empty list the button does nothing.
            if (listView1.Items.Count > 0)
            {
                // Files are joined in list order, and every item is included whether checked or
                // not.
                FFMPEG.MediaJoinList = new List<string>(listView1.Items.Count);
                string[] files = new string[listView1.Items.Count];
                string ext = "";
                MediaInfoLib.MediaInfo MediaInfoGetter = new MediaInfoLib.MediaInfo();
                bool ACopyOn = false;
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    ListviewObject = (ListViewItemsData)listView1.Items[i];
                    FFMPEG.MediaJoinList.Add(ListviewObject.SourceFilePath.ToString());
                    files[i] = ListviewObject.SourceFilePath;
                    // ext ends up as the last file's extension and builds the save dialog's first
                    // filter. For example, ".mp4" gives "MP4 Fájl|*.mp4", followed by an entry for
                    // all files.
                    ext = Path.GetExtension(ListviewObject.SourceFilePath);
                    MediaInfoGetter.Open(Path.GetFullPath(ListviewObject.SourceFilePath));
                    MediaInfoGetter.Get(MediaInfoLib.StreamKind.General, 0, MedInfoDur);
                    // If any file reports neither a video bitrate nor a video codec, ACopyOn
                    // becomes true and stays true for the whole join.
                    if (MediaInfoGetter.Get(MediaInfoLib.StreamKind.Video, 0, MedInfoVBitr) == ""
                        && MediaInfoGetter.Get(MediaInfoLib.StreamKind.Video, 0, MedInfoVCod) == "")
                    {
                        ACopyOn = true;
                    }
                }
                SaveFileDialog fileSaveDialog = new SaveFileDialog();
                fileSaveDialog.FileName = "";
                fileSaveDialog.Filter = ext.TrimStart('.').ToUpper() + " Fájl|*" + ext + "|Minden fájl (*.*)|*.*";
                if (fileSaveDialog.ShowDialog() == true)
                {
                    FFMPEG.ffmpegPath = RootPath + @"\Codecs\FFMpeg\ffmpeg.exe";
                    FFMPEG MediaJoins = new FFMPEG();
                    MediaJoins.MediaJoin(fileSaveDialog.FileName, ACopyOn);
                    MediaJoins.ConvertingEnd += JoinFinish;
                    VideoJoinButton = true;
                    // The progress bar's maximum is read from FFProgressMax under the current
                    // ConvertID, the same key that JoinTimer_Tick uses to read progress.
                    progressBar1.Maximum = FFMPEG.FFProgressMax[FFMPEG.ConvertID];
                    // The timer is set up and started only when it is not already enabled. It then
                    // ticks every 100 ms.
                    if (JoinTimer.IsEnabled == false)
                    {
                        JoinTimer.IsEnabled = true;
                        JoinTimer.Tick += JoinTimer_Tick;
                        JoinTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                        JoinTimer.Start();
                    }
                    // The stopwatch keeps running if it was already started, and JoinAllFinish
                    // resets it when the join ends.
                    if (elapsedTime.IsRunning == false)
                    {
                        elapsedTime.Start();
                    }
                }
            }
        }
        void JoinFinish(object s, EventArgs e)
        {
            // JoinAllFinish touches controls, so the ConvertingEnd handler queues it on this
            // control's dispatcher instead of running it on the calling thread.
            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { JoinAllFinish(); }));
        }
        private void JoinAllFinish()
        {
            JoinTimer.Stop();
            JoinTimer.IsEnabled = false;
            MainProgressbar(0.00, 0);
            // shutcommand 6 closes the host window. Other values go to WindowsEvent.AfterEvents.
            // After a stop neither that nor the done message runs, as after a convert.
            if (UserAbort)
            {
                VideoJoinButton = false;
            }
            else if (shutcommand == 6)
            {
                Window currentWin = Window.GetWindow(this);
                currentWin.Close();
            }
            else
            {
                WindowsEvent.AfterEvents(shutcommand);
            }

            // The duration text leaves out zero hours and zero minutes, so 3 minutes and 5 seconds
            // reads "3 perc 5 másodperc". alltimes is the value JoinTimer_Tick stored last.
            string hourscalc = "";
            string minscalc = "";
            if (alltimes.Hours > 0)
            {
                hourscalc = alltimes.Hours + " óra ";
            }
            if (alltimes.Minutes > 0)
            {
                minscalc = alltimes.Minutes + " perc ";
            }
            // A stop clears VideoJoinButton above, so the completion message appears only for a
            // join that ran to its end.
            if (VideoJoinButton == true)
            {
                Control.WPFTaskDialog vSD = new Control.WPFTaskDialog("Információ", "Egyesítés Kész!",
                    "Az egyesítés befejeződött " + hourscalc + minscalc + alltimes.Seconds + " másodperc alatt."
                    , Control.WPFTaskDialog.Icons.SecuritySuccess);
                vSD.cancelButton.Content = "OK";
                vSD.Owner = Window.GetWindow(this);
                vSD.TitleImage(Control.WPFTaskDialog.TitleIcons.Info);
                vSD.ShowDialog();
                VideoJoinButton = false;
            }
            // The stopwatch and UserAbort are cleared so the next join counts from zero and is not
            // treated as stopped.
            elapsedTime.Reset();
            elapsedTime.Stop();
            UserAbort = false;
        }
        private void JoinTimer_Tick(object sender, EventArgs e)
        {
            // Progress is pushed only once FFProgress holds an entry for ConvertID. The
            // elapsed-time label updates on every tick either way.
            if (FFMPEG.FFProgress.ContainsKey(FFMPEG.ConvertID))
            {
                MainProgressbar(FFMPEG.FFProgress[FFMPEG.ConvertID], 1);
            }
            alltimes = elapsedTime.Elapsed;
            TimerLabel.Content = alltimes.ToString(@"hh\:mm\:ss");
        }
        private void MusicFiles(bool IsMusic)
        {
            if (IsMusic == true)
            {
                videoContainerList.IsEnabled = false;
                // The audio container that takes the chosen audio codec: AAC .m4a, Vorbis .ogg,
                // FLAC .flac, otherwise MP3 .mp3.
                ContainerSel.SelectedItem = audioContainerList.Items[FFMPEG.ACodec == "aac" ? 1 : FFMPEG.ACodec == "libvorbis" ? 2 : FFMPEG.ACodec == "flac" ? 3 : 0];
                onlyaudioCb.IsChecked = true;
                FFMPEG.disable_video = true;
            }
            else
            {
                // Leaving audio mode restores the last video container both as the item and as its
                // extension value, so "MP4" gives ".mp4". It also clears the audio-only flag to
                // match its checkbox.
                videoContainerList.IsEnabled = true;
                ContainerSel.SelectedItem = LastVideoContainer;
                ContainerSel.SelectedValue = "." + LastVideoContainer.ToLower();
                onlyaudioCb.IsChecked = false;
                FFMPEG.disable_video = false;
            }


        }
        private void ListCheckName_Checked(object sender, RoutedEventArgs e)
        {
            CheckedCounter();

        }
        private void ListCheckName_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckedCounter();
        }
        /// <summary>
        /// Counts the items whose ListCheck text is "True" and shows the total and the checked
        /// count in the status label. For example, 5 items with 2 checked shows "Lista: 5/2", and
        /// an empty list shows the waiting text instead. Both counts are kept in listcount and
        /// checkedcounter, and the walk leaves ListviewObject at the last item.
        /// </summary>
        private int CheckedCounter()
        {
            int chkcount = 0;
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                ListviewObject = (ListViewItemsData)listView1.Items[i];
                if (ListviewObject.ListCheck == "True")
                {
                    chkcount += 1;
                }
            }
            StatusLabel.Content = "Lista: " + listView1.Items.Count.ToString() + "/" + chkcount.ToString();
            listcount = listView1.Items.Count;
            checkedcounter = chkcount;
            if (listView1.Items.Count == 0)
            {
                StatusLabel.Content = "Várakozik...";
            }
            return chkcount;
        }

        #endregion
        #region Audio Record

        /// <summary>
        /// Copies the recording length and size text kept in FFMPEG into the panel. recStart_Click
        /// runs this every 200 ms.
        /// </summary>
        private void RecordingTimer_Tick(object sender, EventArgs e)
        {
            RecordingLenghtText.Text = FFMPEG.AudioRecordLenght;
            RecordingSizeText.Text = FFMPEG.AudioRecordFileSize;
        }
        private void recStart_Click(object sender, RoutedEventArgs e)
        {
            FFMPEG ffmpegs = new FFMPEG();
            // Bitrate and codec are stored in FFMPEG's static fields before AudioRecord runs,
            // which is where the recording reads them.
            FFMPEG.AudioRecBitrate = ARecBitrateSel.SelectedValue.ToString();
            FFMPEG.AudioRecCodecs = ARecCodecSel.SelectedValue.ToString();

            SaveFileDialog aFileSaveDialog = new SaveFileDialog();
            aFileSaveDialog.Filter = "MPEG audio layer 3 (*.mp3)|*.mp3|Alac (M4A) (*.m4a)|*.m4a|AC-3 (*.ac3)|*.ac3|Microsoft WMA (*.wma)|*.wma";

            // The codecs "mp3", "alac", "ac3" and "wmav2" preselect filters 1 to 4 in the dialog.
            // Any other codec leaves the dialog's default filter.
            if (ARecCodecSel.SelectedValue.ToString() == "mp3")
            {
                aFileSaveDialog.FilterIndex = 1;
            }
            if (ARecCodecSel.SelectedValue.ToString() == "alac")
            {
                aFileSaveDialog.FilterIndex = 2;
            }
            if (ARecCodecSel.SelectedValue.ToString() == "ac3")
            {
                aFileSaveDialog.FilterIndex = 3;
            }
            if (ARecCodecSel.SelectedValue.ToString() == "wmav2")
            {
                aFileSaveDialog.FilterIndex = 4;
            }
            // Cancelling the dialog starts no recording and leaves the buttons, meter and timer as
            // they were.
            if (aFileSaveDialog.ShowDialog() == true)
            {
                ffmpegs.AudioRecord(aFileSaveDialog.FileName, ARecSel.SelectedValue.ToString());
                recStart.IsEnabled = false;
                recStop.IsEnabled = true;
                VolumeMeter.Start();
                RecordingTimer.Tick += RecordingTimer_Tick;
                RecordingTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                RecordingTimer.Start();
                RecordingStateText.Text = "Hangfelvétel!";

            }
            // The device lookup runs whether or not the dialog was confirmed. An active capture
            // endpoint matches when its friendly name begins with the selected device name, so
            // "Microphone" matches "Microphone (USB Audio)". Shorter names are skipped before
            // Substring, which would throw on them, and when several endpoints match, the last one
            // is kept in RecDevice.
            var recMeterSource = devEnum.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Capture, NAudio.CoreAudioApi.DeviceState.Active);
            for (int i = 0; i < recMeterSource.Count; i++)
            {
                string RecMeterNeminame = recMeterSource[i].FriendlyName;
                if (RecMeterNeminame.Length < ARecSel.SelectedValue.ToString().Length)
                {
                    continue;
                }
                RecMeterNeminame = RecMeterNeminame.Substring(0, ARecSel.SelectedValue.ToString().Length);
                if (RecMeterNeminame == ARecSel.SelectedValue.ToString())
                {
                    RecDevice = recMeterSource[i];
                }
            }
        }

        /// <summary>
        /// Stops the recording through a new FFMPEG instance, swaps the button states back, stops
        /// the meter and the timer, and drops both level bars to zero.
        /// </summary>
        private void recStop_Click(object sender, RoutedEventArgs e)
        {
            FFMPEG ffmpegs = new FFMPEG();
            ffmpegs.AudioRecStop();
            recStart.IsEnabled = true;
            recStop.IsEnabled = false;
            VolumeMeter.Stop();
            RecordingTimer.Stop();
            RecordingStateText.Text = "Leállítva";
            VolumeL.Value = 0;
            VolumeR.Value = 0;
        }
        #endregion

        /// <summary>
        /// Copies the current conversion info text to the clipboard.
        /// </summary>
        private void convertInfoLabelMenuitem_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(convertInfoLabel.Text);
        }
    }
}
