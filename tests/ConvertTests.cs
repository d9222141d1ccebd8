/*
 * Runs real encoder jobs through FFMPEG and checks the output files with ffprobe via Media.
 * Options live in static FFMPEG fields, so each test calls Media.Reset first and restores, in a
 * finally block, any field that Reset does not cover. The Convert helper blocks until
 * ConvertingEnd and returns the job id passed as its sender. That id keys the static per-job
 * tables (FFPercent, FFRemain, FFProgressMax, FFConvertLenght2, FFMpegCommands, ErrorCode,
 * ErrorID) that the asserts read.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using ViennaConv;
using Xunit;

namespace ViennaTests
{
    public class ConvertTests
    {
        /// <summary>
        /// Starts one job and waits up to 60 s for its end event. Reusing an instance adds one more
        /// handler per call; the earlier handlers only touch the locals of their own, already
        /// finished, call.
        /// </summary>
        static int Convert(string source, string output, string length, string start = "", string end = "", FFMPEG ffmpeg = null)
        {
            var done = new ManualResetEventSlim();
            int id = 0;
            ffmpeg = ffmpeg ?? new FFMPEG();
            ffmpeg.ConvertingEnd += (s, e) => { id = (int)s; done.Set(); };
            ffmpeg.StartEncode(source, output, length, start, end);
            Media.Wait(done);
            return id;
        }

        [Fact]
        public void StartEncode_ConvertsToTheChosenCodecAndContainer()
        {
            Media.Reset();
            string source = Media.Clip("convert.mkv", 3);
            FFMPEG.VCodec = "mpeg4";
            FFMPEG.ACodec = "mp3";
            FFMPEG.Extension = ".avi";
            FFMPEG.Resolution = "160x120";
            FFMPEG.VBitrate = "500k";
            FFMPEG.ABitrate = "128k";
            string output = Path.Combine(Media.Dir, "converted");

            int id = Convert(source, output, "00:00:03.000");

            Assert.Equal("mpeg4,mp3|3", Media.Probe(output + ".avi"));
            Assert.Equal("160x120", Media.Size(output + ".avi"));
            // FFPercent holds display text, so a finished job reads "100%" rather than a number.
            Assert.Equal("100%", FFMPEG.FFPercent[id]);
            // The output lines are still read after the end event.
            string remain = null;
            // Polls every 100 ms for up to 30 s until the remaining time is a real hh:mm:ss value,
            // not the --:--:-- shown before any progress is marked.
            Media.Until(() => FFMPEG.FFRemain.TryGetValue(id, out remain) && Regex.IsMatch(remain, @"^\d{2}:\d{2}:\d{2}$"));
        }

        [Fact]
        public void StartEncode_CutKeepsOnlyTheSpanBetweenStartAndEnd()
        {
            Media.Reset();
            string source = Media.Clip("cut.mkv", 6);
            string output = Path.Combine(Media.Dir, "cut-out");

            var ffmpeg = new FFMPEG();
            int id = Convert(source, output, "00:00:06.000", "00:00:01", "00:00:03", ffmpeg);

            // Start 00:00:01 and end 00:00:03 keep 2 s of the 6 s clip, and the progress target is
            // that span, not the full length.
            Assert.EndsWith("|2", Media.Probe(output + ".mkv"));
            Assert.Equal(2, FFMPEG.FFProgressMax[id]);

            // The next job of the same instance has no cut.
            Convert(source, output, "00:00:06.000", "", "", ffmpeg);
            // An empty start and end give the whole 6 s, so the earlier cut did not stay on the
            // instance.
            Assert.EndsWith("|6", Media.Probe(output + ".mkv"));
        }

        [Fact]
        public void StartEncode_AJobThatCannotStartRaisesConveringError()
        {
            Media.Reset();
            FFMPEG.ffmpegPath = Path.Combine(Media.Dir, "no-such-ffmpeg");
            var ffmpeg = new FFMPEG();
            bool failed = false;
            ffmpeg.ConveringError += (s, e) => failed = true;

            ffmpeg.StartEncode(Media.Clip("unstarted.mkv", 1), Path.Combine(Media.Dir, "unstarted-out"), "00:00:01.000");

            // This is checked straight after StartEncode with no wait, so the error event has
            // already been raised by the time StartEncode returns.
            Assert.True(failed);
        }

        [Fact]
        public void StartEncode_AFirstPassLeavesTheNextJobsQuotes()
        {
            Media.Reset();
            string source = Media.Clip("passes.mkv", 1);
            var ffmpeg = new FFMPEG();
            // A first pass writes to the null muxer and needs no output name. Media.Reset does not
            // clear pass or CommandFFMpeg, hence the finally block.
            FFMPEG.pass = 1;
            FFMPEG.CommandFFMpeg = "-f null - ";
            try
            {
                // Its status lines have no size ("size=N/A").
                Convert(source, "", "00:00:01.000", "", "", ffmpeg);
            }
            finally
            {
                FFMPEG.pass = 0;
                FFMPEG.CommandFFMpeg = "";
            }
            // The space in "second pass" needs the output path quoted in the command; the probe
            // shows the next job kept that quoting after the first pass.
            Convert(source, Path.Combine(Media.Dir, "second pass"), "00:00:01.000", "", "", ffmpeg);

            Assert.Equal("h264,vorbis|1", Media.Probe(Path.Combine(Media.Dir, "second pass.mkv")));
        }

        [Fact]
        public void StartEncode_WithoutLengthProbesTheSource()
        {
            Media.Reset();
            var ffmpeg = new FFMPEG();
            // ffprobeInfo fills the static info fields for one file, here a length of "00:00:02".
            ffmpeg.ffprobeInfo(Media.Clip("info.mkv", 2));
            Assert.Equal("00:00:02", FFMPEG.InfoLenght);
            Assert.True(FFMPEG.InfoKnow);

            int id = Convert(Media.Clip("probe.mkv", 3), Path.Combine(Media.Dir, "probed"), "", "", "", ffmpeg);

            // The job got no length, and its 3 s source differs from the 2 s file probed above, so
            // both values show the job probed its own source.
            Assert.Equal(3, FFMPEG.FFProgressMax[id]);
            Assert.Equal("00:00:03", FFMPEG.FFConvertLenght2[id]);
        }

        [Fact]
        public void StartEncode_OverwriteModesRefuseNumberOrDateTheName()
        {
            Media.Reset();
            string source = Media.Clip("modes.mkv", 1);
            string output = Path.Combine(Media.Dir, "modes-out");
            // A file already sits at the output name, to see how each OutfileAccess mode treats
            // it.
            File.WriteAllText(output + ".mkv", "keep");

            FFMPEG.OutfileAccess = 0;
            Convert(source, output, "00:00:01.000");
            // Mode 0 leaves the old file untouched, yet the helper still returns, so the end event
            // is raised even when the job is refused.
            Assert.Equal("keep", File.ReadAllText(output + ".mkv"));

            FFMPEG.OutfileAccess = 2;
            Convert(source, output, "00:00:01.000");
            // Mode 2 keeps the old file and writes the new one with "(1)" before the extension.
            Assert.EndsWith("|1", Media.Probe(output + "(1).mkv"));

            FFMPEG.OutfileAccess = 3;
            Convert(source, output, "00:00:01.000");
            // Mode 3 appends an underscore, a date and a time to the name; exactly one file
            // matches that pattern.
            Assert.Single(Directory.GetFiles(Media.Dir, "modes-out_????-??-??_??-??-??.mkv"));
        }

        [Fact]
        public void StartEncode_CopiesTheCodecsOrDropsThePicture()
        {
            Media.Reset();
            string source = Media.Clip("copy.mkv", 2);
            FFMPEG.copyvideocodecs = FFMPEG.copyaudiocodecs = true;
            try
            {
                Convert(source, Path.Combine(Media.Dir, "copied"), "00:00:02.000");
            }
            finally
            {
                FFMPEG.copyvideocodecs = FFMPEG.copyaudiocodecs = false;
            }
            // With both copy flags set, the streams keep the source's h264 and vorbis codecs as
            // made by Media.Clip.
            Assert.Equal("h264,vorbis|2", Media.Probe(Path.Combine(Media.Dir, "copied.mkv")));

            FFMPEG.disable_video = true;
            FFMPEG.Extension = ".mp3";
            Convert(source, Path.Combine(Media.Dir, "sound"), "00:00:02.000");
            // disable_video with an .mp3 container leaves a single mp3 audio stream; Media.Reset
            // clears the flag for the next test.
            Assert.Equal("mp3|2", Media.Probe(Path.Combine(Media.Dir, "sound.mp3")));
        }

        [Fact]
        public void StartEncode_HardwareChoicesReachTheirOwnJob()
        {
            Media.Reset();
            string source = Media.Clip("hw.mkv", 1);
            FFMPEG.VCodec = "libx265";
            FFMPEG.HWOpenCLX265 = true;
            try
            {
                // x265 takes OpenCL among its own parameters and still encodes.
                Convert(source, Path.Combine(Media.Dir, "opencl"), "00:00:01.000");
                // hevc is the codec name ffprobe reports for libx265 output.
                Assert.StartsWith("hevc,", Media.Probe(Path.Combine(Media.Dir, "opencl.mkv")));

                FFMPEG.HWOpenCLX265 = false;
                FFMPEG.HWIntelQSync = FFMPEG.HWCuda = true;
                // There is no such hardware here: the command shows what reached the job.
                string command = FFMPEG.FFMpegCommands[Convert(source, Path.Combine(Media.Dir, "qsv"), "00:00:01.000")];
                // With both flags set, the CUDA decoding options come before the input and the
                // Quick Sync encoder follows it, with no -vcodec for the chosen libx265. The
                // helper still returns, so ConvertingEnd is raised for this job too.
                Assert.StartsWith("-hwaccel cuvid -c:v h264_cuvid -i ", command);
                Assert.Contains("-c:v h264_qsv ", command);
                Assert.DoesNotContain("-vcodec", command);
            }
            finally
            {
                FFMPEG.HWOpenCLX265 = FFMPEG.HWIntelQSync = FFMPEG.HWCuda = false;
            }
        }

        [Fact]
        public void StartEncode_VideoDelayMovesThePictureInADelayFile()
        {
            Media.Reset();
            string source = Media.Clip("delay.mkv", 2);
            FFMPEG.vDelay = "1.5";
            try
            {
                Convert(source, Path.Combine(Media.Dir, "delayed"), "00:00:02.000");
            }
            finally
            {
                FFMPEG.vDelay = "";
            }
            // A delay writes a second file named with "_delay"; start_time shows its video stream
            // starting at 1.5 s and its audio at 0.
            Assert.Equal("video,1.500000\naudio,0.000000", Media.Run("/usr/bin/ffprobe", "-v error -show_entries stream=codec_type,start_time -of csv=p=0 \"" + Path.Combine(Media.Dir, "delayed_delay.mkv") + "\"").Trim());
        }

        [Fact]
        public void StartEncode_CoverPictureGoesIntoTheSoundFile()
        {
            Media.Reset();
            string source = Media.Clip("uncovered.mp3", 1, false);
            string cover = Path.Combine(Media.Dir, "cover.png");
            Media.Run("/usr/bin/ffmpeg", "-y -f lavfi -i color=red:s=64x64 -frames:v 1 \"" + cover + "\"");
            FFMPEG.disable_video = true;
            FFMPEG.Extension = ".mp3";
            // The field is given with its own quotes around the path.
            FFMPEG.cover = "\"" + cover + "\"";
            FFMPEG.copyaudiocodecs = true;
            try
            {
                Convert(source, Path.Combine(Media.Dir, "covered"), "00:00:01.000");
            }
            finally
            {
                FFMPEG.cover = "";
                FFMPEG.copyaudiocodecs = false;
            }
            // The copied mp3 audio plus the picture as a png stream.
            Assert.Equal("mp3,png|1", Media.Probe(Path.Combine(Media.Dir, "covered.mp3")));
        }

        [Fact]
        public void StartEncode_FiltersBecomeOneChainEach()
        {
            Media.Reset();
            string source = Media.Clip("effects.mkv", 2);
            FFMPEG.EffectFadeIn = "st=0:d=1";
            FFMPEG.EffectBW = "hue=s=0";
            // Rotation "1" turns the 320x240 picture into 240x320, and atempo 2.0 halves the 2 s
            // of sound.
            FFMPEG.vidRotate = "1";
            FFMPEG.atempo = "2.0";
            string output = Path.Combine(Media.Dir, "effects-out");

            Convert(source, output, "00:00:02.000");

            Assert.Equal("240x320", Media.Size(output + ".mkv"));
            // Twice the tempo: the 2 s tone lasts 1 s.
            Assert.StartsWith("00:00:01.0", Media.Run("/usr/bin/ffprobe", "-v error -select_streams a -show_entries stream_tags=DURATION -of csv=p=0 \"" + output + ".mkv\"").Trim());

            // One "YAVG,SATMAX" line a frame: the first frame black, every frame without colour.
            string[] frames = Media.Run("/usr/bin/ffprobe", "-v error -f lavfi -i \"movie=" + output + ".mkv,signalstats\" -show_entries frame_tags=lavfi.signalstats.YAVG,lavfi.signalstats.SATMAX -of csv=p=0").Trim().Split('\n');
            // Fading in from black over the first second leaves frame 0 with an average luma
            // (YAVG) under 20.
            Assert.True(double.Parse(frames[0].Split(',')[0], System.Globalization.CultureInfo.InvariantCulture) < 20, "the first frame is not faded: " + frames[0]);
            // hue=s=0 removes all saturation, so SATMAX is 0 on every frame.
            Assert.All(frames, frame => Assert.Equal("0", frame.Split(',')[1]));
        }

        [Fact]
        public void ErrorTableRow_RestartsTheJobWithItsOptions()
        {
            Media.Reset();
            string source = Path.Combine(Media.Dir, "odd.mkv");
            // 321x241 is odd in both directions, which libx264 refuses; the error table loaded
            // next is what turns that failure into a restarted job.
            Media.Run("/usr/bin/ffmpeg", "-y -f lavfi -i testsrc=size=321x241 -t 1 -pix_fmt yuv420p -c:v ffv1 \"" + source + "\"");
            FFMPEG.ErorCodeDatabase.ReadXml(Path.Combine(Media.Stubs, "../JalsaNia/Configs/FFMpeg/ErrorCodes.xml"));
            FFMPEG.VCodec = "libx264";
            FFMPEG.Extension = ".mp4";
            var failed = new ManualResetEventSlim();
            var retried = new ManualResetEventSlim();
            int failedId = 0;
            var ffmpeg = new FFMPEG();
            ffmpeg.ErrorEvent += (s, e) => { failedId = (int)s; failed.Set(); };
            // ErrorID maps the failed job's id to the id of the restarted job, so only that
            // retry's end sets retried.
            ffmpeg.ConvertingEnd += (s, e) => { if (failed.IsSet && (int)s == FFMPEG.ErrorID[failedId]) retried.Set(); };

            ffmpeg.StartEncode(source, Path.Combine(Media.Dir, "odd-out"), "00:00:01.000");
            Media.Wait(failed);
            Media.Wait(retried);

            Assert.Contains("not divisible by 2", FFMPEG.ErrorCode[failedId]);
            // ffprobe prints codec, width and height joined by x, for example "h264x320x240"; the
            // Replace makes that "h264,320x240", showing the retry wrote an even 320x240.
            Assert.StartsWith("h264,320x240", Media.Run("/usr/bin/ffprobe", "-v error -show_entries stream=codec_name,width,height -of csv=p=0:s=x \"" + Path.Combine(Media.Dir, "odd-out.mp4") + "\"").Replace("x320", ",320"));
        }

        [Fact]
        public void LogExport_WritesEachJobWithItsLastOutputLines()
        {
            Media.Reset();
            string source = Media.Clip("logged.mkv", 1);
            FFMPEG.LogPath = Path.Combine(Media.Dir, "job.log");
            // Media.Reset does not clear Logging, so it is switched off in finally. Both jobs end
            // up in the one log file.
            FFMPEG.Logging = true;
            try
            {
                Convert(source, Path.Combine(Media.Dir, "logged-1"), "00:00:01.000");
                Convert(source, Path.Combine(Media.Dir, "logged-2"), "00:00:01.000");
            }
            finally
            {
                FFMPEG.Logging = false;
            }

            string log = File.ReadAllText(FFMPEG.LogPath);
            // Each job's entry names its output file.
            Assert.Contains("logged-1.mkv", log);
            Assert.Contains("logged-2.mkv", log);
            // ffmpeg's closing summary comes among its last lines.
            Assert.Equal(2, Regex.Matches(log, "muxing overhead").Count);
        }

        [Fact]
        public void MediaJoin_JoinsVideosAndAudioFiles()
        {
            Media.Reset();
            var done = new ManualResetEventSlim();
            int id = 0;
            var ffmpeg = new FFMPEG();
            ffmpeg.ConvertingEnd += (s, e) => { id = (int)s; done.Set(); };

            FFMPEG.MediaJoinList = new System.Collections.Generic.List<string> { Media.Clip("part1.mkv", 1), Media.Clip("part2.mkv", 2) };
            // The save dialog has already agreed to replace a file of that name.
            File.WriteAllText(Path.Combine(Media.Dir, "joined.mkv"), "old");
            // Replaces the existing file. The flag is false for this video pair and true for the
            // mp3 pair below.
            ffmpeg.MediaJoin(Path.Combine(Media.Dir, "joined.mkv"), false);
            Media.Wait(done);
            Assert.Equal("h264,vorbis|3", Media.Probe(Path.Combine(Media.Dir, "joined.mkv")));
            // The progress target is the sum of the probed lengths.
            Assert.Equal(3, FFMPEG.FFProgressMax[id]);

            // The one handler from above stays subscribed; only the event is reset for the second
            // join.
            done.Reset();
            FFMPEG.MediaJoinList = new System.Collections.Generic.List<string> { Media.Clip("tone1.mp3", 1, false), Media.Clip("tone2.mp3", 2, false) };
            ffmpeg.MediaJoin(Path.Combine(Media.Dir, "joined.mp3"), true);
            Media.Wait(done);
            // The 1 s and 2 s tones join into one 3 s mp3.
            Assert.Equal("mp3|3", Media.Probe(Path.Combine(Media.Dir, "joined.mp3")));
        }

        [Fact]
        public void SuspendExitProcess_PausesAndResumesTheEncoder()
        {
            Media.Reset();
            // A 20 s clip with the veryslow preset keeps the encoder busy well past the 600 ms of
            // checks.
            string source = Media.Clip("pause.mkv", 20);
            FFMPEG.VCodec = "libx264";
            FFMPEG.presets = "veryslow";
            var done = new ManualResetEventSlim();
            var ffmpeg = new FFMPEG();
            ffmpeg.ConvertingEnd += (s, e) => done.Set();
            try
            {
                ffmpeg.StartEncode(source, Path.Combine(Media.Dir, "paused"), "00:00:20.000");
                // Read right after StartEncode, ConvertID is the encoder's process ID, used both
                // for the suspend calls and for /proc.
                int id = FFMPEG.ConvertID;

                SuspendExitProcess.SuspendProcess(id);
                Thread.Sleep(300);
                // T is the stopped state in /proc/PID/stat.
                Assert.Equal("T", State(id));

                SuspendExitProcess.ResumeProcess(id);
                Thread.Sleep(300);
                Assert.NotEqual("T", State(id));
                // The resumed job must still finish, with up to 120 s allowed.
                Media.Wait(done, 120);
            }
            finally
            {
                FFMPEG.presets = "";
            }
        }

        /// <summary>
        /// Takes the state letter that follows ") " in /proc/PID/stat; searching for the last
        /// parenthesis skips any parentheses in the command name.
        /// </summary>
        static string State(int pid)
        {
            string stat = File.ReadAllText("/proc/" + pid + "/stat");
            return stat.Substring(stat.LastIndexOf(')') + 2, 1);
        }
    }
}
