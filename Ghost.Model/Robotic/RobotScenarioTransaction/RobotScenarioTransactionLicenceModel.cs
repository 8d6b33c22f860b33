/*
 * Serializes a robot-scenario transaction with ZeroFormatter: ids, flags, time span, success
 * count, error flag and audit fields.
 */
using System;
using ZeroFormatter;

namespace Ghost.Model.Robotic.RobotScenarioTransaction
{
    /// <summary>
    /// ZeroFormatter needs each property virtual and tagged with an Index; the indices fix the
    /// binary layout, so changing or reusing one breaks reading data already written, and a new
    /// field takes the next free index, here 15.
    /// </summary>
    [ZeroFormattable]
    public class RobotScenarioTransactionLicenceModel
    {
        [Index(0)]
        public virtual int Id { get; set; }
        [Index(1)]
        public virtual int RobotId { get; set; }
        [Index(2)]
        public virtual int ScenarioId { get; set; }
        [Index(3)]
        public virtual bool IsAvtive { get; set; }
        [Index(4)]
        public virtual bool IsDeleted { get; set; }
        [Index(5)]
        public virtual DateTime? StartDate { get; set; }
        [Index(6)]
        public virtual DateTime? EndDate { get; set; }
        [Index(7)]
        public virtual int SuccessProcessCount { get; set; }
        [Index(8)]
        public virtual bool IsError { get; set; }
        [Index(9)]
        public virtual int? UpdatedUserId { get; set; }
        [Index(10)]
        public virtual string UpdatedUser { get; set; }
        [Index(11)]
        public virtual DateTime? UpdatedDate { get; set; }
        [Index(12)]
        public virtual int InsertedUserId { get; set; }
        [Index(13)]
        public virtual string InsertedUser { get; set; }
        [Index(14)]
        public virtual DateTime? InsertedDate { get; set; }
    }
    
}
