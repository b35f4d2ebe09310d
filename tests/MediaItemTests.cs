/*
 * Checks MediaItem's end time in seconds and its ordering; each item gets a start and a duration
 * as CMTime, each with its own timescale.
 */
using CMTimeManaged;
using GSTTimeLinePlayer.ViewModel;
using System.Collections.Generic;
using Xunit;

namespace GSTTimeLinePlayer.Tests
{
    public class MediaItemTests
    {
        private static MediaItem Item(long start, int startScale, long duration, int durationScale)
        {
            return new MediaItem
            {
                startTime = new CMTime { value = start, timescale = startScale },
                duration = new CMTime { value = duration, timescale = durationScale }
            };
        }

        [Fact]
        public void EndTimeAddsStartAndDurationEachInItsOwnTimescale()
        {
            // 3000/1000 s + 45/30 s = 4.5 s
            Assert.Equal(4.5, Item(3000, 1000, 45, 30).endTime);
        }

        [Fact]
        public void SortOrdersItemsByEndTime()
        {
            MediaItem late = Item(5, 1, 2, 1);
            MediaItem early = Item(0, 1, 1, 1);
            // Ends at 1000/1000 + 2000/1000 = 3 s, between early at 1 s and late at 7 s.
            MediaItem middle = Item(1000, 1000, 2000, 1000);
            List<MediaItem> items = new List<MediaItem> { late, early, middle };

            items.Sort();

            Assert.Equal(new[] { early, middle, late }, items.ToArray());
            // Equal end times compare as 0 even when start and timescale differ: 0/1 + 3/1 is also
            // 3 s.
            Assert.Equal(0, middle.CompareTo(Item(0, 1, 3, 1)));
        }
    }
}
