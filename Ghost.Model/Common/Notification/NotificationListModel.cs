/*
 * Row model for a notification listing, pairing the enum-typed Type and Status with user, activity
 * and count fields.
 */
using System;
using Ghost.Core.Attributes;
using Ghost.Core.Enums;

namespace Ghost.Model.Common.Notification
{
    public class NotificationListModel
    {
        public int Id { get; set; }
        /// <summary>
        /// Only Title, Description, Type and InsertedDate carry ExcelColumn, numbered 1 to 4.
        /// </summary>
        [ExcelColumn(1)]
        public string Title { get; set; }
        [ExcelColumn(2)]
        public string Description { get; set; }
        [ExcelColumn(3)]
        public NotifyType Type { get; set; }
        public NotificationStatusType Status { get; set; }
        public int UserId { get; set; }
        public bool IsActive { get; set; }
        [ExcelColumn(4)]
        public DateTime InsertedDate { get; set; }
        /// <summary>
        /// TotalRecords sits on each row, so a list of these repeats the value once per item.
        /// </summary>
        public int TotalRecords { get; set; }
    }
}
