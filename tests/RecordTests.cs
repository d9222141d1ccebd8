/*
 * Records sound and the screen through FFMPEG with capture programs found under Media.Stubs, and
 * ends leftover encoder processes. AudioRecDevices fills the static RecDevices list that
 * AudioRecord takes its device name from. Each recording runs until its stop call, and the file is
 * probed afterwards.
 */
using System.IO;
using System.Threading;
using ViennaConv;
using Xunit;

namespace ViennaTests
{
    /// <summary>Recording through the capture-device stand-ins (stubs/ffmpeg-capture, stubs/winapi.c).</summary>
    public class RecordTests
    {
        [Fact]
        public void AudioRecDevices_ListsTheWaveInDevices()
        {
            new FFMPEG().AudioRecDevices();
            // The names come in wave-in device order, index 0 first.
            Assert.Equal(new[] { "Microphone (Stand-in Audio)", "Line In (Stand-in Audio)" }, FFMPEG.RecDevices);
        }

        [Fact]
        public void AudioRecord_RecordsUntilStoppedIntoAPlayableFile()
        {
            Media.Reset();
            FFMPEG.ffmpegPath = Path.Combine(Media.Stubs, "ffmpeg-capture");
            new FFMPEG().AudioRecDevices();
            string output = Path.Combine(Media.Dir, "voice.mp3");
            var ffmpeg = new FFMPEG();

            ffmpeg.AudioRecord(output, FFMPEG.RecDevices[0]);
            // About 2.5 s of capture; the probe allows a rounded 1 to 3 s because starting and
            // stopping take a variable time.
            Thread.Sleep(2500);
            ffmpeg.AudioRecStop();

            Assert.Matches(@"^mp3\|[123]$", Media.Probe(output));
        }

        [Fact]
        public void ScreenRecord_RecordsTheSelectionSilentThenTheDesktopWithSound()
        {
            Media.Reset();
            FFMPEG.ffmpegPath = Path.Combine(Media.Stubs, "ffmpeg-capture");
            var ffmpeg = new FFMPEG();
            string selection = Path.Combine(Media.Dir, "selection.mkv");
            string desktop = Path.Combine(Media.Dir, "desktop.mkv");

            // The ribbon's H.265 item, no sound chosen.
            FFMPEG.VideoRecCodecs = "libx265";
            FFMPEG.VideoRecAudioDisable = true;
            ffmpeg.ScreenRecord(selection, "selection", "", "25");
            Thread.Sleep(2000);
            ffmpeg.VideoRecStop();
            // A device chosen next clears the flag again.
            FFMPEG.VideoRecCodecs = "mpeg4";
            FFMPEG.VideoRecAudioDisable = false;
            ffmpeg.ScreenRecord(desktop, "desktop", "Microphone (Stand-in Audio)", "25");
            Thread.Sleep(2000);
            ffmpeg.VideoRecStop();

            // The silent selection has only an hevc stream at 640x480, while the desktop run adds
            // vorbis sound at 1280x720.
            Assert.StartsWith("hevc|", Media.Probe(selection));
            Assert.Equal("640x480", Media.Size(selection));
            Assert.StartsWith("mpeg4,vorbis|", Media.Probe(desktop));
            Assert.Equal("1280x720", Media.Size(desktop));
        }

        [Fact]
        public void StopAllFFMPEG_EndsLeftoverEncoders()
        {
            // An endless sine sent to the null output and paced in real time by -re, so it runs
            // until something ends it.
            var leftover = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/ffmpeg", "-nostdin -re -f lavfi -i sine -f null -") { UseShellExecute = false, RedirectStandardError = true });
            Thread.Sleep(500);

            FFMpegStop.StopAllFFMPEG();

            // StopAllFFMPEG must end the process within 5 s.
            Assert.True(leftover.WaitForExit(5000));
        }
    }
}
