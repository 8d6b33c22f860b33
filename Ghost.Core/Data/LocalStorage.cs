using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;

namespace Ghost.Core.Data
{
    /// <summary>
    /// LiteDB store in one .db file, one collection per entity type (named after the type). The
    /// file is GhostLocal.db next to the program until ChangeLocalStorage points the instance
    /// elsewhere; register it as a single instance so that every user sees the change. The file
    /// is opened for each call only.
    /// </summary>
    public class LocalStorage<T> : ILocalStorage<T> where T : class
    {
        private static readonly object Sync = new object();

        private string _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GhostLocal.db");

        public void Add(T entity)
        {
            Use(collection => collection.Insert(entity));
        }

        public void Update(T entity)
        {
            Use(collection => collection.Update(entity));
        }

        public void Delete(Expression<Func<T, bool>> where)
        {
            Use(collection => collection.DeleteMany(where));
        }

        public T FindOne(Expression<Func<T, bool>> where)
        {
            return Use(collection => collection.FindOne(where));
        }

        public IEnumerable<T> Find(Expression<Func<T, bool>> where)
        {
            return Use(collection => collection.Find(where).ToList());
        }

        public void ChangeLocalStorage(string path)
        {
            _path = path;
        }

        public void Dispose()
        {
        }

        private TResult Use<TResult>(Func<ILiteCollection<T>, TResult> action)
        {
            lock (Sync)
            {
                var folder = Path.GetDirectoryName(Path.GetFullPath(_path));
                Directory.CreateDirectory(folder);

                using (var database = new LiteDatabase(new ConnectionString { Filename = _path }))
                {
                    return action(database.GetCollection<T>(typeof(T).Name));
                }
            }
        }
    }
}
