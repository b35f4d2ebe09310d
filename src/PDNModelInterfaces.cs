using System.Collections.Generic;
using System.Collections.Specialized;

namespace PDNModel.Interfaces
{
    /// <summary>
    /// The host application's project. It hands its project in; this library holds no model of
    /// its own.
    /// </summary>
    public interface IPDNProject : INotifyCollectionChanged
    {
        IList<IPDNMediaBin> MediaBins { get; }
    }

    /// <summary>
    /// A bin of media, one track of the timeline.
    /// </summary>
    public interface IPDNMediaBin : INotifyCollectionChanged
    {
        IList<IPDNMedia> MediaSet { get; }
        bool IsMute { get; }
        double Gain_dB { get; }
    }

    public interface IPDNMedia
    {
        /// <summary>
        /// The absolute path or URI of the media's first file.
        /// </summary>
        string FirstMediaPath { get; }
    }
}
