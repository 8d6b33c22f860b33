namespace Ghost.Model.Work
{
    /// <summary>
    /// List row for a work queue with its item counts by status; Column carries the queue's column
    /// names.
    /// </summary>
    public class QueueDataListModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int TradedItems { get; set; }
        public int ComplatedItems { get; set; }
        public int RemainingItems { get; set; }
        public int ErrorItems { get; set; }
        public string Column { get; set; }
    }
}
