/*
 * Checks thumbnail creation with real media: ffmpeg builds a video, a tone and a tone carrying a
 * cover picture, and each goes through VideoThumb, whose static settings are set before every
 * call.
 */
using System.IO;
using ViennaConv;
using Xunit;

namespace ViennaTests
{
    public class ThumbTests
    {
        /// <summary>
        /// Sets the static options first, since ThumbnailCreate is called only after them, then
        /// returns the path it left in ThumbPath.
        /// </summary>
        static string Thumb(string file, string time, int cut, bool audio, bool cover)
        {
            VideoThumb.Cut = cut;
            VideoThumb.Audio = audio;
            VideoThumb.Cover = cover;
            VideoThumb.ThumbnailCreate(file, time);
            return VideoThumb.ThumbPath;
        }

        [Fact]
        public void ThumbnailCreate_MakesOnePictureForEachCutAndForCovers()
        {
            Media.Reset();
            string video = Media.Clip("thumbs.mkv", 4);
            string tone = Media.Clip("thumbs.mp3", 1, false);
            string withCover = Path.Combine(Media.Dir, "cover.mp3");
            string picture = Path.Combine(Media.Dir, "cover.png");
            Media.Run("/usr/bin/ffmpeg", "-y -f lavfi -i testsrc=size=200x200 -frames:v 1 \"" + picture + "\"");
            // Copies both streams into one MP3 and marks the picture as its attached cover in an
            // ID3v2.3 tag.
            Media.Run("/usr/bin/ffmpeg", "-y -i \"" + tone + "\" -i \"" + picture + "\" -map 0 -map 1 -c copy -id3v2_version 3 -disposition:v attached_pic \"" + withCover + "\"");

            string whole = Thumb(video, "00:00:04.000", 0, false, false);
            string cut = Thumb(video, "00:00:02", 1, false, false);
            string unknown = Thumb(video, "N/A", 2, false, false);
            Assert.NotEqual(whole, cut);
            Assert.All(new[] { whole, cut, unknown }, path => Assert.Equal("160x120", Media.Size(path)));

            // With audio on and the cover option off, a plain tone yields no picture file.
            Assert.False(File.Exists(Thumb(tone, "00:00:01.000", 0, true, false)));
            Assert.True(File.Exists(Thumb(withCover, "00:00:01.000", 0, true, true)));
        }
    }
}
