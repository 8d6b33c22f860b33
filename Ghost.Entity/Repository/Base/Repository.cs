using Ghost.Core.Data;
using Ghost.Core.Enums;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;

namespace Ghost.Repository.Base
{
    /// <summary>
    /// The one EF implementation behind every repository interface. All repositories of a scope
    /// share one IGhostContext; nothing is saved here, IUnitOfWork.Commit saves.
    /// </summary>
    public class Repository<T> : IReadOnlyRepository<T>, IPersistRepository<T> where T : class
    {
        private readonly DbContext _context;

        public Repository(IGhostContext ghostContext)
        {
            _context = ghostContext.Context;
        }

        private DbSet<T> Set => _context.Set<T>();

        /// <summary>
        /// Runs raw SQL whose result rows are materialized as T and tracked. Parameter objects
        /// (e.g. SqlParameter) reach SQLite by name and value.
        /// </summary>
        public IEnumerable<T> ExecuteQuery(string query, object[] parameters)
        {
            return Set.SqlQuery(query, parameters.Select(p => p is DbParameter d ? new SQLiteParameter(d.ParameterName, d.Value) : p).ToArray()).ToList();
        }

        public IQueryable<T> GetQueryable()
        {
            return Set;
        }

        public IEnumerable<T> GetAll()
        {
            return Set.ToList();
        }

        public IQueryable<T> Find(Expression<Func<T, bool>> where)
        {
            return Set.Where(where);
        }

        /// <summary>
        /// Throws when nothing or more than one row matches, as LINQ's Single does.
        /// </summary>
        public T Single(Expression<Func<T, bool>> where)
        {
            return Set.Single(where);
        }

        /// <summary>
        /// Null when nothing matches.
        /// </summary>
        public T First(Expression<Func<T, bool>> where)
        {
            return Set.FirstOrDefault(where);
        }

        public bool IsAttachedBefore(T entity)
        {
            return Set.Local.Contains(entity);
        }

        public void Delete(T entity)
        {
            Set.Remove(entity);
        }

        public void Delete(IEnumerable<T> entities)
        {
            Set.RemoveRange(entities);
        }

        public void Add(T entity)
        {
            Set.Add(entity);
        }

        public void Add(IEnumerable<T> entities)
        {
            Set.AddRange(entities);
        }

        public void BulkInsert(IEnumerable<T> entities)
        {
            Set.AddRange(entities);
        }

        public void Update(T entity)
        {
            _context.Entry(entity).State = EntityState.Modified;
        }

        public void Attach(T entity)
        {
            Set.Attach(entity);
        }

        public void Attach(T entity, EntityStatus status)
        {
            Set.Attach(entity);
            _context.Entry(entity).State = (EntityState)Enum.Parse(typeof(EntityState), status.ToString());
        }

        /// <summary>
        /// The shared context belongs to the scope, which disposes it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
