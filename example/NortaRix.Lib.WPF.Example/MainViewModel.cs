/*
 * View model of the example window, offering a fixed three-item list and pager settings of ten per
 * page over three records.
 */
using NortaRix.Lib.WPF.Models;
using NortaRix.Lib.WPF.ViewModels;
using System.Collections.Generic;

namespace NortaRix.Lib.WPF.Example
{
    public class MainViewModel : VMWinBase
    {
        public List<string> Items { get; } = new List<string> { "One", "Two", "Three" };

        public PagerInfo Pager { get; } = new PagerInfo { PageSize = 10, TotalRecordCount = 3 };
    }
}
