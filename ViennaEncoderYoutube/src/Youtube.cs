/*
 * Runs an external downloader program (the executable at YoutubePath) as hidden child processes
 * and turns its text output into state the caller can read. There are three kinds of run.
 * VideoInfo collects the lines into InfoOut under the process id, and on exit Information builds
 * Infodata and raises YouTubeInfoEnd. YoutubeVideoResInfo gathers the -F format listing into
 * AviableFormats when the process exits. YoutubeDownload fills the static per-id status
 * dictionaries, parses each output line in YTInfo, and marks the end in myProcess_Exited. Settings
 * are static fields read at each call, so they must be set before the call they should affect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ViennaEncoderYoutube
{
    /// <summary>
    /// Events and the info buffers (InfoOut, AviableFormatList) belong to each instance, while the
    /// settings and every status dictionary are static and shared by all instances.
    /// </summary>
    public class Youtube
    {
        public Youtube()
        {
        }

        /// <summary>
        /// Raised after each non-empty download output line has been parsed. The sender is the
        /// process id as a boxed int, not this object.
        /// </summary>
        public event EventHandler YouTubeData;
        /// <summary>
        /// Holds the process id of the most recently started download, or 0 if the start failed.
        /// Callers use it to index the per-id dictionaries.
        /// </summary>
        public static int YTDownID;
        /// <summary>
        /// Raised when a download process exits, with the process id as sender. myProcess_Exited
        /// raises it before it writes DownloadEnd and the final message.
        /// </summary>
        public event EventHandler YouTubeEnd;
        /// <summary>
        /// The sender is this object and Data is the key into Infodata: the process id, or 0 when
        /// the info process could not start.
        /// </summary>
        public event EventHandler<ListEventArgs> YouTubeInfoEnd;

        #region Event classok

        /// <summary>
        /// Carries one int key, used as the Infodata key for YouTubeInfoEnd.
        /// </summary>
        public class ListEventArgs : EventArgs
        {
            private int _Data;
            public int Data
            {
                get { return _Data; }
                set { _Data = value; }
            }

            public ListEventArgs(int data)
            {
                Data = data;
            }
        }

        #endregion Event classok

        #region Event létrehozásai
        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        private void YouTubeDataTransfer(int ID)
        {
            // Meghívjuk ha bekövetkezett a szükséges esemény
            EventHandler YTDataEvent = YouTubeData;
            if (null != YTDataEvent) YTDataEvent(ID, EventArgs.Empty);
        }

        private void YouTubeEnding(int ID)
        {
            // Meghívjuk ha bekövetkezett a szükséges esemény
            EventHandler YTEndingEvent = YouTubeEnd;
            if (null != YTEndingEvent) YTEndingEvent(ID, EventArgs.Empty);
        }

        private void YouTubeInfoEnding()
        {
        }

        #endregion Event létrehozásai

        #region Nyelvek

        /// <summary>
        /// The defaults match the "hu" case, so status texts stay Hungarian until lang("en") is
        /// called.
        /// </summary>
        private static string WaitString = "Várakozik...";
        private static string EndString = "Kész!";
        private static string AlreadyString = "A fájl már letöltve!";
        private static string ErrorString = "Hiba!";
        private static string DownloadString = "Letöltés...";
        private static string DataString = "Adatfolyam...";
        private static string ConvertString = "Konvertálás...";
        public static List<string> AviableFormats = new List<string>();
        /// <summary>
        /// Replaces the status texts used for later messages. Any code other than "hu" or "en"
        /// changes nothing. Messages already stored in YoutubeConvertMSG keep their old text.
        /// </summary>
        public static void lang(string Language)
        {
            switch (Language)
            {
                case "hu":
                    WaitString = "Várakozik...";
                    EndString = "Kész!";
                    AlreadyString = "A fájl már letöltve!";
                    ErrorString = "Hiba!";
                    DownloadString = "Letöltés...";
                    DataString = "Adatfolyam...";
                    ConvertString = "Konvertálás...";
                    break;
                case "en":
                    WaitString = "Wait...";
                    EndString = "Finished!";
                    AlreadyString = "Already downloaded!";
                    ErrorString = "Error!";
                    DownloadString = "Downloading...";
                    DataString = "Data stream...";
                    ConvertString = "Encoding...";
                    break;
            }
        }

        #endregion Nyelvek

        #region Youtube-DL Változók

        /// <summary>
        /// The values are passed straight to the downloader's --audio-format option through the
        /// static AudioFormat.
        /// </summary>
        public sealed class AudioFormats
        {
            public static readonly string MP3 = "mp3";
            public static readonly string M4A = "m4a";
            public static readonly string FLAC = "flac";
            public static readonly string VORBIS = "vorbis";
            public static readonly string AAC = "aac";
        }

        /// <summary>
        /// Each value is used as a --recode-video argument, except BEST, which YoutubeDownload
        /// turns into "-f best" and which drops the audio options.
        /// </summary>
        public sealed class VideoFormats
        {
            public static readonly string MP4 = "mp4";
            public static readonly string FLV = "flv";
            public static readonly string OGG = "ogg";
            public static readonly string WEBM = "webm";
            public static readonly string MKV = "mkv";
            public static readonly string AVI = "avi";
            public static readonly string BEST = "best";
        }

        /// <summary>
        /// Every dictionary from here to YTProgress is keyed by download process id.
        /// YoutubeDownload creates the entries, YTInfo and the exit handler update them, and
        /// DeleteIDInfo removes them. YoutubeDict holds only the latest raw output line.
        /// </summary>
        public static Dictionary<int, string> YoutubeDict = new Dictionary<int, string>();
        public static Dictionary<int, string> YoutubeRemain = new Dictionary<int, string>();
        public static Dictionary<int, string> YoutubeDownSpeed = new Dictionary<int, string>();
        public static Dictionary<int, string> YoutubeConvertInfo = new Dictionary<int, string>();
        public static Dictionary<int, string> YoutubeConvertMSG = new Dictionary<int, string>();
        public static Dictionary<int, string> YoutubeFilesize = new Dictionary<int, string>();
        /// <summary>
        /// Download percentage, from 0 to 100, parsed from the "[download]" lines.
        /// </summary>
        public static Dictionary<int, double> YTProgress = new Dictionary<int, double>();
        /// <summary>
        /// YTInfo parses download lines only while the vienna-encoder folder under this path
        /// exists. TempFolderCreate makes that folder.
        /// </summary>
        public static string temp = Path.GetTempPath();
        
        public static bool HideCMD = true;
        /// <summary>
        /// Used as the executable's file name, wrapped in quotes, and its parent directory is used
        /// as the working directory. It must therefore name the program file itself.
        /// </summary>
        public static string YoutubePath = Environment.CurrentDirectory;
        /// <summary>
        /// Passed quoted to --ffmpeg-location.
        /// </summary>
        public static string FFMpegPath = Environment.CurrentDirectory;
        public static bool OnlyAudio = false;
        public static string AudioFormat = "mp3";
        /// <summary>
        /// Passed to --audio-quality in every mode except BEST and IsOriginal.
        /// </summary>
        public static string AudioBitrate = "128k";
        public static string VideoFormat = "mp4";

        /// <summary>
        /// Adds --get-thumbnail to info queries and changes how Information maps output lines to
        /// fields.
        /// </summary>
        public static bool IsThumbnail = false;
        /// <summary>
        /// These three hold the results of the latest Information call and are shared by all
        /// instances.
        /// </summary>
        public static string ThumbnailUrl = "";
        public static string VideoName = "";
        public static string VideoDuration = "";
        /// <summary>
        /// In audio-only mode, adds --embed-thumbnail and ID3v2.3 postprocessor args.
        /// </summary>
        public static bool AudioCover = false;

        /// <summary>
        /// True while a download has shown no percentage yet, or while it is streaming data before
        /// the first percentage.
        /// </summary>
        public static Dictionary<int, bool> YTIsNoData = new Dictionary<int, bool>();
        /// <summary>
        /// Copy of the full argument string of the most recently started download.
        /// </summary>
        public static string SWCommands = "";
        /// <summary>
        /// When true, YoutubeDownload drops every format, recode and quality option, so the file is
        /// saved as the downloader gets it.
        /// </summary>
        public static bool IsOriginal = false;
        /// <summary>
        /// False from the start of a download until its process exits.
        /// </summary>
        public static Dictionary<int, bool> DownloadEnd = new Dictionary<int, bool>();

        #endregion

        /// <summary>
        /// Removes every per-id entry for one download or info query. A missing key is ignored by
        /// Dictionary.Remove. Call it only after the process has exited, because the output
        /// handlers index these entries directly.
        /// </summary>
        public static void DeleteIDInfo(int ID)
        {
            Infodata.Remove(ID);
            YoutubeConvertMSG.Remove(ID);
            YTIsNoData.Remove(ID);
            YTProgress.Remove(ID);
            YoutubeFilesize.Remove(ID);
            YoutubeConvertInfo.Remove(ID);
            YoutubeDownSpeed.Remove(ID);
            YoutubeRemain.Remove(ID);
            YoutubeDict.Remove(ID);
            DownloadEnd.Remove(ID);
        }

        #region Youtube-DL parancsok

        /// <summary>
        /// Asynchronous: it returns just after the process starts, and the result arrives through
        /// YouTubeInfoEnd. -e prints the title and --get-duration the duration. Information expects
        /// the lines in the order title, thumbnail, duration.
        /// </summary>
        public void VideoInfo(string URL)
        {
            TempFolderCreate();

            string thumb = "";
            if (IsThumbnail == true)
            {
                thumb = "--get-thumbnail ";
            }
            string filename = "-e ";
            string duration = "--get-duration ";
            try
            {
                Process videoInfo = new Process();

                videoInfo.StartInfo.FileName = macska + YoutubePath + macska;
                videoInfo.StartInfo.WorkingDirectory = Path.GetDirectoryName(YoutubePath);
                // The "--" ends option parsing, so a URL beginning with '-' is read as a URL and
                // not as an option.
                videoInfo.StartInfo.Arguments = filename + duration + thumb + "-- " + QuoteArgument(URL);
                if (HideCMD == true)
                {
                    videoInfo.StartInfo.CreateNoWindow = true;
                    videoInfo.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                videoInfo.StartInfo.UseShellExecute = false;
                // Needed, or Exited and so youTubeInfo_Exited would never fire.
                videoInfo.EnableRaisingEvents = true;
                videoInfo.StartInfo.RedirectStandardOutput = true;
                videoInfo.StartInfo.RedirectStandardError = true;
                // Standard error goes into the same list as standard output. That is how the
                // WARNING: and ERROR: lines that Information checks end up among the data lines.
                videoInfo.OutputDataReceived += new DataReceivedEventHandler(videoInfo_DataReceived);
                videoInfo.ErrorDataReceived += new DataReceivedEventHandler(videoInfo_DataReceived);
                videoInfo.Exited += new EventHandler(youTubeInfo_Exited);
                videoInfo.Start();
                List<String> list = new List<String>();
                list.Add(URL);
                // The list is keyed by process id and its first element is the URL. Information()
                // reads index 0 as the URL and the later items as output lines, in arrival order.
                // The output is read once the entry is there, so no line is lost.
                InfoOut[videoInfo.Id] = list;
                videoInfo.BeginOutputReadLine();
                videoInfo.BeginErrorReadLine();
            }
            catch
            {
                // The program could not start: the caller still learns of the end, with the URL alone.
                Infodata[0] = new List<string> { URL };
                if (YouTubeInfoEnd != null)
                {
                    YouTubeInfoEnd(this, new ListEventArgs(0));
                }
            }
        }

        /// <summary>
        /// Lists the available formats with -F. No event is raised when the listing is done:
        /// AviableFormats simply grows when the process exits. If the start fails, the empty catch
        /// leaves both lists unchanged.
        /// </summary>
        public void YoutubeVideoResInfo(string URL)
        {
            // Each query reads its own output only.
            AviableFormatList.Clear();
            try
            {
                Process YoutubeVideoRes = new Process();
                YoutubeVideoRes.StartInfo.FileName = macska + YoutubePath + macska;
                YoutubeVideoRes.StartInfo.WorkingDirectory = Path.GetDirectoryName(YoutubePath);
                YoutubeVideoRes.StartInfo.Arguments = "-F -- " + QuoteArgument(URL);
                if (HideCMD == true)
                {
                    YoutubeVideoRes.StartInfo.CreateNoWindow = true;
                    YoutubeVideoRes.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                YoutubeVideoRes.StartInfo.UseShellExecute = false;
                YoutubeVideoRes.EnableRaisingEvents = true;
                YoutubeVideoRes.StartInfo.RedirectStandardOutput = true;
                YoutubeVideoRes.StartInfo.RedirectStandardError = true;
                YoutubeVideoRes.OutputDataReceived += new DataReceivedEventHandler(videoResInfo_DataReceived);
                YoutubeVideoRes.ErrorDataReceived += new DataReceivedEventHandler(videoResInfo_DataReceived);
                YoutubeVideoRes.Exited += new EventHandler(youTubeResInfo_Exited);
                YoutubeVideoRes.Start();
                YoutubeVideoRes.BeginOutputReadLine();
                YoutubeVideoRes.BeginErrorReadLine();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A single double-quote character, used to wrap paths and arguments on the command line.
        /// </summary>
        private string macska = "\"";
        /// <summary>
        /// Reset on each Information call, and set to true when the info output is judged an error.
        /// </summary>
        private bool Error = false;
        /// <summary>
        /// Maps each info process id to the URL followed by that process's output lines in arrival
        /// order.
        /// </summary>
        Dictionary<int, List<string>> InfoOut = new Dictionary<int, List<string>>();
        /// <summary>
        /// Raw lines from the latest -F run, including the null that marks the end of each stream.
        /// </summary>
        List<string> AviableFormatList = new List<string>();

        /// <summary>
        /// Quotes one argument by the usual Windows command-line rules. Backslashes right before a
        /// quote are doubled and the quote is escaped, and trailing backslashes are doubled because
        /// the closing quote follows them. For example, a"b becomes "a\"b" and C:\dir\ becomes
        /// "C:\dir\\". Empty or null gives "".
        /// </summary>
        private string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return macska + macska;
            }
            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return macska + escaped + macska;
        }

        //Video letöltése
        public void YoutubeDownload(string URL, string OutPath)
        {
            // Builds the command line from the static settings, starts the download and returns at
            // once. Progress arrives through YouTubeData and the status dictionaries, keyed by the
            // id left in YTDownID. The temp folder is created first because YTInfo parses lines
            // only when it exists.
            TempFolderCreate();
            string videoformat = "";
            string format = "";
            string audioBitrate = "";
            // OutPath is joined straight to the name template, so it must end with a separator.
            // For example, "C:\out\" gives --output "C:\out\%(title)s.%(ext)s".
            string XOutput = "--output " + macska + OutPath + "%(title)s.%(ext)s" + macska + " ";
            // Makes the downloader print each progress update on its own line, so every update
            // reaches myProcess_DataReceived as a separate line for YTInfo.
            string progressoutput = "--newline ";
            string ffmpeg_path = "--ffmpeg-location " + macska + FFMpegPath + macska + " ";
            if (OnlyAudio == true)
            {
                // In audio-only mode this clears the static VideoFormat for all later calls. Video
                // mode afterwards then recodes nothing unless VideoFormat is set again.
                VideoFormat = "";
                videoformat = "";
                // Embeds the thumbnail as cover art, and the postprocessor args make the tag
                // ID3v2.3.
                string cover = "--embed-thumbnail --postprocessor-args " + macska + "-id3v2_version 3" + macska + " ";
                if (AudioCover == true)
                {
                    format = "-x --audio-format " + AudioFormat + " " + cover;
                    audioBitrate = "--audio-quality " + AudioBitrate + " ";
                }
                else
                {
                    format = "-x --audio-format " + AudioFormat + " ";
                    audioBitrate = "--audio-quality " + AudioBitrate + " ";
                }
            }
            else
            {
                // Video mode still passes the audio format and quality for the audio track. A
                // non-empty VideoFormat adds --recode-video. For example, "mkv" gives
                // "--recode-video mkv ".
                format = "--audio-format " + AudioFormat + " ";
                audioBitrate = "--audio-quality " + AudioBitrate + " ";
                videoformat = VideoFormat != "" ? "--recode-video " + VideoFormat + " " : "";
                // BEST replaces the recode option with "-f best" and drops both audio options.
                if (VideoFormat == VideoFormats.BEST)
                {
                    videoformat = "-f best ";
                    format = "";
                    audioBitrate = "";
                }
            }
            // Checked last, so it overrides audio-only, BEST and recode settings alike.
            if (IsOriginal == true)
            {
                videoformat = "";
                format = "";
                audioBitrate = "";
            }

            try
            {
                Process myProcess = new Process();
                //.EXE elérési útvonal youtube-dl ahol lesz mentve
                myProcess.StartInfo.FileName = macska + YoutubePath + macska;
                myProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(YoutubePath);
                // For example, audio-only mp3 at 128k without a cover gives: --newline -x
                // --audio-format mp3 --audio-quality 128k --ffmpeg-location "…" --output "…" --
                // "URL".
                myProcess.StartInfo.Arguments = progressoutput + videoformat + format + audioBitrate + ffmpeg_path + XOutput + "-- " + QuoteArgument(URL);
                //Ha HideCMD változó értéke igaz akkor nem fog megjelenni az ablak
                if (HideCMD == true)
                {
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                //Shell Exe kilépés
                myProcess.StartInfo.UseShellExecute = false;
                myProcess.EnableRaisingEvents = true;
                //DataReceived-EventHandler
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.RedirectStandardError = true;
                myProcess.OutputDataReceived += new DataReceivedEventHandler(myProcess_DataReceived);
                myProcess.ErrorDataReceived += new DataReceivedEventHandler(myProcess_DataReceived);
                myProcess.Exited += new EventHandler(myProcess_Exited);
                //Process start
                myProcess.Start();
                // Every per-ID dictionary is filled under the process id. YTInfo and
                // myProcess_Exited index them directly and would throw without these entries, so
                // the output is read only once they are there. An id that an earlier download
                // had starts afresh.
                YoutubeDict[myProcess.Id] = "";
                YoutubeConvertMSG[myProcess.Id] = WaitString;
                // Set after Start, so it is only valid once the process has been created.
                YTDownID = myProcess.Id;
                YTProgress[myProcess.Id] = 0;
                YoutubeConvertInfo[myProcess.Id] = "";
                YoutubeDownSpeed[myProcess.Id] = "";
                YoutubeFilesize[myProcess.Id] = "";
                YoutubeRemain[myProcess.Id] = "";
                YTIsNoData[myProcess.Id] = false;
                DownloadEnd[myProcess.Id] = false;
                // Stored so the caller can show or log the exact arguments used.
                SWCommands = myProcess.StartInfo.Arguments;
                myProcess.BeginOutputReadLine();
                myProcess.BeginErrorReadLine();
            }
            catch
            {
                // The program could not start: no id (0) is the caller's notice.
                YTDownID = 0;
            }
        }
        #endregion

        #region Kilépések, Mentések

        private void myProcess_Exited(object sender, EventArgs e)
        {
            Process myProcess = (Process)sender;
            // Handlers of YouTubeEnd run before the two lines below, so at that moment they still
            // see DownloadEnd false and the last in-progress message.
            YouTubeEnding(myProcess.Id);
            DownloadEnd[myProcess.Id] = true;
            // A file that was already downloaded keeps its message, a failed run is shown as an
            // error, any other exit as finished.
            if (myProcess.ExitCode != 0)
            {
              YoutubeConvertMSG[myProcess.Id] = ErrorString;
            }
            else if (YoutubeConvertMSG[myProcess.Id] != AlreadyString)
            {
              YoutubeConvertMSG[myProcess.Id] = EndString;
            }
        }
        /// <summary>
        /// e.Data is null when a stream closes, and such lines are skipped. The line is stored and
        /// parsed before YouTubeData is raised, so handlers read dictionaries that are already
        /// updated.
        /// </summary>
        public void myProcess_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string output = e.Data;
            Process myProcess = (Process)sender;
            if (!String.IsNullOrEmpty(output))
            {
                YoutubeDict[myProcess.Id] = output;
                YTInfo(myProcess.Id);
                YouTubeDataTransfer(myProcess.Id);
            }
        }

        #endregion

        #region YoutubeInfo

        /// <summary>
        /// Applies the checks below in order to the latest line, so a later match overwrites an
        /// earlier message. For example, "[download]  45.3% of 10.50MiB at 1.20MiB/s ETA 00:07"
        /// gives remain "00:07", speed "1.20MiB/s", size "10.50M", progress 45.3 and
        /// DownloadString.
        /// </summary>
        private static void YTInfo(int ID)
        {
            if (Directory.Exists(temp + "\\vienna-encoder"))
            {
                //Warnings
                string test = "";
                if (YoutubeDict[ID].Length > 0)
                {
                    test = YoutubeDict[ID];
                    // A warning line ("WARNING:") sets the error status, but later checks on the
                    // same line can still overwrite the message.
                    if (test.IndexOf("Warning:", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        YoutubeConvertMSG[ID] = ErrorString;
                    }
                    YoutubeConvertInfo[ID] = test;
                }
                //Percent
                if (test.Contains("[download]"))
                {
                    //yt-dl Remain
                    string Remain = "\\d{2}:\\d{2}";
                    // Takes the first mm:ss-like pair. An ETA of 01:02:03 gives "01:02".
                    Regex regex = new Regex(Remain,
                    RegexOptions.IgnoreCase);
                    Match match = regex.Match(test);
                    string Remainoutput = match.ToString();
                    YoutubeRemain[ID] = Remainoutput;

                    //yt-dl DownloadSpeed
                    string downloadspeed = "\\d{1,5}\\.\\d+.?iB\\/s";
                    Regex speedregex = new Regex(downloadspeed,
                    RegexOptions.IgnoreCase);
                    Match speedmatch = speedregex.Match(test);
                    string simatch = speedmatch.ToString();
                    YoutubeDownSpeed[ID] = simatch;

                    //yt-dl Filesize
                    string filesize = "\\d{1,8}\\.\\d+.?iB";
                    Regex fileregex = new Regex(filesize,
                    RegexOptions.IgnoreCase);
                    Match ffind = fileregex.Match(test);
                    string ffindm = ffind.ToString();
                    if (ffindm != "")
                    {
                        // Splits on spaces, commas, '?', 'i' and 'B', so "10.50MiB" gives "10.50M"
                        // and keeps the unit letter before "iB".
                        string[] words = Regex.Split(ffindm, @"[\s,?iB]+");
                        YoutubeFilesize[ID] = words[0];
                    }

                    //yt-dl Percent
                    string pattern = "\\d{1,3}\\.\\d%";
                    Regex mRegExpr = new Regex(pattern,
                    RegexOptions.IgnoreCase);
                    Match mMatched = mRegExpr.Match(test);
                    if (mMatched.ToString() != "")
                    {
                        YTIsNoData[ID] = false;
                        string words = mMatched.ToString().TrimEnd('%');
                        // InvariantCulture keeps '.' as the decimal point whatever the system
                        // culture is.
                        YTProgress[ID] = Double.Parse(words, CultureInfo.InvariantCulture);
                    }
                    // A "[download]" line without a percentage, such as a destination line, leaves
                    // progress at its start value of 0, so the download is flagged as having no
                    // data yet.
                    if (YTProgress[ID] == 0)
                    {
                        YTIsNoData[ID] = true;
                    }
                    YoutubeConvertMSG[ID] = DownloadString;
                }
                //Letöltés kezdése miatt kell mert 0.0 lesz megyen fals
                if (test.StartsWith("[https"))
                {
                    YTIsNoData[ID] = true;
                    YoutubeConvertMSG[ID] = DataString;
                }

                //FFMpeg Check
                if (test.Contains("[ffmpeg]"))
                {
                    YoutubeFilesize[ID] = "";
                    YoutubeConvertMSG[ID] = ConvertString;
                }

                //Already downloaded
                if (test.Contains("has already been downloaded and merged"))
                {
                    YoutubeConvertMSG[ID] = AlreadyString;
                }
            }
        }

        /// <summary>
        /// Static and shared by all instances. Keyed by info process id, or 0 when the process
        /// failed to start. Each list starts with the URL, then name, duration and thumbnail as
        /// Information adds them.
        /// </summary>
        public static Dictionary<int, List<string>> Infodata = new Dictionary<int, List<string>>();

        /// <summary>
        /// This builds Infodata[ID] from the collected output: URL, name, then duration and
        /// thumbnail when enough lines arrived. A leading WARNING line shifts every field down by
        /// one index. Output without a line after the URL, or with an error after a warning, is
        /// taken as an error. It throws if ID was never added to InfoOut; youTubeInfo_Exited
        /// swallows that, and then YouTubeInfoEnd is not raised.
        /// </summary>
        private void Information(int ID)
        {
            string line = "";
            List<String> Data = new List<String>();
            Error = false;
            // Fields that this query's output does not give are empty, not an earlier query's.
            ThumbnailUrl = "";
            VideoDuration = "";
            if (InfoOut.Count > 0)
            {
                // Index 0 is always the URL that VideoInfo stored.
                line = InfoOut[ID][0];
                Data.Add(line);
                // A query that reuses an earlier query's process id starts afresh.
                Infodata[ID] = Data;
                // Collected lines are never null or empty, because videoInfo_DataReceived filters
                // them.
                if (InfoOut[ID].Count > 2 && InfoOut[ID][1].Contains("WARNING:") && !InfoOut[ID][2].Contains("ERROR:"))
                {
                    // With a leading warning, for example [URL, "WARNING: …", "Title", "03:25"]
                    // without thumbnails, the title is index 2 and the duration index 3.
                    VideoName = InfoOut[ID][2];
                    if (IsThumbnail == true)
                    {
                        if (InfoOut[ID].Count > 3)
                        {
                            ThumbnailUrl = InfoOut[ID][3];
                        }
                        if (InfoOut[ID].Count > 4)
                        {
                            VideoDuration = InfoOut[ID][4];
                        }
                    }
                    else if (InfoOut[ID].Count > 3)
                    {
                        VideoDuration = InfoOut[ID][3];
                    }
                }
                else
                {
                    // No line, a warning alone, or a warning and then an error, after the URL is an
                    // error too.
                    if (InfoOut[ID].Count < 2 || InfoOut[ID][1].Contains("ERROR:") || InfoOut[ID][1].Contains("WARNING:"))
                    {
                        Error = true;
                        YouTubeInfoEnd(this, new ListEventArgs(ID));
                        return;
                    }
                    
                    VideoName = InfoOut[ID][1];
                    if (IsThumbnail == true)
                    {
                        if (InfoOut[ID].Count >= 3)
                        {
                            if (InfoOut[ID][2].StartsWith("http://") || InfoOut[ID][2].StartsWith("https://"))
                            {
                                ThumbnailUrl = InfoOut[ID][2];
                            }
                        }
                        if (InfoOut[ID].Count >= 4)
                        {
                            VideoDuration = InfoOut[ID][3];
                        }
                    }
                    else if (InfoOut[ID].Count >= 3)
                    {
                        // Without thumbnails the line after the name is the duration.
                        VideoDuration = InfoOut[ID][2];
                    }
                }
                // Duration is added before the thumbnail, so consumers of Infodata get the order
                // URL, name, duration, thumbnail; without thumbnails, URL, name, duration. With
                // thumbnails asked for, the thumbnail is added whenever there are 3 or more items,
                // empty when this query's output gave none.
                Infodata[ID].Add(VideoName);
                // For example, with thumbnails and no warning, [URL, "Title", thumbnail line,
                // "03:25"] gives Infodata [URL, "Title", "03:25", thumbnail line].
                if (InfoOut[ID].Count >= 4 || (IsThumbnail == false && InfoOut[ID].Count >= 3))
                {
                    Infodata[ID].Add(VideoDuration);
                }
                if (IsThumbnail == true && InfoOut[ID].Count >= 3)
                {
                    Infodata[ID].Add(ThumbnailUrl);
                }
                
            }
            YouTubeInfoEnd(this, new ListEventArgs(ID));
        }

        private void youTubeInfo_Exited(object sender, EventArgs e)
        {
            try
            {
                // The sender is the Process that exited, and its id is the InfoOut key that
                // VideoInfo stored.
                Information((sender as Process).Id);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// This keeps every line after the first "[info]" line, except the header row, and appends
        /// them to the static AviableFormats list, which the caller clears between queries.
        /// </summary>
        private void youTubeResInfo_Exited(object sender, EventArgs e)
        {
            for (int i = 0; i < AviableFormatList.Count; i++)
            {
                if (AviableFormatList[i] != null)
                {
                    if (AviableFormatList[i].Contains("[info]"))
                    {
                        // j runs from 0, but only lines after index i are kept.
                        for (int j = 0; j < AviableFormatList.Count; j++)
                        {
                            if (i < j)
                            {
                                if (AviableFormatList[j] != null)
                                {
                                    // The header row is matched by its exact text, including the
                                    // double spaces.
                                    if (!AviableFormatList[j].Contains("format code  extension  resolution note"))
                                    {
                                        AviableFormats.Add(AviableFormatList[j]);
                                    }
                                }
                            }
                        }
                        // Only the first "[info]" line marks where the listing starts.
                        return;
                    }
                }
            }
        }

        private void videoInfo_DataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                string output = e.Data;
                Process myProcess = (Process)sender;
                if (!String.IsNullOrEmpty(output))
                {
                    // Lines arrive from the output and error handlers, possibly on different
                    // threads, and are appended in arrival order. If the id is missing, the
                    // exception is swallowed and the line is dropped.
                    InfoOut[myProcess.Id].Add(output);
                }
            }
            catch (Exception)
            {
            }
        }

        private void videoResInfo_DataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                string output = e.Data;
                // Null end-of-stream markers are added too, and youTubeResInfo_Exited skips them.
                AviableFormatList.Add(output);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// YTInfo checks for this folder before it parses any download line. Nothing else in this
        /// class writes to it.
        /// </summary>
        private static void TempFolderCreate()
        {
            if (!Directory.Exists(temp + @"\vienna-encoder"))
            {
                Directory.CreateDirectory(temp + @"\vienna-encoder");
            }
        }

    }
}
