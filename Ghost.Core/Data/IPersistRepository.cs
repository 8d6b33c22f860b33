using Ghost.Core.Enums;
using System;
using System.Collections.Generic;

namespace Ghost.Core.Data
{
    /// <summary>
    /// This interface has no save member. Changes are persisted through IUnitOfWork.Commit.
    /// </summary>
    public interface IPersistRepository<T> : IDisposable where T : class
    {
        /// <summary>
        /// Delete one instance from database
        /// </summary>
        /// <param name="entity"></param>
        void Delete(T entity);

        /// <summary>
        /// Delete entity range from database
        /// </summary>
        /// <param name="entities"></param>
        void Delete(IEnumerable<T> entities);

        /// <summary>
        /// Adds a new instance to database
        /// </summary>
        /// <param name="entity"></param>
        void Add(T entity);

        /// <summary>
        /// Adds new instance range to database
        /// </summary>
        /// <param name="entities"></param>
        void Add(IEnumerable<T> entities);

        /// <summary>
        /// Bulk insert , entites must be list.
        /// </summary>
        /// <param name="entities"></param>
        void BulkInsert(IEnumerable<T> entities);


        /// <summary>
        /// Updates an existing instance in database
        /// </summary>
        /// <param name="entity"></param>
        void Update(T entity);

        /// <summary>
        /// Attach the instance to database
        /// </summary>
        /// <param name="entity"></param>
        void Attach(T entity);

        /// <summary>
        /// Attaches the instance to database , and changes 'status' of the entity.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="status"></param>
        void Attach(T entity, EntityStatus status);
    }
}
