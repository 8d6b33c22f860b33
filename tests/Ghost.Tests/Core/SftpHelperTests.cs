/*
 * Drives the static SFTPHelper through one session against an SSH server on port 2222. The session
 * creates a folder, uploads, renames, lists, downloads and deletes. The helper holds the
 * connection as static state, so Connect comes first and Disconnect runs in finally even when an
 * assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    /// <summary>Against the sshd of .ci/servers.sh.</summary>
    public class SftpHelperTests
    {
        /// <summary>
        /// Each test instance gets its own remote folder name, so runs don't meet on the server.
        /// </summary>
        private readonly string _remote = "/home/ghosttest/sftp-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// The local download folder is created when the instance is constructed, before any test
        /// runs.
        /// </summary>
        private readonly string _local = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void UploadListDownloadRenameDelete_OnOpenSsh()
        {
            SFTPHelper.Connect("127.0.0.1", "ghosttest", "ghosttest", 2222);
            try
            {
                SFTPHelper.CreateDirectory(_remote + "/sub");
                SFTPHelper.UploadFile(_remote + "/a.txt", new MemoryStream(Encoding.UTF8.GetBytes("merhaba")));
                SFTPHelper.RenameFile(_remote + "/a.txt", _remote + "/b.txt");
                // The listing includes the "." and ".." entries. Ordinal sorting makes the order
                // fixed before comparing.
                Assert.Equal(new[] { ".", "..", "b.txt", "sub" }, SFTPHelper.GetListFolder(_remote).Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));

                // The download keeps the remote file name inside the local folder, which is why
                // b.txt is read from there.
                SFTPHelper.DownloadFiles(_local, new List<string> { _remote + "/b.txt" });
                Assert.Equal("merhaba", File.ReadAllText(Path.Combine(_local, "b.txt")));

                SFTPHelper.DeleteFiles(new List<string> { _remote + "/b.txt" });
                // The subfolder is removed first, so the parent folder is empty when it is
                // deleted.
                SFTPHelper.DeleteDirectory(_remote + "/sub");
                SFTPHelper.DeleteDirectory(_remote);
                Assert.False(SFTPHelper.Exists(_remote));
            }
            finally
            {
                SFTPHelper.Disconnect();
            }
        }
    }
}
