/*
 * Tests the Upload helpers, AgentService.postFileToServer and httpdownload.GetFile. The HTTP tests
 * use Peer, an HttpListener on a free loopback port that serves one request and gives the test the
 * request's content type and body through a Task. The signed-URL test rebuilds the MD5 sign from
 * the private SignKey, read by reflection. The pack test creates its own log file and zip in the
 * shared logs and cache folders and removes them afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RalroRa.Services;
using RalroRa.Tests.HexCommon;
using RalroRa.Utils;
using Xunit;

namespace RalroRa.Tests.RalroRa
{
    // PackLogsFiles zips the shared logs folder that log4net writes to: run it alone.
    [CollectionDefinition("logs folder", DisableParallelization = true)]
    public class LogsFolderCollection { }

    [Collection("logs folder")]
    public class UploadTests
    {
        [Fact]
        public void UmsUploadUrlCarriesAccountTimestampAndMd5Sign()
        {
            string url = Upload.GetUmsUploadURL("1001_log.zip");

            // The URL must be UMSSite, then the account 1001 from the file name's prefix, then a
            // 32-character lowercase hex sign, then a time_stamp in seconds.
            Match m = Regex.Match(url, "^" + Regex.Escape(Upload.UMSSite) + @"/v1/app/neehua/upload/1001/([0-9a-f]{32})\?time_stamp=(\d+)$");
            Assert.True(m.Success, url);
            long ts = long.Parse(m.Groups[2].Value);
            // Allows 5 s between building the URL and this check.
            Assert.InRange(ts - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
            string key = (string)typeof(Upload).GetField("SignKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The sign is the MD5 of account, key and timestamp joined in that order, compared as
            // lowercase hex without dashes.
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("1001" + key + m.Groups[2].Value));
            Assert.Equal(BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant(), m.Groups[1].Value);
        }

        [Fact]
        public void PackLogsFilesZipsLogsFolderIntoCache()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string logs = Path.Combine(baseDir, "logs"), cache = Path.Combine(baseDir, "cache");
            // Remembered so that the finally block deletes only folders this test created.
            bool hadLogs = Directory.Exists(logs), hadCache = Directory.Exists(cache);
            string id = Guid.NewGuid().ToString("N"), log = Path.Combine(logs, id + ".log");
            string expected = Path.Combine(cache, "1001_" + id + ".zip");
            Directory.CreateDirectory(logs);
            File.WriteAllText(log, "report " + id);
            try
            {
                // The zip is named after the argument and placed under cache.
                Assert.Equal(expected, Upload.PackLogsFiles("1001_" + id + ".zip"));
                using (TempDir dir = new TempDir())
                {
                    ZipFile.ExtractToDirectory(expected, dir.Path);
                    Assert.Equal("report " + id, File.ReadAllText(dir.File(id + ".log")));
                }
            }
            finally
            {
                Quietly(() => File.Delete(log));
                Quietly(() => File.Delete(expected));
                if (!hadCache) Quietly(() => Directory.Delete(cache));
                if (!hadLogs) Quietly(() => Directory.Delete(logs));
            }
        }

        [Fact]
        public void PostFileToServerSendsTheFileAsOneMultipartPart()
        {
            byte[] content = new byte[3000];
            // Seed 7 gives the same bytes on every run, and random bytes can contain CR, LF and
            // dashes that the boundary split must not break on.
            new Random(7).NextBytes(content);
            using (TempDir dir = new TempDir())
            using (Peer peer = new Peer("ok"))
            {
                File.WriteAllBytes(dir.File("1001_log.zip"), content);
                Upload.PostFileToServer(peer.Url + "v1/upload", dir.File("1001_log.zip"));

                Assert.True(peer.Request.Wait(TimeSpan.FromSeconds(20)));
                string contentType = peer.Request.Result.Item1;
                // ISO-8859-1 maps each byte to one char and back, so the binary content survives
                // the string handling.
                string body = Encoding.GetEncoding("ISO-8859-1").GetString(peer.Request.Result.Item2);
                // RFC 2046: delimiter = CRLF "--" boundary; the close delimiter adds "--".
                Match b = Regex.Match(contentType, @"^multipart/form-data;\s*boundary\s*=\s*""?([^"";]+)""?$");
                Assert.True(b.Success, contentType);
                // The leading CRLF lets the first delimiter match like the others. Three pieces
                // mean an empty preamble, one part, and the close delimiter's trailing '--'.
                string[] parts = ("\r\n" + body).Split(new[] { "\r\n--" + b.Groups[1].Value }, StringSplitOptions.None);
                Assert.Equal(3, parts.Length);
                Assert.Equal("", parts[0]);
                Assert.StartsWith("--", parts[2]);
                // The part headers end at the first blank line: if it starts at index 120, the
                // file bytes start at 124.
                int end = parts[1].IndexOf("\r\n\r\n", StringComparison.Ordinal);
                Assert.Contains("filename=\"1001_log.zip\"", parts[1].Substring(0, end));
                // The client ends the file with a CRLF of its own before the closing delimiter.
                Assert.Equal(content, Encoding.GetEncoding("ISO-8859-1").GetBytes(parts[1].Substring(end + 4, content.Length)));
                Assert.Equal("\r\n", parts[1].Substring(end + 4 + content.Length));
            }
        }

        [Fact]
        public void AgentPostFileToServerReturnsTheReplyOrEmptyForAnUnreadableFile()
        {
            using (TempDir dir = new TempDir())
            using (Peer peer = new Peer("{\"code\": 0, \"text\": \"hello\"}"))
            {
                File.WriteAllBytes(dir.File("rec.wav"), new byte[] { 1, 2, 3 });
                // A missing file gives an empty string, and the one-request Peer is still free to
                // answer the second call.
                Assert.Equal("", AgentService.postFileToServer(peer.Url, dir.File("missing.wav")));
                Assert.Equal("{\"code\": 0, \"text\": \"hello\"}", AgentService.postFileToServer(peer.Url + "conference/ist/upload", dir.File("rec.wav")));
                Assert.True(peer.Request.Wait(TimeSpan.FromSeconds(20)));
            }
        }

        [Fact]
        public void GetFileIsTrueOnlyWhenAServerAnswers()
        {
            using (Peer peer = new Peer("web"))
            {
                // Any reply counts as success, even a body that is not an archive.
                Assert.True(httpdownload.GetFile(peer.Url + "web.tar.gz"));
                Assert.True(peer.Request.Wait(TimeSpan.FromSeconds(20)));
            }
            // Nothing listens on a port just found free, so the connection fails and GetFile
            // returns false rather than throwing.
            Assert.False(httpdownload.GetFile("http://127.0.0.1:" + Peer.FreePort() + "/web.tar.gz"));
        }

        /// <summary>
        /// IOException is ignored, so a locked file or a non-empty folder left by other tests does
        /// not fail the clean-up.
        /// </summary>
        static void Quietly(Action delete)
        {
            try { delete(); } catch (IOException) { }
        }

        /// <summary>An HttpListener on 127.0.0.1 that takes one request and replies with the given text.</summary>
        sealed class Peer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// HttpListener prefixes must end with a slash.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
            public readonly Task<Tuple<string, byte[]>> Request;

            public Peer(string reply)
            {
                listener.Prefixes.Add(Url);
                listener.Start();
                Request = Task.Run(() =>
                {
                    // GetContext blocks this background task until the single request arrives.
                    HttpListenerContext ctx = listener.GetContext();
                    try
                    {
                        MemoryStream body = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(body);
                        return Tuple.Create(ctx.Request.ContentType, body.ToArray());
                    }
                    finally
                    {
                        // The reply is written in finally, so the client is answered even if
                        // reading the body throws.
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public static int FreePort()
            {
                // Port 0 has the OS pick a free port, and the listener is stopped at once so that
                // Peer can bind it.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }

            public void Dispose()
            {
                // Closing the listener makes a GetContext that is still waiting throw, so the task
                // ends even if no request came.
                listener.Close();
            }
        }
    }
}
