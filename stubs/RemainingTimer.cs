// Stand-in for the outside RemeiningTimerProject library, which no package registry serves.
// A small working replacement written from its callers in FFMPEG.cs: it estimates the time left
// from the elapsed time and how much of TargetValue has been marked as done.
using System;
using System.Diagnostics;

namespace RemeiningTimerProject
{
    public class RemainingTimer
    {
        private readonly Stopwatch watch = new Stopwatch();
        private double done;

        /// <summary>The amount of work (seconds of media) that makes the job complete.</summary>
        public double TargetValue { get; set; }

        public void Start()
        {
            done = 0;
            watch.Restart();
        }

        public void Mark(double value)
        {
            done = value;
        }

        public void StopAndReset()
        {
            watch.Reset();
            done = 0;
        }

        /// <summary>Time left as hh:mm:ss, or --:--:-- while no progress has been marked.</summary>
        public override string ToString()
        {
            if (done <= 0 || TargetValue <= 0)
            {
                return "--:--:--";
            }
            double left = watch.Elapsed.TotalSeconds * Math.Max(TargetValue - done, 0) / done;
            TimeSpan ts = TimeSpan.FromSeconds(Math.Round(left));
            return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }
    }
}
