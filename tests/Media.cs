using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ViennaConv;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ViennaTests
{
    /// <summary>Test media made with ffmpeg's lavfi sources, and ffprobe to read results back.</summary>
    static class Media
    {
        public static readonly string Stubs = FindStubs();
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "vienna-tests-" + Process.GetCurrentProcess().Id);

        static Media()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs");
        }

        /// <summary>Sets the encoder paths and the options the ribbon sets back to a plain job.</summary>
        public static void Reset()
        {
            FFMPEG.ffmpegPath = "/usr/bin/ffmpeg";
            FFMPEG.ffprobePath = "/usr/bin/ffprobe";
            FFMPEG.VCodec = FFMPEG.ACodec = FFMPEG.Resolution = FFMPEG.VBitrate = FFMPEG.ABitrate = "";
            FFMPEG.Extension = ".mkv";
            FFMPEG.disable_video = FFMPEG.disable_audio = false;
            FFMPEG.EffectBW = FFMPEG.EffectFadeIn = FFMPEG.vidRotate = FFMPEG.atempo = "";
            FFMPEG.OutfileAccess = 1;
            FFMPEG.ErorCodeDatabase = new System.Data.DataSet();
        }

        /// <summary>A clip of the given seconds: a test picture with a tone, or the tone alone.</summary>
        public static string Clip(string name, int seconds, bool video = true)
        {
            string path = Path.Combine(Dir, name);
            string input = video ? "-f lavfi -i testsrc=size=320x240:rate=25 " : "";
            Run("/usr/bin/ffmpeg", "-y " + input + "-f lavfi -i sine=frequency=440 -t " + seconds + " -pix_fmt yuv420p \"" + path + "\"");
            return path;
        }

        public static string Run(string program, string arguments)
        {
            var p = new Process();
            p.StartInfo.FileName = program;
            p.StartInfo.Arguments = arguments;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.Start();
            var err = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output + err.Result;
        }

        /// <summary>"codec,codec|seconds" of a file, for example "h264,aac|3".</summary>
        public static string Probe(string path)
        {
            string codecs = Run("/usr/bin/ffprobe", "-v error -show_entries stream=codec_name -of csv=p=0 \"" + path + "\"").Trim().Replace("\n", ",");
            string duration = Run("/usr/bin/ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + path + "\"").Trim();
            return codecs + "|" + Math.Round(double.Parse(duration, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>"WIDTHxHEIGHT" of a file's picture.</summary>
        public static string Size(string path)
        {
            return Run("/usr/bin/ffprobe", "-v error -select_streams v -show_entries stream=width,height -of csv=p=0:s=x \"" + path + "\"").Trim();
        }

        /// <summary>Waits until a condition that the job's output threads make true holds.</summary>
        public static void Until(Func<bool> condition, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "the condition did not come true in time");
                Thread.Sleep(100);
            }
        }

        /// <summary>Waits for an event that a job raises on another thread.</summary>
        public static void Wait(ManualResetEventSlim done, int seconds = 60)
        {
            Assert.True(done.Wait(TimeSpan.FromSeconds(seconds)), "the job did not end in time");
        }
    }
}
