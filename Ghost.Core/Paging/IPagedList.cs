using System.Collections.Generic;

namespace Ghost.Core.Paging
{
    /// <summary>
    /// One page of a list. PageIndex is 0-based.
    /// </summary>
    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }
}
