using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ghost.Core.Data
{
    /// <summary>
    /// Disposable, so release it after use to free the storage. Delete removes every entity
    /// matching the expression, and FindOne returns null when nothing matches.
    /// </summary>
    public interface ILocalStorage<T> : IDisposable where T : class
    {
        /// <summary>
        /// Add new entity to the local storage
        /// </summary>
        /// <param name="entity"></param>
        void Add(T entity);

        /// <summary>
        /// updates the specified entity in the local storage
        /// </summary>
        /// <param name="entity"></param>
        void Update(T entity);

        /// <summary>
        /// remove specified entities by expression
        /// </summary>
        /// <param name="where"></param>
        void Delete(Expression<Func<T, bool>> where);

        /// <summary>
        /// find a specified entity one or default
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        T FindOne(Expression<Func<T, bool>> where);

        /// <summary>
        /// search a local storage by expression.
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<T> Find(Expression<Func<T, bool>> where);

        /// <summary>
        /// changes the path of local storage file.
        /// </summary>
        /// <param name="path"></param>
        void ChangeLocalStorage(string path);
    }
}
