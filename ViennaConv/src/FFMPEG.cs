/*
 * Runs ffmpeg.exe and ffprobe.exe as child processes to convert, join and record media, and keeps
 * each job's state in static dictionaries keyed by the ffmpeg process id. A conversion runs
 * through StartEncode, then StartConverting, then SwitchAdd, which turns the static settings into
 * the option string Commands. It may then call ffprobe to find the duration before it starts
 * ffmpeg. Each output line goes to FFMpegDict and FFInfo parses it into progress values;
 * ffmpegProcess_Exited then finishes the job and raises ConvertingEnd. The settings must be set
 * before a start, because SwitchAdd reads them only then.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Timers;
using RemeiningTimerProject;

namespace ViennaConv
{


    /// <summary>
    /// Most settings and all per-job status fields are static, so every instance shares them. The
    /// instance fields hold the option text that SwitchAdd builds and the data an error restart
    /// needs. The events are raised by the instance whose handlers received the process events, so
    /// subscribe on the instance that starts the job. Process events here run on thread-pool
    /// threads, so every event is raised on one of those threads.
    /// </summary>
    public class FFMPEG
    {

        /// <summary>
        /// Holds one double-quote character. It is put around paths in argument strings so that
        /// paths containing spaces stay one argument.
        /// </summary>
        private string macska = "\"";
        /// <summary>
        /// The folder of the running assembly; ffmpegPath and ffprobePath expect the two
        /// executables there.
        /// </summary>
        private static string RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Path.GetTempPath ends with a backslash, so temp + "\\vienna-encoder" has a doubled
        /// separator, which Windows accepts; other lines join with temp + "vienna-encoder\\...".
        /// </summary>
        public static string temp = Path.GetTempPath();
        public static string windir = Environment.GetEnvironmentVariable("WINDIR");
        public static string programfiles = Environment.GetEnvironmentVariable("PROGRAMFILES");
        public static string allusers = Environment.GetEnvironmentVariable("USERPROFILE");
        public static string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        public static string system = System.Environment.GetFolderPath(Environment.SpecialFolder.System);
        /// <summary>
        /// Copy of the last Commands string that SwitchAdd built, for display outside the class.
        /// </summary>
        public static string PublicCommands = "";
        /// <summary>
        /// When true, ffmpegProcess_Exited deletes the whole vienna-encoder temp folder after a
        /// job, but only when EmptyList is also true.
        /// </summary>
        public static bool DeleteTMP = false;
        /// <summary>
        /// Line buffer filled by ffprobe_DataReceived and shared by StartConverting, ffprobeInfo
        /// and MediaDuration. Each of them reads it after ffprobe exits and then clears it, so two
        /// probes must not run at once on one instance.
        /// </summary>
        private List<string> FFmpegProcessOut = new List<string>();
        /// <summary>
        /// Output path of each job, keyed by process id. It is empty for a first pass, and
        /// ffmpegProcess_Exited uses that to skip the delay remux.
        /// </summary>
        private Dictionary<int, string> FFMpegOutFilename = new Dictionary<int, string>();
        /// <summary>
        /// The option string that SwitchAdd assembles. StartConverting places it after the input
        /// and before the output path.
        /// </summary>
        private string Commands = "";
        private string disableVid = "";
        private string disableAud = "";
        private string copyVid = "";
        private string copyAud = "";
        private string owerWriteFile = "";

        //Switching
        public static bool disable_video = false;
        /// <summary>
        /// Together with disable_video above, these static fields are the job settings that
        /// SwitchAdd reads on each start. An empty string means the option is left out of the
        /// command.
        /// </summary>
        public static bool disable_audio = false;
        public static string ACodec = "";
        public static string VCodec = "";
        public static string Resolution = "";
        /// <summary>
        /// A bare number from 0 to 9 is a quality level mapped in SwitchAdd; any other text, such
        /// as "192k", is passed as -b:a.
        /// </summary>
        public static string ABitrate = "";
        public static string VBitrate = "";
        public static string AChannels = "";
        public static string Asample = "";
        public static string Avol = "";
        public static string Extension = "";
        public static bool copyvideocodecs = false;
        public static bool copyaudiocodecs = false;
        /// <summary>
        /// Empty, null, "0x0" and "0x0 " all mean that no -aspect option is written.
        /// </summary>
        public static string videoaspect = "";
        public static string title = "";
        public static string author = "";
        public static string comment = "";
        public static string album = "";
        public static string composer = "";
        public static string year = "";
        public static string track = "";
        public static string description = "";
        /// <summary>
        /// With no cover picture, true adds both ID3v2.3 and ID3v1 tags; it also keeps -vn out when
        /// video is disabled.
        /// </summary>
        public static bool idv3 = false;
        public static string cover = "";
        public static string colorspace = "";
        public static string fps = "";
        public static string subtitle = "";
        public static string CommandFFMpeg = "";
        public static string x264crf = "";
        public static string disable_sub = "";
        public static string tuning = "";
        public static string presets = "";
        public static string stereoscopic = "";
        public static string stereoscopicInput = "";
        /// <summary>
        /// Inserted into Commands exactly as given, so each must carry its own flag text and a
        /// trailing space.
        /// </summary>
        public static string pass1 = "";
        public static string pass2 = "";
        public static string yadif = "";
        public static string vidminrate = "";
        public static string vidmaxrate = "";
        public static string vidRotate = "";
        /// <summary>
        /// True adds the interlaced-encoding flags "-flags +ildct+ilme".
        /// </summary>
        public static bool Flagsx264B = false;
        public static string Threads = "";
        public static string x264Profile = "";
        public static string x264ProfileLevel = "";
        public static string atempo = "";
        public static string aDelay = "";
        public static string vDelay = "";
        /// <summary>
        /// Set per job in StartConverting. It is true only when both a cut start and a cut end are
        /// given.
        /// </summary>
        private bool EnableCut = false;
        /// <summary>
        /// Output collision mode: 0 adds -n (keep an existing file), 1 adds -y (overwrite), 2 picks
        /// a free "name(n)" file name, 3 appends a timestamp to the name.
        /// </summary>
        public static int OutfileAccess = 0;
        /// <summary>
        /// A value of 1 makes StartConverting write no output path, and makes ffmpegProcess_Exited
        /// skip the delay remux.
        /// </summary>
        public static int pass = 0;
        public static bool IsPass = false;
        /// <summary>
        /// When true, converts, joins and recordings start with no console window.
        /// </summary>
        public static bool HideCMD = true;
        /// <summary>
        /// Gates the end-of-job block in ffmpegProcess_Exited: the log export and the optional
        /// deletion of the temp folder.
        /// </summary>
        public static bool EmptyList = true;
        /// <summary>
        /// With Logging true, LogExport appends each finished job's command and output lines to the
        /// file at LogPath.
        /// </summary>
        public static bool Logging = false;
        public static string LogPath = "";
        /// <summary>
        /// Hardware switches read by HWAcc at the end of SwitchAdd. HWAcc runs last, so its codec
        /// choice replaces the one from VCodec.
        /// </summary>
        public static bool HWOpenCLX264 = false;
        public static bool HWOpenCLX265 = false;
        public static bool HWCuda = false;
        public static bool HWDxVa2 = false;
        public static bool HWNvenc = false;
        public static bool HWIntelQSync = false;
        public static bool HWAMDvce = false;
        /// <summary>
        /// Built by SwitchAdd or HWAcc; HWAcc clears it for yadif deinterlacing.
        /// </summary>
        private string Flagsx264 = "";
        private string openclx264 = "";
        private string openclx265 = "";
        /// <summary>
        /// Cut options for the current job: StartVideos ("-ss") goes before -i and EndVideos ("-t")
        /// goes after it.
        /// </summary>
        private string StartVideos = "";
        private string EndVideos = "";
        /// <summary>
        /// True while an audio recording runs. ScreenRecord reads it to stop that recording first,
        /// and RecEncode_Exited resets it.
        /// </summary>
        public static bool RecAState = false;
        /// <summary>
        /// Time position and size text that RecInfo and recTimer_Tick parse from the recording's
        /// output lines.
        /// </summary>
        public static string AudioRecordLenght = "";
        public static string AudioRecordFileSize = "";
        /// <summary>
        /// Filled by AudioRecDevices, one entry per device that recDevices lists.
        /// </summary>
        public static string[] RecDevices;
        public static string AudioRecCodecs = "mp3";
        public static string AudioRecBitrate = "128k";
        public static bool RecVState = false;
        public static string VideoRecCodecs = "h264";
        public static string VideoRecBitrate = "2000k";
        public static bool VideoRecAudioDisable = false;
        /// <summary>
        /// Scan order 1 adds "-top 0" and 2 adds "-top 1"; scan method 1 adds field flags and 2
        /// adds yadif. HWAcc reads these only when HWInterlacedDV is true.
        /// </summary>
        public static int InterlacedScanOrder = 0;
        public static int InterlacedScanMethod = 0;
        public static bool HWInterlacedDV = false;
        /// <summary>
        /// Options that StartConverting places before -i, so they apply to decoding the input.
        /// HWAcc appends to it with +=.
        /// </summary>
        private string hwacc = "";
        /// <summary>
        /// Each field with a 1 suffix holds the ffmpeg flag text built from the static setting of
        /// the same name. Most are written only when their setting is non-empty, so on one instance
        /// they keep the text from an earlier SwitchAdd call.
        /// </summary>
        private string ACodec1 = "";
        private string VCodec1 = "";
        private string Resolution1 = "";
        private string ABitrate1 = "";
        private string VBitrate1 = "";
        private string AChannels1 = "";
        private string Asample1 = "";
        private string Avol1 = "";
        private string Extension1 = "";
        private string videoaspect1 = "";
        private string title1 = "";
        private string author1 = "";
        private string comment1 = "";
        private string album1 = "";
        private string composer1 = "";
        private string year1 = "";
        private string track1 = "";
        private string description1 = "";
        private string idv31 = "";
        private string cover1 = "";
        private string colorspace1 = "";
        private string fps1 = "";
        private string subtitle1 = "";
        private string CommandFFMpeg1 = "";
        private string x264crf1 = "";
        private string disable_sub1 = "";
        private string tuning1 = "";
        private string presets1 = "";
        private string stereoscopic1 = "";
        private string stereoscopicInput1 = "";
        private string pass11 = "";
        private string pass21 = "";
        private string yadif1 = "";
        private string vidminrate1 = "";
        private string vidmaxrate1 = "";
        /// <summary>
        /// Deinterlace text from HWAcc, such as "-vf yadif=0 -top 1 ". It is the last piece of
        /// Commands, and the filter merge folds its -vf into the single video chain.
        /// </summary>
        private string interlace = "";
        private string vidRotate1 = "";
        private string Threads1 = "";
        private string x264Profile1 = "";
        private string x264ProfileLevel1 = "";
        private string atempo1 = "";
        /// <summary>
        /// Inserted into Commands exactly as given, between the subtitle switch and the other
        /// metadata flags.
        /// </summary>
        public static string MetaData = "";
        private string aDelay1 = "";
        private string vDelay1 = "";
        /// <summary>
        /// Options from column 1 of a matched error row. They are set only while
        /// ffmpeg_ErrorDataReceived restarts a job, and are placed first in Commands for that
        /// restart.
        /// </summary>
        private string ErrorRepair = "";
        private string EffectFadeIn1 = "";
        private string EffectFadeOut1 = "";
        private string EffectBW1 = "";
        private string EffectSepia1 = "";
        private string EffectFadeAudio1 = "";
        private string Brightness1 = "";
        private string AudioPath1 = "";
        /// <summary>
        /// Per process id, the five StartConverting arguments in order: input, output, length, cut
        /// start, cut end. This lets an error restart repeat the same job.
        /// </summary>
        private Dictionary<int, List<string>> EncodeFileData = new Dictionary<int, List<string>>();
        /// <summary>
        /// Table 0 of this set drives the error handling: column 0 is text to look for in an ffmpeg
        /// output line, column 1 holds repair options (empty means report only).
        /// </summary>
        public static DataSet ErorCodeDatabase = new DataSet("ErorDataSet");
        /// <summary>
        /// Fires every 200 ms. AudioRecord and ScreenRecord each add recTimer_Tick to its Elapsed
        /// event on every call.
        /// </summary>
        public System.Timers.Timer recTimer = new System.Timers.Timer(200);

        /// <summary>
        /// Fade settings carry the fade options that follow "t=in:" or "t=out:", for example
        /// "st=0:d=5".
        /// </summary>
        public static string EffectFadeIn = "";
        public static string EffectFadeOut = "";
        public static string EffectBW = "";
        public static string EffectSepia = "";
        public static bool EffectFadeAudio = false;
        /// <summary>
        /// The defaults 0, 1 and 1 are the neutral values of ffmpeg's eq filter, so no eq filter is
        /// added until one of them changes.
        /// </summary>
        public static double Brightness = 0;
        public static double Contrast = 1;
        public static double Saturation = 1;
        /// <summary>
        /// A second input whose first audio stream replaces the audio of the main input.
        /// </summary>
        public static string AudioPath = "";

        //ProcessOut
        public static bool SubDisable = false;
        /// <summary>
        /// Per-job status keyed by the process id of the ffmpeg run. StartConverting, MediaJoin,
        /// FFInfo and the Exited handlers write it; outside code reads it for display.
        /// </summary>
        public static Dictionary<int, bool> FFConverting = new Dictionary<int, bool>();
        public static Dictionary<int, bool> FFJoin = new Dictionary<int, bool>();
        public static Dictionary<int, bool> FFProgressKnow = new Dictionary<int, bool>();
        /// <summary>
        /// Progress values in whole seconds; FFProgress divided by FFProgressMax gives the
        /// percentage.
        /// </summary>
        public static Dictionary<int, double> FFProgress = new Dictionary<int, double>();
        public static Dictionary<int, double> FFProgressMax = new Dictionary<int, double>();
        /// <summary>
        /// Duration text of each job, such as "00:04:05".
        /// </summary>
        public static Dictionary<int, string> FFConvertLenght2 = new Dictionary<int, string>();
        public static Dictionary<int, string> FFActualPosition = new Dictionary<int, string>();
        public static Dictionary<int, string> FFPercent = new Dictionary<int, string>();
        public static Dictionary<int, string> FFBitrate = new Dictionary<int, string>();
        public static Dictionary<int, string> FFFilesize = new Dictionary<int, string>();
        public static Dictionary<int, string> FFCalcSize = new Dictionary<int, string>();
        public static Dictionary<int, string> FFRemain = new Dictionary<int, string>();
        public static Dictionary<int, string> FFElapsedTime = new Dictionary<int, string>();
        public static Dictionary<int, string> FFconvertInfo = new Dictionary<int, string>();
        /// <summary>
        /// Set to null when a job starts, and to the output line that matched an error row.
        /// </summary>
        public static Dictionary<int, string> ErrorCode = new Dictionary<int, string>();
        /// <summary>
        /// Every non-empty output line of a job, after a first "Elinditva" header line. FFInfo
        /// parses the last entry, and LogExport writes the whole list.
        /// </summary>
        public static Dictionary<int, List<string>> FFMpegDict = new Dictionary<int, List<string>>();
        public static Dictionary<int, bool> EncodeFinished = new Dictionary<int, bool>();
        /// <summary>
        /// The full argument string of each job plus a newline. LogExport writes it ahead of the
        /// output lines.
        /// </summary>
        public static Dictionary<int, string> FFMpegCommands = new Dictionary<int, string>();
        /// <summary>
        /// Process id of a failed job whose restart is about to start. StartConverting uses it to
        /// link the two jobs and then resets it to 0.
        /// </summary>
        int LasterrorID = 0;
        /// <summary>
        /// Maps a failed job's id to the id of its restarted job. The value stays 0 until the
        /// restart registers.
        /// </summary>
        public static Dictionary<int, int> ErrorID = new Dictionary<int, int>();
        public static Dictionary<int, List<string>> RecDict = new Dictionary<int, List<string>>();
        /// <summary>
        /// Id of the process most recently started by StartConverting or MediaJoin. Each start
        /// overwrites it.
        /// </summary>
        public static int ConvertID;

        /// <summary>
        /// Copies the entries of recDevices into RecDevices by index, so the array length equals
        /// recD.Count.
        /// </summary>
        public void AudioRecDevices()
        {
            recDevices recD = new recDevices();
            RecDevices = new string[recD.Count];
            for (int i = 0; i < recD.Count; i++)
            {
                RecDevices[i] = recD[i];
            }
        }


        /// <summary>
        /// Both tools are expected next to the assembly, in the folder RootPath names.
        /// </summary>
        public static string ffmpegPath = RootPath + "\\ffmpeg.exe";
        public static string ffprobePath = RootPath + "\\ffprobe.exe";

        /// <summary>
        /// FFInfo and RecInfo parse output only while this folder exists, so every job creates it
        /// before it starts.
        /// </summary>
        private static void TempFolderCreate()
        {
            if (!Directory.Exists(temp + "\\vienna-encoder"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder");
            }
        }

        /// <summary>
        /// One object shared by all jobs: StartConverting and MediaJoin store this same RT in RT2
        /// under each new id.
        /// </summary>
        public static RemainingTimer RT = new RemainingTimer();
        public static Dictionary<int, RemainingTimer> RT2 = new Dictionary<int, RemainingTimer>();
        /// <summary>
        /// Stopwatch per job, started when the job registers. FFInfo formats it into FFElapsedTime.
        /// </summary>
        public static Dictionary<int, Stopwatch> elapsedTime = new Dictionary<int, Stopwatch>();

        /// <summary>
        /// Removes one job's display values. FFConverting, FFJoin, FFProgressKnow, FFMpegDict,
        /// EncodeFinished, FFMpegCommands and ErrorID keep their entries. Removing an id that is
        /// absent changes nothing.
        /// </summary>
        private void DeleteIDInfo(int ID)
        {
            FFProgress.Remove(ID);
            FFProgressMax.Remove(ID);
            FFConvertLenght2.Remove(ID);
            FFActualPosition.Remove(ID);
            FFPercent.Remove(ID);
            FFBitrate.Remove(ID);
            FFFilesize.Remove(ID);
            FFCalcSize.Remove(ID);
            FFRemain.Remove(ID);
            FFElapsedTime.Remove(ID);
            FFconvertInfo.Remove(ID);
            ErrorCode.Remove(ID);
            elapsedTime.Remove(ID);
            RT2.Remove(ID);
        }

        /// <summary>
        /// Empties the same set of dictionaries as DeleteIDInfo, for every job at once.
        /// </summary>
        public static void ClearInformations()
        {
            FFProgress.Clear();
            FFProgressMax.Clear();
            FFConvertLenght2.Clear();
            FFActualPosition.Clear();
            FFPercent.Clear();
            FFBitrate.Clear();
            FFFilesize.Clear();
            FFCalcSize.Clear();
            FFRemain.Clear();
            FFElapsedTime.Clear();
            FFconvertInfo.Clear();
            ErrorCode.Clear();
            elapsedTime.Clear();
            RT2.Clear();
        }


        /// <summary>
        /// Runs as the last step of SwitchAdd, so what it sets takes precedence over the values
        /// built before it. With both NVENC and QSV on, QSV wins because it is assigned second.
        /// With AMD on, only VCodec "libx264" or "libx265" is replaced by the AMF encoder.
        /// Interlace example: scan method 2 with scan order 2 gives "-vf yadif=0 -top 1 ".
        /// </summary>
        private void HWAcc()
        {
            // HW Acceleration settings
            if (HWOpenCLX264)
            {
                // OpenCL options for the two software encoders are kept in separate fields, and
                // both can be set at once.
                openclx264 = "-x264opts opencl ";
            }

            if (HWOpenCLX265)
            {
                openclx265 = "-x265-params opencl=1 ";
            }

            if (HWCuda)
            {
                // h264_cuvid is a decoder, so it goes before -i with its -hwaccel.
                hwacc += "-hwaccel cuvid -c:v h264_cuvid ";
            }

            // DXVA2 decoding also sets the static Threads to "1", and that value stays for later
            // jobs.
            if (HWDxVa2)
            {
                hwacc += "-hwaccel dxva2 ";
                // Force Only one thread
                Threads = "1";
            }

            if (HWNvenc)
            {
                VCodec1 = "-c:v h264_nvenc ";
            }

            if (HWIntelQSync)
            {
                VCodec1 = "-c:v h264_qsv ";
            }

            // Scan method 1 keeps the interlaced flags. Method 2, or AMD encoding, clears them and
            // deinterlaces with yadif instead.
            if (HWInterlacedDV)
            {
                if (InterlacedScanMethod == 1)
                {
                    Flagsx264 = "-flags +ildct+ilme ";
                }

                if (InterlacedScanMethod == 2)
                {
                    Flagsx264 = "";
                    interlace = "-vf yadif=0 ";
                }

                if (HWAMDvce == true)
                {
                    Flagsx264 = "";
                    interlace = "-vf yadif=0 ";
                }

                if (InterlacedScanOrder == 1)
                {
                    interlace = interlace + "-top 0 ";
                }

                if (InterlacedScanOrder == 2)
                {
                    interlace = interlace + "-top 1 ";
                }
            }

            // The AMD choice depends on the VCodec setting, not on VCodec1.
            if (HWAMDvce == true)
            {
                if (VCodec == "libx264" )
                {
                    VCodec1 = "-c:v h264_amf ";
                }


                if (VCodec == "libx265")
                {
                    VCodec1 = "-c:v hevc_amf ";
                }


            }
        }

        /// <summary>
        /// With a cover picture, adds it as a second input, maps the first stream of each input,
        /// writes ID3v2.3 tags and copies the streams without re-encoding.
        /// </summary>
        private void IDv3()
        {
            if (cover != "" && cover != null)
            {
                cover1 = "-i " + cover + " -map 0:0 -map 1:0 -id3v2_version 3 -c copy " ;
            }
        }


        //Kapcsolók hozzáadása
        private void SwitchAdd()
        {

            // Turns each static setting into its flag text, merges the filters, and stores the
            // result in Commands and PublicCommands. StartConverting calls it on every start, so a
            // setting changed between jobs takes effect on the next job.
            if (VCodec != "")
            {
                VCodec1 = "-vcodec " + VCodec + " ";
            }
            // "original" keeps the source frame size.
            if (Resolution != "" && Resolution != "original")
            {
                Resolution1 = "-s " + Resolution + " ";
            }
            if (vidminrate != "")
            {
                vidminrate1 = "-minrate " + vidminrate + " ";
            }
            if (vidmaxrate != "")
            {
                vidmaxrate1 = "-maxrate " + vidmaxrate + " ";
            }
            if (VBitrate != "")
            {
                VBitrate1 = "-b:v " + VBitrate + " ";
            }
            if (ACodec != "")
            {
                ACodec1 = "-acodec " + ACodec + " ";
            }
            // A bare number from 0 to 9 becomes a quality level paired with a bitrate. For
            // example, "2" gives "-q:a 2 -b:a 190k ". Any text that is not only digits, such as
            // "192k", gives "-b:a 192k ".
            if (ABitrate != "")
            {
                //Check numeric value
                if (Regex.IsMatch(ABitrate, @"^\d+$"))
                {
                    if (ABitrate == "0")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 245k ";
                    }
                    if (ABitrate == "1")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 225k ";
                    }
                    if (ABitrate == "2")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 190k ";
                    }
                    if (ABitrate == "3")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 175k ";
                    }
                    if (ABitrate == "4")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 165k ";
                    }
                    if (ABitrate == "5")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 130k ";
                    }
                    if (ABitrate == "6")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 115k ";
                    }
                    if (ABitrate == "7")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 100k ";
                    }
                    if (ABitrate == "8")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 85k ";
                    }
                    if (ABitrate == "9")
                    {
                        ABitrate1 = "-q:a " + ABitrate + " -b:a 65k ";
                    }
                }
                else
                {
                    //Not Numeric
                    ABitrate1 = "-b:a " + ABitrate + " ";
                }
            }
            if (Asample != "")
            {
                Asample1 = "-ar " + Asample + " ";
            }
            if (AChannels != "")
            {
                AChannels1 = "-ac " + AChannels + " ";
            }
            if (Avol != "")
            {
                Avol1 = "-vol " + Avol + " ";
            }
            if (atempo != "")
            {
                // For example, "1.5" gives -filter:a "atempo=1.5". The merge below rewrites it
                // into the single -af chain.
                atempo1 = "-filter:a \"atempo=" + atempo + "\" ";
            }
            //Metadata
            if (composer != "")
            {
                // Each metadata value is wrapped in double quotes so that spaces stay within one
                // argument.
                composer1 = "-metadata composer=\"" + composer + "\" ";
            }
            if (title != "")
            {
                title1 = "-metadata title=\"" + title + "\" ";
            }
            if (author != "")
            {
                author1 = "-metadata author=\"" + author + "\" ";
            }
            if (comment != "")
            {
                comment1 = "-metadata comment=\"" + comment + "\" ";
            }
            if (album != "")
            {
                album1 = "-metadata album=\"" + album + "\" ";
            }
            //End
            if (tuning != "")
            {
                tuning1 = "-tune " + tuning + " ";
            }
            if (Flagsx264B == true)
            {
                Flagsx264 = "-flags +ildct+ilme ";
            }
            if (Threads != "")
            {
                Threads1 = "-threads " + Threads + " ";
            }
            if (x264Profile != "")
            {
                x264Profile1 = "-profile:v " + x264Profile + " ";
            }
            if (x264ProfileLevel != "")
            {
                x264ProfileLevel1 = "-level " + x264ProfileLevel + " ";
            }
            if (x264crf != "")
            {
                x264crf1 = "-crf " + x264crf + " ";
            }
            if (presets != "")
            {
                presets1 = "-preset " + presets + " ";
            }
            // "original" keeps the source frame rate.
            if (fps != "" && fps != "original")
            {
                fps1 = "-r " + fps + " ";
            }
            if (videoaspect != "" && videoaspect != "0x0" && videoaspect != null && videoaspect != "0x0 ")
            {
                videoaspect1 = "-aspect " + videoaspect + " ";
            }
            else
            {
                videoaspect1 = "";
            }
            // The static disable_sub is written here on every call, and a given subtitle file
            // empties it again further down.
            if (SubDisable == true)
            {
                disable_sub = "-sn ";
            }
            else
            {
                disable_sub = "";
            }
            if (subtitle != "" && subtitle != null)
            {
                // The subtitles filter treats ':' as an option separator, so the drive colon is
                // escaped, and drops single backslashes, so the folders are joined with '/'. For
                // example, C:\Subs\a.srt becomes 'C\:/Subs/a.srt'. The Substring(2) assumes a
                // two-character drive root such as "C:".
                string combine = Path.GetPathRoot(subtitle).TrimEnd('\\', ':') + "\\:" + Path.GetDirectoryName(subtitle).Substring(2).Replace('\\', '/');
                // A -vf like this is merged with the other video filters at the end of the method.
                subtitle1 = "-vf \"subtitles='" + combine + "/" + Path.GetFileName(subtitle) + "'\" ";
                disable_sub = "";
            }

            // A cover picture empties disableVid so the picture stream is kept, and maps the first
            // stream of the main input and of the cover input.
            if (cover != "" && cover != null)
            {
                disableVid = "";
                cover1 = "-i " + cover + " -map 0:0 -map 1:0 -id3v2_version 3 ";
            }
            else
            {
                // Without a cover, idv3 writes both an ID3v2.3 and an ID3v1 tag.
                if (idv3)
                {
                    idv31 = "-id3v2_version 3 -write_id3v1 1 ";
                }
            }

            // The audio delay is also used after the encode: Delay remuxes the finished file with
            // it.
            if (aDelay != "" && aDelay != null)
            {
                aDelay1 = "-async " + aDelay + " ";
            }

            // The video delay is applied to the finished file by Delay, not to this encode.
            vDelay1 = "";

            // "1" and "2" go straight into transpose. "3" applies transpose=2 twice, which turns
            // the picture by 180 degrees. "0" removes the rotation.
            if (vidRotate == "1" || vidRotate == "2")
            {
                vidRotate1 = "-vf \"transpose=" + vidRotate + "\" ";
            }

            if (vidRotate == "3")
            {
                vidRotate1 = "-vf \"transpose=2,transpose=2\" ";
            }

            if (vidRotate == "0")
            {
                vidRotate1 = "";
            }

            //Effects
            if (EffectFadeIn != "" && EffectFadeIn != null)
            {
                //-vf fade=t=in:st=0:d=5
                EffectFadeIn1 = "-vf fade=t=in:" + EffectFadeIn + " ";
                // The audio fade reuses the video fade's options; "st=0:d=5" gives "-af
                // afade=t=in:st=0:d=5 ".
                if (EffectFadeAudio == true)
                {
                    EffectFadeAudio1 = "-af afade=t=in:" + EffectFadeIn + " ";
                }
            }

            if (EffectFadeOut != "" && EffectFadeOut != null)
            {
                EffectFadeOut1 = "-vf fade=t=out:" + EffectFadeOut + " ";
                if (EffectFadeAudio == true)
                {
                    EffectFadeAudio1 = "-af afade=t=out:" + EffectFadeOut + " ";
                }

                // With both fades set, they become one chain in EffectFadeOut1, for example "-vf
                // fade=t=in:st=0:d=5,fade=t=out:st=55:d=5 ", and EffectFadeIn1 is emptied.
                if (EffectFadeIn != "")
                {
                    EffectFadeOut1 = "-vf fade=t=in:" + EffectFadeIn + ",fade=t=out:" + EffectFadeOut + " ";
                    EffectFadeIn1 = "";
                    if (EffectFadeAudio == true)
                    {
                        EffectFadeAudio1 = "-af afade=t=in:" + EffectFadeIn + ",afade=t=out:" + EffectFadeOut + " ";
                    }
                }
            }

            // EffectBW is a complete filter, such as "format=gray", that is appended to any fade
            // chain. With both fades set, the fade-in step first leaves ",format=gray " because
            // EffectFadeIn1 is already empty. The fade-out step then replaces that with "-vf
            // fade=t=in:...,fade=t=out:...,format=gray ".
            if (EffectBW != "" && EffectBW != null)
            {
                //-vf format=gray
                EffectBW1 = "-vf " + EffectBW + " ";

                if (EffectFadeIn != "")
                {
                    EffectBW1 = EffectFadeIn1.TrimEnd(' ') + "," + EffectBW + " ";
                    EffectFadeIn1 = "";
                }

                if (EffectFadeOut != "")
                {
                    EffectBW1 = EffectFadeOut1.TrimEnd(' ') + "," + EffectBW + " ";
                    EffectFadeOut1 = "";
                }
            }

            // Inserted exactly as given plus a space, so the setting must hold its own flag text.
            if (EffectSepia != "" && EffectSepia != null)
            {
                EffectSepia1 = EffectSepia + " ";
            }

            // Replacing "," with "." keeps decimal-comma cultures working: 0,1 becomes 0.1, which
            // ffmpeg expects.
            string Brightv = Brightness.ToString().Replace(",", ".");
            string Contv = Contrast.ToString().Replace(",", ".");
            string Satv = Saturation.ToString().Replace(",", ".");

            // The eq filter is added only when a value differs from the neutral 0, 1, 1. For
            // example, brightness 0.1 gives "eq=brightness=0.1:contrast=1:saturation=1". It joins
            // the black-and-white chain first, else the fade-out chain, else the fade-in chain.
            if (Brightness != 0 || Contrast != 0 || Saturation != 0)
            {
                if (Brightness != 0 || Contrast != 1 || Saturation != 1)
                { 
                    Brightness1 = "-vf eq=brightness=" + Brightv + ":contrast=" + Contv + ":saturation=" + Satv + " ";

                    if (EffectBW != "")
                    {
                        EffectBW1 = EffectBW1.TrimEnd(' ') + ",eq=brightness=" + Brightv + ":contrast=" + Contv + ":saturation=" + Satv + " ";
                        Brightness1 = "";
                    }
                    else if (EffectFadeOut != "")
                    {
                        EffectFadeOut1 = EffectFadeOut1.TrimEnd(' ') + ",eq=brightness=" + Brightv + ":contrast=" + Contv + ":saturation=" + Satv + " ";
                        Brightness1 = "";
                    }
                    else if (EffectFadeIn != "")
                    {
                        EffectFadeIn1 = EffectFadeIn1.TrimEnd(' ') + ",eq=brightness=" + Brightv + ":contrast=" + Contv + ":saturation=" + Satv + " ";
                        Brightness1 = "";
                    }
                }
            }

            //Audió hang, kép nélkul (a given cover picture stays)
            if (disable_video == true)
            {
                // With ID3 tags or a cover, no -vn is written so that the picture stream can stay
                // in the audio file. Either way, all video options are emptied.
                if (idv3 == false && (cover == "" || cover == null))
                {
                    disableVid = "-vn ";
                }
                VCodec1 = "";
                VBitrate1 = "";
                videoaspect1 = "";
                Resolution1 = "";
                yadif1 = "";
                fps1 = "";
                vidRotate1 = "";
            }
            else
            { 
                disableVid = "";
            }

            //Kép, hang nélkül
            if (disable_audio == true)
            {
                // Removing audio also empties every audio option so that none of them goes to
                // ffmpeg beside -an.
                disableAud = "-an ";
                ACodec1 = "";
                AChannels1 = "";
                ABitrate1 = "";
                Asample1 = "";
            }
            else
            { 
                disableAud = "";
            }

            //Video kodek másolása, kodek apbeállitások nélkül
            if (copyvideocodecs == true)
            {
                // Stream copy empties VCodec1. HWAcc runs after this and can set VCodec1 again
                // when NVENC, QSV or AMD is on.
                copyVid = "-c:v copy ";
                VCodec1 = "";
            }
            else
            { 
                copyVid = "";
            }

            //Audió kodek másolása, kodek apbeállitások nélkül
            if (copyaudiocodecs == true)
            {
                // Stream copy empties the audio codec flag. The bitrate, rate and channel flags
                // stay.
                copyAud = "-c:a copy ";
                ACodec1 = "";
            }
            else
            { 
                copyAud = "";
            }

            // Adds the external audio file as a second input, then keeps the first video of the
            // main input and the first audio of this file.
            if (AudioPath != "" && AudioPath != null)
            {
                AudioPath1 = "-i " + macska + AudioPath + macska + " -map 0:v:0 -map 1:a:0 ";
            }

            // HWAcc must run before Commands is built, because its codec, flag and interlace text
            // go into that string.
            HWAcc();


            // The repair options, extra inputs and maps come first, since StartConverting places
            // Commands right after the main input. The interlace text comes last.
            Commands = ErrorRepair + AudioPath1 + cover1 + aDelay1 + vDelay1 + VCodec1 + copyAud + copyVid + Resolution1 + vidminrate1 + vidmaxrate1 + vidRotate1 + EffectFadeIn1 + EffectFadeOut1 + EffectFadeAudio1 + EffectSepia1 + EffectBW1 + Brightness1 + fps1 + colorspace + VBitrate1 + videoaspect1 + pass1 + pass2 + disableAud + ACodec1 + ABitrate1 + Asample1 + AChannels1 + Avol1 + atempo1 + disableVid + disable_sub + MetaData + composer1 + title1 + author1 + comment1 + album1 + idv31 + subtitle1 + x264crf1 + openclx264 + openclx265 + presets1 + tuning1 + Flagsx264 + Threads1 + x264Profile1 + x264ProfileLevel1 + stereoscopicInput + stereoscopic + interlace;
            // ffmpeg keeps only the last -vf (or -af) of an output and refuses one beside
            // -filter_complex, so the video filters, and the audio filters, each become one chain
            // where the first of them stood.
            foreach (string[] filter in new[] { new[] { "vf|filter_complex", "-vf" }, new[] { "af|filter:a", "-af" } })
            {
                // Group 1 takes a quoted value and group 2 an unquoted one. For example, -vf
                // "transpose=1" and -vf fade=t=in:st=0:d=5 become -vf
                // "transpose=1,fade=t=in:st=0:d=5" at the first one's place.
                string pattern = "-(?:" + filter[0] + ") (?:\"([^\"]*)\"|(\\S+)) ";
                // The matches are collected before the replace, so the chain holds every filter in
                // the order it appears in Commands.
                string chain = filter[1] + " \"" + string.Join(",", Regex.Matches(Commands, pattern).Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value)) + "\" ";
                int found = 0;
                // Only the first match is replaced by the chain; the counter makes every later
                // match an empty string. With no match, Commands stays as it was.
                Commands = Regex.Replace(Commands, pattern, m => found++ == 0 ? chain : "");
            }
            //ki listára
            PublicCommands = Commands;
        }
        //Re-mux with the delay
        private void Delay(string Inputfile)
        {
            // Remuxes the finished file with a time offset. It adds the same file again as a
            // second input behind -itsoffset, copies the streams, and blocks until ffmpeg exits.
            // For example, aDelay "0.5" on C:\v\out.mp4 writes C:\v\out_delay.mp4, taking the
            // video from input 0 and the offset audio from input 1. A video delay maps the other
            // way round.
            if (aDelay != "")
            {
                aDelay1 = "-itsoffset " + aDelay + " -i \"" + Inputfile + "\" -map 0:v -map 1:a ";
            }
            if (vDelay != "")
            {
                vDelay1 = "-itsoffset " + vDelay + " -i \"" + Inputfile + "\" -map 1:v -map 0:a ";
            }


            string stringPathWithoutExtension = Path.GetFileNameWithoutExtension(Inputfile);
            // The "_delay" file is written next to the input.
            string outfile = Path.Combine(Path.GetDirectoryName(Inputfile), stringPathWithoutExtension + "_delay" + Path.GetExtension(Inputfile));

            Process process = new Process();
            process.StartInfo.FileName = ffmpegPath;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffmpegPath);
            process.StartInfo.Arguments = "-i \"" + Inputfile + "\" " + aDelay1 + vDelay1 + "-c copy " + macska + outfile + macska;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.EnableRaisingEvents = true;
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// An empty length makes StartConverting ask ffprobe for the duration.
        /// </summary>
        public void StartEncode(string Inputfile, string Outputfile)
        {
            StartConverting(Inputfile, Outputfile, "", "", "");
        }

        /// <summary>
        /// Length is duration text such as "00:04:05.123", or "N/A".
        /// </summary>
        public void StartEncode(string Inputfile, string Outputfile, string Lenght)
        {
            StartConverting(Inputfile, Outputfile, Lenght, "", "");
        }

        /// <summary>
        /// The cut start and end are clock positions such as "00:01:00". A cut needs both of them.
        /// </summary>
        public void StartEncode(string Inputfile, string Outputfile, string Lenght, string StartCut, string EndCut)
        {
            StartConverting(Inputfile, Outputfile, Lenght, StartCut, EndCut);
        }

        /// <summary>
        /// Creates the temp folder, builds the options, works out the cut length and the duration,
        /// picks the output path, starts ffmpeg, registers the job under its process id, and only
        /// then reads the output. Any exception raises ConveringError and marks the job finished;
        /// the job id is still 0 if the failure came before the start.
        /// </summary>
        private void StartConverting(string Inputfile, string Outputfile, string Lenght, string StartCut, string EndCut)
        {
            TempFolderCreate();
            SwitchAdd();

            // Kept per job, so an error restart can call this method again with the same
            // arguments.
            var EncodeFiles = new List<string>();
            EncodeFiles.Add(Inputfile);
            EncodeFiles.Add(Outputfile);
            EncodeFiles.Add(Lenght);
            EncodeFiles.Add(StartCut);
            EncodeFiles.Add(EndCut);

            double setProgressMax = 0;
            string FFLenghToString = "";
            // Output filename
            string FileOutfileName = Path.GetFileName(Outputfile);
            int result = 0;
            //Cut Trim
            int result2 = 0;
            int result3 = 0;
            int ID = 0;
            bool knowlenght = false;

            // Cutting needs both a start and an end, for this job alone.
            EnableCut = StartCut != "" && EndCut != "";
            try
            {
                //Forrás fájlnév kinyerése elérési útból
                string inputFileName = Path.GetFileName(Inputfile);
                //Input mp4 extension, video source file
                string infile = Inputfile;
                // The output name without folder or extension, used to build the numbered and
                // timestamped names.
                string outfile = Path.GetFileNameWithoutExtension(Outputfile);

                //Video cut attribute
                if (EnableCut == true)
                {

                    TimeSpan ts = new TimeSpan();
                    TimeSpan ts1 = new TimeSpan();
                    // Both positions become whole seconds, dropping fractions, and the length is
                    // their difference. For example, 00:01:00 to 00:03:30 gives 60 and 210, so
                    // result is 150.
                    if (StartCut != "" && EndCut != "")
                    {
                        ts = TimeSpan.Parse(StartCut);
                        int seconds1 = ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds;
                        ts1 = TimeSpan.Parse(EndCut);
                        int seconds2 = ts1.Hours * 3600 + ts1.Minutes * 60 + ts1.Seconds;
                        result = seconds2 - seconds1;
                    }

                    if (EndCut == "")
                    {
                        TimeSpan ts2 = TimeSpan.Parse(EndCut);
                        result3 = ts2.Hours * 3600 + ts2.Minutes * 60 + ts2.Seconds;
                        result = result3 - result2;
                    }
                    else if (StartCut == "")
                    {
                        result = result3;
                    }
                }

                #region MediaDuration
                // The given length skips ffprobe. "00:04:05.123" loses its last four characters to
                // give "00:04:05", which splits into 0, 4 and 5, or 245 seconds. With a cut end,
                // the progress target is the cut length instead. Text that int.Parse rejects
                // throws into the catch below.
                if (Lenght != "N/A" && Lenght != "" && Lenght != null)
                {
                    // Idő rtrim parser
                    string lenght = Regex.Replace(Lenght, @".\d{3}$", "");
                    FFLenghToString = lenght;
                    // Idő split parser
                    string[] split1 = Regex.Split(lenght, @"[\s,:]+");
                    if (lenght != "N/A")
                    {
                        int val1 = int.Parse(split1[0]);
                        int val2 = int.Parse(split1[1]);
                        int val3 = int.Parse(split1[2]);
                        int value = val1 * 3600 + (60 * val2) + val3;
                        if (EndCut == "")
                        {
                            setProgressMax = value;
                            RT.TargetValue = value;
                        }
                        else
                        {
                            setProgressMax = result;
                            RT.TargetValue = result;
                        }

                        knowlenght = true;
                    }
                    else
                    {
                        knowlenght = false;
                    }
                }
                else
                {
                    // Üzenetek rögzítése
                    Process ffprobe = new Process();
                    // The duration comes from ffprobe. Its lines from both streams collect in
                    // FFmpegProcessOut.
                    ffprobe.StartInfo.FileName = ffprobePath;
                    ffprobe.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffprobePath);
                    ffprobe.StartInfo.Arguments = "-show_streams -i " + macska + infile + macska;
                    ffprobe.StartInfo.CreateNoWindow = true;
                    ffprobe.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    ffprobe.StartInfo.UseShellExecute = false;
                    ffprobe.EnableRaisingEvents = true;
                    ffprobe.StartInfo.RedirectStandardOutput = true;
                    ffprobe.StartInfo.RedirectStandardError = true;
                    ffprobe.OutputDataReceived += ffprobe_DataReceived;
                    ffprobe.ErrorDataReceived += ffprobe_DataReceived;
                    ffprobe.Start();
                    ffprobe.BeginOutputReadLine();
                    ffprobe.BeginErrorReadLine();
                    // The parameterless WaitForExit also waits for the redirected output to be
                    // fully read, so the buffer is complete when the loop runs.
                    ffprobe.WaitForExit();
                    foreach (string o in FFmpegProcessOut)
                    {
                        if (o != null && o.Contains("Duration:"))
                        {
                            // Takes the text from the first ": " up to the next comma. "
                            // Duration: 00:04:05.12, start: 0.000000" gives "00:04:05.12", which
                            // becomes "00:04:05" once the last three characters are cut, or 245
                            // seconds. Only the first Duration line is used; "N/A" leaves the
                            // progress unknown.
                            string regex6 = "\\: ([^,]*)";
                            Regex r6 = new Regex(regex6, RegexOptions.IgnoreCase);
                            Match m6 = r6.Match(o);
                            string lenght = m6.ToString();
                            lenght = lenght.TrimStart(':', ' ');
                            string lenght2 = Regex.Replace(lenght, @".\d{2}$", "");
                            FFLenghToString = lenght2;

                            string[] split1 = Regex.Split(lenght2, @"[\s,:]+");

                            if (lenght2 != "N/A")
                            {
                                int val1 = int.Parse(split1[0]);
                                int val2 = int.Parse(split1[1]);
                                int val3 = int.Parse(split1[2]);
                                int value = val1 * 3600 + (60 * val2) + val3;
                                if (EndCut == "")
                                {
                                    setProgressMax = value;
                                    RT.TargetValue = value;
                                }
                                else
                                {
                                    setProgressMax = result;
                                    RT.TargetValue = result;
                                }

                                knowlenght = true;
                                break;
                            }
                            else
                            {
                                knowlenght = false;
                                break;
                            }
                        }
                    }

                    // Emptied so that the next probe on this instance starts with no old lines.
                    FFmpegProcessOut.Clear();
                    #endregion
                }

                // Os-nak megfelelő elérési út. A job without a cut keeps none of an earlier one.
                StartVideos = "";
                EndVideos = "";
                if (StartCut != "")
                {
                    StartVideos = "-ss " + StartCut + " ";
                }

                // -t takes a length, not an end position, so the computed cut length is used here.
                if (EndCut != "")
                {
                    EndVideos = "-t " + result + " ";
                }

                // Outputfile comes without an extension; the Extension setting supplies it.
                string newpath = Outputfile + Extension;
                string nevpath = newpath;

                if (OutfileAccess == 0)
                {
                    owerWriteFile = "-n ";
                }

                if (OutfileAccess == 1)
                {
                    owerWriteFile = "-y ";
                }

                if (OutfileAccess == 2)
                {
                    // Counts up until the name is free. For example, clip.mp4 becomes clip(1).mp4,
                    // then clip(2).mp4, in the same folder.
                    int fileCount = 1;
                    while (File.Exists(nevpath))
                    {
                        string tempFileName = string.Format("{0}({1})", outfile, fileCount++);
                        nevpath = Path.Combine(Path.GetDirectoryName(newpath), tempFileName + Extension);
                    }
                }

                if (OutfileAccess == 3)
                {
                    // The timestamp uses the 12-hour "hh" format. Modes 2 and 3 add neither -n nor
                    // -y.
                    string DateFile = DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss");
                    nevpath = Path.Combine(Path.GetDirectoryName(newpath), outfile + "_" + DateFile + Extension);
                }

                // The first pass writes no named output, so the quotes around the empty path are
                // left out of this job's command alone.
                string quote = macska;
                if (pass == 1)
                {
                    nevpath = "";
                    quote = "";
                }

                Process process = new Process();
                process.StartInfo.FileName = ffmpegPath;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffmpegPath);
                // The hardware decoder options and -ss go before -i so they act on the input. -t
                // and the options go after it, and the output path comes last.
                process.StartInfo.Arguments = hwacc + StartVideos + "-i \"" + infile + "\" " + owerWriteFile + EndVideos + Commands + CommandFFMpeg + quote + nevpath + quote;
                if (HideCMD == true)
                {
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                process.StartInfo.UseShellExecute = false;
                process.EnableRaisingEvents = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.OutputDataReceived += ffmpeg_DataReceived;
                process.ErrorDataReceived += ffmpeg_ErrorDataReceived;
                process.Exited += ffmpegProcess_Exited;
                process.Start();

                // The process ID keys every per-job dictionary; an ID that an earlier job had starts
                // afresh. The output is read once the job is registered.
                ConvertID = process.Id;
                // Registration runs right after Start and before output reading begins, so the
                // output handlers find every dictionary entry for this id.
                EncodeFileData[ConvertID] = EncodeFiles;
                ErrorCode[ConvertID] = null;
                // A nonzero LasterrorID means this start is an error restart, so the failed id is
                // linked to this new one.
                if (LasterrorID > 0)
                {
                    ErrorID[LasterrorID] = ConvertID;
                    LasterrorID = 0;
                }
                // The output handlers append to this list and FFInfo reads its last entry.
                FFMpegDict[process.Id] = new List<string> { "Elinditva: " + process.Id.ToString() + " Fájlnév: " + FileOutfileName };
                FFConvertLenght2[process.Id] = FFLenghToString;
                FFProgressMax[process.Id] = setProgressMax;
                FFMpegOutFilename[process.Id] = nevpath;
                FFProgressKnow[process.Id] = knowlenght;
                FFConverting[process.Id] = true;
                EncodeFinished[process.Id] = false;
                // Every job's RT2 entry is the same shared RT object.
                RT.Start();
                ID = process.Id;
                elapsedTime[ID] = Stopwatch.StartNew();
                RT2[ID] = RT;
                // Kept for LogExport, which writes it before the output lines.
                FFMpegCommands[ID] = process.StartInfo.Arguments + Environment.NewLine;
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
            catch
            {
               // Any parse, probe or start failure ends up here. FFConverting and EncodeFinished
               // are written under ID, which stays 0 if the process never started.
               ConveringErrors();
               FFConverting[ID] = false;
               EncodeFinished[ID] = true;
               if (elapsedTime.ContainsKey(ID))
               {
                   elapsedTime[ID].Stop();
               }
            }
        }

        /// <summary>
        /// Results of ffprobeInfo: whether a duration was found, and its text.
        /// </summary>
        public static bool InfoKnow = false;
        public static string InfoLenght = "";

        /// <summary>
        /// Probes one file without starting a job. It stores the duration text in InfoLenght and
        /// sets RT.TargetValue in seconds, parsing the same way as StartConverting.
        /// </summary>
        public void ffprobeInfo(string filePath)
        {
            InfoKnow = false;
            InfoLenght = "";
            //Üzenetek rögzítése
            Process ffprobe = new Process();
            ffprobe.StartInfo.FileName = ffprobePath;
            ffprobe.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffprobePath);
            ffprobe.StartInfo.Arguments = "-show_streams -i " + macska + filePath + macska;
            ffprobe.StartInfo.CreateNoWindow = true;
            ffprobe.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            ffprobe.StartInfo.UseShellExecute = false;
            ffprobe.EnableRaisingEvents = true;
            ffprobe.StartInfo.RedirectStandardOutput = true;
            ffprobe.StartInfo.RedirectStandardError = true;
            ffprobe.OutputDataReceived += ffprobe_DataReceived;
            ffprobe.ErrorDataReceived += ffprobe_DataReceived;
            ffprobe.Start();
            ffprobe.BeginOutputReadLine();
            ffprobe.BeginErrorReadLine();
            ffprobe.WaitForExit();
            foreach (string o in FFmpegProcessOut)
            {
                if (o != null && o.Contains("Duration:"))
                {
                    string regex6 = "\\: ([^,]*)";
                    Regex r6 = new Regex(regex6, RegexOptions.IgnoreCase);
                    Match m6 = r6.Match(o);
                    string lenght = m6.ToString();
                    lenght = lenght.TrimStart(':', ' ');
                    string lenght2 = Regex.Replace(lenght, @".\d{2}$", "");
                    InfoLenght = lenght2;
                    string[] split1 = Regex.Split(lenght2, @"[\s,:]+");

                    if (lenght2 != "N/A")
                    {
                        int val1 = int.Parse(split1[0]);
                        int val2 = int.Parse(split1[1]);
                        int val3 = int.Parse(split1[2]);
                        int value = val1 * 3600 + (60 * val2) + val3;

                        RT.TargetValue = value;

                        InfoKnow = true;
                        break;
                    }
                    else
                    {
                        InfoKnow = false;
                        break;
                    }
                }
            }
            FFmpegProcessOut.Clear();
        }

        /// <summary>
        /// Standard-output lines of a conversion. A null line marks the end of the stream and is
        /// skipped, as is an empty line.
        /// </summary>
        public void ffmpeg_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string s = e.Data;
            Process p = (Process)sender;
            if (!string.IsNullOrEmpty(s))
            {
                FFMpegDict[p.Id].Add(s);
                FFInfo(p.Id);
            }
        }

        /// <summary>
        /// The sender passed to subscribers is the failed job's process id as an int, not this
        /// instance.
        /// </summary>
        public event EventHandler ErrorEvent;
        private void ErrorEvents(int ID)
        {
            EventHandler handler = ErrorEvent;
            if (handler != null)
            {
                handler(ID, EventArgs.Empty);
            }
        }

        /// <summary>
        /// ffmpeg writes its progress and errors to standard error, so these lines are checked
        /// against every error row before they are stored. A matching row with repair text restarts
        /// the same job with that text in front of its options. Every match raises ErrorEvent.
        /// </summary>
        private void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            System.Threading.Thread.Sleep(200);
            Process p = (Process)sender;
            string s = e.Data;
            // Without a loaded table, the lines are only stored and parsed.
            if (s != null && ErorCodeDatabase.Tables != null && ErorCodeDatabase.Tables.Count > 0)
            {
                for (int i = 0; i < (ErorCodeDatabase.Tables[0].Rows.Count); i++)
                {
                    DataRow row = ErorCodeDatabase.Tables[0].Rows[i];
                    if (s.Contains(row[0].ToString()))
                    {
                        ErrorCode[p.Id] = s;
                        if (row[1].ToString() != "")
                        {
                            ErrorRepair = row[1].ToString() + " ";
                            string file = EncodeFileData[p.Id][0];
                            string outfile = EncodeFileData[p.Id][1];
                            string str_lenght = EncodeFileData[p.Id][2];
                            string start_cut = EncodeFileData[p.Id][3];
                            string end_Cut = EncodeFileData[p.Id][4];
                            // LasterrorID tells the restarted StartConverting which failed job to
                            // link; ErrorRepair is emptied once it returns.
                            ErrorID[p.Id] = 0;
                            LasterrorID = p.Id;
                            StartConverting(file, outfile, str_lenght, start_cut, end_Cut);
                            ErrorRepair = "";
                        }

                        ErrorEvents(p.Id);
                    }
                }
            }
            // Stored and parsed in the same way as standard-output lines, so FFInfo sees the
            // progress lines ffmpeg writes here.
            if (!string.IsNullOrEmpty(s))
            {
                FFMpegDict[p.Id].Add(s);
                FFInfo(p.Id);
            }
        }

        /// <summary>
        /// Stores every line from both ffprobe streams, including the null end marker; the readers
        /// skip nulls.
        /// </summary>
        public void ffprobe_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string s = e.Data;
            FFmpegProcessOut.Add(s);
        }


        /// <summary>
        /// Finishes a conversion: an optional delay remux, final status values, the log and
        /// temp-folder cleanup, and then ConvertingEnd.
        /// </summary>
        private void ffmpegProcess_Exited(object sender, EventArgs e)
        {
            Process p = (Process)sender;
                // A set delay is applied to the finished file; the first of two passes writes none.
                if ((aDelay != "" || vDelay != "") && FFMpegOutFilename[p.Id] != "")
                {
                    // Runs on this thread and blocks until the _delay file is written, so
                    // ConvertingEnd comes only after it.
                    Delay(FFMpegOutFilename[p.Id]);
                }
                // Progress is set to its maximum and the percentage to 100% whether or not ffmpeg
                // succeeded.
                FFConverting[p.Id] = false;
                FFProgress[p.Id] = FFProgressMax[p.Id];
                FFPercent[p.Id] = "100%";
                EncodeFinished[p.Id] = true;
                if (EmptyList == true && Directory.Exists(temp + "\\vienna-encoder"))
                {
                    // The output lines are read slowly (200 ms each), so the log waits for their end.
                    if (Logging)
                    {
                        p.WaitForExit();
                    }
                    // LogExport runs only inside this block, so nothing is logged while EmptyList
                    // is false.
                    LogExport(p.Id);
                    if (Directory.Exists(temp + "\\vienna-encoder") && DeleteTMP == true)
                    {
                        Directory.Delete(temp + "\\vienna-encoder", true); 
                    }
                }

            // Raised last, so subscribers see the final status values.
            ConvertingEnding(p.Id);
        }


        //Convert end, and error alert events
        public event EventHandler ConvertingEnd;
        /// <summary>
        /// The sender passed to subscribers is the finished job's process id.
        /// </summary>
        private void ConvertingEnding(int ID)
        {
            EventHandler handler = ConvertingEnd;
            if (handler != null)
            {
                handler(ID, EventArgs.Empty);
            }
        }

        public event EventHandler ConveringError;
        /// <summary>
        /// The sender is this instance, since a failed start may have no process id.
        /// </summary>
        private void ConveringErrors()
        {
            EventHandler handler = ConveringError;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised by RecEncode_Exited, which handles the end of both audio and screen recordings.
        /// </summary>
        public event EventHandler AudioRecEnd;
        private void AudioRecEnding()
        {
            EventHandler handler = AudioRecEnd;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised by AudioRecStop before it stops the recording.
        /// </summary>
        public event EventHandler AudioRecStopp;
        private void AudioRecStopping()
        {
            EventHandler handler = AudioRecStopp;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler VideoRecEnd;
        private void VideoRecEnding()
        {
            EventHandler handler = VideoRecEnd;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised by VideoRecStop before it stops the recording.
        /// </summary>
        public event EventHandler VideoRecStopp;
        private void VideoRecStopping()
        {
            EventHandler handler = VideoRecStopp;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Parses a job's last output line into display values, only while the temp folder exists.
        /// For example, "size=    2048kB time=00:00:40.00 bitrate= 419.4kbits/s" gives position
        /// 00:00:40, bitrate 419.4kbits/s and 2.000 MB. With a 160-second maximum that is 25%, and
        /// the projected size is 2.000 / 25 * 100 = 08.0 MB.
        /// </summary>
        private static void FFInfo(int ID)
        {
            if (Directory.Exists(temp + "\\vienna-encoder") && FFMpegDict[ID] != null)
            {
                string lastvale = "";
                if (FFMpegDict[ID].Count > 0)
                {
                    lastvale = FFMpegDict[ID].Last();
                    FFconvertInfo[ID] = lastvale;
                }

                if (lastvale.Contains("time="))
                {
                    string regex = @"\d{2}:\d{2}:\d{2}";
                    Regex r = new Regex(regex, RegexOptions.IgnoreCase);
                    Match m = r.Match(lastvale);
                    string actualpos = m.ToString();
                    FFActualPosition[ID] = actualpos;

                    string regex2 = @"\d{2,5}\.\dkbits\/s";
                    Regex r2 = new Regex(regex2, RegexOptions.IgnoreCase);
                    Match m2 = r2.Match(lastvale);
                    string bitrate = m2.ToString();
                    FFBitrate[ID] = bitrate;

                    string regex3 = @"\d{1,8}kB";
                    Regex r3 = new Regex(regex3, RegexOptions.IgnoreCase);
                    Match m3 = r3.Match(lastvale);
                    string kbs = m3.ToString();
                    string[] split1 = Regex.Split(kbs, @"[\s,kB]+");
                    // A line without a size figure ("size=N/A", a first pass) counts as 0 kB.
                    double kbstomb = (kbs == "" ? 0 : double.Parse(split1[0])) / 1024;
                    // The size regex needs 1 to 8 digits followed by "kB". Splitting "2048kB" on
                    // spaces, commas, k and B leaves "2048" first.
                    FFFilesize[ID] = String.Format("{0:0.000}", kbstomb) + " MB";

                    //FFMpeg-nek van progressa
                    if (FFProgressKnow[ID] == true)
                    {
                        // Progress needs a known duration; with none, only the percentage is set
                        // to "N/A".
                        actualpos = actualpos.TrimStart(':', ' ');

                        // Idő split parser
                        string[] split1a = Regex.Split(actualpos, @"[\s,:]+");

                        // The position "00:00:40" splits into 0, 0 and 40, or 40 seconds in all.
                        int val1a = int.Parse(split1a[0]);
                        int val2a = int.Parse(split1a[1]);
                        int val3a = int.Parse(split1a[2]);
                        int seconds = val1a * 3600 + (60 * val2a) + val3a;
                        FFProgress[ID] = seconds;
                        double percent = (FFProgress[ID] / FFProgressMax[ID]) * 100;

                        double calcsize = kbstomb / (percent) * 100;
                        FFCalcSize[ID] = String.Format("{0:00.0}", calcsize) + " MB";
                        //Convert Calculating %

                        int percents = (int)((FFProgress[ID] / FFProgressMax[ID])*100);
                        // The percentage is truncated toward zero: 24.9 shows as 24%.
                        FFPercent[ID] = percents.ToString() + "%";

                        // The elapsed time is formatted as hh:mm:ss from the job's own stopwatch.
                        RT2[ID].Mark(seconds);
                        FFRemain[ID] = RT2[ID].ToString();

                        TimeSpan ts = elapsedTime[ID].Elapsed;
                        FFElapsedTime[ID] = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                    }
                    else
                    {
                        FFPercent[ID] = "N/A";
                    }
                }
            }
        }

        /// <summary>
        /// Clears the timing data and then ends the whole application with exit code 0, so no code
        /// after this call runs.
        /// </summary>
        public static void Close()
        {
            elapsedTime.Clear();
            RT.StopAndReset();
            RT2.Clear();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// With Logging on, appends the job's command and output lines to the file LogPath.
        /// </summary>
        private void LogExport(int ID)
        {
            if (Logging)
            {
                // The command goes first and then the output lines, so each job forms one block in
                // the log.
                File.AppendAllText(LogPath, FFMpegCommands[ID]);
                File.AppendAllLines(LogPath, FFMpegDict[ID]);
            }
        }

        //Filename, lenght, progresk tuzsuk
        private double MediaDuration(string filename, string Lenght, bool ProgressKnow)
        {
            // Returns the duration in seconds, or 0 when it is unknown or "N/A". It also sets
            // RT.TargetValue. Parsing matches StartConverting: "00:10:00.000" gives 600.
            double output = 0;
            ProgressKnow = false;
            if (Lenght != "N/A" && Lenght != "" && Lenght != null)
            {
                // Idő rtrim parser
                string lenght = Regex.Replace(Lenght, @".\d{3}$", "");
                // Idő split parser
                string[] split1 = Regex.Split(lenght, @"[\s,:]+");

                if (lenght != "N/A")
                {
                    int val1 = int.Parse(split1[0]);
                    int val2 = int.Parse(split1[1]);
                    int val3 = int.Parse(split1[2]);
                    int value1 = val1 * 3600 + (60 * val2) + val3;
                    output = value1;
                    RT.TargetValue = value1;
                    ProgressKnow = true;
                }
                else
                {
                    ProgressKnow = false;
                }
            }
            else
            {
                // With no length given, ffprobe is run and its first Duration line is parsed.
                Process ffprobe = new Process();
                ffprobe.StartInfo.FileName = ffprobePath;
                ffprobe.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffprobePath);
                ffprobe.StartInfo.Arguments = "-show_streams -i " + macska + filename + macska;
                ffprobe.StartInfo.CreateNoWindow = true;
                ffprobe.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                ffprobe.StartInfo.UseShellExecute = false;
                ffprobe.EnableRaisingEvents = true;
                ffprobe.StartInfo.RedirectStandardOutput = true;
                ffprobe.StartInfo.RedirectStandardError = true;
                ffprobe.OutputDataReceived += ffprobe_DataReceived;
                ffprobe.ErrorDataReceived += ffprobe_DataReceived;

                ffprobe.Start();
                ffprobe.BeginOutputReadLine();
                ffprobe.BeginErrorReadLine();
                ffprobe.WaitForExit();
                foreach (string o in FFmpegProcessOut)
                {
                    if (o != null && o.Contains("Duration:"))
                    {
                        string regex6 = "\\: ([^,]*)";
                        Regex r6 = new Regex(regex6, RegexOptions.IgnoreCase);
                        Match m6 = r6.Match(o);
                        string lenght = m6.ToString();
                        lenght = lenght.TrimStart(':', ' ');
                        string lenght2 = Regex.Replace(lenght, @".\d{2}$", "");

                        string[] split1 = Regex.Split(lenght2, @"[\s,:]+");

                        if (lenght2 != "N/A")
                        {
                            int val1 = int.Parse(split1[0]);
                            int val2 = int.Parse(split1[1]);
                            int val3 = int.Parse(split1[2]);
                            int value2 = val1 * 3600 + (60 * val2) + val3;
                            output = value2;
                            RT.TargetValue = value2;
                            ProgressKnow = true;
                            break;
                        }
                        else
                        {
                            ProgressKnow = false;
                            break;
                        }

                    }
                }
                // Emptied so that the next probe on this instance starts with no old lines.
                FFmpegProcessOut.Clear();
            }
            return output;
        }



        /// <summary>
        /// Must be assigned before MediaJoin, which reads its Count; VideoJoin_Exited empties it
        /// after a join.
        /// </summary>
        static public List<string> MediaJoinList;

        /// <summary>
        /// Joins the files in MediaJoinList with ffmpeg's concat filter, overwriting the output
        /// with -y. The progress target is the sum of the probed durations. With two video files
        /// the arguments are -y -i "a.mp4" -i "b.mp4" -filter_complex "[0:v][0:a][1:v][1:a]
        /// concat=n=2:v=1:a=1 [v] [a]" -map "[v]" -map "[a]" "out.mp4". An empty list starts
        /// nothing and raises no event.
        /// </summary>
        public void MediaJoin(string FileName, bool IsAudio)
        {
            string files = "";
            string MapList = "";
            double mediatime = 0;

            if (MediaJoinList.Count > 0)
            {
                for (int i = 0; i < MediaJoinList.Count; i++)
                {
                    bool knowlenght = false;
                    // Each file is probed in turn with ffprobe, blocking until that probe ends.
                    mediatime = mediatime + MediaDuration(MediaJoinList[i], "", knowlenght);
                    files = files + " -i \"" + MediaJoinList[i] + "\"";
                    // Audio mode takes only the audio stream of each input; video mode needs a
                    // video and an audio stream in each input.
                    if (IsAudio)
                    {
                        MapList = MapList + "[" + i + ":a]";
                    }
                    else
                    {
                        MapList = MapList + "[" + i + ":v][" + i + ":a]";
                    }
                }

                if (IsAudio)
                {
                    files = files + " -filter_complex \"" + MapList + " concat=n=" + MediaJoinList.Count + ":v=0:a=1 [a]\" -map \"[a]\" \"";
                }
                else
                {
                    files = files + " -filter_complex \"" + MapList + " concat=n=" + MediaJoinList.Count + ":v=1:a=1 [v] [a]\" -map \"[v]\" -map \"[a]\" \"";
                }

                Process process = new Process();
                process.StartInfo.FileName = ffmpegPath;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffmpegPath);
                // The file list ends with an opening quote, so FileName plus this closing quote
                // forms the quoted output path.
                process.StartInfo.Arguments = "-y" + files + FileName + "\"";
                if (HideCMD == true)
                {
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                }
                process.StartInfo.UseShellExecute = false;
                process.EnableRaisingEvents = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.OutputDataReceived += join_DataReceived;
                process.ErrorDataReceived += join_DataReceived;
                process.Exited += VideoJoin_Exited;
                process.Start();

                // As in StartConverting, the output is read once the job is registered.
                ConvertID = process.Id;

                RT.Start();
                elapsedTime[ConvertID] = Stopwatch.StartNew();
                RT2[ConvertID] = RT;

                FFProgressMax[process.Id] = mediatime;
                // Marked as known so that FFInfo computes percentages from the summed durations.
                FFProgressKnow[process.Id] = true;
                ErrorCode[ConvertID] = null;
                if (LasterrorID > 0)
                {
                    ErrorID[LasterrorID] = ConvertID;
                    LasterrorID = 0;
                }

                FFMpegDict[process.Id] = new List<string> { "Elinditva: " + process.Id.ToString() + " Fájlnév: " + FileName };

                // Marks the job as a join until VideoJoin_Exited.
                FFJoin[process.Id] = true;
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
        }

        /// <summary>
        /// Receives both output streams of a join; unlike conversions, the lines are not checked
        /// against the error table.
        /// </summary>
        public void join_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string s = e.Data;
            Process p = (Process)sender;
            if (!string.IsNullOrEmpty(s))
            {
                FFMpegDict[p.Id].Add(s);
                FFInfo(p.Id);
            }
        }

        /// <summary>
        /// ConvertingEnd is raised before FFJoin is set to false, so subscribers still see the job
        /// as a join.
        /// </summary>
        private void VideoJoin_Exited(object sender, EventArgs e)
        { 
            Process p = (Process)sender;
            ConvertingEnding(p.Id);
            FFJoin[p.Id] = false;
            MediaJoinList.Clear();

            File.Delete(temp + "vienna-encoder\\fileList.txt");
        }

        //Video create a file
        public void AudioRecord(string outfile, string SourceAudioCard)
        {
            // Only one recording runs at a time, so a running screen recording is stopped first.
            if (RecVState == true)
            {
                VideoRecStop();
            }

            TempFolderCreate();

            // Each call adds another handler to the same timer.
            recTimer.Elapsed += recTimer_Tick;

            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffmpegPath);
            // cmd /C removes the outer pair of quotes around the whole command, so the doubled
            // quotes leave the ffmpeg path and the output path still quoted. Example: /C
            // ""...\ffmpeg.exe" -f dshow -y -i audio="Mic" -c:a mp3 -b:a 128k "out.mp3"".
            process.StartInfo.Arguments = "/C " + macska + macska + ffmpegPath + macska + " -f dshow -y -i audio=\"" + SourceAudioCard + "\" -c:a " + AudioRecCodecs + " -b:a " + AudioRecBitrate + " " + macska + outfile + macska + macska;
            if (HideCMD == true)
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            process.EnableRaisingEvents = true;
            process.Exited += RecEncode_Exited;
            RecAState = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.OutputDataReceived += record_DataReceived;
            process.ErrorDataReceived += record_DataReceived;
            process.Start();
            // This is the id of cmd.exe, not of ffmpeg. AudioRecStop hands this id to
            // FFMpegStop.StopProgram.
            AudioRecID = process.Id;
            FFMpegStop.Recordings[process.Id] = process;
            // Add throws if the id is already a key. AudioRecStop empties RecDict for every
            // recording.
            RecDict.Add(process.Id, new List<string> { "Elinditva: " + process.Id.ToString() + " Fájlnév: " + outfile });
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>
        /// Shared by audio and screen recordings. It stops the timer and clears RecAState.
        /// </summary>
        private void RecEncode_Exited(object sender, EventArgs e)
        {
            AudioRecEnding();
            recTimer.Stop();
            RecAState = false;
        }

        public void AudioRecStop()
        {
            // The stop event is raised before the recording is stopped, and RecDict is emptied
            // afterwards.
            AudioRecStopping();
            FFMpegStop.StopProgram(AudioRecID);
            RecDict.Clear();
        }

        public void record_DataReceived(object sender, DataReceivedEventArgs e)
        {
            string s = e.Data;
            Process p = (Process)sender;
            if (!string.IsNullOrEmpty(s))
            {
                // The entry was added right after Start, before reading began, so it is present
                // for every line.
                RecDict[p.Id].Add(s);
                RecInfo(p.Id);
            }
        }

        public static int AudioRecID = 0;

        private static void RecInfo(int ID)
        {
            // Parses only while the temp folder exists. For example, "size=     512kB
            // time=00:01:05.20" gives 00:01:05 and 0.500 MB.
            if (Directory.Exists(temp + "\\vienna-encoder") && RecDict[ID] != null)
            {
                string lastvale = "";
                if (RecDict[ID].Count > 0)
                {
                    lastvale = RecDict[ID].Last();
                    if (lastvale.Contains("time="))
                    {
                        string regex = @"\d{2}:\d{2}:\d{2}";
                        Regex r = new Regex(regex, RegexOptions.IgnoreCase);
                        Match m = r.Match(lastvale);
                        string actualpos = m.ToString();
                        AudioRecordLenght = actualpos;

                        string regex3 = @"\d{1,8}kB";
                        Regex r3 = new Regex(regex3, RegexOptions.IgnoreCase);
                        Match m3 = r3.Match(lastvale);
                        string kbs = m3.ToString();
                        string[] split1 = Regex.Split(kbs, @"[\s,kB]+");
                        double kbstomb = double.Parse(split1[0]) / 1024;
                        AudioRecordFileSize = String.Format("{0:0.000}", kbstomb) + " MB";
                    }
                }
            }
        }

        /// <summary>
        /// Reads a copy of voice-rec.txt, not the file itself, made by overwriting voice-rec2.txt
        /// on each tick. When the last line is a warning, the line before it is parsed instead, in
        /// the same way as RecInfo.
        /// </summary>
        private void recTimer_Tick(object sender, ElapsedEventArgs e)
        {
            System.IO.File.Copy(temp + "vienna-encoder\\voice-rec.txt", temp + "vienna-encoder\\voice-rec2.txt", true);
            string checkTags = "";
            if (new FileInfo(temp + "vienna-encoder\\voice-rec2.txt").Length > 0)
            {
                checkTags = File.ReadAllLines(temp + "vienna-encoder\\voice-rec2.txt").Last();

                if (checkTags.Contains("Warning:"))
                {
                    var lastLines = File.ReadAllLines(temp + "vienna-encoder\\voice-rec2.txt").Reverse().Take(2).ToList();
                    checkTags = lastLines[1];
                }
                if (checkTags.Contains("time="))
                {
                    string regex = @"\d{2}:\d{2}:\d{2}";
                    Regex r = new Regex(regex, RegexOptions.IgnoreCase);
                    Match m = r.Match(checkTags);
                    string actualpos = m.ToString();
                    AudioRecordLenght = actualpos;

                    string regex3 = @"\d{1,8}kB";
                    Regex r3 = new Regex(regex3, RegexOptions.IgnoreCase);
                    Match m3 = r3.Match(checkTags);
                    string kbs = m3.ToString();
                    string[] split1 = Regex.Split(kbs, @"[\s,kB]+");
                    double kbstomb = double.Parse(split1[0]) / 1024;
                    AudioRecordFileSize = String.Format("{0:0.000}", kbstomb) + " MB";
                }
            }
        }

        /// <summary>
        /// Records the desktop with gdigrab through cmd.exe, quoted as in AudioRecord. Any running
        /// audio recording is stopped first. A dshow audio input comes before the screen input
        /// unless VideoRecAudioDisable is true.
        /// </summary>
        public void ScreenRecord(string outfile, string videoInput, string SourceAudioCard, string framerate)
        {
            if (RecAState == true)
            {
                AudioRecStop();
            }

            string audiod = " -f dshow -i audio=\"" + SourceAudioCard + "\"";
            if (VideoRecAudioDisable == true)
            {
                audiod = "";
            }
            string vdevice = "desktop";
            string selection = "";
            // Any other videoInput value records the whole desktop.
            if (videoInput == "selection")
            {
                // The "selection" input is the screen area set in SelectionOffsetX/Y and
                // SelectionSize, by default 640x480 with its top-left corner at x 100, y 200.
                selection = " -offset_x " + SelectionOffsetX + " -offset_y " + SelectionOffsetY + " -video_size " + SelectionSize;
            }

            TempFolderCreate();

            recTimer.Elapsed += recTimer_Tick;

            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(ffmpegPath);
            process.StartInfo.Arguments = "/C " + macska + macska + ffmpegPath + macska + " -y" + audiod + " -f gdigrab -framerate " + framerate + selection + " -i " + vdevice + " -vcodec " + VideoRecCodecs + " -b:v " + VideoRecBitrate + " " + macska + outfile + macska + macska;
            if (HideCMD == true)
            {
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            process.EnableRaisingEvents = true;
            process.Exited += RecEncode_Exited;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.OutputDataReceived += record_DataReceived;
            process.ErrorDataReceived += record_DataReceived;
            process.Start();
            // RecVState is set only after Start returns; AudioRecord reads it to stop this
            // recording.
            RecVState = true;
            // As with audio, this is the id of cmd.exe, and VideoRecStop passes it to
            // FFMpegStop.StopProgram.
            VideoRecID = process.Id;
            FFMpegStop.Recordings[process.Id] = process;
            RecDict.Add(process.Id, new List<string> { "Elinditva: " + process.Id.ToString() + " Fájlnév: " + outfile });
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public void VideoRecStop()
        {
            // Raises VideoRecStopp before the stop; RecDict keeps its lines.
            VideoRecStopping();
            FFMpegStop.StopProgram(VideoRecID);
        }

        public static int VideoRecID = 0;
        public static string SelectionOffsetX = "100";
        public static string SelectionOffsetY = "200";
        public static string SelectionSize = "640x480";

    }
}
