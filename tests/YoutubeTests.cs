/*
 * Runs the downloader wrapper against a local web server rather than a real video site. An xUnit
 * class fixture builds the site once, with a clip, a thumbnail and three pages, points the wrapper
 * at a yt-dlp link and kills the server at the end. Each test drives Youtube through its events
 * and static fields, waiting on an end event or polling shared state, so a changed setting is put
 * back before a later step depends on it.
 */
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
            // Binding to port 0 lets the system pick a free port; the listener stops at once so
            // the Python server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            File.Copy(Media.Clip("site.mp4", 3), Path.Combine(root, "clip.mp4"), true);
            Media.Run("/usr/bin/ffmpeg", "-y -f lavfi -i testsrc=size=160x120 -frames:v 1 \"" + Path.Combine(root, "thumb.png") + "\"");
            // The main page describes its clip only through schema.org JSON-LD, with a name, a
            // three-second duration and absolute thumbnail and content URLs.
            File.WriteAllText(Path.Combine(root, "page.html"), "<html><head><title>Test Clip</title><script type=\"application/ld+json\">" +
                "{\"@context\":\"https://schema.org\",\"@type\":\"VideoObject\",\"name\":\"Test Clip\",\"duration\":\"PT3S\",\"uploadDate\":\"2026-01-01\"," +
                "\"thumbnailUrl\":\"" + Url + "thumb.png\",\"contentUrl\":\"" + Url + "clip.mp4\"}</script></head><body></body></html>");
            File.WriteAllText(Path.Combine(root, "empty.html"), "<html><head><title>Nothing</title></head><body></body></html>");
            // This page gives the picture and video through Open Graph tags and no duration, which
            // the info test relies on.
            File.WriteAllText(Path.Combine(root, "og.html"), "<html><head><title>OG Clip</title><meta property=\"og:image\" content=\"" + Url + "thumb.png\">" +
                "<meta property=\"og:video\" content=\"" + Url + "clip.mp4\"></head><body></body></html>");

            server = Process.Start(new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 " + port) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Polls until a TCP connect succeeds, so no test queries the server before it listens.
            Media.Until(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });

            // Youtube starts the program by its name in quotes, which Mono looks up with the quotes.
            string bin = Path.Combine(Media.Dir, "bin");
            Directory.CreateDirectory(bin);
            // The link's own file name carries the double quotes, matching the name the wrapper
            // asks for.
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

    /// <summary>
    /// xUnit builds one WebSite for every test in this class and disposes it after the last one.
    /// </summary>
    public class YoutubeTests : IClassFixture<WebSite>
    {
        readonly WebSite site;

        public YoutubeTests(WebSite site)
        {
            this.site = site;
        }

        /// <summary>
        /// Returns the id carried by the info end event; the caller uses it as the key into the
        /// static Infodata table, and it is read only after the wait on the signal returns.
        /// </summary>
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

            // With thumbnails on, a full answer is the URL, the name, the duration in seconds and
            // the thumbnail URL.
            Assert.Equal(new[] { page, "Test Clip", "3", site.Url + "thumb.png" }, Youtube.Infodata[Info(page)]);
            // A missing file leaves only the URL in the answer.
            Assert.Equal(new[] { site.Url + "missing.mp4" }, Youtube.Infodata[Info(site.Url + "missing.mp4")]);
            // A warning and then an error (a page without a video) ends as an error.
            Assert.Equal(new[] { site.Url + "empty.html" }, Youtube.Infodata[Info(site.Url + "empty.html")]);
            // A warning, the name and the thumbnail, but no duration: no duration is left over from the query before.
            Assert.Equal(new[] { site.Url + "og.html", "OG Clip", "", site.Url + "thumb.png" }, Youtube.Infodata[Info(site.Url + "og.html")]);

            Youtube.IsThumbnail = false;
            Assert.Equal(new[] { page, "Test Clip", "3" }, Youtube.Infodata[Info(page)]);

            // A downloader that cannot start still ends the query, with the URL alone.
            Youtube.YoutubePath = "no-such-downloader";
            try
            {
                Assert.Equal(new[] { page }, Youtube.Infodata[Info(page)]);
            }
            finally
            {
                // The downloader path is static, so the real one is put back even if the assertion
                // throws.
                Youtube.YoutubePath = "yt-dlp";
            }
        }

        [Fact]
        public void YoutubeVideoResInfo_ListsTheFormats()
        {
            var youtube = new Youtube();
            for (int query = 0; query < 2; query++)
            {
                // Clearing first makes each round count only lines from its own query.
                Youtube.AviableFormats.Clear();
                youtube.YoutubeVideoResInfo(site.Url + "page.html");
                // Waits for an mp4 line with a URL, then the sleep below gives later lines a
                // second to arrive before they are counted.
                Media.Until(() => Youtube.AviableFormats.Any(line => line.StartsWith("mp4 ") && line.Contains("http")));
                Thread.Sleep(1000);
                // The second query lists its own formats alone.
                Assert.Single(Youtube.AviableFormats, line => line.StartsWith("mp4 "));
            }
        }

        string Download(string folder, string page = "page.html")
        {
            // The wrapper gets the folder with a trailing slash; the returned path is the folder
            // plus the page's title, and callers add the extension.
            string output = Path.Combine(Media.Dir, folder) + "/";
            var done = new ManualResetEventSlim();
            var youtube = new Youtube();
            youtube.YouTubeEnd += (s, e) => done.Set();
            youtube.YoutubeDownload(site.Url + page, output);
            Media.Wait(done);
            // The end message is set right after the end event.
            Media.Until(() => Youtube.YoutubeConvertMSG[Youtube.YTDownID] == "Kész!" || Youtube.YoutubeConvertMSG[Youtube.YTDownID] == "Hiba!");
            return output + "Test Clip";
        }

        [Fact]
        public void YoutubeDownload_RecodesTakesTheAudioTheBestOrTheOriginal()
        {
            Youtube.OnlyAudio = false;
            Youtube.IsOriginal = false;
            Youtube.VideoFormat = Youtube.VideoFormats.MKV;
            // As the asserted strings show, Probe gives the codecs and the duration; recoding to
            // MKV yields h264 video with vorbis audio.
            Assert.Equal("h264,vorbis|3", Media.Probe(Download("recoded") + ".mkv"));
            // The last progress line, "100.0%", counts as done.
            Assert.Equal(100, Youtube.YTProgress[Youtube.YTDownID]);
            Assert.Equal("Kész!", Youtube.YoutubeConvertMSG[Youtube.YTDownID]);

            Youtube.VideoFormat = Youtube.VideoFormats.BEST;
            // BEST keeps the clip as served, h264 and aac in MP4.
            Assert.Equal("h264,aac|3", Media.Probe(Download("best") + ".mp4"));

            Youtube.OnlyAudio = true;
            Youtube.AudioFormat = Youtube.AudioFormats.MP3;
            Assert.Equal("mp3|3", Media.Probe(Download("audio") + ".mp3"));

            // Audio alone cleared the video format: the next video is saved as served.
            Youtube.OnlyAudio = false;
            Assert.Equal("h264,aac|3", Media.Probe(Download("after-audio") + ".mp4"));

            Youtube.OnlyAudio = false;
            Youtube.IsOriginal = true;
            // Original mode also keeps the served MP4; the flag is cleared afterwards because
            // later steps and tests share it.
            Assert.Equal("h264,aac|3", Media.Probe(Download("original") + ".mp4"));
            Youtube.IsOriginal = false;
        }

        [Fact]
        public void YoutubeDownload_AFailureIsShownAsAnError()
        {
            // A URL with nothing behind it ends the download with the error message.
            Download("failed", "missing.mp4");
            Assert.Equal("Hiba!", Youtube.YoutubeConvertMSG[Youtube.YTDownID]);

            // A downloader that cannot start gives no id.
            Youtube.YoutubePath = "no-such-downloader";
            try
            {
                new Youtube().YoutubeDownload(site.Url + "page.html", Media.Dir + "/");
            }
            finally
            {
                Youtube.YoutubePath = "yt-dlp";
            }
            // With the downloader unable to start, the current id reads 0.
            Assert.Equal(0, Youtube.YTDownID);
        }
    }
}
