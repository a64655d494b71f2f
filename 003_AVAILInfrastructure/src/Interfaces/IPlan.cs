namespace AVAIL.Infrastructure.Interfaces
{
    using System;

    /// <summary>
    /// A subscription plan (account) and its settings.
    /// </summary>
    public interface IPlan : IDomainModel<Guid>
    {
        string Status { get; set; }

        Guid? InstanceId { get; set; }

        string Type { get; set; }

        string OrganizationName { get; set; }

        DateTime RenewalDate { get; set; }

        int SeatCount { get; set; }

        string AnalyticsId { get; set; }

        string DownloadLocation { get; set; }

        string ThumbnailLocation { get; set; }

        bool IsTeam { get; set; }
    }
}
