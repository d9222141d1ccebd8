using System;
using System.Diagnostics;
using System.IO;

namespace ViennaConv
{
    /// <summary>
    /// Makes the list thumbnail of a media file with the encoder, synchronously, into the
    /// vienna-encoder\Thumbnails temp folder. An audio file without a cover gets no thumbnail.
    /// </summary>
    public static class VideoThumb
    {
        /// <summary>The index of the cut whose thumbnail is made, so each cut keeps its own.</summary>
        public static int Cut = 0;
        /// <summary>The file has no picture of its own.</summary>
        public static bool Audio = false;
        /// <summary>The file holds a cover picture, which becomes the thumbnail.</summary>
        public static bool Cover = false;
        public static string ThumbPath = "";

        /// <summary>
        /// time is the length of the file or the end of a cut ("HH:MM:SS.mmm"); the frame is taken
        /// from its middle. "N/A", null or an empty text take the first frame.
        /// </summary>
        public static void ThumbnailCreate(string file, string time)
        {
            string folder = FFMPEG.temp + "\\vienna-encoder\\Thumbnails\\";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            ThumbPath = folder + Path.GetFileNameWithoutExtension(file) + "_" + Cut + ".png";
            File.Delete(ThumbPath);
            if (Audio && !Cover)
            {
                return;
            }

            string seek = "";
            TimeSpan length;
            if (!Cover && time != null && TimeSpan.TryParse(time, out length))
            {
                seek = "-ss " + ((int)length.TotalSeconds / 2) + " ";
            }

            Process process = new Process();
            process.StartInfo.FileName = FFMPEG.ffmpegPath;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(FFMPEG.ffmpegPath);
            process.StartInfo.Arguments = "-y " + seek + "-i \"" + file + "\" -an -frames:v 1 -vf scale=160:-2 \"" + ThumbPath + "\"";
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.UseShellExecute = false;
            process.Start();
            process.WaitForExit();
        }
    }
}
