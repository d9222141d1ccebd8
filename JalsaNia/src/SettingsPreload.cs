/*
 * Keeps the encoder's settings in static state and moves them between disk and the static fields
 * of ViennaConv.FFMPEG and Youtube. PathRead resolves tool locations from Settings.ini beside the
 * executable, falling back to the bundled Codecs folder. Preset XML is read either from a chosen
 * file rooted at CustomSettings or, when the ini key LastPreset is "true", from
 * Configs\lastpreset.xml wrapped in FFMpegPresets. In both cases each element's text becomes a
 * display name here and its Value attribute becomes the FFMPEG setting. SettingsElement builds
 * that same shape back from the state, and LastPresetSave writes it. HWAccCheck asks ffmpeg which
 * hardware acceleration methods it lists and raises matching flags.
 */
using ViennaEncoderYoutube;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace JalsaNia
{
    /// <summary>
    /// Every member is static, so all callers share one set of preset names, flags and paths.
    /// </summary>
    class SettingsPreload
    {
        #region Files / Paths
        /// <summary>
        /// Directory of the running assembly; every path in this class is built from it by joining
        /// strings with backslashes. It is declared before ini because static initializers run in
        /// text order and ini's constructor argument needs it.
        /// </summary>
        private static string RootPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        public static string VideoDownloaderFormats = "";
        #endregion

        #region Preset preloads-1
        /// <summary>
        /// Each name holds an element's text, the label paired with the FFMPEG value taken from the
        /// same element's Value attribute. SettingsElement writes each pair back together, so
        /// changing one side without the other makes a saved preset disagree with itself.
        /// </summary>
        public static string PresetName;
        public static string PresetIcon;
        public static string VcodecsName;
        public static string AcodecsName;
        public static string ContainerName;
        public static string ResolutionName;
        public static string VBitrateName;
        public static string ABitrateName;
        public static string ASampleName;
        public static string AChannelName;
        public static string SubtitleName;
        public static string FPSName;
        public static string ColorspaceName;
        #endregion
        #region HWAcc Settings
        /// <summary>
        /// Temp folder where both preset loaders' catch blocks append their error logs.
        /// </summary>
        private static string ErrorLOGpath = System.IO.Path.GetTempPath();
        /// <summary>
        /// Settings.ini beside the executable; PathRead, LastPresetsLoad and LastPresetSave each
        /// read it again on every call.
        /// </summary>
        private static Ini.IniFile ini = new Ini.IniFile(RootPath + "\\Settings.ini");

        /// <summary>
        /// Raised to true by HWAccCheck when ffmpeg lists the method; that method only ever sets
        /// them, so a later run cannot clear a flag raised earlier.
        /// </summary>
        public static bool dxva2 = false;
        public static bool qsv = false;
        public static bool cuda = false;
        public static bool nvenc = false;
        public static bool amdvce = false;
        /// <summary>
        /// HWAccCheck neither reads nor writes these.
        /// </summary>
        public static bool dxva2Set = false;
        public static bool qsvSet = false;
        public static bool cudaSet = false;
        public static bool nvencSet = false;
        public static bool amdvceSet = false;
        #endregion

        #region PATH get
        /// <summary>
        /// A configured FFMpeg entry is taken as relative to RootPath, and ffprobe is looked for in
        /// the same folder. For example, "Tools\ff\ffmpeg.exe" gives RootPath\Tools\ff\ffprobe.exe
        /// and a Youtube.FFMpegPath of RootPath\Tools\ff. An entry that reads as empty falls back
        /// to the bundled Codecs\FFMpeg folder.
        /// </summary>
        public static void PathRead()
        {
            if (ini.IniReadValue("Path", "FFMpeg") != "")
            {
                ViennaConv.FFMPEG.ffmpegPath = RootPath + "\\" + ini.IniReadValue("Path", "FFMpeg");
                ViennaConv.FFMPEG.ffprobePath = RootPath + "\\" + Path.GetDirectoryName(ini.IniReadValue("Path", "FFMpeg")) + "\\ffprobe.exe";
                Youtube.FFMpegPath = RootPath + "\\" + Path.GetDirectoryName(ini.IniReadValue("Path", "FFMpeg"));
            }
            else
            {
                ViennaConv.FFMPEG.ffmpegPath = RootPath + "\\Codecs\\FFMpeg\\ffmpeg.exe";
                ViennaConv.FFMPEG.ffprobePath = RootPath + "\\Codecs\\FFMpeg\\ffprobe.exe";
                Youtube.FFMpegPath = RootPath + "\\Codecs\\FFMpeg";
            }
            // The youtube-dl entry is resolved independently of the FFMpeg one, again relative to
            // RootPath, with its own bundled fallback.
            if (ini.IniReadValue("Path", "Youtube-dl") != "")
            { Youtube.YoutubePath = RootPath + "\\" + ini.IniReadValue("Path", "Youtube-dl"); }
            else
            {
                Youtube.YoutubePath = RootPath + "\\Codecs\\Youtube\\youtube-dl.exe";
            }
        }
        #endregion

        /// <summary>
        /// Loads a preset file whose root element is CustomSettings into the names here and into
        /// ViennaConv.FFMPEG. Assignments happen one by one with no rollback. If a read fails
        /// partway, fields set before the failure keep the new values and the rest keep their old
        /// ones. The error is only logged.
        /// </summary>
        public static void SettingsImport(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while the file
                // loads.
                doc.XmlResolver = null;
                doc.Load(path);

                XmlNodeList Presetname = doc.SelectNodes("CustomSettings/PresetName");
                XmlNodeList PresetIconValue = doc.SelectNodes("CustomSettings/PresetIcon");
                XmlNodeList vcodecs = doc.SelectNodes("CustomSettings/Vcodecs");
                // SelectSingleNode returns null when the attribute is absent, so reading .Value
                // throws and the whole import ends in the catch. Every one of these Value
                // attributes must be present, even if empty.
                string vcodecsValue = doc.SelectSingleNode("CustomSettings/Vcodecs/@Value").Value;
                XmlNodeList acodecs = doc.SelectNodes("CustomSettings/Acodecs");
                string acodecsValue = doc.SelectSingleNode("CustomSettings/Acodecs/@Value").Value;
                XmlNodeList containerformat = doc.SelectNodes("CustomSettings/Container");
                string containerformatValue = doc.SelectSingleNode("CustomSettings/Container/@Value").Value;
                XmlNodeList videoresolution = doc.SelectNodes("CustomSettings/Resolution");
                string videoresolutionValue = doc.SelectSingleNode("CustomSettings/Resolution/@Value").Value;
                XmlNodeList videobitrate = doc.SelectNodes("CustomSettings/VBitrate");
                string videobitrateValue = doc.SelectSingleNode("CustomSettings/VBitrate/@Value").Value;
                XmlNodeList audiobitrate = doc.SelectNodes("CustomSettings/ABitrate");
                string audiobitrateValue = doc.SelectSingleNode("CustomSettings/ABitrate/@Value").Value;
                // AscpetRatio is spelled exactly as SettingsElement writes it; the two names must
                // stay identical for the value to round-trip.
                XmlNodeList aspectratio = doc.SelectNodes("CustomSettings/AscpetRatio");
                XmlNodeList samplerate = doc.SelectNodes("CustomSettings/ASample");
                string samplerateValue = doc.SelectSingleNode("CustomSettings/ASample/@Value").Value;
                XmlNodeList audiochannel = doc.SelectNodes("CustomSettings/AChannel");
                string audiochannelValue = doc.SelectSingleNode("CustomSettings/AChannel/@Value").Value;
                XmlNodeList qualitypreset = doc.SelectNodes("CustomSettings/Subtitle");
                string qualitypresetValue = doc.SelectSingleNode("CustomSettings/Subtitle/@Value").Value;
                XmlNodeList colorspace = doc.SelectNodes("CustomSettings/Colorspace");
                string colorspaceValue = doc.SelectSingleNode("CustomSettings/Colorspace/@Value").Value;
                XmlNodeList fps = doc.SelectNodes("CustomSettings/FPS");
                string fpsValue = doc.SelectSingleNode("CustomSettings/FPS/@Value").Value;
                XmlNodeList copyvcodecs = doc.SelectNodes("CustomSettings/CopyVCodecs");
                XmlNodeList copyacodecs = doc.SelectNodes("CustomSettings/CopyACodecs");
                XmlNodeList onlyaudio = doc.SelectNodes("CustomSettings/OnlyAudio");
                XmlNodeList disableaudio = doc.SelectNodes("CustomSettings/DisableAudio");
                XmlNodeList idv3 = doc.SelectNodes("CustomSettings/IDv3");
                XmlNodeList customresolution = doc.SelectNodes("CustomSettings/CustomResolution");
                XmlNodeList Rotate = doc.SelectNodes("CustomSettings/Rotate");

                if (Presetname != null)
                {
                    PresetName = Presetname.Item(0).InnerText;
                }
                // A file without a PresetIcon element keeps the current icon.
                if (PresetIconValue.Count > 0)
                {
                    PresetIcon = PresetIconValue.Item(0).InnerText;
                }
                // Labels come from element text and FFMPEG values from the Value attribute; no
                // value is checked against any list here.
                VcodecsName = vcodecs.Item(0).InnerText;
                ViennaConv.FFMPEG.VCodec = vcodecsValue;
                AcodecsName = acodecs.Item(0).InnerText;
                ViennaConv.FFMPEG.ACodec = acodecsValue;
                ContainerName = containerformat.Item(0).InnerText;
                ViennaConv.FFMPEG.Extension = containerformatValue;
                ResolutionName = videoresolution.Item(0).InnerText;
                ViennaConv.FFMPEG.Resolution = videoresolutionValue;

                // An empty VBitrate Value falls back to the text: its last five characters are cut
                // and "k" is appended. For "2500 kbps", nine characters minus five leave "2500",
                // giving "2500k". Text shorter than five characters makes Substring throw, ending
                // in the catch.
                if (videobitrateValue == null || videobitrateValue == "")
                {
                    if (videobitrate.Item(0).InnerText != null)
                    {
                        string vbitrateold = videobitrate.Item(0).InnerText.ToString().Substring(0, videobitrate.Item(0).InnerText.ToString().Length - 5);
                        VBitrateName = videobitrate.Item(0).InnerText;
                        ViennaConv.FFMPEG.VBitrate = vbitrateold + "k";
                    }
                }
                else
                {
                    VBitrateName = videobitrate.Item(0).InnerText;
                    ViennaConv.FFMPEG.VBitrate = videobitrateValue;
                }
                ABitrateName = audiobitrate.Item(0).InnerText;
                ViennaConv.FFMPEG.ABitrate = audiobitrateValue;
                ASampleName = samplerate.Item(0).InnerText;
                ViennaConv.FFMPEG.Asample = samplerateValue;
                AChannelName = audiochannel.Item(0).InnerText;
                ViennaConv.FFMPEG.AChannels = audiochannelValue;
                // The text "disabled" leaves both FPSName and FFMPEG.fps untouched, so whatever an
                // earlier preset set stays in force. Colorspace below follows the same rule.
                if (fps.Item(0).InnerText != "disabled")
                {
                    FPSName = fps.Item(0).InnerText;
                    ViennaConv.FFMPEG.fps = fpsValue;
                }
                if (colorspace.Item(0).InnerText != "disabled")
                {
                    ColorspaceName = colorspace.Item(0).InnerText;
                    ViennaConv.FFMPEG.colorspace = colorspaceValue;
                }
                SubtitleName = qualitypreset.Item(0).InnerText;
                ViennaConv.FFMPEG.subtitle = qualitypresetValue;
                // Aspect ratio has no Value attribute; the element text itself becomes the FFMPEG
                // value.
                ViennaConv.FFMPEG.videoaspect = aspectratio.Item(0).InnerText;
                // Both branches run bool.Parse on the same text, so the flag ends up as the parsed
                // value. bool.Parse ignores case and surrounding whitespace. Any other text throws
                // FormatException, which stops the import. The four flags below work the same way.
                if (copyvcodecs.Item(0).InnerText != "false")
                {
                    ViennaConv.FFMPEG.copyvideocodecs = bool.Parse(copyvcodecs.Item(0).InnerText);
                }
                else if (copyvcodecs.Item(0).InnerText != "true")
                {
                    ViennaConv.FFMPEG.copyvideocodecs = bool.Parse(copyvcodecs.Item(0).InnerText);
                }
                if (copyacodecs.Item(0).InnerText != "false")
                {
                    ViennaConv.FFMPEG.copyaudiocodecs = bool.Parse(copyacodecs.Item(0).InnerText);
                }
                else if (copyacodecs.Item(0).InnerText != "true")
                {
                    ViennaConv.FFMPEG.copyaudiocodecs = bool.Parse(copyacodecs.Item(0).InnerText);
                }
                if (onlyaudio.Item(0).InnerText != "false")
                {
                    ViennaConv.FFMPEG.disable_video = bool.Parse(onlyaudio.Item(0).InnerText);
                }
                else if (onlyaudio.Item(0).InnerText != "true")
                {
                    ViennaConv.FFMPEG.disable_video = bool.Parse(onlyaudio.Item(0).InnerText);
                }
                if (disableaudio.Item(0).InnerText != "false")
                {
                    ViennaConv.FFMPEG.disable_audio = bool.Parse(disableaudio.Item(0).InnerText);
                }
                else if (disableaudio.Item(0).InnerText != "true")
                {
                    ViennaConv.FFMPEG.disable_audio = bool.Parse(disableaudio.Item(0).InnerText);
                }
                if (idv3.Item(0).InnerText != "false")
                {
                    ViennaConv.FFMPEG.idv3 = bool.Parse(idv3.Item(0).InnerText);
                }
                else if (idv3.Item(0).InnerText != "true")
                {
                    ViennaConv.FFMPEG.idv3 = bool.Parse(idv3.Item(0).InnerText);
                }
            }
            catch (Exception e)
            {
                string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Errors are appended to a temp file named by the current minute in
                // yyyy-MM-dd-HH-mm form, so failures within one minute share a file. Each entry is
                // followed by a dashed separator line. Nothing is rethrown, so callers cannot tell
                // that the import failed.
                if (System.IO.Directory.Exists(ErrorLOGpath))
                {
                    string textFile = System.IO.Path.Combine(ErrorLOGpath + @"\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt");
                    System.IO.File.AppendAllText(textFile, "Message :" + e.Message + Environment.NewLine + "StackTrace :" + e.StackTrace +
                       Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string linesave1 = System.Environment.NewLine + "-----------------------------------------------------------------------------" + System.Environment.NewLine;
                    System.IO.File.AppendAllText(textFile, linesave1);
                }
            }
        }

        /// <summary>
        /// Reads the same fields as SettingsImport, from Configs\lastpreset.xml, where
        /// CustomSettings sits inside an FFMpegPresets root, the shape LastPresetSave writes. The
        /// ini comparison is exact and case-sensitive, so "True" in the ini skips loading.
        /// </summary>
        public static void LastPresetsLoad()
        {
            try
            {
                if (ini.IniReadValue("Settings", "LastPreset") == "true")
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // The path is fixed under RootPath. A missing or malformed file makes Load
                    // throw into the catch, leaving FFMPEG with whatever it held.
                    doc.Load(RootPath + "\\Configs\\lastpreset.xml");

                    XmlNodeList Presetname = doc.SelectNodes("FFMpegPresets/CustomSettings/PresetName");
                    XmlNodeList PresetIconValue = doc.SelectNodes("FFMpegPresets/CustomSettings/PresetIcon");
                    XmlNodeList vcodecs = doc.SelectNodes("FFMpegPresets/CustomSettings/Vcodecs");
                    string vcodecsValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Vcodecs/@Value").Value;
                    XmlNodeList acodecs = doc.SelectNodes("FFMpegPresets/CustomSettings/Acodecs");
                    string acodecsValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Acodecs/@Value").Value;
                    XmlNodeList containerformat = doc.SelectNodes("FFMpegPresets/CustomSettings/Container");
                    string containerformatValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Container/@Value").Value;
                    XmlNodeList videoresolution = doc.SelectNodes("FFMpegPresets/CustomSettings/Resolution");
                    string videoresolutionValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Resolution/@Value").Value;
                    XmlNodeList videobitrate = doc.SelectNodes("FFMpegPresets/CustomSettings/VBitrate");
                    string videobitrateValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/VBitrate/@Value").Value;
                    XmlNodeList audiobitrate = doc.SelectNodes("FFMpegPresets/CustomSettings/ABitrate");
                    string audiobitrateValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/ABitrate/@Value").Value;
                    XmlNodeList aspectratio = doc.SelectNodes("FFMpegPresets/CustomSettings/AscpetRatio");
                    XmlNodeList samplerate = doc.SelectNodes("FFMpegPresets/CustomSettings/ASample");
                    string samplerateValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/ASample/@Value").Value;
                    XmlNodeList audiochannel = doc.SelectNodes("FFMpegPresets/CustomSettings/AChannel");
                    string audiochannelValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/AChannel/@Value").Value;
                    XmlNodeList qualitypreset = doc.SelectNodes("FFMpegPresets/CustomSettings/Subtitle");
                    string qualitypresetValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Subtitle/@Value").Value;
                    XmlNodeList colorspace = doc.SelectNodes("FFMpegPresets/CustomSettings/Colorspace");
                    string colorspaceValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/Colorspace/@Value").Value;
                    XmlNodeList fps = doc.SelectNodes("FFMpegPresets/CustomSettings/FPS");
                    string fpsValue = doc.SelectSingleNode("FFMpegPresets/CustomSettings/FPS/@Value").Value;
                    XmlNodeList copyvcodecs = doc.SelectNodes("FFMpegPresets/CustomSettings/CopyVCodecs");
                    XmlNodeList copyacodecs = doc.SelectNodes("FFMpegPresets/CustomSettings/CopyACodecs");
                    XmlNodeList onlyaudio = doc.SelectNodes("FFMpegPresets/CustomSettings/OnlyAudio");
                    XmlNodeList disableaudio = doc.SelectNodes("FFMpegPresets/CustomSettings/DisableAudio");
                    XmlNodeList idv3 = doc.SelectNodes("FFMpegPresets/CustomSettings/IDv3");
                    XmlNodeList customresolution = doc.SelectNodes("FFMpegPresets/CustomSettings/CustomResolution");
                    XmlNodeList Rotate = doc.SelectNodes("FFMpegPresets/CustomSettings/Rotate");

                    if (Presetname != null)
                    {
                        PresetName = Presetname.Item(0).InnerText;
                    }
                    // A file without a PresetIcon element keeps the current icon.
                    if (PresetIconValue.Count > 0)
                    {
                        PresetIcon = PresetIconValue.Item(0).InnerText;
                    }
                    // Unlike SettingsImport, an empty Vcodecs Value is replaced with libx264 and
                    // its label, so a last preset saved without a video codec still yields one.
                    if (vcodecsValue == null || vcodecsValue == "")
                    {
                        VcodecsName = "H.264 (AVC)";
                        ViennaConv.FFMPEG.VCodec = "libx264";
                    }
                    else
                    {
                        VcodecsName = vcodecs.Item(0).InnerText;
                        ViennaConv.FFMPEG.VCodec = vcodecsValue;
                    }
                    AcodecsName = acodecs.Item(0).InnerText;
                    ViennaConv.FFMPEG.ACodec = acodecsValue;
                    ContainerName = containerformat.Item(0).InnerText;
                    ViennaConv.FFMPEG.Extension = containerformatValue;
                    ResolutionName = videoresolution.Item(0).InnerText;
                    ViennaConv.FFMPEG.Resolution = videoresolutionValue;

                    // Same bitrate fallback as SettingsImport: the text minus its last five
                    // characters, plus "k".
                    if (videobitrateValue == null || videobitrateValue == "")
                    {
                        if (videobitrate.Item(0).InnerText != null)
                        {
                            string vbitrateold = videobitrate.Item(0).InnerText.ToString().Substring(0, videobitrate.Item(0).InnerText.ToString().Length - 5);
                            VBitrateName = videobitrate.Item(0).InnerText;
                            ViennaConv.FFMPEG.VBitrate = vbitrateold + "k";
                        }
                    }
                    else
                    {
                        VBitrateName = videobitrate.Item(0).InnerText;
                        ViennaConv.FFMPEG.VBitrate = videobitrateValue;
                    }
                    ABitrateName = audiobitrate.Item(0).InnerText;
                    ViennaConv.FFMPEG.ABitrate = audiobitrateValue;
                    ASampleName = samplerate.Item(0).InnerText;
                    ViennaConv.FFMPEG.Asample = samplerateValue;
                    AChannelName = audiochannel.Item(0).InnerText;
                    ViennaConv.FFMPEG.AChannels = audiochannelValue;
                    if (fps.Item(0).InnerText != "disabled")
                    {
                        FPSName = fps.Item(0).InnerText;
                        ViennaConv.FFMPEG.fps = fpsValue;
                    }
                    if (colorspace.Item(0).InnerText != "disabled")
                    {
                        ColorspaceName = colorspace.Item(0).InnerText;
                        ViennaConv.FFMPEG.colorspace = colorspaceValue;
                    }
                    SubtitleName = qualitypreset.Item(0).InnerText;
                    ViennaConv.FFMPEG.subtitle = qualitypresetValue;
                    ViennaConv.FFMPEG.videoaspect = aspectratio.Item(0).InnerText;
                    // As in SettingsImport, bool.Parse decides each flag; unparsable text aborts
                    // the rest of the load.
                    if (copyvcodecs.Item(0).InnerText != "false")
                    {
                        ViennaConv.FFMPEG.copyvideocodecs = bool.Parse(copyvcodecs.Item(0).InnerText);
                    }
                    else if (copyvcodecs.Item(0).InnerText != "true")
                    {
                        ViennaConv.FFMPEG.copyvideocodecs = bool.Parse(copyvcodecs.Item(0).InnerText);
                    }
                    if (copyacodecs.Item(0).InnerText != "false")
                    {
                        ViennaConv.FFMPEG.copyaudiocodecs = bool.Parse(copyacodecs.Item(0).InnerText);
                    }
                    else if (copyacodecs.Item(0).InnerText != "true")
                    {
                        ViennaConv.FFMPEG.copyaudiocodecs = bool.Parse(copyacodecs.Item(0).InnerText);
                    }
                    if (onlyaudio.Item(0).InnerText != "false")
                    {
                        ViennaConv.FFMPEG.disable_video = bool.Parse(onlyaudio.Item(0).InnerText);
                    }
                    else if (onlyaudio.Item(0).InnerText != "true")
                    {
                        ViennaConv.FFMPEG.disable_video = bool.Parse(onlyaudio.Item(0).InnerText);
                    }
                    if (disableaudio.Item(0).InnerText != "false")
                    {
                        ViennaConv.FFMPEG.disable_audio = bool.Parse(disableaudio.Item(0).InnerText);
                    }
                    else if (disableaudio.Item(0).InnerText != "true")
                    {
                        ViennaConv.FFMPEG.disable_audio = bool.Parse(disableaudio.Item(0).InnerText);
                    }
                    if (idv3.Item(0).InnerText != "false")
                    {
                        ViennaConv.FFMPEG.idv3 = bool.Parse(idv3.Item(0).InnerText);
                    }
                    else if (idv3.Item(0).InnerText != "true")
                    {
                        ViennaConv.FFMPEG.idv3 = bool.Parse(idv3.Item(0).InnerText);
                    }
                }
            }
            catch (Exception e)
            {
                string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Logged exactly as in SettingsImport, into the same per-minute file.
                if (System.IO.Directory.Exists(ErrorLOGpath))
                {
                    string textFile = System.IO.Path.Combine(ErrorLOGpath + @"\Error_Vienna_Encoder_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm") + ".txt");
                    System.IO.File.AppendAllText(textFile, "Message :" + e.Message + Environment.NewLine + "StackTrace :" + e.StackTrace +
                       Environment.NewLine + "Date :" + DateTime.Now.ToString());
                    string linesave1 = System.Environment.NewLine + "-----------------------------------------------------------------------------" + System.Environment.NewLine;
                    System.IO.File.AppendAllText(textFile, linesave1);
                }
            }
        }

        #region Hardware acceleration GPU check and Temp Folder check
        /// <summary>
        /// Makes sure temp\vienna-encoder exists. Then, only if the bundled
        /// Codecs\FFMpeg\ffmpeg.exe is present, it runs it through cmd with -hwaccels and blocks
        /// until it exits. The ini path set by PathRead plays no part in this check.
        /// </summary>
        public static void HWAccCheck()
        {
            string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string gputmp = System.IO.Path.GetTempPath();
            if (!System.IO.Directory.Exists(gputmp + @"\vienna-encoder"))
            {
                System.IO.Directory.CreateDirectory(gputmp + @"\vienna-encoder");
            }

            //FFMpeg
            if (File.Exists(RootPath + "\\Codecs\\FFMpeg\\ffmpeg.exe"))
            {
                string content = "";
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = @"cmd.exe";
                proc.StartInfo.WorkingDirectory = RootPath + "\\Codecs\\FFMpeg\\";
                // 1> redirects only standard output, replacing any earlier HwAcc.txt. Standard
                // error is left alone, so the file's first line is the one checked for the header
                // below.
                proc.StartInfo.Arguments = "/C ffmpeg.exe -hwaccels 1>\"" + gputmp + "vienna-encoder\\HwAcc.txt\"";
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                proc.Start();
                proc.WaitForExit();

                // An empty file means nothing came out on standard output, and every flag stays as
                // it was.
                if (new System.IO.FileInfo(gputmp + "vienna-encoder\\HwAcc.txt").Length > 0)
                {
                    content = System.IO.File.ReadAllLines(gputmp + "vienna-encoder\\HwAcc.txt").First();
                    // The first line must contain the header text; otherwise the whole output is
                    // ignored.
                    if (content.Contains("Hardware acceleration methods"))
                    {
                        List<string> HwAcc = System.IO.File.ReadAllLines(gputmp + "vienna-encoder\\HwAcc.txt").ToList();
                        // List.Remove drops only the first match, so only the header and the first
                        // blank line go. Any further blank lines stay and match no method.
                        HwAcc.Remove("Hardware acceleration methods:");
                        HwAcc.Remove("");

                        for (int i = 0; i < HwAcc.Count; i++)
                        {
                            // Lines are compared whole and case-sensitively, so a name with
                            // trailing spaces would not match. For example, lines "Hardware
                            // acceleration methods:", "dxva2", "qsv" and "" leave ["dxva2",
                            // "qsv"], which sets dxva2 and qsv.
                            if (HwAcc[i] == "dxva2")
                            {
                                dxva2 = true;
                            }
                            if (HwAcc[i] == "qsv")
                            {
                                qsv = true;
                            }
                            // ffmpeg's cuvid entry is what raises the cuda flag.
                            if (HwAcc[i] == "cuvid")
                            {
                                cuda = true;
                            }
                            if (HwAcc[i] == "nvenc")
                            {
                                nvenc = true;
                            }
                            // amdvce is also raised when amfrt32.dll or amfrt64.dll exists in the
                            // system folder. That check sits inside this loop, so it is reached
                            // only when at least one method line is left after the removals.
                            if (HwAcc[i] == "amf" || System.IO.File.Exists(windowsPath + "\\amfrt32.dll") || System.IO.File.Exists(windowsPath + "\\amfrt64.dll"))
                            {
                                amdvce = true;
                            }
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The current settings as an element called name: CustomSettings for lastpreset.xml and
        /// the export, PresetList for presets.xml.
        /// </summary>
        public static XElement SettingsElement(string name, Image PresetIcon, string presetstext)
        {
            // The element is built fresh on each call from the static names and FFMPEG fields.
            // PresetIcon here is the Image parameter, which hides the static string field of the
            // same name.
            XElement root = new XElement(name);
            root.Add(new XElement("PresetName", presetstext));
            // The icon is saved from Tag, not Source. Tag must be set whenever Source is, or
            // ToString throws. Without one, the default icon of audio or video is saved, as the
            // loaders read PresetIcon in every file.
            if (PresetIcon.Source != null)
            {
                root.Add(new XElement("PresetIcon", PresetIcon.Tag.ToString()));
            }
            else
            {
                root.Add(new XElement("PresetIcon", "\\Configs\\Icons\\" + (ViennaConv.FFMPEG.disable_video ? "audio" : "video") + ".png"));
            }
            // XAttribute rejects a null value, so VCodec, ACodec, Extension, Resolution, VBitrate,
            // ABitrate, Asample and AChannels must be non-null before this is called. A null
            // display name just leaves the element without text.
            root.Add(new XElement("Vcodecs",
                new XAttribute("Value", ViennaConv.FFMPEG.VCodec),
                VcodecsName));
            root.Add(new XElement("Acodecs",
                new XAttribute("Value", ViennaConv.FFMPEG.ACodec),
                AcodecsName));
            root.Add(new XElement("Container",
                                new XAttribute("Value", ViennaConv.FFMPEG.Extension),
                                ContainerName));
            root.Add(new XElement("Resolution",
                                new XAttribute("Value", ViennaConv.FFMPEG.Resolution),
                                ResolutionName));
            root.Add(new XElement("VBitrate",
                                new XAttribute("Value", ViennaConv.FFMPEG.VBitrate),
                                VBitrateName));
            root.Add(new XElement("ABitrate",
                                new XAttribute("Value", ViennaConv.FFMPEG.ABitrate),
                                ABitrateName));
            // Written as plain text with no Value attribute, matching how both loaders read
            // AscpetRatio.
            root.Add(new XElement("AscpetRatio", ViennaConv.FFMPEG.videoaspect));
            root.Add(new XElement("ASample",
                                new XAttribute("Value", ViennaConv.FFMPEG.Asample),
                                ASampleName));
            root.Add(new XElement("AChannel",
                                new XAttribute("Value", ViennaConv.FFMPEG.AChannels),
                                AChannelName));
            // Null subtitle, colorspace and fps are written with an empty Value, because
            // XAttribute rejects null. On reload the empty string is assigned back, so null
            // becomes "" after a save and load; for fps and colorspace this holds unless the text
            // is "disabled".
            if (ViennaConv.FFMPEG.subtitle != null)
            {
                root.Add(new XElement("Subtitle",
                                    new XAttribute("Value", ViennaConv.FFMPEG.subtitle),
                                    SubtitleName));
            }
            if (ViennaConv.FFMPEG.subtitle == null)
            {
                root.Add(new XElement("Subtitle",
                                    new XAttribute("Value", ""),
                                    SubtitleName));
            }
            if (ViennaConv.FFMPEG.colorspace != null)
            {
                root.Add(new XElement("Colorspace",
                                    new XAttribute("Value", ViennaConv.FFMPEG.colorspace),
                                    ColorspaceName));
            }
            if (ViennaConv.FFMPEG.colorspace == null)
            {
                root.Add(new XElement("Colorspace",
                                    new XAttribute("Value", ""),
                                    ColorspaceName));
            }
            if (ViennaConv.FFMPEG.fps != null)
            {
                root.Add(new XElement("FPS",
                                    new XAttribute("Value", ViennaConv.FFMPEG.fps),
                                    FPSName));
            }
            if (ViennaConv.FFMPEG.fps == null)
            {
                root.Add(new XElement("FPS",
                                    new XAttribute("Value", ""),
                                    FPSName));
            }
            // Flags are written as lowercase true or false, which the loaders turn back into bools
            // with bool.Parse.
            if (ViennaConv.FFMPEG.copyvideocodecs == true)
            {
                root.Add(new XElement("CopyVCodecs", "true"));
            }
            else
            {
                root.Add(new XElement("CopyVCodecs", "false"));
            }
            if (ViennaConv.FFMPEG.copyaudiocodecs == true)
            {
                root.Add(new XElement("CopyACodecs", "true"));
            }
            else
            {
                root.Add(new XElement("CopyACodecs", "false"));
            }
            if (ViennaConv.FFMPEG.disable_video == true)
            {
                root.Add(new XElement("OnlyAudio", "true"));
            }
            else
            {
                root.Add(new XElement("OnlyAudio", "false"));
            }
            if (ViennaConv.FFMPEG.disable_audio == true)
            {
                root.Add(new XElement("DisableAudio", "true"));
            }
            else
            {
                root.Add(new XElement("DisableAudio", "false"));
            }
            if (ViennaConv.FFMPEG.idv3 == true)
            {
                root.Add(new XElement("IDv3", "true"));
            }
            else
            {
                root.Add(new XElement("IDv3", "false"));
            }
            // Only the exact string "0x0 ", with its trailing space, produces "false". Any other
            // videoaspect, including "0x0" without the space, is copied as is.
            if (ViennaConv.FFMPEG.videoaspect != "0x0 ")
            {
                root.Add(new XElement("CustomResolution", ViennaConv.FFMPEG.videoaspect));
            }
            else
            {
                root.Add(new XElement("CustomResolution", "false"));
            }
            return root;
        }

        /// <summary>
        /// Saves the current settings to Configs\lastpreset.xml, but only when the ini key
        /// Settings/LastPreset is exactly "true". The file is first created or overwritten holding
        /// just an empty FFMpegPresets root. It is then reloaded with XDocument so the
        /// CustomSettings element from SettingsElement can be added under it, matching the paths
        /// LastPresetsLoad reads.
        /// </summary>
        public static void LastPresetSave(Image PresetIcon, string presetstext)
        {
            if (ini.IniReadValue("Settings", "LastPreset") == "true")
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.OmitXmlDeclaration = false;
                settings.Encoding = Encoding.UTF8;
                XmlWriter writer = XmlWriter.Create(RootPath + "\\Configs\\lastpreset.xml", settings);

                writer.WriteStartDocument();
                writer.WriteStartElement("FFMpegPresets");

                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Closing flushes the writer, so the reload below sees the finished root element.
                writer.Close();

                XDocument element = XDocument.Load(RootPath + "\\Configs\\lastpreset.xml");

                XElement root = SettingsElement("CustomSettings", PresetIcon, presetstext);

                element.Element("FFMpegPresets").Add(root);
                element.Save(RootPath + "\\Configs\\lastpreset.xml");

                // Both FFMPEG calls run only after the save and only when the flag is on; with
                // LastPreset off this method does nothing at all.
                ViennaConv.FFMpegStop.StopAllFFMPEG();
                ViennaConv.FFMPEG.Close();
            }
        }
    }
}
