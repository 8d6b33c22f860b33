/*
 * Names a queue and the rows to delete, with RowNumbers held as one string.
 */
namespace Ghost.Model.Work
{
    public class QueueDataItemDeleteModel
    {
        public string QueueName { get; set; }
        public string RowNumbers { get; set; }
        public int ProcessingRobotId { get; set; }
    }
}
