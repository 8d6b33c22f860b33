/*
 * Wraps one SSH.NET SftpClient held in a static field, so every method works on the connection
 * opened by the most recent Connect or ConnectWithPrivateKey call. Calls must come after a connect
 * and before Disconnect, and all callers share that single session. Upload and download helpers
 * copy single files, file lists or whole directory trees, recursing into subfolders.
 * CreateDirectory builds a nested remote path one segment at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace Ghost.Core.Helpers
{
    public static class SFTPHelper
    {
        private static SftpClient _ftpClient;
        /// <summary>
        /// Checked by Dispose, so the client is disposed only while this is false.
        /// </summary>
        private static bool _disposed;

        public static void Connect(string host, string userName, string password, int port)
        {
            _ftpClient = new SftpClient(host, port, userName, password);
            _ftpClient.Connect();
        }

        /// <summary>
        /// Builds a ConnectionInfo carrying both a password method and a private-key method; the
        /// key file is opened with the given passphrase.
        /// </summary>
        public static void ConnectWithPrivateKey(string host, string userName, string password, int port, string privatePath, string privateKeyPassPhrase)
        {
            var privateFile = new PrivateKeyFile(privatePath, privateKeyPassPhrase);
            var keyFiles = new[] { privateFile };
            _ftpClient = new SftpClient(new ConnectionInfo(host, port, userName, new PasswordAuthenticationMethod(userName, password), new PrivateKeyAuthenticationMethod(userName, keyFiles)));
            _ftpClient.Connect();
        }

        /// <summary>
        /// Disconnects, then disposes the shared client through Dispose.
        /// </summary>
        public static void Disconnect()
        {
            _ftpClient.Disconnect();
            Dispose();
        }

        public static bool Exists(string path)
        {
            return _ftpClient.Exists(path);
        }

        public static void DownloadFiles(string localPath, List<string> remoteFilePaths)
        {
            foreach (var remoteFilePath in remoteFilePaths)
            {
                // Each file is saved under localPath with only its remote file name, so two remote
                // paths ending in the same name write the same local file. File.Create truncates
                // any existing file.
                using (var file = File.Create(Path.Combine(localPath + "/" + Path.GetFileName(remoteFilePath))))
                {
                    _ftpClient.DownloadFile(remoteFilePath, file);
                }
            }
        }

        public static void DownloadDirectory(string localPath, string remotePath)
        {
            Directory.CreateDirectory(localPath);

            var files = _ftpClient.ListDirectory(remotePath);
            foreach (var file in files)
            {
                // Listings include the . and .. entries, and skipping them keeps the recursion
                // from revisiting the same or the parent folder.
                if (file.Name != "." && file.Name != "..")
                {
                    var sourceFilePath = remotePath + "/" + file.Name;
                    var destinationFilePath = Path.Combine(localPath, file.Name);

                    if (file.IsDirectory)
                    {
                        // The recursive call creates the local subfolder first, through
                        // CreateDirectory at its top.
                        DownloadDirectory(destinationFilePath, sourceFilePath);
                    }
                    else
                    {
                        using (Stream fileStream = File.Create(destinationFilePath))
                        {
                            _ftpClient.DownloadFile(sourceFilePath, fileStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes ownership of stream, which is disposed when the upload ends, even if the upload
        /// throws.
        /// </summary>
        public static void UploadFile(string remotePath, Stream stream)
        {
            using (stream)
            {
                _ftpClient.UploadFile(stream, remotePath);
            }
        }

        public static void UploadFiles(List<string> localPaths, string remotePath)
        {
            foreach (var file in localPaths)
            {
                // The remote name is remotePath plus the local file name, and UploadFile closes
                // each FileStream.
                UploadFile(remotePath + "/" + Path.GetFileName(file), new FileStream(file, FileMode.Open));
            }
        }

        public static void UploadDirectory(string localPath, string remotePath)
        {
            var directoryInfo = new DirectoryInfo(localPath);
            foreach (var file in directoryInfo.EnumerateFileSystemInfos())
            {
                // A remote subfolder is created only if absent and then filled recursively; files
                // keep their names.
                if (file.Attributes.HasFlag(FileAttributes.Directory))
                {
                    var path = remotePath + "/" + file.Name;
                    if (!_ftpClient.Exists(path))
                        _ftpClient.CreateDirectory(path);
                    UploadDirectory(file.FullName, remotePath + "/" + file.Name);
                }
                else
                {
                    using (Stream fileStream = new FileStream(file.FullName, FileMode.Open))
                    {
                        _ftpClient.UploadFile(fileStream, remotePath + "/" + file.Name);
                    }
                }
            }
        }

        public static void Delete(string path)
        {
            _ftpClient.Delete(path);
        }

        public static void DeleteDirectory(string path)
        {
            _ftpClient.DeleteDirectory(path);
        }

        public static void DeleteFiles(List<string> paths)
        {
            foreach (var path in paths)
            {
                _ftpClient.DeleteFile(path);
            }
        }

        public static void RenameFile(string oldFilePath, string newFilePath)
        {
            _ftpClient.RenameFile(oldFilePath, newFilePath);
        }

        public static List<SftpFile> GetListFolder(string folderPath)
        {
            return _ftpClient.ListDirectory(folderPath).ToList();
        }

        /// <summary>
        /// Starts at the root and creates each missing segment in turn. Because the builder starts
        /// with "/" and each segment adds another, "a/b" checks //a and then //a/b. Empty segments
        /// from leading or repeated slashes are skipped.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            ChangeDirectory("/");
            var sb = new StringBuilder("/");
            path.Split('/').Where(t => !string.IsNullOrEmpty(t)).ToList().ForEach(t =>
            {
                sb.Append("/" + t);
                var newPath = sb.ToString();
                if (!_ftpClient.Exists(newPath))
                    _ftpClient.CreateDirectory(newPath);
            });
        }

        public static void ChangeDirectory(string path)
        {
            _ftpClient.ChangeDirectory(path);
        }

        /// <summary>
        /// Disposes the client only on the first call; later calls just set the flag again.
        /// </summary>
        public static void Dispose()
        {
            if (!_disposed)
            {
                _ftpClient.Dispose();
            }
            GC.SuppressFinalize(false);
            _disposed = true;
        }
    }
}
