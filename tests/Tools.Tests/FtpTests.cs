/*
 * Runs FtpUploadCom against a real FTP server. Each test instance writes a Python script to a
 * temporary root and starts pyftpdlib from it on a free loopback port, serving the shared folder,
 * then waits until the port accepts connections. Tests build a fresh client for each operation and
 * check both the strings the client returns and the bytes that land in shared or local. Dispose
 * stops the server and removes the root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WellaDor;
using Xunit;

namespace Tools.Tests
{
    /// <summary>FtpUploadCom as FTPclient calls it, against Debian's pyftpdlib on 127.0.0.1.</summary>
    public class FtpTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so no two servers ever share a folder; shared and local are
        /// created under it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
        readonly string shared, local;
        readonly string server;
        readonly Process ftpd;

        // pyftpdlib refuses SIZE in ASCII mode, the mode FtpWebRequest leaves SIZE in; IIS answers
        // it in either mode, and so does the test's server, except for files named unsized*.
        const string ftpdScript = @"import os, runpy, pyftpdlib.handlers as h
size = h.FTPHandler.ftp_SIZE
def ftp_SIZE(self, path):
    if os.path.basename(path).startswith('unsized'):
        return size(self, path)
    kept, self._current_type = self._current_type, 'i'
    try:
        size(self, path)
    finally:
        self._current_type = kept
h.FTPHandler.ftp_SIZE = ftp_SIZE
runpy.run_module('pyftpdlib', run_name='__main__')
";

        public FtpTests()
        {
            shared = Directory.CreateDirectory(Path.Combine(root, "shared")).FullName;
            local = Directory.CreateDirectory(Path.Combine(root, "local")).FullName;
            string script = Path.Combine(root, "ftpd.py");
            File.WriteAllText(script, ftpdScript);
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // server can bind that number itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = "127.0.0.1:" + port;
            // Arguments make pyftpdlib listen on loopback at that port, allow writes, serve shared
            // as its root and accept one user, the same credentials Client logs in with.
            ftpd = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                script + " -i 127.0.0.1 -p " + port + " -w -d " + shared + " -u tester -P s3cret")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            // Both redirected streams are read asynchronously and discarded, so the server never
            // blocks on a full output pipe.
            ftpd.BeginErrorReadLine();
            ftpd.BeginOutputReadLine();
            // Polls up to 100 times, 100 ms apart, about ten seconds in all; the first connection
            // that succeeds ends the constructor.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new Exception("the FTP server did not start");
        }

        public void Dispose()
        {
            ftpd.Kill();
            ftpd.WaitForExit();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// The password can be overridden to produce a rejected login.
        /// </summary>
        FtpUploadCom Client(string localFile = "", string password = "s3cret")
        {
            return new FtpUploadCom(localFile, server, "tester", password, false);
        }

        [Fact]
        public void FileIsUploadedListedDownloadedRenamedAndDeleted()
        {
            // 10000 bytes cycling through 0-250, so a dropped or misplaced chunk changes the
            // content.
            byte[] content = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();
            string source = Path.Combine(local, "data.bin");
            File.WriteAllBytes(source, content);

            // FTPclient.RunUploadFiles: the local path goes to the constructor and to Upload.
            var progress = new List<int>();
            FtpUploadCom uploader = Client(source);
            uploader.FtpProgress += (sender, e) => progress.Add(e.ActualPercentage);
            Assert.StartsWith("uploaded ok:", uploader.Upload(source));
            // The expected values match truncated percentages of 2048-byte steps: 2048 of 10000 is
            // 20.48, reported as 20, and 8192 gives 81.
            Assert.Equal(new[] { 20, 40, 61, 81, 100 }, progress);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(shared, "data.bin")));

            // With false the listing holds bare names; with true each entry is a detail line
            // carrying the size and ending with the name.
            Assert.Equal(new[] { "data.bin" }, Client().GetFilesDetailList(false));
            string details = Client().GetFilesDetailList(true).Single();
            Assert.Contains("10000", details);
            Assert.EndsWith("data.bin", details);

            // FTPclient.RunDownloadFiles: Download(downloadPath, name) writes downloadPath\name.
            string downloadPath = Path.Combine(local, "dl");
            progress.Clear();
            FtpUploadCom downloader = Client("data.bin");
            downloader.FtpProgressDownload += (sender, e) => progress.Add(e.ActualPercentage);
            Assert.StartsWith("downloaded ok:", downloader.Download(downloadPath, "data.bin"));
            Assert.True(progress.Count > 1);
            Assert.Equal(100, progress.Last());
            Assert.Equal(content, File.ReadAllBytes(downloadPath + "\\data.bin"));

            // Upload sends the file it is given, and a download whose size is unknown reports no
            // percentage outside 0-100.
            string other = Path.Combine(local, "unsized.bin");
            File.WriteAllBytes(other, content);
            // The constructor gets source but Upload gets other, and the server receives
            // unsized.bin, whose SIZE the script refuses, so the download below has no known
            // length.
            Assert.StartsWith("uploaded ok:", Client(source).Upload(other));
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(shared, "unsized.bin")));
            progress.Clear();
            downloader = Client("unsized.bin");
            downloader.FtpProgressDownload += (sender, e) => progress.Add(e.ActualPercentage);
            Assert.StartsWith("downloaded ok:", downloader.Download(downloadPath, "unsized.bin"));
            Assert.NotEmpty(progress);
            Assert.All(progress, percent => Assert.InRange(percent, 0, 100));
            // The second argument is true for a file and false for a directory, as the folder
            // deletion further down shows.
            Assert.Equal("file deleted", Client().DeleteFtpFile("unsized.bin", true));

            Assert.Equal("rename made", Client().Rename("data.bin", "renamed.bin"));
            Assert.Equal("directory made", Client().MakeDir("folder"));
            // Sorted because the listing order is not asserted.
            Assert.Equal(new[] { "folder", "renamed.bin" }, Client().GetFilesDetailList(false).OrderBy(n => n));

            Assert.Equal("file deleted", Client().DeleteFtpFile("renamed.bin", true));
            Assert.Equal("file deleted", Client().DeleteFtpFile("folder", false));
            Assert.Empty(Directory.GetFileSystemEntries(shared));
        }

        [Fact]
        public void FailuresComeBackAsTextAndLeaveNoFileOpen()
        {
            // A rejected login does not throw: the listing is a single entry carrying the server's
            // 530 reply, the FTP code for a login that was not accepted.
            string[] listing = Client(password: "wrong").GetFilesDetailList(false);
            Assert.Single(listing);
            Assert.Contains("530", listing[0]);
            // Rename also reports failure as a string with its own error prefix instead of an
            // exception.
            Assert.StartsWith("Error kk9:", Client(password: "wrong").Rename("a", "b"));

            // A failed download closes the local file it had created.
            Assert.StartsWith("missing.bin<---Error", Client("missing.bin").Download(local, "missing.bin"));
            // FileMode.Open fails if Download never created the file, and FileShare.None fails
            // while another handle still holds it, so getting through shows the file exists and
            // was closed.
            using (new FileStream(local + "\\missing.bin", FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }
    }
}
