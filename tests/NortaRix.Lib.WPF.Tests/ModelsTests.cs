/*
 * Xunit tests pinning down the WPF model helpers: PagerInfo paging arithmetic and clamping,
 * BusyToken's busy flag with its change notifications, and the validation indexer that
 * DataErrorObservableObject builds from data annotation attributes.
 */
using NortaRix.Lib.WPF.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Xunit;

namespace NortaRix.Lib.WPF.Tests
{
    public class PagerInfoTests
    {
        [Fact]
        public void PageCountRoundsUpAndStartIndexFollowsThePage()
        {
            // 101 records at 50 per page need 3 pages, the last holding one record; page 3 then
            // starts at (3 - 1) * 50 = 100, a zero-based offset.
            var pager = new PagerInfo { PageSize = 50, TotalRecordCount = 101, PageIndex = 3 };

            Assert.Equal(3, pager.PageCount);
            Assert.Equal(100, pager.StartIndex);
        }

        [Fact]
        public void IndexAndSizeBelowOneBecomeOne()
        {
            // Zero and negative values are expected to clamp up to 1 rather than throw.
            var pager = new PagerInfo { PageIndex = 0, PageSize = -5 };

            Assert.Equal(1, pager.PageIndex);
            Assert.Equal(1, pager.PageSize);
        }

        [Fact]
        public void SmallerTotalPullsPageIndexToTheLastPage()
        {
            var pager = new PagerInfo { PageSize = 10, TotalRecordCount = 100, PageIndex = 8 };

            // 25 records at 10 per page give 3 pages, so page 8 no longer exists and is pulled
            // back to 3.
            pager.TotalRecordCount = 25;
            Assert.Equal(3, pager.PageIndex);

            // With no records the index still stays at 1, the lowest allowed value.
            pager.TotalRecordCount = 0;
            Assert.Equal(1, pager.PageIndex);
        }

        [Fact]
        public void LargerPageSizeRaisesPageCountAndPullsPageIndexToTheLastPage()
        {
            var pager = new PagerInfo { PageSize = 10, TotalRecordCount = 100, PageIndex = 8 };
            var changed = new List<string>();
            pager.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // 100 records at 50 per page give 2 pages; PageCount is expected to notify even though
            // only PageSize was set.
            pager.PageSize = 50;

            Assert.Equal(2, pager.PageIndex);
            Assert.Contains(nameof(PagerInfo.PageCount), changed);
        }
    }

    public class BusyTokenTests
    {
        [Fact]
        public void EnterAndExitTurnIsFreeAndRaisePropertyChanged()
        {
            var token = new BusyToken();
            var changed = new List<string>();
            token.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            token.Enter();
            Assert.False(token.IsFree);
            token.Exit();
            Assert.True(token.IsFree);
            // Enter and Exit each raise exactly one IsFree notification.
            Assert.Equal(new[] { nameof(BusyToken.IsFree), nameof(BusyToken.IsFree) }, changed);
        }
    }

    public class DataErrorObservableObjectTests
    {
        private class Person : DataErrorObservableObject
        {
            [Required(ErrorMessage = "required")]
            [StringLength(3, ErrorMessage = "too long")]
            public string Name { get; set; }
        }

        [Fact]
        public void IndexerGivesTheFirstFailingMessageAndNullWhenValid()
        {
            var person = new Person();
            // A null Name fails Required first; "Anna" then passes Required but exceeds the
            // 3-character StringLength.
            Assert.Equal("required", person["Name"]);

            person.Name = "Anna";
            Assert.Equal("too long", person["Name"]);

            person.Name = "Ann";
            Assert.Null(person["Name"]);
        }
    }
}
