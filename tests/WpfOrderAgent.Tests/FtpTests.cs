/*
 * Checks FTP.Download against a local FTP server. A file on the server is copied into a fresh
 * temporary folder with its content intact. A missing file makes Download return false and leaves
 * no local file behind.
 */
using System;
using System.IO;
using Xunit;

namespace WpfOrderAgent.Tests
{
    public class FtpTests
    {
        [Fact]
        public void Download_fetches_a_present_file_and_leaves_nothing_for_a_missing_one()
        {
            using (var server = LocalServer.Ftp())
            {
                // A unique temporary folder per run, deleted in the finally block even if an
                // assertion fails.
                string local = Path.Combine(Path.GetTempPath(), "wot-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(local);
                try
                {
                    // Written straight into the served folder, so the server offers it without an
                    // upload.
                    File.WriteAllText(Path.Combine(server.Folder, "HPVersion.txt"), "v1.9.0");

                    // The update check passes the folder with a trailing backslash, the voucher check without.
                    Assert.True(new FTP().Download(local + "\\", "HPVersion.txt", ""));
                    Assert.Equal("v1.9.0", File.ReadAllText(Path.Combine(local, "HPVersion.txt")));

                    Assert.False(new FTP().Download(local, "Gutschein123", ""));
                    Assert.False(File.Exists(Path.Combine(local, "Gutschein123")));
                }
                finally
                {
                    Directory.Delete(local, true);
                }
            }
        }
    }
}
