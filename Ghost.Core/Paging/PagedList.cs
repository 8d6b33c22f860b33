using System;
using System.Collections.Generic;
using System.Linq;

namespace Ghost.Core.Paging
{
    /// <summary>
    /// One page of a list. pageIndex is 0-based: page 0 holds the first pageSize items.
    /// </summary>
    public class PagedList<T> : List<T>, IPagedList<T>
    {
        /// <summary>
        /// An IQueryable source is counted and paged in the query (it must be ordered for
        /// Skip to work with EF).
        /// </summary>
        public PagedList(IQueryable<T> source, int pageIndex, int pageSize)
        {
            Init(source.Count(), pageIndex, pageSize);
            AddRange(source.Skip(pageIndex * pageSize).Take(pageSize).ToList());
        }

        public PagedList(IEnumerable<T> source, int pageIndex, int pageSize)
        {
            var all = source as IList<T> ?? source.ToList();
            Init(all.Count, pageIndex, pageSize);
            AddRange(all.Skip(pageIndex * pageSize).Take(pageSize));
        }

        private void Init(int totalCount, int pageIndex, int pageSize)
        {
            TotalCount = totalCount;
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalPages = pageSize > 0 ? (int)Math.Ceiling(totalCount / (double)pageSize) : 0;
        }

        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }
        public int TotalPages { get; private set; }

        public bool HasPreviousPage
        {
            get { return PageIndex > 0; }
        }

        public bool HasNextPage
        {
            get { return PageIndex + 1 < TotalPages; }
        }
    }
}
