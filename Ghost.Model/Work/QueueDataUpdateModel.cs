/*
 * Adds an ID to QueueDataCreateModel and inherits its validation rules.
 */
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Work
{
    public class QueueDataUpdateModel: QueueDataCreateModel
    {
        public int ID { get; set; }
    }
}
