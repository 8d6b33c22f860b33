namespace Ghost.Model.Robotic
{
    /// <summary>
    /// List row for a method; Content is filled only where the method body is needed.
    /// </summary>
    public class MethodListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Content { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
        /// <summary>
        /// ActiveVersion is the version in use and Version is the latest; the two can differ.
        /// </summary>
        public int ActiveVersion { get; set; }
        public int Version { get; set; }
        public DateTime InsertedDate { get; set; }
    }
}
