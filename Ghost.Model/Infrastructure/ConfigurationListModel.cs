namespace Ghost.Model.Infrastructure
{
    /// <summary>
    /// List and edit row for one configuration setting.
    /// </summary>
    public class ConfigurationListModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Label { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
    }
}
