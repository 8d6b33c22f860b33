/*
 * A named capture held as raw bytes plus the MIME type describing them.
 */
namespace Ghost.Model.Robotic.Method
{
    public class MethodCaptureModel
    {
        public string Name { get; set; }
        public string Fullname { get; set; }
        public byte[] Capture { get; set; }
        public string MimeType { get; set; }
    }
}
