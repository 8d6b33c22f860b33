/*
 * Bundles a file's bytes with its short and full names, MIME type and download path.
 */
namespace Ghost.Model.File;

public class DownloadFileModel
{
    public string Name { get; set; }
    public string Fullname { get; set; }
    public byte[] File { get; set; }
    public string MimeType { get; set; }
    public string DownloadPath { get; set; }
}
