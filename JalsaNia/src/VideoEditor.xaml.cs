/*
 * A WPF window that plays one video file in a MediaElement, lets the user mark start and end
 * positions, and gathers those cuts and their effect settings into a list; on OK it passes the
 * result to subscribers. The caller sets FileNameText, and optionally the ExistCut texts, before
 * the window loads; Window_Loaded points the player at the file and videoPlayer_MediaOpened sizes
 * the position slider to the media length. The trim buttons store startTime and endTime,
 * differenceTime writes the clip length into CutTimeLB, and Cut() reads those marks plus the
 * effect fields (fade flags, colour toggles, Brightness, Contrast, Saturation, RotateArrInt) to
 * add one ListViewItemsData row. okButton_Click either raises CutAdd with one array slot per row,
 * or raises EffectAdd with a single whole-file effect set when no rows exist.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.ComponentModel;
using JalsaNia.Control;
using System.Windows.Shapes;
using ViennaConv;

namespace JalsaNia
{
    /// <summary>
    /// Interaction logic for VideoEditor.xaml
    /// </summary>
    public partial class VideoEditor : Window
    {
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();
        /// <summary>
        /// Path of the video being edited. It must be set before the window loads, because
        /// Window_Loaded builds the player's Uri from it; it also seeds each cut's name and is
        /// passed as OriginalFileName in both events.
        /// </summary>
        public string FileNameText = "";
        /// <summary>
        /// ExistCutStart, ExistCutEnd and ExistCutTotal carry a previous cut as "hh:mm:ss.fff"
        /// text. If either start or end is non-empty, Window_Loaded parses all three with
        /// ParseExact, so all three must then use that exact format.
        /// </summary>
        public string ExistCutStart = "";
        public string ExistCutEnd = "";
        public string ExistCutTotal = "";
        private const int MaxLength = 4;
        private const int MaxLength2 = 3;
        /// <summary>
        /// Created in Window_Loaded with a 100 ms interval; each tick refreshes the position label
        /// and the slider. The cancel, OK and closing handlers stop it, so they rely on
        /// Window_Loaded having run first.
        /// </summary>
        private DispatcherTimer timerVideoTime;
        /// <summary>
        /// Zero until videoPlayer_MediaOpened stores the media length. While it is zero, the slider
        /// neither follows playback nor seeks the player.
        /// </summary>
        private TimeSpan TotalTime;
        /// <summary>
        /// The cut marks. Both start at zero and are only set from the player position by the trim
        /// buttons; Cut() makes a row only when endTime is later than startTime.
        /// </summary>
        private TimeSpan startTime = new TimeSpan(), endTime = new TimeSpan();
        /// <summary>
        /// Loaded in Window_Loaded and shown whenever the volume reaches zero.
        /// </summary>
        private BitmapImage muteIMAGE = new BitmapImage();
        /// <summary>
        /// Mirrors RotateArrInt (0 to 3) after each rotate button click.
        /// </summary>
        public int Rotate;
        /// <summary>
        /// Taken from the Tag of the most recently checked effect toggle and read only by
        /// applyAllBt_Click.
        /// </summary>
        public int EffectID;
        /// <summary>
        /// EffectFadeIn and EffectFadeOut are set when toggles 1 and 2 are checked and cleared when
        /// they are unchecked. Cut() and the whole-file branch of okButton_Click build fade filter
        /// text only while they are true.
        /// </summary>
        public bool EffectFadeIn;
        public bool EffectFadeOut;
        /// <summary>
        /// MusicFilePath and SubtitleFilePath are whole-file choices. They are only kept while the
        /// cut list is empty, and EffectAdd passes them along.
        /// </summary>
        public string MusicFilePath = "";
        public string SubtitleFilePath = "";
        /// <summary>
        /// The neutral defaults (brightness 0, contrast and saturation 1) are the same values
        /// DefaultBt_Click restores.
        /// </summary>
        public double Brightness;
        public double Contrast = 1;
        public double Saturation = 1;
        /// <summary>
        /// Effect1 to Effect4 are written only by applyAllBt_Click, one slot per EffectID value
        /// from 1 to 4.
        /// </summary>
        private string Effect1 = "";
        private string Effect2 = "";
        private string Effect3 = "";
        private string Effect4 = "";
        /// <summary>
        /// True while the window is borderless and maximised; FullScreen_Click flips it after each
        /// switch.
        /// </summary>
        private bool fullscreen;

        /// <summary>
        /// Scratch reference to a list row, shared by many handlers. Each handler reassigns it from
        /// the list before reading it, so no value carries over between handlers.
        /// </summary>
        private ListViewItemsData ListviewObject;
        /// <summary>
        /// The arrays run in parallel: index i in every array describes row i of VideoEditList, and
        /// count equals their length. OriginalFileName is the single source path.
        /// </summary>
        public delegate void CutAddEventHandler(
                    int count, string[] FileName, string[] StartPoz, string[] EndPoz,
                    string[] CutSum, string OriginalFileName, string[] FadeIn, string[] FadeOut,
                    bool[] FadeAudio, string[] EffectBW, string[] EffectSepia, double[] Brightness,
                    double[] Contrast, double[] Saturation, int[] Rotate,
                    string[] MusicfilePath, string[] VideoDelay, string[] SubtitleFilePath, bool[] subdisable);
        /// <summary>
        /// Backing delegate for CutAdd. okButton_Click invokes it directly to raise the event.
        /// </summary>
        private CutAddEventHandler cm;
        /// <summary>
        /// Add and remove run a lock-free retry loop, so handlers attached from several threads at
        /// once are never lost.
        /// </summary>
        public event CutAddEventHandler CutAdd
        {
            add
            {
                CutAddEventHandler handler = cm;
                CutAddEventHandler comparand;
                do
                {
                    // CompareExchange stores the combined delegate only if cm still equals the
                    // snapshot and always returns the value it found. If another thread changed cm
                    // in between, the returned value differs from the snapshot and the loop
                    // retries with it.
                    comparand = handler; handler = System.Threading.Interlocked.CompareExchange<CutAddEventHandler>(ref cm, comparand + value, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                CutAddEventHandler handler = cm; CutAddEventHandler comparand; do
                {
                    // Same retry as in add, but it removes the handler from the snapshot. Removing
                    // a handler that was never added leaves the delegate unchanged.
                    comparand = handler; handler = System.Threading.Interlocked.CompareExchange<CutAddEventHandler>(ref cm, comparand - value, comparand);
                }
                while (handler != comparand);
            }
        }
        /// <summary>
        /// Whole-file counterpart of CutAddEventHandler, with one value per setting instead of
        /// arrays. okButton_Click raises it when the list has no rows.
        /// </summary>
        public delegate void EffectAddEventHandler(
                            string OriginalFileName, string FadeIn, string FadeOut, bool FadeAudio,
                            string EffectBW, string EffectSepia, double Brightness,
                            double Contrast, double Saturation, int Rotate, string MusicfilePath, string VideoDelay,
                            string SubtitleFilePath, bool subdisable);
        /// <summary>
        /// Backing delegate for EffectAdd, invoked directly from okButton_Click.
        /// </summary>
        private EffectAddEventHandler cn;
        /// <summary>
        /// Uses the same CompareExchange retry loop as CutAdd.
        /// </summary>
        public event EffectAddEventHandler EffectAdd
        {
            add
            {
                EffectAddEventHandler handler = cn;
                EffectAddEventHandler comparand;
                do
                {
                    comparand = handler; handler = System.Threading.Interlocked.CompareExchange<EffectAddEventHandler>(ref cn, comparand + value, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EffectAddEventHandler handler = cn; EffectAddEventHandler comparand; do
                {
                    comparand = handler; handler = System.Threading.Interlocked.CompareExchange<EffectAddEventHandler>(ref cn, comparand - value, comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Set by VideoSlider_DragStarted and cleared by VideoSlider_DragCompleted. While it is
        /// true, timer_Tick leaves the slider alone and VideoSlider_MouseMove seeks the player
        /// live.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Set by pausing and by the frame-step buttons. The 5-second jumps check it to decide
        /// whether to play briefly so the paused picture updates.
        /// </summary>
        private bool isPaused = false;
        /// <summary>
        /// Rotation labels indexed by RotateArrInt, filled in Window_Loaded.
        /// </summary>
        private string[] rotateArr = new string[4];
        /// <summary>
        /// Rotation index from 0 to 3. Cut() turns it into a thumbnail angle, and the rotate
        /// buttons wrap it around at both ends.
        /// </summary>
        private int RotateArrInt;
        private BitmapImage ExitImage = new BitmapImage();
        private BitmapImage FullScreenImage = new BitmapImage();
        /// <summary>
        /// Calls IsPlaying(false) so the transport and cut buttons stay disabled until Play is
        /// pressed. The two full-screen icons are decoded here once so FullScreen_Click can swap
        /// them without reloading.
        /// </summary>
        public VideoEditor()
        {
            InitializeComponent();
            this.Title = "Videószerkesztés";

            IsPlaying(false);

            ExitImage.BeginInit();
            ExitImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/fullScreenExit.png");
            ExitImage.EndInit();
            FullScreenImage.BeginInit();
            FullScreenImage.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/fullScreen.png");
            FullScreenImage.EndInit();
        }
        /// <summary>
        /// Runs after the XAML templates are applied, which TrackBarStyle needs in order to find
        /// the slider template parts. The Uri constructor accepts only an absolute path here, so a
        /// relative FileNameText throws.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            rotateArr[0] = "0°";
            rotateArr[1] = "90°";
            rotateArr[2] = "180°";
            rotateArr[3] = "-90°";

            FilenameLabel.Content = this.FileNameText;
            videoPlayer.Source = new Uri(this.FileNameText);
            timerVideoTime = new DispatcherTimer();
            timerVideoTime.Interval = TimeSpan.FromSeconds(0.1);
            timerVideoTime.Tick += new EventHandler(timer_Tick);
            muteIMAGE.BeginInit();
            muteIMAGE.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/muteIcon.png");
            muteIMAGE.EndInit();
            // Restores a previous cut. For example, an ExistCutStart of "00:01:05.250" puts the
            // slider selection start at 65250 ms. The Maximum set from ExistCutTotal is replaced
            // once the media opens.
            if (ExistCutStart != "" || ExistCutEnd != "")
            {
                TimeSpan parsFicExistCond = System.TimeSpan.ParseExact(ExistCutStart, @"hh\:mm\:ss\.fff", null);
                TimeSpan parsSecExistCond = System.TimeSpan.ParseExact(ExistCutEnd, @"hh\:mm\:ss\.fff", null);
                TimeSpan parstimeTExistCond = System.TimeSpan.ParseExact(ExistCutTotal, @"hh\:mm\:ss\.fff", null);

                this.CutELB.Text = ExistCutEnd;
                this.CutSLB.Text = ExistCutStart;
                this.LenghtLB.Content = this.ExistCutTotal;
                this.VideoSlider.Maximum = parstimeTExistCond.TotalMilliseconds;
                this.VideoSlider.SelectionStart = parsFicExistCond.TotalMilliseconds;
                this.VideoSlider.SelectionEnd = parsSecExistCond.TotalMilliseconds;

            }
            // VideoSlider stays disabled until videoPlayer_MediaOpened, so it cannot seek before
            // the media length is known.
            TrackBarStyle(VideoSlider, false);
            TrackBarStyle(VolumeSl, false);
            this.VideoSlider.IsEnabled = false;
        }

        /// <summary>
        /// Restyles a slider in two steps. First it paints the template's selection rectangle with
        /// a vertical blue gradient. Then it replaces the thumb with an Image whose source switches
        /// to a hover bitmap while the mouse is over it. IsSmall picks the smaller bitmaps and a
        /// 14×16 thumb instead of 20×20. The slider's template must already be applied, or the
        /// FindName lookups return null and the casts fail.
        /// </summary>
        private void TrackBarStyle(Slider sl, bool IsSmall)
        {
            var backgroundGradientFill = new LinearGradientBrush { StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1) };
            var bgGradientStopFirst = new GradientStop { Offset = 0, Color = Color.FromRgb(143, 188, 247) };
            var bgGradientStopLast = new GradientStop { Color = Color.FromRgb(86, 156, 247), Offset = 1 };
            backgroundGradientFill.GradientStops.Add(bgGradientStopLast);
            backgroundGradientFill.GradientStops.Add(bgGradientStopFirst);

            //Selection range
            var selectionRange = (Rectangle)sl.Template.FindName("PART_SelectionRange", sl);
            selectionRange.RadiusX = 1;
            selectionRange.Height = 6;
            selectionRange.Margin = new Thickness(0, -1, 0, 0);
            selectionRange.Fill = backgroundGradientFill;

            //Thumb image
            BitmapImage normalThumbBmp = new BitmapImage();
            // Both bitmaps stay open between BeginInit and EndInit, so the IsSmall branch can
            // still replace their UriSource before they are decoded.
            normalThumbBmp.BeginInit();
            normalThumbBmp.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slNB.png");
            BitmapImage hoverThumbBmp = new BitmapImage();
            hoverThumbBmp.BeginInit();
            hoverThumbBmp.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slHB.png");
            double height = 20, width = 20;
            if (IsSmall)
            {
                normalThumbBmp.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slN.png");
                hoverThumbBmp.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slH.png");
                height = 16; width = 14;
            }
            normalThumbBmp.EndInit();
            hoverThumbBmp.EndInit();
            // The trigger targets the image by the name "ThumbImage", which must match the name
            // given to the factory below.
            Trigger to = new Trigger { Property = Image.IsMouseOverProperty, Value = true };
            Setter setterto = new Setter();
            setterto.TargetName = "ThumbImage";
            setterto.Property = Image.SourceProperty;
            setterto.Value = hoverThumbBmp;
            to.Setters.Add(setterto);
            Style imageStyle = new Style(typeof(Thumb));
            ControlTemplate controlTemp = new ControlTemplate(typeof(Thumb));
            FrameworkElementFactory fef = new FrameworkElementFactory(typeof(Image));
            fef.Name = "ThumbImage";
            fef.SetValue(Image.SourceProperty, normalThumbBmp);
            fef.SetValue(Image.WidthProperty, width);
            fef.SetValue(Image.HeightProperty, height);
            fef.SetValue(Image.StretchProperty, Stretch.Fill);
            fef.SetValue(Image.UseLayoutRoundingProperty, true);
            controlTemp.VisualTree = fef;
            controlTemp.Triggers.Add(to);
            imageStyle.Setters.Add(new Setter(Slider.TemplateProperty, controlTemp));
            // The implicit Thumb style is added to the window resources only once. A second Add
            // with the same key would throw, and this method runs for several sliders.
            if (!Resources.Contains(typeof(Thumb)))
            {
                Resources.Add(typeof(Thumb), imageStyle);
            }
            // The slider is looked up again by name and its track's Thumb is styled directly, so
            // the image appears even when the implicit style is not picked up.
            Slider sl1 = (Slider)this.FindName(sl.Name);
            Track track = (Track)sl1.Template.FindName("PART_Track", sl1);
            track.Thumb.Style = imageStyle;
        }

        /// <summary>
        /// Stops playback before asking anything. If either mark is set, the dialog's extra button
        /// runs okButton_Click, which raises the events and closes the window. Any other choice
        /// falls through to Close without raising anything.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)    // Cancel
        {
            this.videoPlayer.Stop();
            this.timerVideoTime.Stop();
            if (startTime.TotalMilliseconds > 0 || endTime.TotalMilliseconds > 0)
            {
                WPFTaskDialog dialog = new WPFTaskDialog(
                    "Figyelmeztetés",
                    "Vágást alkalmaztál a fájlban",
                    "Mentés nélkül kilépsz vagy alkalmazod a módosítást?",
                    WPFTaskDialog.Icons.SecurityWarning);
                dialog.cancelButton.Content = "Kilépek";
                dialog.Owner = Window.GetWindow(this);
                dialog.CustomButton2.Visibility = Visibility.Visible;
                dialog.CustomButton2.Content = "Alkalmazom és kilépek";
                dialog.CustomButton2.Click += okButton_Click;

                dialog.ShowDialog();
            }
            Close();
        }

        /// <summary>
        /// Builds the result and closes. A single marked range that was never added with the Cut
        /// button is first turned into a row, so marking a range and pressing OK is enough.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)    // Ok
        {
            this.videoPlayer.Stop();
            this.timerVideoTime.Stop();
            if (this.VideoEditList.Items.Count == 0)
            {
                if (startTime.TotalMilliseconds > 0 || endTime.TotalMilliseconds > 0)
                {
                    Cut();
                }
            }

            // One array per row property, all with the same length so that index i means the same
            // row in each.
            string[] Filename_List = new string[this.VideoEditList.Items.Count];
            string[] StartPoz_List = new string[this.VideoEditList.Items.Count];
            string[] EndPoz_List = new string[this.VideoEditList.Items.Count];
            string[] CutSum_List = new string[this.VideoEditList.Items.Count];
            string[] FadeIn_List = new string[this.VideoEditList.Items.Count];
            string[] FadeOut_List = new string[this.VideoEditList.Items.Count];
            string[] EffBW_List = new string[this.VideoEditList.Items.Count];
            string[] EffSep_List = new string[this.VideoEditList.Items.Count];
            int[] Rotate_List = new int[this.VideoEditList.Items.Count];
            string[] MusicFilePath_List = new string[this.VideoEditList.Items.Count];
            bool[] FadeAudio_List = new bool[this.VideoEditList.Items.Count];
            double[] BrightnessList = new double[this.VideoEditList.Items.Count];
            double[] ContrastList = new double[this.VideoEditList.Items.Count];
            double[] SaturationList = new double[this.VideoEditList.Items.Count];
            string[] VideoDelay_List = new string[this.VideoEditList.Items.Count];
            string[] SubtitleFilePath_List = new string[this.VideoEditList.Items.Count];
            bool[] SubtitleDisabled_List = new bool[this.VideoEditList.Items.Count];
            if (this.VideoEditList.Items.Count > 0)
            {
                for (int i = 0; i < this.VideoEditList.Items.Count; i++)
                {
                    // The list holds ListViewItemsData objects, so each row casts back directly;
                    // the new object made just before is replaced at once.
                    this.ListviewObject = new ListViewItemsData();
                    this.ListviewObject = (ListViewItemsData)this.VideoEditList.Items[i];
                    Filename_List[i] = this.ListviewObject.FName;
                    StartPoz_List[i] = this.ListviewObject.CutS;
                    EndPoz_List[i] = this.ListviewObject.CutE;
                    CutSum_List[i] = this.ListviewObject.TotalTime;
                    FadeIn_List[i] = this.ListviewObject.FadeIn;
                    FadeOut_List[i] = this.ListviewObject.FadeOut;
                    EffBW_List[i] = this.ListviewObject.EffectBW_Value;
                    EffSep_List[i] = this.ListviewObject.EffectSepia_Value;
                    Rotate_List[i] = this.ListviewObject.Rotate;
                    MusicFilePath_List[i] = this.ListviewObject.MusicFilePath;
                    SubtitleFilePath_List[i] = this.ListviewObject.SubtitleFilePath;
                    FadeAudio_List[i] = this.ListviewObject.FadeAudio;
                    BrightnessList[i] = this.ListviewObject.Brightness_Value;
                    ContrastList[i] = this.ListviewObject.Contrast_Value;
                    SaturationList[i] = this.ListviewObject.Saturation_Value;
                    VideoDelay_List[i] = this.ListviewObject.VideoDelay;
                    SubtitleDisabled_List[i] = this.ListviewObject.SubtitleDisable;
                }
                // Raises CutAdd with every row. Only this branch runs when at least one row
                // exists; the whole-file effect branch below is skipped.
                cm(this.VideoEditList.Items.Count, Filename_List, StartPoz_List, EndPoz_List,
                    CutSum_List, this.FileNameText, FadeIn_List, FadeOut_List, FadeAudio_List, EffBW_List, EffSep_List,
                    BrightnessList, ContrastList, SaturationList, Rotate_List, MusicFilePath_List, VideoDelay_List,
                    SubtitleFilePath_List, SubtitleDisabled_List);
            }
            else if (startTime.TotalMilliseconds == 0 || endTime.TotalMilliseconds == 0) //csak a beúszás/kifúszás effektus kérése...
            {
                int r = this.RotateArrInt;
                string EffBW = "";
                string EffSep = "";
                string EffTF = "";
                string EffTF2 = "";
                bool azonosAudio = false;
                bool sub = (bool)this.SubCb.IsChecked;
                if (this.EffectFadeIn)
                {
                    // Fade-in starts at zero and lasts the selected duration. A selection of "2"
                    // gives "st=0:d=2".
                    EffTF = "st=0:d=" + this.EffTimeSet.SelectedValue.ToString() + "";
                }
                if (this.EffectFadeOut)
                {
                    // Fade-out must end with the file, so it needs the full media length. If the
                    // length is unknown, the method returns and the window stays open.
                    if (videoPlayer.NaturalDuration.HasTimeSpan)
                    {
                        double Dur = this.videoPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                        // The selected value is written with a dot, so it is read the same way
                        // under any culture: "0.5" is 0.5.
                        string EfSEC2 = this.EffTimeSet2.SelectedValue.ToString();
                        double effsec2 = Double.Parse(EfSEC2, System.Globalization.CultureInfo.InvariantCulture);
                        // For example, a 60-second file with a 1.5-second fade gives st=58.5. The
                        // comma-to-dot replace keeps "58,5" from cultures that use a decimal comma
                        // out of the filter text.
                        double ki = Dur - effsec2;
                        string kimenet = ki.ToString().Replace(",", ".");
                        EffTF2 = "st=" + kimenet + ":d=" + this.EffTimeSet2.SelectedValue.ToString() + "";
                    }
                    else return;
                }
                // The colour effect follows its own toggle, whatever was checked last.
                if ((bool)effToggleBt3.IsChecked)
                {
                    EffBW = "hue=s=0";
                }
                // The sepia filter text is passed along as it stands, in its own argument next to
                // the black-and-white one.
                if ((bool)effToggleBt4.IsChecked)
                {
                    EffSep = "-filter_complex colorchannelmixer=.393:.769:.189:0:.349:.686:.168:0:.272:.534:.131";
                }
                if (this.fadeAudioCb.IsChecked == true)
                {
                    azonosAudio = true;
                }
                string videoDelay = "";
                // An empty delay or "0" means no delay and is sent as an empty string.
                if (this.videoDelay.Text != null && this.videoDelay.Text != "" && this.videoDelay.Text != "0")
                {
                    videoDelay = this.videoDelay.Text;
                }
                cn(FileNameText, EffTF, EffTF2, azonosAudio, EffBW, EffSep, this.Brightness, this.Contrast, this.Saturation, r, MusicFilePath, videoDelay, SubtitleFilePath, sub);
            }
            // Playback and the timer are stopped again because the Cut() call above can take time
            // to generate a thumbnail while the window is still open.
            this.videoPlayer.Stop();
            this.timerVideoTime.Stop();
            this.Close();
        }


        #region listview greed

        /// <summary>
        /// Removes only the selected row. Rows are numbered by list count in Cut(), so later cuts
        /// can reuse a name suffix after a removal.
        /// </summary>
        private void RemoveListItem1(object sender, RoutedEventArgs e)  // Törlés
        {
            VideoEditList.Items.Remove(VideoEditList.SelectedItem);
        }

        private void MClearAll_Click(object sender, RoutedEventArgs e)  // Összes törlése
        {
            VideoEditList.Items.Clear();
        }

        /// <summary>
        /// Opens the modal rename dialog with the row's current name. Frm2_TextAvailable writes the
        /// answer back to the same selected row, which cannot change while the dialog is modal.
        /// </summary>
        private void MRename_Click(object sender, RoutedEventArgs e)   // Átnevezés
        {
            this.ListviewObject = new ListViewItemsData();
            this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
            if (ListviewObject != null)
            {
                FileRename frm2 = new FileRename(ListviewObject.FName);
                frm2.Owner = Window.GetWindow(this);
                frm2.TextAvailable += new FileRename.TextAvailableEventHandler(Frm2_TextAvailable);
                frm2.ShowDialog();
            }
        }

        /// <summary>
        /// Acts only on the second click of a double click, so a single click keeps its normal
        /// selection behaviour.
        /// </summary>
        private void MRenameText_Click(object sender, MouseButtonEventArgs e)   // Átnevezés
        {
            if (e.ClickCount == 2)
            {
                this.ListviewObject = new ListViewItemsData();
                this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
                if (ListviewObject != null)
                {
                    FileRename frm2 = new FileRename(ListviewObject.FName);
                    frm2.Owner = Window.GetWindow(this);
                    frm2.TextAvailable += new FileRename.TextAvailableEventHandler(Frm2_TextAvailable);
                    frm2.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Writes the new name into the selected row. The row class raises no change notifications,
        /// so Items.Refresh is needed to redraw it.
        /// </summary>
        private void Frm2_TextAvailable(string T)
        {
            this.ListviewObject = new ListViewItemsData();
            this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
            this.ListviewObject.FName = T;
            this.VideoEditList.Items.Refresh();
        }
        /// <summary>
        /// Same as the menu rename, triggered by a double click on the name label.
        /// </summary>
        private void listnameLB_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ListviewObject = new ListViewItemsData();
            this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
            FileRename frm2 = new FileRename(this.ListviewObject.FName);
            frm2.Owner = Window.GetWindow(this);
            frm2.TextAvailable += new FileRename.TextAvailableEventHandler(Frm2_TextAvailable);
            frm2.ShowDialog();
        }

        /// <summary>
        /// ListView items data
        /// </summary>
        public class ListViewItemsData
        {
            /// <summary>
            /// The cut positions and length are "hh:mm:ss.fff" text copied from the mark controls
            /// and CutTimeLB.
            /// </summary>
            public string FName { get; set; }
            public string CutS { get; set; }
            public string CutE { get; set; }
            public string TotalTime { get; set; }
            public string ListImage_Thumbnail { get; set; }
            public int Rotate { get; set; }
            public string FadeIn { get; set; }
            public string FadeOut { get; set; }
            public bool FadeAudio { get; set; }
            public double Brightness_Value { get; set; }
            public double Contrast_Value { get; set; }
            public double Saturation_Value { get; set; }

            /// <summary>
            /// EffectBW and EffectSepia only show or hide the effect icons in the row. The matching
            /// _Value strings carry the filter text passed in CutAdd.
            /// </summary>
            public System.Windows.Visibility EffectBW { get; set; }
            public System.Windows.Visibility EffectSepia { get; set; }
            public string EffectBW_Value { get; set; }
            public string EffectSepia_Value { get; set; }
            /// <summary>
            /// Thumbnail display angle and height derived from Rotate in Cut(): 90 or -90 degrees
            /// with height 100, otherwise 0 or 180 degrees with height 80.
            /// </summary>
            public int ThumbRotate_Value { get; set; }
            public double ThumbHeight_Value { get; set; }
            public string MusicFilePath { get; set; }
            public string SubtitleFilePath { get; set; }
            public string VideoDelay { get; set; }
            public bool SubtitleDisable { get; set; }
        }
        #endregion
        #region Video éscontrol
        /// <summary>
        /// Enables or disables the stop, pause, cut and frame-step buttons together.
        /// </summary>
        void IsPlaying(bool flag)
        {
            this.StopButton.IsEnabled = flag;
            this.PauseButton.IsEnabled = flag;
            this.CutButtonSM.IsEnabled = flag;
            this.StepRWButton.IsEnabled = flag;
            this.StepFFButton.IsEnabled = flag;
        }

        /// <summary>
        /// The timer is started with playback so the slider and position label follow the player.
        /// </summary>
        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            IsPlaying(true);
            this.isPaused = false;
            if (this.videoPlayer.Source != null)
            {
                this.videoPlayer.Play();
                this.timerVideoTime.Start();
            }
        }

        /// <summary>
        /// The position label changes only once the media length is known. The slider follows the
        /// player only after TotalTime is set and while the user is not dragging the thumb.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (this.videoPlayer.Source != null)
            {
                if (this.videoPlayer.NaturalDuration.HasTimeSpan)
                {
                    this.PositionLB.Content = this.videoPlayer.Position.ToString(@"hh\:mm\:ss\.fff");
                }
            }
            else
            {
                this.PositionLB.Content = "00:00:00";
            }
            if (this.videoPlayer.NaturalDuration.HasTimeSpan && this.videoPlayer.NaturalDuration.TimeSpan.TotalSeconds > 0)
            {
                if (this.TotalTime.TotalSeconds > 0)
                {
                    if (!isDragging)
                    {
                        this.VideoSlider.Value = this.videoPlayer.Position.TotalMilliseconds;
                    }
                }
            }
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.videoPlayer.Source != null)
            {
                this.isPaused = true;
                this.videoPlayer.Pause();
            }
        }

        /// <summary>
        /// Stopping resets the slider to zero and disables the transport buttons again until Play
        /// is pressed.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            IsPlaying(false);
            if (this.videoPlayer.Source != null)
            {
                this.videoPlayer.Stop();
                this.timerVideoTime.Stop();
                this.VideoSlider.Value = 0;
            }
        }

        /// <summary>
        /// The slider range is in milliseconds, so a 2-minute video gives a Maximum of 120000. The
        /// timer is started here even if Play has not been pressed, so the label and slider appear
        /// right away.
        /// </summary>
        private void videoPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            this.VideoSlider.IsEnabled = true;
            this.VideoSlider.Maximum = this.videoPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
            this.TotalTime = this.videoPlayer.NaturalDuration.TimeSpan;
            if (!this.timerVideoTime.IsEnabled)
            {
                this.timerVideoTime.Start();
            }
            this.LenghtLB.Content = this.videoPlayer.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss\.fff");
        }

        /// <summary>
        /// Stops the timer and the player so no tick reaches the window's controls while it closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.timerVideoTime.Stop();
            this.videoPlayer.Stop();
        }

        /// <summary>
        /// Converts the slider's millisecond value to a TimeSpan and seeks to it. The slider is
        /// then set back from the player's reported position, so it shows where the player actually
        /// landed.
        /// </summary>
        private void VideoSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.TotalTime.TotalSeconds > 0)
            {
                int sliderValue = (int)this.VideoSlider.Value;
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, sliderValue);
                this.videoPlayer.Position = ts;
                this.VideoSlider.Value = this.videoPlayer.Position.TotalMilliseconds;
                this.isDragging = false;
            }
        }
        private void VideoSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.isDragging = true;
        }
        /// <summary>
        /// Records the start mark in three places that must agree: the text box Cut() copies, the
        /// slider selection that shows it, and startTime, which differenceTime and Cut() compare.
        /// </summary>
        private void TrimStartButton_Click(object sender, RoutedEventArgs e)
        {
            this.CutSLB.Text = this.videoPlayer.Position.ToString(@"hh\:mm\:ss\.fff");
            this.VideoSlider.SelectionStart = this.videoPlayer.Position.TotalMilliseconds;
            this.startTime = this.videoPlayer.Position;
            differenceTime();
        }

        /// <summary>
        /// Same as the start mark, for the end. The end position is also the timestamp Cut() uses
        /// for the thumbnail.
        /// </summary>
        private void TrimEndButton_Click(object sender, RoutedEventArgs e)
        {
            this.CutELB.Text = this.videoPlayer.Position.ToString(@"hh\:mm\:ss\.fff");
            this.VideoSlider.SelectionEnd = this.videoPlayer.Position.TotalMilliseconds;
            this.endTime = this.videoPlayer.Position;
            differenceTime();
        }

        /// <summary>
        /// Passes the slider value straight to the player's volume. A value of zero shows the mute
        /// icon; any other value reloads the speaker icon.
        /// </summary>
        private void VolumeSl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.videoPlayer.Volume = VolumeSl.Value;
            if (VolumeSl.Value == 0)
            {
                this.muteImg.Source = this.muteIMAGE;
            }
            else
            {
                BitmapImage audioIMAGE = new BitmapImage();
                audioIMAGE.BeginInit();
                audioIMAGE.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/audio.png");
                audioIMAGE.EndInit();
                this.muteImg.Source = audioIMAGE;
            }
        }

        /// <summary>
        /// Setting the slider to zero also raises VolumeSl_ValueChanged, which repeats the same
        /// volume and icon change.
        /// </summary>
        private void MuteButton_Click(object sender, RoutedEventArgs e)
        {
            this.videoPlayer.Volume = 0;
            this.VolumeSl.Value = 0;
            this.muteImg.Source = this.muteIMAGE;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.timerVideoTime.Stop();
            this.videoPlayer.Stop();
        }
        #endregion
        /// <summary>
        /// Adds the current marks and effect settings as one row. Names count up from the list
        /// size: for "clip.mp4" the first row is "clip_szerk_0", the next "clip_szerk_1".
        /// </summary>
        private void Cut()
        {
            // A cut needs its end after its start: a start mark alone makes none.
            if (endTime <= startTime)
            {
                return;
            }
           
            string fileName = System.IO.Path.GetFileNameWithoutExtension(this.FileNameText);
            string intend = "_szerk_";
            string filename = fileName + intend + this.VideoEditList.Items.Count.ToString();
            string sourcePath = System.IO.Path.GetFullPath(this.FileNameText);
            string thumbLoc = "";
            // Thumbnail generation uses the end mark text as its timestamp. Each cut gets its own
            // picture, numbered like its name.
            VideoThumb.Cut = this.VideoEditList.Items.Count;
            VideoThumb.ThumbnailCreate(sourcePath, this.CutELB.Text);
            thumbLoc = VideoThumb.ThumbPath;
            bool sub =(bool) this.SubCb.IsChecked;
            // Decoding the thumbnail with OnLoad caching tests that the file can be read. If
            // decoding fails, or the file does not exist, the row uses the built-in placeholder
            // image.
            try
            {
                BitmapImage thumb = new BitmapImage();
                thumb.BeginInit();
                thumb.CacheOption = BitmapCacheOption.OnLoad;
                thumb.UriSource = new Uri(thumbLoc, UriKind.RelativeOrAbsolute);
                thumb.EndInit();
            }
            catch (Exception)
            {
                thumbLoc = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
            }
            if (!File.Exists(VideoThumb.ThumbPath))
            {
                thumbLoc = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
            }
            int rotate = this.RotateArrInt;
            int thumbrotate = 0;
            double thumbheight = 80;
            // Maps the rotation index to the thumbnail angle. Index 1 gives 90 degrees and index 3
            // gives -90, each with a taller 100 thumbnail; index 2 gives 180 degrees at the
            // default height of 80.
            if (rotate == 1)
            {
                thumbrotate = 90;
                thumbheight = 100;
            }
            if (rotate == 2)
            {
                thumbrotate = 180;
            }
            if (rotate == 3)
            {
                thumbrotate = -90;
                thumbheight = 100;
            }
            Visibility EVbw = System.Windows.Visibility.Hidden;
            Visibility EVsep = System.Windows.Visibility.Hidden;
            string EffBW = "";
            string EffSep = "";
            string EffTF = "";
            string EffTF2 = "";
            bool azonosAudio = false;

            // The clip length comes from the label text, and differenceTime fills that label. The
            // check at the top keeps it positive here.
            TimeSpan parstimeT = System.TimeSpan.ParseExact(CutTimeLB.Content.ToString(), @"hh\:mm\:ss\.fff", null);

            if (this.EffectFadeIn)
            {
                EffTF = "st=0:d=" + this.EffTimeSet.SelectedValue.ToString() + "";
            }
            // Fade-out is placed at the end of the clip, not the file. A clip length of
            // "00:00:10.000" with a 1.5-second fade gives "st=8.5:d=1.5".
            if (this.EffectFadeOut)
            {
                double elsoido = parstimeT.TotalSeconds;
                string EfSEC2 = this.EffTimeSet2.SelectedValue.ToString();
                double effsec2 = Double.Parse(EfSEC2, System.Globalization.CultureInfo.InvariantCulture);
                double ki = elsoido - effsec2;
                string kimenet = ki.ToString().Replace(",", ".");
                EffTF2 = "st=" + kimenet + ":d=" + this.EffTimeSet2.SelectedValue.ToString() + "";
            }
            // The icon visibility is set together with the filter text, so a row shows the badge
            // exactly when it carries that filter.
            if ((bool)effToggleBt3.IsChecked)
            {
                EffBW = "hue=s=0";
                EVbw = System.Windows.Visibility.Visible;
            }
            if ((bool)effToggleBt4.IsChecked)
            {
                EffSep = "-filter_complex colorchannelmixer=.393:.769:.189:0:.349:.686:.168:0:.272:.534:.131";
                EVsep = System.Windows.Visibility.Visible;
            }
            if (this.fadeAudioCb.IsChecked == true)
            {
                azonosAudio = true;
            }
            string videoDelay = "";
            if (this.videoDelay.Text != null && this.videoDelay.Text != "" && this.videoDelay.Text != "0")
            {
                videoDelay = this.videoDelay.Text;
            }
            this.ListviewObject = new ListViewItemsData();
            VideoEditList.Items.Add(new ListViewItemsData
            {
                ThumbRotate_Value = thumbrotate,
                ListImage_Thumbnail = thumbLoc,
                FName = filename,
                CutS = this.CutSLB.Text,
                CutE = this.CutELB.Text,
                TotalTime = this.CutTimeLB.Content.ToString(),
                EffectBW=EVbw,
                EffectSepia=EVsep,
                EffectBW_Value=EffBW,
                EffectSepia_Value=EffSep,
                FadeIn=EffTF,
                FadeOut=EffTF2,
                Rotate=this.RotateArrInt,
                ThumbHeight_Value=thumbheight,
                FadeAudio= azonosAudio,
                Brightness_Value=this.Brightness,
                Contrast_Value=this.Contrast,
                Saturation_Value=this.Saturation,
                VideoDelay= videoDelay,
                SubtitleDisable=sub
            });
            // The label shows the number of rows after the add.
            this.ItemsNumLB.Content = this.VideoEditList.Items.Count.ToString() + " elem";
        }
        /// <summary>
        /// The Cut button adds a row directly; okButton_Click calls Cut() itself only when the list
        /// is still empty.
        /// </summary>
        private void CutButton_Click(object sender, RoutedEventArgs e)
        {
            Cut();
        }
        /// <summary>
        /// For example, a start of 00:00:05.000 and an end of 00:00:12.250 give "00:00:07.250". The
        /// custom format drops the sign, which is why the prefix adds it back.
        /// </summary>
        private void differenceTime()
        {
            // Both marks start at zero, so setting only the end gives a length equal to the end
            // position. An end before the start shows a minus sign.
            TimeSpan difference = endTime - startTime;
            CutTimeLB.Content = (difference < TimeSpan.Zero ? "-" : "") + difference.ToString(@"hh\:mm\:ss\.fff");
        }

        /// <summary>
        /// Pauses, moves 100 ms forward, then plays for 100 ms and pauses again so the paused
        /// picture updates to the new position. The Sleep blocks the UI thread for that time.
        /// </summary>
        private void StepFFButton_Click(object sender, RoutedEventArgs e)
        {
            this.isPaused = true;
            this.videoPlayer.Pause();
            this.videoPlayer.Position += TimeSpan.FromMilliseconds(100);
            this.videoPlayer.Play();
            System.Threading.Thread.Sleep(100);
            this.videoPlayer.Pause();
        }

        /// <summary>
        /// Steps back 200 ms, twice the forward step, then plays briefly and pauses again in the
        /// same way as the forward step.
        /// </summary>
        private void StepRWButton_Click(object sender, RoutedEventArgs e)
        {
            this.isPaused = true;
            this.videoPlayer.Pause();
            this.videoPlayer.Position -= TimeSpan.FromMilliseconds(200);
            this.videoPlayer.Play();
            System.Threading.Thread.Sleep(100);
            this.videoPlayer.Pause();
        }

        /// <summary>
        /// While the thumb is dragged, each mouse move seeks the player to the slider value. The
        /// tooltip format text is built from the hours, minutes and seconds without padding, so 65
        /// seconds gives "0:1:5".
        /// </summary>
        private void VideoSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.TotalTime.TotalSeconds > 0 && isDragging)
            {
                int sliderValue = (int)this.VideoSlider.Value;
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, sliderValue);
                VideoSlider.AutoToolTipFormat = ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
                this.videoPlayer.Position = ts;
                this.VideoSlider.Value = this.videoPlayer.Position.TotalMilliseconds;
            }
        }

        #region egyéb gombok

        /// <summary>
        /// Jumps 5 seconds back. When paused, the player runs for 20 ms so the new frame is drawn,
        /// then pauses again.
        /// </summary>
        private void FRButton_Click(object sender, RoutedEventArgs e)  // rewind
        {
            this.videoPlayer.Position -= TimeSpan.FromSeconds(5);
            if (isPaused)
            {
                this.videoPlayer.Play();
                System.Threading.Thread.Sleep(20);
                this.videoPlayer.Pause();
            }
        }

        /// <summary>
        /// Jumps 5 seconds forward, with the same 20 ms refresh as rewind when paused.
        /// </summary>
        private void FFButton_Click(object sender, RoutedEventArgs e)
        {
            this.videoPlayer.Position += TimeSpan.FromSeconds(5);
            if (isPaused)
            {
                this.videoPlayer.Play();
                System.Threading.Thread.Sleep(20);
                this.videoPlayer.Pause();
            }
        }

        /// <summary>
        /// A preview handler sees these keys before the focused control does. Left and Right repeat
        /// the 5-second jumps, Space toggles pause, and Up and Down change the volume slider by
        /// 0.2, which the slider keeps inside its range. The event is not marked handled, so
        /// focused controls still receive the keys.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.videoPlayer.Source != null)
            {
                if (e.Key == Key.Left)
                {
                    this.videoPlayer.Position -= TimeSpan.FromSeconds(5);
                    if (isPaused)
                    {
                        this.videoPlayer.Play();
                        System.Threading.Thread.Sleep(20);
                        this.videoPlayer.Pause();
                    }
                }
                if (e.Key == Key.Right)
                {
                    this.videoPlayer.Position += TimeSpan.FromSeconds(5);
                    if (isPaused)
                    {
                        this.videoPlayer.Play();
                        System.Threading.Thread.Sleep(20);
                        this.videoPlayer.Pause();
                    }
                }
                if (e.Key == Key.Space)
                {
                    // Space toggles on isPaused alone. Resuming also re-enables the transport
                    // buttons, as the Play button does.
                    if (!isPaused)
                    {
                        this.videoPlayer.Pause();
                        isPaused = true;
                    }
                    else if (isPaused)
                    {
                        IsPlaying(true);
                        this.videoPlayer.Play();
                        isPaused = false;
                    }
                }
                if (e.Key == Key.Up)
                    VolumeSl.Value += 0.2;
                if (e.Key == Key.Down)
                    VolumeSl.Value -= 0.2;
            }
        }

        /// <summary>
        /// Turns left by lowering the index, wrapping 0 to 3. The steps are 0 ("0°") to 3 ("-90°")
        /// to 2 ("180°") to 1 ("90°") and back to 0, where the final branch sets the "0°" label.
        /// </summary>
        private void rotateLBt_Click(object sender, RoutedEventArgs e)
        {
            RotateArrInt--;
            if (RotateArrInt < 0)
            {
                RotateArrInt = 3;
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            else if (RotateArrInt > 0 && RotateArrInt <= 3)
            {
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            else
            {
                RotateArrInt = 0;
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            this.Rotate = this.RotateArrInt;
        }

        /// <summary>
        /// Turns right by raising the index. From 3 it reaches 4, which falls into the final branch
        /// and wraps to 0 with the "0°" label.
        /// </summary>
        private void rotateRBt_Click(object sender, RoutedEventArgs e)
        {
            RotateArrInt++;
            if (RotateArrInt < 0)
            {
                RotateArrInt = 3;
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            else if (RotateArrInt > 0 && RotateArrInt <= 3)
            {
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            else
            {
                RotateArrInt = 0;
                RotateLB.Content = rotateArr[RotateArrInt];
            }
            this.Rotate = this.RotateArrInt;
        }

        /// <summary>
        /// Keeps the effect toggles consistent. Toggle 0 means no effect and clears every other
        /// toggle, while checking any other toggle clears toggle 0. Toggles 3 and 4 exclude each
        /// other, and checking 4 also resets brightness to 0. The null check skips calls that
        /// arrive before every toggle field is assigned.
        /// </summary>
        private void RibbonEffectToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (effToggleBt0 != null && effToggleBt1 != null && effToggleBt2 != null && effToggleBt3 != null && effToggleBt4 != null)
            {
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) != effToggleBt0)
                {
                    effToggleBt0.IsChecked = false;
                }
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) == effToggleBt0)
                {
                    effToggleBt1.IsChecked = false;
                    effToggleBt2.IsChecked = false;
                    effToggleBt3.IsChecked = false;
                    effToggleBt4.IsChecked = false;
                    this.BWIcon.Visibility = Visibility.Hidden;
                    this.SepiaIcon.Visibility = Visibility.Hidden;
                }
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) == effToggleBt1)
                {
                    EffectFadeIn = true;
                }
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) == effToggleBt2)
                {
                    EffectFadeOut = true;
                }
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) == effToggleBt3)
                {
                    effToggleBt4.IsChecked = false;
                    this.BWIcon.Visibility = Visibility.Visible;
                    this.SepiaIcon.Visibility = Visibility.Hidden;
                }
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton) == effToggleBt4)
                {
                    effToggleBt3.IsChecked = false;
                    this.SepiaIcon.Visibility = Visibility.Visible;
                    this.BWIcon.Visibility = Visibility.Hidden;
                    this.Brightness = 0;
                    this.BrightnessLB.Content = "0.0";
                }
                // The Tag must hold integer text, or int.Parse throws.
                if ((sender as System.Windows.Controls.Ribbon.RibbonToggleButton).Tag != null)
                {
                    // EffectID follows the most recently checked toggle's Tag. Unchecking does not
                    // change it; the colour effects are read from their toggles instead.
                    EffectID = int.Parse((sender as System.Windows.Controls.Ribbon.RibbonToggleButton).Tag.ToString());
                }
                // While a fade toggle is checked, its duration controls are enabled so Cut() and
                // okButton_Click can read a selected value.
                if ((bool)effToggleBt1.IsChecked)
                {
                    EffectLenght.IsEnabled = true;
                    EffTimeSet.IsEnabled = true;
                    EffTimeSet.Command = ApplicationCommands.Print;
                    EffTimeSet.Command = null;
                }
                if ((bool)effToggleBt2.IsChecked)
                {
                    EffectLenght2.IsEnabled = true;
                    EffTimeSet2.IsEnabled = true;
                    EffTimeSet2.Command = ApplicationCommands.Print;
                    EffTimeSet2.Command = null;
                }
            }
        }

        /// <summary>
        /// Each unchecked toggle disables its duration controls and clears its flag or hides its
        /// icon. Every toggle is checked, not just the sender, so the state always matches all five
        /// toggles.
        /// </summary>
        private void RibbonEffectToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {

            if (effToggleBt0 != null && effToggleBt1 != null && effToggleBt2 != null && effToggleBt3 != null && effToggleBt4 != null)
            {

                if (!(bool)effToggleBt1.IsChecked)
                {
                    this.EffectLenght.IsEnabled = false;
                    this.EffTimeSet.IsEnabled = false;
                    this.EffectFadeIn = false;
                }
                if (!(bool)effToggleBt2.IsChecked)
                {
                    this.EffectLenght2.IsEnabled = false;
                    this.EffTimeSet2.IsEnabled = false;
                    this.EffectFadeOut = false;
                }
                if (!(bool)effToggleBt3.IsChecked)
                {
                    this.BWIcon.Visibility = Visibility.Hidden;
                }
                if (!(bool)effToggleBt4.IsChecked)
                {
                    this.SepiaIcon.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Fills one of Effect1 to Effect4 according to EffectID, and clears all four for ID 0.
        /// Position.Milliseconds is only the millisecond part of the position, so at 00:00:03.250
        /// the text gets "250".
        /// </summary>
        private void applyAllBt_Click(object sender, RoutedEventArgs e)
        {
            if (this.EffectID == 0)
            {
                this.Effect1 = "";
                this.Effect2 = "";
                this.Effect3 = "";
                this.Effect4 = "";
            }
            if (this.EffectID == 1)
            {
                this.Effect1 = "-st=" + this.videoPlayer.Position.Milliseconds.ToString() + ":d=" + this.EffTimeSet.SelectedValue.ToString() + "";
            }
            if (this.EffectID == 2)
            {
                this.Effect2 = "st=" + this.videoPlayer.Position.Milliseconds.ToString() + ":d=" + this.EffTimeSet2.SelectedValue.ToString() + "";
            }
            if (this.EffectID == 3)
            {
                this.Effect3 = "hue=s=0";
            }
            if (this.EffectID == 4)
            {
                this.Effect4 = "-filter_complex colorchannelmixer=.393:.769:.189:0:.349:.686:.168:0:.272:.534:.131";
            }
        }

        /// <summary>
        /// Restores the neutral values and unchecks every effect. Setting the sliders raises their
        /// ValueChanged handlers, and checking toggle 0 raises RibbonEffectToggleButton_Checked,
        /// which may set EffectID from its Tag. EffectID is therefore forced to 0 last.
        /// </summary>
        private void DefaultBt_Click(object sender, RoutedEventArgs e)
        {
            this.Brightness = 0;
            this.Contrast = 1;
            this.Saturation = 1;
            this.BrightSl.Value = 0;
            this.ContrastSl.Value = 1;
            this.SaturationSl.Value = 1;
            this.BrightnessLB.Content = "0.0";
            this.ContrastLB.Content = "1.0";
            this.SaturationLB.Content = "1.0";
            this.effToggleBt0.IsChecked = true;
            this.effToggleBt1.IsChecked = false;
            this.effToggleBt2.IsChecked = false;
            this.effToggleBt3.IsChecked = false;
            this.effToggleBt4.IsChecked = false;
            this.BWIcon.Visibility = Visibility.Hidden;
            this.SepiaIcon.Visibility = Visibility.Hidden;
            this.EffectID = 0;
        }

        /// <summary>
        /// Sets brightness from a value, like BrightSl_ValueChanged, and clears the sepia toggle,
        /// whose checked handler resets brightness.
        /// </summary>
        private void BrightnessFORM(double V)
        {
            this.Brightness = V;
            this.BrightnessLB.Content = V.ToString();
            this.effToggleBt4.IsChecked = false;
        }

        /// <summary>
        /// Full screen removes the border and maximises, then gives ColDef1 the window width minus
        /// 180. Leaving restores the border and normal state, shows the ribbon again, and sets the
        /// column back to 500.
        /// </summary>
        private void FullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (!fullscreen)
            {
                this.WindowStyle = WindowStyle.None;
                WindowState = WindowState.Maximized;
                double kulonbseg = this.Width - 180;
                ColDef1.Width = new GridLength(kulonbseg);
                FullScreen.Label = "Kilépés a teljesképernyőből";
                FullScreen.LargeImageSource = ExitImage;
            }
            else
            {
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = WindowState.Normal;
                mainribbon.IsMinimized = false;
                ColDef1.Width = new GridLength(500);
                FullScreen.Label = "Teljesképernyő";
                FullScreen.LargeImageSource = FullScreenImage;
            }
            this.fullscreen = !fullscreen;
        }

            /// <summary>
            /// While the list is empty, the chosen audio file applies to the whole file and its
            /// icon is shown. Once rows exist, it goes to the selected row instead and the
            /// whole-file choice is cleared. With no row selected, the choice is dropped.
            /// </summary>
            private void MusicAddBt_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Hang és zene|*.mp3;*.m4a;*.wma;*.wav;*.ogg;*.ac3;*.mp2|Minden fájl (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            
            if ((bool)dialog.ShowDialog())
            {
                if (VideoEditList.Items.Count == 0)
                {
                    this.MusicFilePath = dialog.FileName;
                    AudioIcon.Visibility = Visibility.Visible;
                    this.AudioIcon.ToolTip = this.MusicFilePath;
                }
                else
                {
                    this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
                    if (this.ListviewObject != null)
                    {
                        this.ListviewObject.MusicFilePath = dialog.FileName;
                    }
                    this.MusicFilePath = "";
                    AudioIcon.Visibility = Visibility.Hidden;
                    this.AudioIcon.ToolTip = "";
                }
            }
        }
        /// <summary>
        /// Same rule as the music button: whole file while the list is empty, otherwise the
        /// selected row, clearing the whole-file path and icon.
        /// </summary>
        private void SubtitleButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Srt, Ass, Sub Feliratok|*.srt;*.ass;*.sub|Minden fájl|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;

            if ((bool)dialog.ShowDialog())
            {
                if (VideoEditList.Items.Count == 0)
                {
                    this.SubtitleFilePath = dialog.FileName;
                    this.SubtitleIcon.Visibility = Visibility.Visible;
                    this.SubtitleIcon.ToolTip = this.SubtitleFilePath;
                }
                else
                {
                    this.ListviewObject = (ListViewItemsData)VideoEditList.SelectedItem;
                    if (this.ListviewObject != null)
                    {
                        this.ListviewObject.SubtitleFilePath = dialog.FileName;
                    }
                    this.SubtitleFilePath = "";
                    this.SubtitleIcon.Visibility = Visibility.Hidden;
                    this.SubtitleIcon.ToolTip = "";
                }
            }
        }

        private void ExitRibbonMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        /// <summary>
        /// The small thumb style is applied only if the effect tab is selected when the slider
        /// loads.
        /// </summary>
        private void BrightSl_Loaded(object sender, RoutedEventArgs e)
        {
            if (EffectTab.IsSelected)
            {
                TrackBarStyle(BrightSl, true);
            }
        }

        private void ContrastSl_Loaded(object sender, RoutedEventArgs e)
        {
            if (EffectTab.IsSelected)
            {
                TrackBarStyle(ContrastSl, true);
            }
        }

        private void SaturationSl_Loaded(object sender, RoutedEventArgs e)
        {
            if (EffectTab.IsSelected)
            {
                TrackBarStyle(SaturationSl, true);
            }
        }

        /// <summary>
        /// The null check skips calls made while the window is still being built. The label is
        /// rewritten only when the value text is longer than 4 characters, cut to 4, so 0.123456
        /// shows "0.12". Any change unchecks the sepia toggle.
        /// </summary>
        private void BrightSl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.BrightSl != null && this.BrightnessLB != null)
            {
                this.Brightness = this.BrightSl.Value;
                if (this.BrightSl.Value.ToString().Length > 4)
                {
                    this.BrightnessLB.Content = this.BrightSl.Value.ToString().Substring(0, 4);
                }
                this.effToggleBt4.IsChecked = false;
            }
        }

        /// <summary>
        /// Same handling as brightness: contrast is stored, the label is cut to 4 characters, and
        /// the sepia toggle is cleared.
        /// </summary>
        private void ContrastSl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.ContrastSl != null && this.ContrastLB != null)
            {
                this.Contrast = this.ContrastSl.Value;
                if (this.ContrastSl.Value.ToString().Length > 4)
                {
                    this.ContrastLB.Content = this.ContrastSl.Value.ToString().Substring(0, 4);
                }
                this.effToggleBt4.IsChecked = false;
            }
        }

        /// <summary>
        /// Saturation cuts its label to 3 characters instead of 4, so 1.2345 shows "1.2". It also
        /// clears the sepia toggle.
        /// </summary>
        private void SaturationSl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.SaturationSl != null && this.SaturationLB != null)
            {
                this.Saturation = this.SaturationSl.Value;
                if (this.SaturationSl.Value.ToString().Length > 3)
                {
                    this.SaturationLB.Content = this.SaturationSl.Value.ToString().Substring(0, 3);
                }
                this.effToggleBt4.IsChecked = false;
            }
        }
    }
}
