/*
 * Queue form in which QueueName is required, a new instance starts active, and MaxAttemptNumber
 * must be 0 or more.
 */
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Work
{
    public class QueueDataCreateModel
    {
        [Required(ErrorMessage = "Kuyruk adı alanı boş geçilemez.")]
        public string QueueName { get; set; }


        public string Description { get; set; }


        public bool AutoRetry { get; set; }

        [Range(0, int.MaxValue, ErrorMessage = "Geçerli değer giriniz.")]
        public int MaxAttemptNumber { get; set; }

        public bool IsActive { get; set; } = true;

        public string ColumnName { get; set; }

        /// <summary>
        /// TagId defaults to 0, which the range rejects, so a tag must be chosen before the form is
        /// valid.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Etiket alanı boş geçilemez.")]
        public int TagId { get; set; }
    }
}
