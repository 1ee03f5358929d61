/*
 * Bindable paging state that stores the page index, page size and total record count and derives
 * StartIndex and PageCount from them. The setters clamp index and size to at least 1 and pull
 * PageIndex back when a new size or total lowers the page count. Because PageCount has no backing
 * field, they raise its change notification explicitly.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace NortaRix.Lib.WPF.Models
{
    /// <summary>
    /// 分页数据结构
    /// </summary>
    [Serializable]
    public class PagerInfo: ObservableObject
    {
        /// <summary>
        /// 每页记录数的最大值
        /// </summary>
        public const Int32 MaxPageSize = 50;

        /// <summary>
        /// 当前页码
        /// </summary>
        private Int32 _pageIndex = 1;
        public Int32 PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                Set(ref _pageIndex, value);
            }
        }

        /// <summary>
        /// 每页显示多少条记录
        /// </summary>
        private Int32 _pageSize = 1;
        public Int32 PageSize
        {
            get { return _pageSize; }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                if (Set(ref _pageSize, value))
                {
                    RaisePropertyChanged("PageCount");
                    // Keeps PageIndex within the new page count once a total is known.
                    if (_totalRecordCount > 0) PageIndex = Math.Min(PageIndex, PageCount);
                }
            }
        }


        /// <summary>
        /// 页码的第一条记录在全部记录集中的索引
        /// </summary>
        public Int32 StartIndex
        {
            // For PageIndex 3 and PageSize 20 this gives 40, the zero-based offset of the page's
            // first record.
            get { return Math.Max(0, PageIndex - 1) * PageSize; }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        private Int32 _totalRecordCount =0;
        public Int32 TotalRecordCount
        {
            get { return _totalRecordCount; }
            set
            {
                if (Set(ref _totalRecordCount, value))
                {
                    RaisePropertyChanged("PageCount");
                    // With PageIndex 5 and PageSize 10, setting the total to 23 gives PageCount 3,
                    // so PageIndex drops to 3. A total of 0 gives PageCount 0, and the PageIndex
                    // setter then lifts that to 1.
                    PageIndex = Math.Min(PageIndex, PageCount);
                }
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public Int32 PageCount
        {
            // PageSize is at least 1, so this never divides by zero, and the sum rounds up: 23
            // records at size 10 give 3 pages.
            get { return (TotalRecordCount + _pageSize - 1) / _pageSize; }
        }

    }
}
