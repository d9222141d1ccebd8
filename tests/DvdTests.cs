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

            Create(Media.Clip("dvd.mkv", 2), Path.Combine(Media.Dir, "disc.vob"));

            Assert.True(File.Exists(Path.Combine(Media.Dir, "disc", "VIDEO_TS", "VIDEO_TS.IFO")));
            Assert.Contains("VIDEO_TS.IFO", Media.Run("/usr/bin/isoinfo", "-f -i \"" + iso + "\""));
            Assert.NotNull(DVDCreate.DvdFileSize);
        }

        [Fact]
        public void DVDEncoding_BurnsToTheChosenDrive()
        {
            Media.Reset();
            string drive = Path.Combine(Media.Dir, "drive");
            DVDCreate.BurnDVD = true;
            DVDCreate.Target = drive;

            Create(Media.Clip("burn.mkv", 2), Path.Combine(Media.Dir, "burn.vob"));
            DVDCreate.BurnDVD = false;

            Assert.True(File.Exists(Path.Combine(drive, "VIDEO_TS", "VIDEO_TS.IFO")));
            Assert.True(File.Exists(Path.Combine(drive, "VIDEO_TS", "VTS_01_1.VOB")));
        }
    }
}
