using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ghost.Core.Data
{
    /// <summary>
    /// Find and GetQueryable return IQueryable, so further filters compose before the query runs.
    /// GetAll returns IEnumerable. Single fails on more than one match, while First takes the first
    /// and ignores the rest.
    /// </summary>
    public interface IReadOnlyRepository<T> : IDisposable where T : class
    {
        /// <summary>
        /// Returns entities by using sql format, It is useful for select entities from database with specific query.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        IEnumerable<T> ExecuteQuery(string query, object[] parameters);

        /// <summary>
        /// Gets queryable of entity
        /// </summary>
        /// <returns></returns>
        IQueryable<T> GetQueryable();

        /// <summary>
        /// Gets all instances 
        /// </summary>
        /// <returns></returns>
        IEnumerable<T> GetAll();

        /// <summary>
        /// Search the instances by expression
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IQueryable<T> Find(Expression<Func<T, bool>> where);

        /// <summary>
        /// Search one instance by expression.
        /// Expect to return single result, if database returns more than one row , an exception will be thrown.
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        T Single(Expression<Func<T, bool>> where);

        /// <summary>
        /// Returns the first instance by expression , if database returns more than row , the other rows will be ignored
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        T First(Expression<Func<T, bool>> where);

        /// <summary>
        /// Checks the instance is already attachted to repository.s
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool IsAttachedBefore(T entity);
    }
}
