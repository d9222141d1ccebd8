/*
 * Plays the media file named by FileNameText in a WPF window and can restrict the seek slider and
 * playback to a cut window given by ExistCutStart and ExistCutEnd in hh:mm:ss.fff form. Callers
 * set these public fields before the window loads, because Window_Loaded and MediaOpened read
 * them. MediaOpened sets the slider range, the length label and TotalTime, then starts a 100 ms
 * timer whose ticks move the slider and stop playback at the cut end. The slider drag handlers
 * share the isDragging flag with the timer, and the keyboard handler seeks, pauses and changes
 * volume.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace JalsaNia
{
    public partial class VideoPlayer : Window
    {
        /// <summary>
        /// Created in Window_Loaded; started by MediaOpened or Play, and stopped by Stop and on
        /// closing, and Play only re-seeks to the cut start while it is stopped.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerVideoTime;
        /// <summary>
        /// Stays zero until MediaOpened stores the natural duration; TotalSeconds &gt; 0 is the
        /// sign used elsewhere that media has opened.
        /// </summary>
        private TimeSpan TotalTime;
        
        public string FileNameText = "";
        /// <summary>
        /// An empty string on both cut fields means no cut; if either is set, both must parse as
        /// hh:mm:ss.fff, because ParseExact throws a FormatException otherwise.
        /// </summary>
        public string ExistCutStart = "";
        public string ExistCutEnd = "";
        public string ExistCutTotal = "";

        TimeSpan startTime = new System.TimeSpan();
        TimeSpan endTime = new System.TimeSpan();


        /// <summary>
        /// Loaded once in Window_Loaded and reused by the volume and mute handlers.
        /// </summary>
        BitmapImage muteIMAGE = new BitmapImage();

        /// <summary>
        /// Set by DragStarted and cleared by DragCompleted, so timer ticks do not overwrite the
        /// slider value mid-drag.
        /// </summary>
        bool isDragging=false;
        /// <summary>
        /// Only the Space key toggles this; the Pause and Play buttons do not change it.
        /// </summary>
        bool isPaused = false;

        /// <summary>
        /// Temp folder where exceptions from parsing the cut start are logged.
        /// </summary>
        string ErrorLOGpath = System.IO.Path.GetTempPath();

        public VideoPlayer()
        {
            InitializeComponent();
            IsPlaying(false);
        }

        
        /// <summary>
        /// Turns the transport buttons other than Play on or off; the constructor starts with them
        /// disabled until Play is pressed.
        /// </summary>
        private void IsPlaying(bool flag)
        {
            StopButton.IsEnabled = flag;
            PauseButton.IsEnabled = flag;
            StepRWButton.IsEnabled = flag;
            StepFFButton.IsEnabled = flag;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // new Uri needs an absolute path or URI here; assigning Source only begins loading,
            // and the duration becomes known in MediaOpened.
            videoPlayer.Source = new Uri(FileNameText);

            timerVideoTime = new System.Windows.Threading.DispatcherTimer();
            timerVideoTime.Interval = TimeSpan.FromSeconds(0.1);
            timerVideoTime.Tick += new EventHandler(timer_Tick);

            muteIMAGE.BeginInit();
            muteIMAGE.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/muteIcon.png");
            muteIMAGE.EndInit();

            // Example: a cut of "00:01:05.250" to "00:01:30.000" gives a slider range of 65250 to
            // 90000 ms; these bounds are set again in MediaOpened.
            if (ExistCutStart != "" || ExistCutEnd != "")
            {
                TimeSpan StartTotTEST = TimeSpan.ParseExact(ExistCutStart, @"hh\:mm\:ss\.fff", null);
                TimeSpan EndTotTEST = TimeSpan.ParseExact(ExistCutEnd, @"hh\:mm\:ss\.fff", null);

                VideoSlider.Minimum = StartTotTEST.TotalMilliseconds;
                VideoSlider.Maximum = EndTotTEST.TotalMilliseconds;

                videoPlayer.Position = StartTotTEST;
            
            }

            // Runs here because TrackBarStyle looks up template parts, which only exist once the
            // sliders' templates are applied.
            TrackBarStyle(VideoSlider);
            TrackBarStyle(VolumeSl);
        }


    

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            IsPlaying(true);


            if (videoPlayer.Source != null)
            {
                videoPlayer.Play();

                // A running timer means playback was only paused, so Play resumes where it was; a
                // stopped timer (after Stop) makes Play jump back to the cut start.
                if (timerVideoTime.IsEnabled == false)
                {

                    if (ExistCutStart != "" || ExistCutEnd != "")
                    {
                        try
                        {
                            TimeSpan StartTotTEST = TimeSpan.ParseExact(ExistCutStart, @"hh\:mm\:ss\.fff", null);
                            VideoSlider.Minimum = StartTotTEST.TotalMilliseconds;
                            videoPlayer.Position = StartTotTEST;
                        }
                        catch (Exception ex)
                        {
                            Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                            if (Directory.Exists(ErrorLOGpath))
                            {
                                string LogPath = ErrorLOGpath;
                                // The file name carries the time down to the minute, so errors
                                // within the same minute append to one file.
                                string LP = LogPath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                                File.AppendAllText(LP, "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                                string sep = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                                File.AppendAllText(LP, sep);
                            }
                        }
                        
                    } 
                    // After Stop, MediaOpened does not run again, so the timer restarts here.
                    if (TotalTime.TotalSeconds > 0)
                    {
                        timerVideoTime.Start();
                    }
                }

            }
        }

        /// <summary>
        /// Runs every 100 ms on the UI thread, showing the position and moving the slider to it.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
           
            if (videoPlayer.Source != null)
            {
                if (videoPlayer.NaturalDuration.HasTimeSpan)

                    PositionLB.Content = videoPlayer.Position.ToString(@"hh\:mm\:ss\.fff");
            }

            else
            {
                PositionLB.Content = "00:00:00";
            }

            if (ExistCutStart != "" || ExistCutEnd != "")
            {

                // The cut end is parsed again on each tick and reapplied as the slider maximum.
                TimeSpan ContainerMaxWidth = TimeSpan.ParseExact(ExistCutEnd, @"hh\:mm\:ss\.fff", null);

                VideoSlider.Maximum = ContainerMaxWidth.TotalMilliseconds;

                // isDragging keeps the timer from pulling the thumb back while the user drags it.
                // Once the position passes the cut end, playback stops as with the Stop button, so
                // the next Play starts again at the cut start.
                if (videoPlayer.Position.TotalSeconds < ContainerMaxWidth.TotalSeconds & !isDragging)
                {
                    VideoSlider.Value = videoPlayer.Position.TotalMilliseconds;
                }

                else if (videoPlayer.Position.TotalSeconds > ContainerMaxWidth.TotalSeconds)
                {
                    StopButton_Click(StopButton, null);
                }



            }

            else
            
                if (videoPlayer.NaturalDuration.TimeSpan.TotalSeconds > 0 & TotalTime.TotalSeconds > 0 & !isDragging)

                    VideoSlider.Value = videoPlayer.Position.TotalMilliseconds;
        }

        /// <summary>
        /// The timer keeps running while paused, which is how Play later knows to resume without
        /// seeking.
        /// </summary>
        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (videoPlayer.Source != null)

                videoPlayer.Pause();
        }

        /// <summary>
        /// Also called from timer_Tick at the cut end; stopping the timer here is what makes the
        /// next Play seek to the cut start.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            IsPlaying(false);

            if (videoPlayer.Source != null)
            {
  
                videoPlayer.Stop();
                timerVideoTime.Stop();


                if (ExistCutStart != "" || ExistCutEnd != "")
                {
                    try
                    {
                        TimeSpan StartTotTEST = TimeSpan.ParseExact(ExistCutStart, @"hh\:mm\:ss\.fff", null);
                        VideoSlider.Value = StartTotTEST.TotalMilliseconds;
                    }
                    catch (Exception ex)
                    {
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                        if (Directory.Exists(ErrorLOGpath))
                        {
                            string LogPath = ErrorLOGpath;
                            string LP = LogPath + "\\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt";
                            File.AppendAllText(LP, "Message :" + ex.Message + Environment.NewLine + "StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + DateTime.Now.ToString());
                            string sep = Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine;
                            File.AppendAllText(LP, sep);
                        }
                    }

                }
                else
                    VideoSlider.Value = 0;
            
            }
        }

        /// <summary>
        /// Raised once the media has loaded and its duration is known.
        /// </summary>
        private void videoPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (ExistCutStart != "" || ExistCutEnd != "")
            {
                TimeSpan EndTotTEST = TimeSpan.ParseExact(ExistCutEnd, @"hh\:mm\:ss\.fff", null);
                VideoSlider.Maximum = EndTotTEST.TotalMilliseconds;
               
                TimeSpan StartTotTEST = TimeSpan.ParseExact(ExistCutStart, @"hh\:mm\:ss\.fff", null);
                VideoSlider.Minimum = StartTotTEST.TotalMilliseconds;
               
                videoPlayer.Position = StartTotTEST;

                // Example: a cut from 00:00:05.000 to 00:00:12.500 gives a slider range of 5000 to
                // 12500, a starting value of 5000, and a length label of "00:00:12.500", the cut
                // end rather than the cut length.
                VideoSlider.Value = StartTotTEST.TotalMilliseconds;

                LenghtLB.Content = EndTotTEST.ToString(@"hh\:mm\:ss\.fff");
            
            }
            else
            {

                VideoSlider.Maximum = videoPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
                LenghtLB.Content = videoPlayer.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss\.fff");
            
            }

            
            // Always the full natural duration, even in cut mode; it only serves as the "media
            // opened" check.
            TotalTime = videoPlayer.NaturalDuration.TimeSpan;

            if (timerVideoTime.IsEnabled == false)
            {
                timerVideoTime.Start();
            }
        }

        /// <summary>
        /// Seeks to the slider value when the user releases the thumb.
        /// </summary>
        private void VideoSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (TotalTime.TotalSeconds > 0)
            {
                // The cast drops the fraction, so 65250.7 becomes 65250 ms.
                int SliderValue = (int)VideoSlider.Value;

                TimeSpan ts = new TimeSpan(0, 0, 0, 0, SliderValue);
                videoPlayer.Position = ts;
                // Reading Position back aligns the slider with where the player actually landed.
                VideoSlider.Value = videoPlayer.Position.TotalMilliseconds;
                isDragging = false;
            }

        }

        private void VideoSlider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isDragging = true;
        }

        /// <summary>
        /// Sets the player volume to the slider value and shows the mute icon at zero or the audio
        /// icon otherwise.
        /// </summary>
        private void VolumeSl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            videoPlayer.Volume = VolumeSl.Value;

           

            if (VolumeSl.Value == 0)
            {
                muteImg.Source = muteIMAGE;
            }
            else
            {
                // A new audio bitmap is built on each non-zero change.
                BitmapImage Audio = new BitmapImage();

                Audio.BeginInit();
                Audio.UriSource = new System.Uri("pack://application:,,,/ViennaResources;Component/Images/audio.png");
                Audio.EndInit();

                muteImg.Source = Audio;
            }

        }

        private void MuteButton_Click(object sender, RoutedEventArgs e)
        {
            videoPlayer.Volume = 0;
            // Moving the slider to zero also raises VolumeSl_ValueChanged, which sets the same
            // mute icon when the value actually changes.
            VolumeSl.Value = 0;

            muteImg.Source = muteIMAGE;

        }

        /// <summary>
        /// Frame step forward: after moving 100 ms, a brief Play then Pause makes the player render
        /// the new position, while Thread.Sleep blocks the UI thread for that 100 ms.
        /// </summary>
        private void StepFFButton_Click(object sender, RoutedEventArgs e)
        {
            videoPlayer.Pause();
            videoPlayer.Position = videoPlayer.Position+ TimeSpan.FromMilliseconds(100);
            videoPlayer.Play();
            Thread.Sleep(100);
            videoPlayer.Pause();
        }

        private void StepRWButton_Click(object sender, RoutedEventArgs e)
        {
            videoPlayer.Pause();
            // Unlike the forward step, this moves back 200 ms before the same brief play and
            // pause.
            videoPlayer.Position = videoPlayer.Position - TimeSpan.FromMilliseconds(200);
            videoPlayer.Play();
            Thread.Sleep(100);
            videoPlayer.Pause();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stopping the timer first keeps ticks from touching the player after closing.
            timerVideoTime.Stop();
            videoPlayer.Stop();
        }

        private void VideoSlider_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (TotalTime.TotalSeconds > 0)
            {
                int SliderValue = (int)VideoSlider.Value;

                TimeSpan ts = new TimeSpan(0, 0, 0, 0, SliderValue);

                // The tooltip gets unpadded parts, so 65250 ms is shown as "0:1:5".
                VideoSlider.AutoToolTipFormat = ts.Hours + ":" + ts.Minutes + ":" + ts.Seconds;
            }
        }

        /// <summary>
        /// Restyles a slider's selection bar with a vertical blue gradient and replaces its thumb
        /// with a 20x20 image that swaps on mouse-over; the slider's applied template must contain
        /// a Rectangle named PART_SelectionRange and a PART_Track, or the casts fail.
        /// </summary>
        private void TrackBarStyle(Slider sl)
        {

            var gradientBrush = new System.Windows.Media.LinearGradientBrush();

            //define the start point and end point - these values are relative to the size of the element being rendered, in this case a rectangle
            //so (0,0) is the upper left of the rectangle, and (1,1) is the lower right of the rectangle
            gradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
            gradientBrush.EndPoint = new System.Windows.Point(0.5, 1);


            GradientStop colorStop1 = new GradientStop();
            colorStop1.Offset = 0.0;
            colorStop1.Color = System.Windows.Media.Color.FromRgb(143, 188, 247);

            GradientStop colorStop2 = new GradientStop();
            colorStop2.Color = System.Windows.Media.Color.FromRgb(86, 156, 247);
            colorStop2.Offset = 1.0;

            // Stops are added in reverse order, but their Offset values decide the gradient
            // direction: light blue at the top, darker at the bottom.
            gradientBrush.GradientStops.Add(colorStop2);
            gradientBrush.GradientStops.Add(colorStop1);



            //PART_SelectionRange

            Rectangle outline = (Rectangle)sl.Template.FindName("PART_SelectionRange", sl);

            outline.RadiusX = 1;
            outline.Height = 6;
            outline.Margin = new Thickness(0, -1, 0, 0);
            outline.Fill = gradientBrush;


            //Thumb

            var thumbImgNORM = new BitmapImage();
            thumbImgNORM.BeginInit();
            thumbImgNORM.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slNB.png");
            thumbImgNORM.EndInit();

            var thumbImgHovered = new BitmapImage();
            thumbImgHovered.BeginInit();
            thumbImgHovered.UriSource = new Uri("pack://application:,,,/ViennaResources;Component/Images/slHB.png");
            thumbImgHovered.EndInit();

            double h = 20;
            double w = 20;

            // The trigger swaps the Image named "ThumbImage" in the template to the hover bitmap
            // while the mouse is over the thumb.
            Trigger trg = new Trigger();
            trg.Property = Thumb.IsMouseOverProperty;
            trg.Value = true;
            Setter stts = new Setter();
            stts.TargetName = "ThumbImage";
            stts.Property = Image.SourceProperty;
            stts.Value = thumbImgHovered;
            trg.Setters.Add(stts);

            Style figuredStyle = new Style(typeof(Thumb));
            ControlTemplate template = new ControlTemplate(typeof(Thumb));
            FrameworkElementFactory element = new FrameworkElementFactory(typeof(Image));
            element.Name = "ThumbImage";
            element.SetValue(Image.SourceProperty, thumbImgNORM);
            element.SetValue(Image.WidthProperty, w);
            element.SetValue(Image.HeightProperty, h);
            element.SetValue(Image.StretchProperty, System.Windows.Media.Stretch.Fill);
            element.SetValue(Image.UseLayoutRoundingProperty, true);
            template.VisualTree = element;
            template.Triggers.Add(trg);
            figuredStyle.Setters.Add(new Setter(System.Windows.Controls.Control.TemplateProperty, template));

            // Keyed by the Thumb type, so only the first call adds the style; a second call for
            // another slider finds it already present.
            if (!Resources.Contains(typeof(Thumb)))
                Resources.Add(typeof(Thumb), figuredStyle);

            // Finds the slider again by name, so sl must have a name registered in this window.
            Slider slider = (Slider)this.FindName(sl.Name);
            Track track = (Track)slider.Template.FindName("PART_Track", slider);
            track.Thumb.Style = figuredStyle;

        }

        /// <summary>
        /// Preview keys are handled before the focused control sees them and are not marked
        /// handled: Left and Right seek 5 seconds, Space toggles pause, and Up and Down change
        /// volume by 0.2.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (videoPlayer.Source != null)
            {
                if (e.Key == System.Windows.Input.Key.Left)
                {
                    videoPlayer.Position = videoPlayer.Position - TimeSpan.FromSeconds(5);

                    // While paused, a 20 ms play then pause makes the player show the frame at the
                    // new position.
                    if (isPaused == true)
                    {
                        videoPlayer.Play();
                        System.Threading.Thread.Sleep(20);
                        videoPlayer.Pause();

                    }
                }

                if (e.Key == System.Windows.Input.Key.Right)
                {
                    videoPlayer.Position = videoPlayer.Position + TimeSpan.FromSeconds(5);

                    if (isPaused == true)
                    {
                        videoPlayer.Play();
                        System.Threading.Thread.Sleep(20);
                        videoPlayer.Pause();
                    }
                }

                if (e.Key == System.Windows.Input.Key.Space)
                {
                    // isPaused starts false, so the first Space always pauses, even before Play
                    // has been pressed.
                    if (isPaused == false)
                    {
                        videoPlayer.Pause();
                        isPaused = true;
                    }
                    else if (isPaused == true)
                    {
                        IsPlaying(true);

                        videoPlayer.Play();
                        isPaused = false;
                    }
                }

                if (e.Key == System.Windows.Input.Key.Up)
                {
                    // The slider keeps its value within its own range, so repeated presses stop at
                    // its limits.
                    VolumeSl.Value = VolumeSl.Value + 0.2;
                }

                if (e.Key == System.Windows.Input.Key.Down)
                {
                    VolumeSl.Value = VolumeSl.Value - 0.2;
                }

            }
        }
    }
}
