namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Input for one scan of a location into a destination channel.
    /// </summary>
    public interface IScanJob
    {
        string Avaid { get; set; }
        IChannel DestinationChannel { get; set; }
        string LocationToScan { get; set; }
        bool ProcessIndex { get; set; }
        string GoodPath { get; set; }
    }
}
