using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO.Compression;
using SharpCompress.Archives;
using SharpCompress.Common;
using System.Windows.Ink;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using ViennaConv;

namespace JalsaNia
{
    public partial class LogWindow : Window
    {
        public int ID;
        public string Switch = "";
        public bool Scroll;
        string temp = Path.GetTempPath();
        DispatcherTimer timer = new DispatcherTimer();
        // How many of the job's lines the log shows.
        int shown = 0;
        public LogWindow()
        {
            this.InitializeComponent();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            SwitchTb.Text = Switch;
            // Only a non-empty dictionary starts the live feed; ID must still be a key in it, or
            // the lookup throws.
            if (FFMPEG.FFMpegDict.Count > 0)
            {
                ShowNewLines();
                timer.Start();
            }
        }

        // Appends the job's lines that the log does not show yet.
        void ShowNewLines()
        {
            for (; shown < FFMPEG.FFMpegDict[ID].Count(); shown++)
            {
                LogText.Inlines.Add(FFMPEG.FFMpegDict[ID][shown] + "\n");
            }
        }

        /// <summary>
        /// Each second appends the lines that came since the last tick, each once.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            ShowNewLines();
            // With "Napló görgetése" on, the newest line stays in view.
            if (Scroll)
            {
                LogScroller.ScrollToEnd();
            }
        }


        public delegate void IsClosedEventHandler(bool IsClose);

        public event IsClosedEventHandler IsLog;

        /// <summary>
        /// Stopping the timer before raising IsLog stops further ticks; IsLog throws if no handler
        /// is attached.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
            IsLog(false);
        }

    }
}
