/*
 * Turns a video file into a DVD. ffmpeg converts it to a DVD-format VOB, and dvdauthor builds a
 * DVD folder from that VOB and writes its table of contents. Then either mkisofs makes an ISO
 * image at Target or, with BurnDVD, dvdauthor writes the title to the drive named by Target. Each
 * step is a separate process started from the Exited handler of the step before, so DVDEncoding
 * only starts the chain and returns at once. Settings and results are public static fields shared
 * by all instances, while VobFile and DVDFolder carry paths between handlers, so one instance must
 * run the whole chain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ViennaConv
{
    public class DVDCreate
    {
        /// <summary>
        /// Latest non-empty line printed by ffmpeg, which FFInfo parses.
        /// </summary>
        string VobEncodeMSG = "";
        /// <summary>
        /// Holds a single double quote, used to wrap paths in the tool command lines.
        /// </summary>
        string macska = "\"";
        string VobFile = "";
        string DVDFolder = "";

        /// <summary>
        /// Temp folder, ending in a separator. The vienna-encoder folder below it receives the
        /// tools' error logs and gates the parsing in FFInfo.
        /// </summary>
        public static string temp = Path.GetTempPath();
        public static string windir = Environment.GetEnvironmentVariable("WINDIR");
        public static string programfiles = Environment.GetEnvironmentVariable("PROGRAMFILES");
        public static string allusers = Environment.GetEnvironmentVariable("USERPROFILE");
        public static string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        public static string system = Environment.GetFolderPath(Environment.SpecialFolder.System);

        /// <summary>
        /// Folder of the running assembly. The authoring and image tools are expected beside it,
        /// with dvdauthor in a DVDAuthor subfolder.
        /// </summary>
        private static string RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public static string DVDAuthorPath = RootPath + "\\DVDAuthor\\dvdauthor.exe";
        public static string mkisoPath = RootPath + "\\mkisofs.exe";

        /// <summary>
        /// When true the last step writes to the drive in Target. When false it makes an ISO file
        /// at Target.
        /// </summary>
        public static bool BurnDVD = false;
        public static int WriteSpeed = 4;

        /// <summary>
        /// Hides the console windows of the tool processes; the table-of-contents step is hidden in
        /// any case.
        /// </summary>
        public static bool HideCMD = true;

        /// <summary>
        /// Set to "0%" when encoding starts and to "100%" when the burn or image step ends; this
        /// class writes no value in between.
        /// </summary>
        public static string Progress = null;
        /// <summary>
        /// First hh:mm:ss on the latest tool line containing "time=", e.g. "00:01:23" from
        /// "time=00:01:23.45". It is empty when the line has none.
        /// </summary>
        public static string dvdLenght = null;
        public static string DvdFileSize = null;
        /// <summary>
        /// Prefix of ffmpeg's -target value and dvdauthor's --video value, such as "pal".
        /// </summary>
        public static string DvdStandard = null;
        /// <summary>The ISO file to make, or with BurnDVD the drive to write to.</summary>
        public static string Target = "";

        /// <summary>
        /// Ensures the vienna-encoder folder exists before the tools log there and before FFInfo
        /// checks it.
        /// </summary>
        static void TempFolderCreate()
        {
            if (!Directory.Exists(temp + "\\vienna-encoder"))
            {
                Directory.CreateDirectory(temp + "\\vienna-encoder");
            }
        }

        public void DVDEncoding(string inputFile, string DVDVOBOutput)
        {
            if (DvdStandard == null || DvdStandard == "")
            {
                // Concatenation treats null as empty, so both cases end as "pal".
                DvdStandard += "pal";
            }
            TempFolderCreate();
            VobFile = DVDVOBOutput;
            Progress = "0%";

            Process videovobprocess = new Process();
            videovobprocess.StartInfo.FileName = FFMPEG.ffmpegPath;
            videovobprocess.StartInfo.WorkingDirectory = Path.GetDirectoryName(FFMPEG.ffmpegPath);
            // For example DvdStandard "ntsc" gives -target ntsc-dvd. -y lets ffmpeg overwrite an
            // existing VOB without asking.
            videovobprocess.StartInfo.Arguments = "-y -i \"" + inputFile + "\"  -target " + DvdStandard + "-dvd -aspect 16:9 -ac 2 \"" + DVDVOBOutput + "\"";
            if (HideCMD == true)
            {
                videovobprocess.StartInfo.CreateNoWindow = true;
                videovobprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            videovobprocess.StartInfo.UseShellExecute = false;
            // Without this, the Exited handler that starts the authoring step is never raised.
            videovobprocess.EnableRaisingEvents = true;
            videovobprocess.StartInfo.RedirectStandardOutput = true;
            videovobprocess.StartInfo.RedirectStandardError = true;
            // ffmpeg writes its status lines to standard error, so both streams feed the same
            // parser.
            videovobprocess.OutputDataReceived += new DataReceivedEventHandler(vob_DataReceived);
            videovobprocess.ErrorDataReceived += new DataReceivedEventHandler(vob_DataReceived);
            videovobprocess.Exited += new EventHandler(VideoVob_Exited);
            videovobprocess.Start();
            // Asynchronous reading must begin after Start. Lines then arrive on pool threads after
            // this method has returned.
            videovobprocess.BeginOutputReadLine();
            videovobprocess.BeginErrorReadLine();
        }

        /// <summary>
        /// Сообщения с консоли
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void vob_DataReceived(object sender, DataReceivedEventArgs e)
        {
            String data = e.Data;
            // The end of each stream arrives as a null line, which is skipped.
            if (!String.IsNullOrEmpty(data))
            {
                VobEncodeMSG = data;
                FFInfo();
            }
        }

        /// <summary>
        /// The DVD folder is made next to the VOB, under the VOB's name.
        /// </summary>
        private void VideoVob_Exited(object sender, EventArgs e)
        {
            // For example C:\v\movie.vob yields the folder C:\v\movie.
            DVDCreateing(VobFile, Path.Combine(Path.GetDirectoryName(VobFile), Path.GetFileNameWithoutExtension(VobFile)));
        }

        private void FFInfo()
        {
            // Progress is parsed only while the vienna-encoder temp folder exists.
            if (Directory.Exists(DVDCreate.temp + "\\vienna-encoder"))
            {
                string InfoData = "";
                if (VobEncodeMSG != "")
                {
                    InfoData = VobEncodeMSG;
                    // Only status lines with "time=" carry a time and a size.
                    if (InfoData.Contains("time="))
                    {
                        string textchr = @"\d{2}:\d{2}:\d{2}";
                        Regex Rxtime = new Regex(textchr, RegexOptions.IgnoreCase);
                        Match Rxtm = Rxtime.Match(InfoData);
                        String Rxtl = Rxtm.ToString();
                        dvdLenght = Rxtl;

                        string textchr2 = @"\d{1,8}kB";
                        Regex RxSizeF = new Regex(textchr2, RegexOptions.IgnoreCase);
                        Match RxSzie = RxSizeF.Match(InfoData);
                        String FSize = RxSzie.ToString();
                        // Splitting "12345kB" on spaces, commas and the letters k and B leaves
                        // "12345" as the first piece.
                        string[] FileSizeS = System.Text.RegularExpressions.Regex.Split(FSize, @"[\s,kB]+");

                        // Example: 12345 / 1024 = 12.056 MB. A line with "time=" but no "kB"
                        // figure counts as 0 kB.
                        double trsize = (FSize == "" ? 0 : Double.Parse(FileSizeS[0])) / 1024;
                        DvdFileSize = String.Format("{0:0.000}", trsize) + " MB";
                    }
                }
            }
        }

        public void DVDCreateing(string inputFile, string DVDOutput)
        {
            TempFolderCreate();
            // Kept for DVDDecode_Exited, which writes the table of contents and the image from
            // this folder.
            DVDFolder = DVDOutput;
            // dvdauthor -t adds a title set to what the folder holds: a new DVD starts empty.
            if (Directory.Exists(DVDOutput))
            {
                Directory.Delete(DVDOutput, true);
            }
            String VobFrame = "";
            // With no standard set, --video is left out of the command.
            if (DvdStandard != null && DvdStandard != "")
            {
                VobFrame = "--video="+ DvdStandard + " ";
            }

            Process dvdprocess = new Process();

            dvdprocess.StartInfo.FileName = DVDAuthorPath;
            dvdprocess.StartInfo.WorkingDirectory = Path.GetDirectoryName(DVDAuthorPath);
            // Example: -t -o "C:\v\movie" --video=pal -f "C:\v\movie.vob" adds the VOB as one
            // title set.
            dvdprocess.StartInfo.Arguments = "-t -o \"" + DVDOutput + "\" "+VobFrame+"-f " + macska + inputFile + macska;
            if (HideCMD == true)
            {
                dvdprocess.StartInfo.CreateNoWindow = true;
                dvdprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            dvdprocess.EnableRaisingEvents = true;
            dvdprocess.Exited += new EventHandler(DVDDecode_Exited);
            dvdprocess.StartInfo.UseShellExecute = false;
            dvdprocess.StartInfo.RedirectStandardOutput = true;
            dvdprocess.StartInfo.RedirectStandardError = true;
            dvdprocess.OutputDataReceived += new DataReceivedEventHandler(dvdencode_DataReceived);
            dvdprocess.ErrorDataReceived += new DataReceivedEventHandler(dvdencode_DataReceived);
            dvdprocess.Start();
            dvdprocess.BeginOutputReadLine();
            dvdprocess.BeginErrorReadLine();
        }

        /// <summary>
        /// Сообщения с консоли
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void dvdencode_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Parses dvdauthor's lines like FFInfo does, but straight from the line and without
            // the temp-folder check. It writes the same shared dvdLenght and DvdFileSize.
            String data = e.Data;
            if (!String.IsNullOrEmpty(data))
            {
                string InfoData = data;
                if (InfoData.Contains("time="))
                {
                    string textchr = @"\d{2}:\d{2}:\d{2}";
                    Regex Rxtime = new Regex(textchr, RegexOptions.IgnoreCase);
                    Match Rxtm = Rxtime.Match(InfoData);
                    String Rxtl = Rxtm.ToString();
                    dvdLenght = Rxtl;

                    string textchr2 = @"\d{1,8}kB";
                    Regex RxSizeF = new Regex(textchr2, RegexOptions.IgnoreCase);
                    Match RxSzie = RxSizeF.Match(InfoData);
                    String FSize = RxSzie.ToString();
                    string[] FileSizeS = System.Text.RegularExpressions.Regex.Split(FSize, @"[\s,kB]+");

                    double trsize = (FSize == "" ? 0 : Double.Parse(FileSizeS[0])) / 1024;
                    DvdFileSize = String.Format("{0:0.000}", trsize) + " MB";
                }
            }
        }

        private void DVDDecode_Exited(object sender, EventArgs e)
        {
            // TableOfContents waits for its process, so the burn or image step starts only after
            // it finishes.
            TableOfContents(DVDFolder);
            if (BurnDVD == true)
            {
                // The authoring tool writes the title from the VOB straight to the drive. A drive
                // is named like "D:\", whose backslash would escape the quote after it: "D:\." is
                // the same folder.
                BurningDVD(Path.Combine(Target, "."), VobFile);
            }
            else
            {
                // The image is built from the finished DVD folder and written to the path in
                // Target.
                ISOCreate(DVDFolder, Target);
            }
        }

        /// <summary>
        /// Writes the DVD's table of contents (VIDEO_TS.IFO) into a folder that holds its titles,
        /// which players and the image tool need.
        /// </summary>
        private void TableOfContents(string DVDFiles)
        {
            Process tocprocess = new Process();
            tocprocess.StartInfo.FileName = DVDAuthorPath;
            tocprocess.StartInfo.WorkingDirectory = Path.GetDirectoryName(DVDAuthorPath);
            // Example: -o "C:\v\movie" -T writes the table of contents for the titles already in
            // that folder.
            tocprocess.StartInfo.Arguments = "-o " + macska + DVDFiles + macska + " -T";
            // The table of contents takes its standard from the environment, not from --video.
            tocprocess.StartInfo.EnvironmentVariables["VIDEO_FORMAT"] = DvdStandard;
            tocprocess.StartInfo.CreateNoWindow = true;
            tocprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Setting EnvironmentVariables requires UseShellExecute to be false.
            tocprocess.StartInfo.UseShellExecute = false;
            tocprocess.Start();
            // Blocks the calling handler's thread until the table of contents exists, so later
            // steps see a complete folder.
            tocprocess.WaitForExit();
        }

        private void BurningDVD(string DVDFiles, string DVDDrive)
        {
            Process burnprocess = new Process();

            burnprocess.StartInfo.FileName = "cmd.exe";
            burnprocess.StartInfo.WorkingDirectory = Path.GetDirectoryName(DVDAuthorPath);
            // With /C, cmd strips the outermost quotes when the line starts with one, so the extra
            // leading and trailing quote keep the inner quoting intact. Example with Target D:\
            // gives "dvdauthor.exe" -t -o "D:\." -f "C:\v\movie.vob", with errors in DVDBurn.txt.
            // Since temp already ends in a separator, no separator is added.
            burnprocess.StartInfo.Arguments = "/C " + macska + macska + DVDAuthorPath + macska + " -t -o \"" + DVDFiles + "\" -f " + macska + DVDDrive + macska + " 2>\"" + temp + "vienna-encoder\\DVDBurn.txt\"" + macska;
            if (HideCMD == true)
            {
                burnprocess.StartInfo.CreateNoWindow = true;
                burnprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            burnprocess.EnableRaisingEvents = true;
            // Burn_Exited runs once cmd, and with it the authoring tool, has ended.
            burnprocess.Exited += new EventHandler(Burn_Exited);
            burnprocess.Start();
        }

        private void Burn_Exited(object sender, EventArgs e)
        {
            // The drive gets its table of contents only after the title is written, with the same
            // "." suffix as the burn step.
            TableOfContents(Path.Combine(Target, "."));
            Progress = "100%";
        }

        private void ISOCreate(string DVDFiles, string ISOOutput)
        {
            Process iscreate = new Process();
            iscreate.StartInfo.FileName = "cmd.exe";
            iscreate.StartInfo.WorkingDirectory = Path.GetDirectoryName(mkisoPath);
            // Same quoting as in BurningDVD. For example -dvd-video -o "C:\out.iso" "C:\v\movie",
            // with errors in DVDISO.txt.
            iscreate.StartInfo.Arguments = "/C " + macska + macska + mkisoPath + macska + " -dvd-video -o \"" + ISOOutput + "\" " + macska + DVDFiles + macska + " 2>\"" + temp + "vienna-encoder\\DVDISO.txt\"" + macska;
            if (HideCMD == true)
            {
                iscreate.StartInfo.CreateNoWindow = true;
                iscreate.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            iscreate.EnableRaisingEvents = true;
            iscreate.Exited += new EventHandler(ISO_Exited);
            iscreate.Start();
        }

        private void ISO_Exited(object sender, EventArgs e)
        {
            // When BurnDVD is false, the image step ends the chain.
            Progress = "100%";
        }
    }
}
