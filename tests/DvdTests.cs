/*
 * Builds DVDs from a short clip with dvdauthor and genisoimage through DVDCreate, whose options
 * and progress are static fields. Create sets the tool paths, clears Progress, starts DVDEncoding
 * and polls for up to 180 s until it reads "100%". With BurnDVD off, the DVD folder is written
 * beside the vob, named after it, and packed into the Target iso. With BurnDVD on, the folder goes
 * into the Target directory.
 */
using System.IO;
using ViennaConv;
using Xunit;

namespace ViennaTests
{
    public class DvdTests
    {
        static void Create(string source, string vob)
        {
            DVDCreate.DVDAuthorPath = "/usr/bin/dvdauthor";
            DVDCreate.mkisoPath = "/usr/bin/genisoimage";
            // Cleared so that a "100%" left by an earlier job cannot end the wait at once.
            DVDCreate.Progress = null;
            new DVDCreate().DVDEncoding(source, vob);
            Media.Until(() => DVDCreate.Progress == "100%", 180);
        }

        [Fact]
        public void DVDEncoding_MakesTheVobTheDvdFolderAndTheIsoImage()
        {
            Media.Reset();
            string iso = Path.Combine(Media.Dir, "disc.iso");
            DVDCreate.BurnDVD = false;
            DVDCreate.Target = iso;
            string source = Media.Clip("dvd.mkv", 2);

            Create(source, Path.Combine(Media.Dir, "disc.vob"));

            Assert.True(File.Exists(Path.Combine(Media.Dir, "disc", "VIDEO_TS", "VIDEO_TS.IFO")));
            Assert.Contains("VIDEO_TS.IFO", Media.Run("/usr/bin/isoinfo", "-f -i \"" + iso + "\""));
            Assert.NotNull(DVDCreate.DvdFileSize);

            // A second DVD of the same file holds the film once.
            Create(source, Path.Combine(Media.Dir, "disc.vob"));
            Assert.True(File.Exists(Path.Combine(Media.Dir, "disc", "VIDEO_TS", "VTS_01_1.VOB")));
            // Running again over the same folder leaves one title set, not a second VTS_02.
            Assert.False(File.Exists(Path.Combine(Media.Dir, "disc", "VIDEO_TS", "VTS_02_1.VOB")));
        }

        [Fact]
        public void DVDEncoding_BurnsToTheChosenDrive()
        {
            Media.Reset();
            string drive = Path.Combine(Media.Dir, "drive");
            string source = Media.Clip("burn.mkv", 2);
            Directory.CreateDirectory(drive);
            DVDCreate.BurnDVD = true;
            DVDCreate.Target = drive;
            try
            {
                Create(source, Path.Combine(Media.Dir, "burn.vob"));
                Assert.True(File.Exists(Path.Combine(drive, "VIDEO_TS", "VIDEO_TS.IFO")));
                Assert.True(File.Exists(Path.Combine(drive, "VIDEO_TS", "VTS_01_1.VOB")));

                // Windows names a drive like "D:\": its backslash must not escape the closing quote
                // (the job would never start). The stand-in cmd.exe's split drops it again.
                string named = Path.Combine(Media.Dir, "named");
                Directory.CreateDirectory(named);
                DVDCreate.Target = named + "\\";
                Create(source, Path.Combine(Media.Dir, "burn.vob"));
                // The job ran despite the trailing backslash and wrote into the named folder.
                Assert.True(File.Exists(Path.Combine(named, "VIDEO_TS", "VTS_01_1.VOB")));
            }
            finally
            {
                // Media.Reset does not touch DVDCreate, so burning is switched off here for the
                // other tests.
                DVDCreate.BurnDVD = false;
            }
        }
    }
}
