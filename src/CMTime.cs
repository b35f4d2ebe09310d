using System;

namespace CMTimeManaged
{
    /// <summary>
    /// A media time as a rational number: value / timescale seconds. For example, value 1500
    /// with timescale 1000 is 1.5 seconds.
    /// </summary>
    public struct CMTime
    {
        public Int64 value { get; set; }
        public Int32 timescale { get; set; }
    }
}
