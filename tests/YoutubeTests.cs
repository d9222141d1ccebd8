using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ViennaEncoderYoutube;
using Xunit;

namespace ViennaTests
{
    /// <summary>A web server on 127.0.0.1 with a clip, its thumbnail and a page that describes it.</summary>
    public sealed class WebSite : IDisposable
    {
        readonly Process server;
        public readonly string Url;

        public WebSite()
        {
            string root = Path.Combine(Media.Dir, "web");
            Directory.CreateDirectory(root);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            File.Copy(Media.Clip("site.mp4", 3), Path.Combine(root, "clip.mp4"), true);
            Media.Run("/usr/bin/ffmpeg", "-y -f lavfi -i testsrc=size=160x120 -frames:v 1 \"" + Path.Combine(root, "thumb.png") + "\"");
            File.WriteAllText(Path.Combine(root, "page.html"), "<html><head><title>Test Clip</title><script type=\"application/ld+json\">" +
                "{\"@context\":\"https://schema.org\",\"@type\":\"VideoObject\",\"name\":\"Test Clip\",\"duration\":\"PT3S\",\"uploadDate\":\"2026-01-01\"," +
                "\"thumbnailUrl\":\"" + Url + "thumb.png\",\"contentUrl\":\"" + Url + "clip.mp4\"}</script></head><body></body></html>");

            server = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            Media.Until(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });

            // Youtube starts the program by its name in quotes, which Mono looks up with the quotes.
            string bin = Path.Combine(Media.Dir, "bin");
            Directory.CreateDirectory(bin);
            Media.Run("/bin/ln", "-sf /usr/bin/yt-dlp '" + bin + "/\"yt-dlp\"'");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            Youtube.YoutubePath = "yt-dlp";
            Youtube.FFMpegPath = "/usr/bin";
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    public class YoutubeTests : IClassFixture<WebSite>
    {
        readonly WebSite site;

        public YoutubeTests(WebSite site)
        {
            this.site = site;
        }

        int Info(string url)
        {
            var done = new ManualResetEventSlim();
            int id = 0;
            var youtube = new Youtube();
            youtube.YouTubeInfoEnd += (s, e) => { id = e.Data; done.Set(); };
            youtube.VideoInfo(url);
            Media.Wait(done);
            return id;
        }

        [Fact]
        public void VideoInfo_ReadsNameDurationAndThumbnailOrTheError()
        {
            Youtube.IsThumbnail = true;
            string page = site.Url + "page.html";

            Assert.Equal(new[] { page, "Test Clip", "3", site.Url + "thumb.png" }, Youtube.Infodata[Info(page)]);
            Assert.Equal(new[] { site.Url + "missing.mp4" }, Youtube.Infodata[Info(site.Url + "missing.mp4")]);
        }

        [Fact]
        public void YoutubeVideoResInfo_ListsTheFormats()
        {
            Youtube.AviableFormats.Clear();
            new Youtube().YoutubeVideoResInfo(site.Url + "page.html");
            Media.Until(() => Youtube.AviableFormats.Any(line => line.StartsWith("mp4 ") && line.Contains("http")));
        }

        string Download(string folder)
        {
            string output = Path.Combine(Media.Dir, folder) + "/";
            var done = new ManualResetEventSlim();
            var youtube = new Youtube();
            youtube.YouTubeEnd += (s, e) => done.Set();
            youtube.YoutubeDownload(site.Url + "page.html", output);
            Media.Wait(done);
            return output + "Test Clip";
        }

        [Fact]
        public void YoutubeDownload_RecodesTakesTheAudioTheBestOrTheOriginal()
        {
            Youtube.OnlyAudio = false;
            Youtube.IsOriginal = false;
            Youtube.VideoFormat = Youtube.VideoFormats.MKV;
            Assert.Equal("h264,vorbis|3", Media.Probe(Download("recoded") + ".mkv"));

            Youtube.VideoFormat = Youtube.VideoFormats.BEST;
            Assert.Equal("h264,aac|3", Media.Probe(Download("best") + ".mp4"));

            Youtube.OnlyAudio = true;
            Youtube.AudioFormat = Youtube.AudioFormats.MP3;
            Assert.Equal("mp3|3", Media.Probe(Download("audio") + ".mp3"));

            Youtube.OnlyAudio = false;
            Youtube.IsOriginal = true;
            Assert.Equal("h264,aac|3", Media.Probe(Download("original") + ".mp4"));
            Youtube.IsOriginal = false;
        }
    }
}
