using System.IO;
using System.Threading;
using ViennaConv;
using Xunit;

namespace ViennaTests
{
    public class ConvertTests
    {
        int Convert(string source, string output, string length, string start = "", string end = "")
        {
            var done = new ManualResetEventSlim();
            int id = 0;
            var ffmpeg = new FFMPEG();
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
            string output = Path.Combine(Media.Dir, "converted");

            int id = Convert(source, output, "00:00:03.000");

            Assert.Equal("mpeg4,mp3|3", Media.Probe(output + ".avi"));
            Assert.Equal("100%", FFMPEG.FFPercent[id]);
        }
    }
}
