/*
 * Holds one attachment's description: streaming id, length, content type, file name and name; the
 * strings start empty, never null.
 */
namespace WELTERIA.Core
{
    public class AttachmentInfo
    {
        public string StreamingId { get; set; } = string.Empty;

        public long Length { get; set; }

        public string ContentType { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;
    }
}
