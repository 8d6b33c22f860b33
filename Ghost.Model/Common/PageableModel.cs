using Ghost.Core.Paging;

namespace Ghost.Model.Common
{
    /// <summary>
    /// One page of a list together with its paging information, for views and JSON. Items starts
    /// empty; LoadPagedList fills it from a PagedList. PageIndex is 0-based.
    /// </summary>
    public class PageableModel<T>
    {
        public PageableModel()
        {
            Items = new List<T>();
        }

        public List<T> Items { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
        public bool HasPreviousPage { get; set; }
        public bool HasNextPage { get; set; }

        /// <summary>
        /// Copies the page's items and paging values; items loaded before are replaced.
        /// </summary>
        public void LoadPagedList(IPagedList<T> pagedList)
        {
            Items = new List<T>(pagedList);
            PageIndex = pagedList.PageIndex;
            PageSize = pagedList.PageSize;
            TotalCount = pagedList.TotalCount;
            TotalPages = pagedList.TotalPages;
            HasPreviousPage = pagedList.HasPreviousPage;
            HasNextPage = pagedList.HasNextPage;
        }
    }
}
