/*
 * Reads size, timestamp, media details and a thumbnail for each path in Files, one file at a time,
 * on a BackgroundWorker. Loading the window starts the worker at index 0. Each completion raises
 * FileAddEnd, moves FileIndex on and restarts the worker until the last file is done, then closes
 * the window. Results go into static fields that every GetInformation call overwrites, so they
 * hold only the current file's values while FileAddEnd runs. Files and FileCount must be set
 * before the window loads.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Animation;
using System.Resources;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using System.Security.Principal;
using Microsoft.Win32;
using System.Xml.Linq;

namespace JalsaNia
{
	public partial class FilesAddWindow : Window
	{
        /// <summary>
        /// Number of entries in Files to process; the chain stops after index FileCount - 1, so it
        /// must not exceed Files.Length.
        /// </summary>
        public int FileCount;
        public string[] Files;

        public event EventHandler FileAddEnd;
        private void FileAddEvent()
        {
            FileAddEnd?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Index in Files of the file being read; only the completion handler advances it, so
        /// DoWork and its completion see the same index.
        /// </summary>
        int FileIndex = 0;
        readonly BackgroundWorker worker = new BackgroundWorker();

        public static string outputName;
        public static string FilePath;
        public static string VidThumb;
        public static string FileSize;
        public static string FileSize2;
        public static string durationinfo;
        public static string VcodinfoL;
        public static string VResolutionL;
        public static string VBitrateL;
        public static string ACodinfoL;
        public static string ABitrateL;
        public static string AChannelL;
        public static string ModifyDate;
        public static string VidIcon;
        public static string AudIcon;
        public static string OutTime;
        public static string OutVCodecs;
        public static string OutACodecs;
        public static string OutFileSize = "N/A";
        public static string statusIcon;

        public FilesAddWindow()
        {
            InitializeComponent();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; an exception thrown here is caught by the worker and arrives
            // as e.Error in the completion handler.
            GetInformation(Files[FileIndex]);

        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A file that could not be read is not handed on.
            if (e.Error == null)
            {
                FileAddEvent();
            }
            worker.Dispose();
            // The chain goes on after a failed file too, so one unreadable file does not stop the
            // rest; with FileCount 3 this starts indexes 1 and 2, then closes the window.
            if (FileIndex < FileCount - 1)
            {
                FileIndex++;
                worker.RunWorkerAsync();
            }
            else
            {
                Close();
            }

        }
        void GetInformation(string file)
        {

            string[] suffix = { "B", "KB", "MB", "GB" };
            double size = new FileInfo(Path.GetFullPath(file)).Length;
            // The byte count is divided as an integer before the conversion to double, so the
            // kilobyte figure is whole: 1,536,000 bytes gives 1500 and 1,500 bytes gives 1.
            double size2 = new FileInfo(Path.GetFullPath(file)).Length / 1024;
            int j = 0;
            // Divides by 1024 until the value is under 1024 or GB is reached: 1,536,000 bytes
            // becomes 1500, then about 1.46 after two steps, shown as "1.46 MB".
            while (size >= 1024 && j + 1 < suffix.Length)
            {
                j++;
                size = size / 1024D;
            }

            FileSize = string.Format("{0:0.##} {1}", size, suffix[j]);
            FileSize2 = (size2).ToString() + " kB";
            string fd = Path.GetFileName(file);
            outputName = Path.GetFileNameWithoutExtension(file);
            FilePath = Path.GetFullPath(file);
            Thread.Sleep(100);
            MediaInfoLib.MediaInfo mi = new MediaInfoLib.MediaInfo();
            mi.Open(Path.GetFullPath(file));
            durationinfo = mi.Get(MediaInfoLib.StreamKind.General, 0, "Duration/String3");
            if (durationinfo == "")
            {
                durationinfo = "N/A";
            }
            VcodinfoL = mi.Get(MediaInfoLib.StreamKind.Video, 0, "Codec");
            VResolutionL = mi.Get(MediaInfoLib.StreamKind.Video, 0, "Width") + "X" + mi.Get(MediaInfoLib.StreamKind.Video, 0, "Height");
            // Without a video stream the width is empty and the joined text would be just "X", so
            // the resolution is left empty instead.
            if (mi.Get(MediaInfoLib.StreamKind.Video, 0, "Width") == "")
            {
                VResolutionL = "";
            }
            VBitrateL = mi.Get(MediaInfoLib.StreamKind.Video, 0, "BitRate/String");
            ACodinfoL = mi.Get(MediaInfoLib.StreamKind.Audio, 0, "Format");
            ABitrateL = mi.Get(MediaInfoLib.StreamKind.Audio, 0, "BitRate/String");
            AChannelL = mi.Get(MediaInfoLib.StreamKind.Audio, 0, "Channel(s)/String");
            ModifyDate = new FileInfo(Path.GetFullPath(file)).LastWriteTime.ToString();
            // Each icon stays visible unless both the bitrate and the codec or format of that
            // stream kind come back empty.
            VidIcon = "Visible";
            AudIcon = "Visible";
            if (mi.Get(MediaInfoLib.StreamKind.Video, 0, "BitRate/String") == "" && mi.Get(MediaInfoLib.StreamKind.Video, 0, "Codec") == "")
            {
                VidIcon = "Hidden";
            }
            if (mi.Get(MediaInfoLib.StreamKind.Audio, 0, "BitRate/String") == "" && mi.Get(MediaInfoLib.StreamKind.Audio, 0, "Format") == "")
            {
                AudIcon = "Hidden";
            }
            // The thumbnail is taken with this file's own duration, read above.
            ViennaConv.VideoThumb.ThumbnailCreate(FilePath, durationinfo);
            VidThumb = ViennaConv.VideoThumb.ThumbPath;
            // Precedence: the generated file if it exists; otherwise the audio-only image when
            // VideoThumb flags audio, else the no-thumbnail image; a missing duration forces the
            // no-thumbnail image over all of these.
            if (!File.Exists(ViennaConv.VideoThumb.ThumbPath))
            {
                VidThumb = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
            }
            if (!File.Exists(ViennaConv.VideoThumb.ThumbPath) && ViennaConv.VideoThumb.Audio)
            {
                VidThumb = "pack://application:,,,/ViennaResources;Component/Images/onlyAudioIcon.png";
            }

            if (durationinfo == "N/A" || durationinfo == "")
            {
                VidThumb = "pack://application:,,,/ViennaResources;Component/Images/NoAvailableThumbnail.png";
            }
            // Output fields are reset for each file: the size starts as N/A, the time copies the
            // input duration, and the codecs come from the current settings rather than from this
            // file.
            OutFileSize = "N/A";
            OutTime = durationinfo;
            OutVCodecs = SettingsPreload.ContainerName;
            OutACodecs = ViennaConv.FFMPEG.ACodec;
            statusIcon = "pack://application:,,,/ViennaResources;Component/Images/status_wait.png";


        }
        void fileAddWindow_Loaded(object sender, RoutedEventArgs e)
        {

                worker.RunWorkerAsync();
            for (int i = 0; i < FileCount; i++)
            {
            }
        }
		
    }
}
