using System;

namespace Ghost.Entity.Base
{
    /// <summary>
    /// Shared columns of every table. GhostContext.SaveChanges stamps the Inserted* fields of added
    /// rows that leave them empty and the Updated* fields of modified rows.
    /// </summary>
    public abstract class BaseEntity
    {
        public BaseEntity()
        {
            IsActive = true;
        }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime InsertedDate { get; set; }

        public int InsertedUserId { get; set; }

        public string InsertedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public int? UpdatedUserId { get; set; }

        public string UpdatedUser { get; set; }
    }
}
