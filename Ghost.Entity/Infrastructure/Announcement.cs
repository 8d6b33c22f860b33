using Ghost.Entity.Base;

namespace Ghost.Entity.Infrastructure
{
    /// <summary>
    /// An announcement shown to all users.
    /// </summary>
    public class Announcement : BaseEntity
    {
        public string Title { get; set; }

        public string Content { get; set; }
    }
}
