using PDNModel.Interfaces;
using System;

namespace TimelineControl.Messages
{
    /// <summary>
    /// A timeline position in milliseconds, with the segments under it on the top and bottom
    /// tracks and where each segment starts on the timeline.
    /// </summary>
    public class TimelinePositionInfo
    {
        public TimelinePositionInfo(Object sender, UInt64 position)
        {
            Sender = sender;
            Position = position;
        }

        public Object Sender { get; private set; }
        public UInt64 Position { get; private set; }
        public IPDNMedia SegmentMediaTop { get; set; }
        public UInt64 SegmentOffsetTop { get; set; }
        public IPDNMedia SegmentMediaBottom { get; set; }
        public UInt64 SegmentOffsetBottom { get; set; }
    }

    /// <summary>
    /// Carries a TimelinePositionInfo for the two position messages below.
    /// </summary>
    public abstract class TimelinePositionMessage
    {
        protected TimelinePositionMessage(TimelinePositionInfo positionDetail)
        {
            PositionDetail = positionDetail;
        }

        public TimelinePositionInfo PositionDetail { get; private set; }
    }

    /// <summary>
    /// The playing position, sent by the player back to the timeline.
    /// </summary>
    public class TimelinePositionChanged : TimelinePositionMessage
    {
        public TimelinePositionChanged(TimelinePositionInfo positionDetail) : base(positionDetail) { }
    }

    /// <summary>
    /// The timeline's position with its segments, sent by the timeline to the player.
    /// </summary>
    public class TimelinePositionDetailMessage : TimelinePositionMessage
    {
        public TimelinePositionDetailMessage(TimelinePositionInfo positionDetail) : base(positionDetail) { }
    }

    public class TrackSelectMessage
    {
        public TrackSelectMessage(Int64 trackSelected, Int32 display)
        {
            TrackSelected = trackSelected;
            Display = display;
        }

        public Int64 TrackSelected { get; private set; }
        public Int32 Display { get; private set; }
    }

    /// <summary>
    /// Sent when the timeline has been synced, so the loaded media must be reloaded.
    /// </summary>
    public class SyncStateChanged
    {
    }

    public class TwoUpModeChangingMessage
    {
        public TwoUpModeChangingMessage(bool isTwoUpModeOn)
        {
            IsTwoUpModeOn = isTwoUpModeOn;
        }

        public bool IsTwoUpModeOn { get; private set; }
    }
}
